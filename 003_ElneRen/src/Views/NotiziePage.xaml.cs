/*
 * Builds and drives the news page. The constructor registers the shared view models as application
 * resources, binds the page to App.NotizieModel and counts live instances in NumPagine. Appearing
 * reloads news when the model asks for it, refreshes the poll item and starts the match timer;
 * Disappearing stops that timer. CreaNotizie rebuilds the toolbar and turns NotizieList into card
 * views, either in the StackLayout sl or in the model's NotizieItemList, chosen by
 * utilizzaScrollView. The comment and poll builders then decorate those cards by position and Tag,
 * so they must run after CreaNotizie. Swipes and arrow buttons move to the next or previous news
 * source through the model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = System.Drawing.Color;
using System.Linq;
using Plugin.Settings;

using ElneRen.UserControl;
using ElneRen.Common;
using ElneRen.ViewModel;
using ElneRen.Views.Sondaggi;
using ElneRen.Entities;
using ElneRen.Swipe;
using System.Collections.Generic;
using ElneRen.ControlViews;
using System.Collections.ObjectModel;
using ElneRen.Resx;

namespace ElneRen.Views
{

    public partial class NotiziePage : PageBase, ISwipeCallBack
    {
        #region Properties

        /// <summary>
        /// Static, so it is shared by every instance: each constructor call adds one and each
        /// hardware back press removes one.
        /// </summary>
        public static int NumPagine { get; set;  }

        /// <summary>
        /// Holds the cards in scroll-view mode. CreaNotizie replaces it on every rebuild, so the
        /// comment and poll helpers always work on the latest set.
        /// </summary>
        StackLayout sl = new StackLayout();
        /// <summary>
        /// Position of the poll view in the card list, which puts it right after the first item.
        /// Its "see all polls" label goes one slot further, at index 2.
        /// </summary>
        int sondaggioIndex = 1;

        /// <summary>
        /// Receives sl as its content at the end of CreaNotizie. scr, below, is recreated on each
        /// rebuild and is used only to hang a swipe listener on.
        /// </summary>
        ScrollView scrNotizie = new ScrollView();
        ScrollView scr;
        /// <summary>
        /// Reassigned for every view that gets a listener, so after a rebuild this field only
        /// references the last listener created.
        /// </summary>
        private SwipeListener swipeListener;

        NotizieModel _model;
        /// <summary>
        /// Selects the layout mode: true puts views into sl inside scrNotizie, false puts them into
        /// _model.NotizieItemList for lsvNotizie.
        /// </summary>
        bool utilizzaScrollView;
        bool grdIsVisible = true;

        #endregion Properties

        #region Methods

        public NotiziePage()
        {
            // ResourceDictionary.Add throws on a key that already exists. These guards let a
            // second page instance be built without adding the shared models twice.
            if (!Xamarin.Forms.Application.Current.Resources.ContainsKey("MainViewModel"))
            {
                Xamarin.Forms.Application.Current.Resources.Add("MainViewModel", App.MainModel);
            }

            if (!Xamarin.Forms.Application.Current.Resources.ContainsKey("NotizieViewModel"))
            {
                Xamarin.Forms.Application.Current.Resources.Add("NotizieViewModel", App.NotizieModel);
            }

            // The models are registered before this call, so the resource keys already exist by
            // the time the XAML is loaded.
            InitializeComponent();
            _model = App.NotizieModel;

            BindingContext = _model;
            // Every page instance shares the same App.NotizieModel, so the model's View is
            // reassigned on each Appearing to point at the visible instance.
            _model.View = this;

            App.actualModel = _model;

            this.Appearing += NotiziePage_Appearing;
            this.Disappearing += NotiziePage_Disappearing;
            NumPagine++;

        }


        /// <summary>
        /// Only this back-button path decrements NumPagine. The result of the base handler is
        /// passed through unchanged.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            NumPagine--;
            return base.OnBackButtonPressed();
        }

        private async void NotiziePage_Appearing(object sender, EventArgs e)
        {
            _model.View = this;
            App.ConsentiNavigationBack = false;
            // The model decides whether the list must be reloaded. The command receives an empty
            // string as its parameter.
            if (_model.RileggiNotizie)
            {
                App.NotizieModel.VisualizzaNotizieCommand.Execute("");
            }

            // SondaggioEnt is set only when CreaItemSondaggi picked a poll, so the poll view is
            // rebuilt only if one was actually shown.
            if (_model.SondaggioEnt != null)
            {
                AggiornaItemSondaggi();
            }

            Global.ControllaNavigationBack(this);

            Global.PaginaAttuale = Global.PagineAppEnum.Notizie;

            App.MainModel.AggiornaFunzioneAttuale();
            // Restores the match header and status bar that btnLargeNotizie_Clicked may have
            // hidden.
            grdMatchSquadra.IsVisible = true;
            StatusBar.IsVisible = true;

            // Paired with DisattivaTimerMatchTeamCommand in Disappearing, so the timer only runs
            // while the page is on screen.
            _model.AttivaTimerMatchTeam();

        }

        private void NotiziePage_Disappearing(object sender, EventArgs e)
        {
            _model.DisattivaTimerMatchTeamCommand.Execute("");
        }

        #region Menu

        // Creazione della toolbar
        public void CreaToolbar()
        {
            // Passing zero selects the plain notification icon rather than the badged one.
            CreaToolbar(0);
        }

        /// <summary>
        /// Clears and rebuilds every toolbar item in a fixed order: notifications (when enabled,
        /// badged icon when numNotifiche is non-zero), team swap (multi-team app with a
        /// non-multi-team favourite), refresh (always), settings (web news mode only), then one
        /// secondary item per source. Commands are bound by name, so they resolve against the
        /// page's BindingContext, _model.
        /// </summary>
        public void CreaToolbar(int numNotifiche)
        {
            ToolbarItems.Clear();

            ToolbarItemControl toolbarItem = null;
            if (Global.OtherOptionsEnt.Notification)
            {

                toolbarItem = new ToolbarItemControl
                {
                    Text = "notification",
                    IconImageSource = numNotifiche == 0 ? "ic_eventnotification_white_48dp.png" : "ic_eventnotification1_white_48dp.png",
                    CommandParameter = "notification"
                };


                toolbarItem.SetBinding(ToolbarItemControl.CommandProperty, "ApriElencoNotificheCommand");
                // Creazione MenuBar programmaticamente
                ToolbarItems.Add(toolbarItem);

            }

            // The null check on SquadraPreferita runs before its MultiTeam flag is read, so a
            // missing favourite team just hides the swap item.
            if (App.MultiTeam && (Global.SquadraPreferita != null && !Global.SquadraPreferita.MultiTeam))
            {
                toolbarItem = new ToolbarItemControl
                {
                    Text = "setting",
                    IconImageSource = "ic_swap_oriz_white_48dp.png",
                    CommandParameter = "swapnews"
                };


                toolbarItem.SetBinding(ToolbarItemControl.CommandProperty, "SwapTipoNotizieCommand");
                // Creazione MenuBar programmaticamente
                ToolbarItems.Add(toolbarItem);
            }

            toolbarItem = new ToolbarItemControl
            {
                Text = "refresh",
                IconImageSource = "ic_refresh_white_48dp.png",
                CommandParameter = "refresh"
            };


            toolbarItem.SetBinding(ToolbarItemControl.CommandProperty, "AggiornaNotizieFonteCommand");
            // Creazione MenuBar programmaticamente
            ToolbarItems.Add(toolbarItem);


            // The settings item is added only in NotizieWeb mode.
            if (_model.ModalitaNotizie == NotizieModel.ModalitaNotizieEnum.NotizieWeb)
            {
                toolbarItem = new ToolbarItemControl
                {
                    Text = "setting",
                    IconImageSource = "ic_settings_white_48dp.png",
                    CommandParameter = "setting"
                };

                toolbarItem.SetBinding(ToolbarItemControl.CommandProperty, "ScegliNotizieCommand");
                
                // Creazione MenuBar programmaticamente
                ToolbarItems.Add(toolbarItem);
            }


            var count = 0;

            // Sources are sorted by Priorita and given consecutive Priority values. For example,
            // Priorita 3, 1, 2 gives menu order 1, 2, 3 with Priority 0, 1, 2. Each item passes
            // its Key to VisualizzaNotizieCommand.
            foreach (NewsEnt n in _model.FontiList.OrderBy(o => o.Priorita))
            {
                toolbarItem = new ToolbarItemControl
                {
                    Priority = count,
                    Name = n.Key,
                    Text = n.NomeNews,
                    Order = ToolbarItemOrder.Secondary,
                    CommandParameter = n.Key
                };
                count++;

                ToolbarItems.Add(toolbarItem);

                toolbarItem.SetBinding(ToolbarItemControl.CommandProperty, "VisualizzaNotizieCommand");
            }
        }

        /// <summary>
        /// Rebuilds the toolbar and every news card from _model.NotizieList. Titles starting with
        /// "seguici sui social!" and repeated titles are skipped, ad cards are interleaved, and at
        /// the end scrolling returns to the top on the main thread. It clears SondaggioEnt, so a
        /// poll must be picked again afterwards.
        /// </summary>
        public void CreaNotizie()
        {

            CreaToolbar();

            scr = new ScrollView { Orientation = ScrollOrientation.Vertical };

            int nIndex = 0;

            // Upper bound on ad cards: 6 when news are grouped, otherwise 4. It drops to 4 or 2
            // when the fake banner is also going to be shown.
            int numeroBanner = _model.NotizieRaggruppate ? 6 : 4;
            _model.SondaggioEnt = null;

            sl = new StackLayout();

            if (_model.InserisciFakeBanner && App.ShowBanner && !App.HideBannerForToday && !App.HideFakeBanner)
            {
                numeroBanner = _model.NotizieRaggruppate ? 4 : 2;
            }

            var adsCount = 0;

            // nIndex is incremented before this limit is checked, and the loop breaks once nIndex
            // reaches limite. With limite = 3, the first two cards are built and the third item
            // stops the loop, so at most limite - 1 cards appear.
            var limite = _model.numeroMaxNotizie;

            if (!utilizzaScrollView)
            {
                // In list mode a fresh collection replaces the old one, so cards from the previous
                // build are dropped; sl is likewise recreated above.
                _model.NotizieItemList = new ObservableCollection<Xamarin.Forms.View>();
            }
            // Stores lower-cased titles, with null treated as "". Duplicates are therefore
            // detected case-insensitively, and only the first news without a title gets through.
            List<string> titoliGiàElencati = new List<string>();

            foreach (var v in _model.NotizieList)
            {

                // Seguici sui social 
                if ((v.Titolo == null || !v.Titolo.ToLower().StartsWith("seguici sui social!")))
                {
                    // Evito di inserire notizie duplicate
                    if (!titoliGiàElencati.Contains((v.Titolo ?? "").ToLower()))
                    {
                        titoliGiàElencati.Add((v.Titolo ?? "").ToLower());

                        bool bInserisciFakeAd = false;
                        // nIndex is the number of cards already placed, so an ad goes before the
                        // 2nd, 4th, 6th card and so on, until adsCount reaches numeroBanner. With
                        // numeroBanner = 2, ads precede cards 2 and 4 only.
                        if (App.ShowBanner && !Impostazioni.AdFreeVersion && !App.HideBannerForToday
                            && nIndex % 2 != 0 && adsCount < numeroBanner)
                        {
                            bInserisciFakeAd = true;
                            adsCount++;
                        }

                        nIndex++;
                        if (nIndex > limite - 1)
                        {
                            break;
                        }

                        var tgr = new TapGestureRecognizer();
                        CustomStackLayout btn = new CustomStackLayout();
                        tgr.Tapped += Btn_Clicked;
                        btn = new CustomStackLayout();
                        btn.ClassId = v.Link;
                        btn.Tag = v;
                        btn.HorizontalOptions = LayoutOptions.Start;
                        btn.Orientation = StackOrientation.Vertical;
                        btn.Padding = new Thickness(10, 0, 10, 15);

                        btn.Click += Btn_Clicked;

                        // The ad card pairs a half-transparent backdrop grid with the ad control.
                        // The control type and its height depend on whether AdMob or the HMS
                        // banner is in use.
                        if (bInserisciFakeAd)
                        {
                            ICustomAdView adView;

                            if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                            {
                                adView = new CustomAdGMSView();
                            }
                            else
                            {
                                adView = new CustomAdHMSView();
                            }

                            adView.AdUnitId = Global.AdMobSpace;
                            adView.AdUnitSize = "medium";

                            adView.AdClicked += Ad1_Clicked;

                            // The backdrop comes first and the content second in the same cell, so
                            // the content draws on top of the tinted background.
                            var bvAd = new Grid { Opacity = 0.5, BackgroundColor = (Color)Application.Current.Resources["notificationbackcolor"] };
                            var ctrlAd = new Grid();
                            if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                            {
                                ctrlAd.HeightRequest = Global.BannerMediumHeightGSM;
                            }
                            else
                            {
                                ctrlAd.HeightRequest = Global.BannerMediumHeightHMS;
                            }
                            ctrlAd.Children.Add((View)adView);

                            var gridAd = new CustomGrid();
                            gridAd.Children.Add(bvAd);
                            gridAd.Children.Add(ctrlAd);
                            if (utilizzaScrollView)
                            {
                                sl.Children.Add(gridAd);
                            }
                            else
                            {
                                _model.NotizieItemList.Add(gridAd);
                            }
                        }

                        var bvNews = new Grid { Opacity = 0.5, BackgroundColor = (Color)Application.Current.Resources["notificationbackcolor"] };
                        // Rows are filled in order through rowIndex, which advances only for rows
                        // actually used. A news item without an image therefore puts its title in
                        // row 2 instead of row 3.
                        var grid = new Grid
                        {
                            RowDefinitions = new RowDefinitionCollection
                                {
                                    new RowDefinition { Height = GridLength.Auto }, // Fonte + DataPubblicazione
                                    new RowDefinition { Height = GridLength.Auto }, // Immagine
                                    new RowDefinition { Height = GridLength.Auto }, // Titolo
                                    new RowDefinition { Height = GridLength.Auto }, // Descrizione
                                    new RowDefinition { Height = GridLength.Auto }  // Like
                                },
                            ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } }
                        };
                        int rowIndex = 0;
                        int numInizLike = 3;

                        if (_model.NotizieRaggruppate)
                        {
                            numInizLike++;
                        }

                        if ((v.ImageLink != null && v.ImageLink != ""))
                        {
                            numInizLike++;
                        }

                        if (Global.OtherOptionsEnt.LikeNewsAbilitati && _model.ModalitaNotizie == NotizieModel.ModalitaNotizieEnum.NotizieWeb)
                        {
                            numInizLike++;
                        }


                        // Every card element carries the news entity in Tag and its link in
                        // ClassId, and shares Btn_Clicked, so tapping any part of the card opens
                        // the same detail.
                        var fonteLabel = new CustomLabel { Margin = new Thickness(0, 5, 0, 0) };
                        fonteLabel.ClassId = v.Link;

                        fonteLabel.Tag = v;
                        fonteLabel.Text = "[" + v.Fonte + "]";
                        fonteLabel.FontSize = (double)Application.Current.Resources["fontsmall"];
                        fonteLabel.Style = (Style)Application.Current.Resources["labelNotizie"];
                        fonteLabel.Click += Btn_Clicked;
                        // Source and date go into separate rows 0 and 1, despite the single-row
                        // note on the row definitions above.
                        grid.Children.Add(fonteLabel, 0, rowIndex);
                        rowIndex++;

                        var dataLabel = new CustomLabel();
                        dataLabel.ClassId = v.Link;

                        dataLabel.Tag = v;
                        dataLabel.Text = v.DataPubblicazione + " " + v.OraPubblicazione;
                        dataLabel.Style = (Style)Application.Current.Resources["labelNotizie"];

                        dataLabel.Click += Btn_Clicked;
                        grid.Children.Add(dataLabel, 0, rowIndex);
                        rowIndex++;


                        CachedImageControl imageNews = null;
                        // An image row is added only when ImageLink is neither null nor empty. The
                        // image then has a requested size of 440x240, with a 180x120 minimum.
                        if ((v.ImageLink != null && v.ImageLink != ""))
                        {
                            imageNews = new CachedImageControl
                            {
                                HorizontalOptions = LayoutOptions.Center,
                                Tag = v,
                                Source = v.ImageLink
                            };
                            imageNews.Click += Btn_Clicked;
                            imageNews.MinimumHeightRequest = 120;
                            imageNews.MinimumWidthRequest = 180;
                            imageNews.WidthRequest = 440;
                            imageNews.HeightRequest = 240;
                            imageNews.Aspect = Aspect.Fill;

                            grid.Children.Add(imageNews, 0, rowIndex);
                            rowIndex++;
                        }

                        var titoloLabel = new CustomLabel();
                        titoloLabel.ClassId = v.Link;

                        titoloLabel.Text = v.Titolo;
                        titoloLabel.Tag = v;
                        titoloLabel.FontSize = (double)Application.Current.Resources["fontlarge"];
                        titoloLabel.Style = (Style)Application.Current.Resources["labelNotizie"];

                        titoloLabel.Click += Btn_Clicked;
                        grid.Children.Add(titoloLabel, 0, rowIndex);
                        rowIndex++;


                        StackLayout slDescrizione = new StackLayout();
                        slDescrizione.Orientation = StackOrientation.Vertical;
                        var descLabel = new CustomLabel();
                        descLabel.ClassId = v.Link;

                        descLabel.Tag = v;
                        descLabel.Text = v.Descrizione;
                        descLabel.Style = (Style)Application.Current.Resources["labelNotizie"];
                        descLabel.FontAttributes = FontAttributes.None;

                        descLabel.Click += Btn_Clicked;
                        slDescrizione.Children.Add(descLabel);

                        grid.Children.Add(descLabel, 0, rowIndex);
                        rowIndex++;


                        // The like row exists only when likes are enabled and the page is in web
                        // news mode. It needs one more row definition because a card with an image
                        // already uses all five.
                        if (Global.OtherOptionsEnt.LikeNewsAbilitati && _model.ModalitaNotizie == NotizieModel.ModalitaNotizieEnum.NotizieWeb)
                        {
                            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                            CustomStackLayout slLikeLeft = new CustomStackLayout();
                            CustomStackLayout slLikeRight = new CustomStackLayout();
                            slLikeLeft.HorizontalOptions = LayoutOptions.Fill;
                            slLikeRight.HorizontalOptions = LayoutOptions.End;

                            // Five reaction buttons go in the left stack and the comment button
                            // goes in the right one. All of them use nIndex, which at this point
                            // is the card's 1-based position.
                            CreateLikeButton("mipiace", v, nIndex, slLikeLeft);
                            CreateLikeButton("cuore", v, nIndex, slLikeLeft);
                            CreateLikeButton("risata", v, nIndex, slLikeLeft);
                            CreateLikeButton("arrabbiato", v, nIndex, slLikeLeft);
                            CreateLikeButton("lacrima", v, nIndex, slLikeLeft);

                            // Margin must be four comma-separated integers in left, top, right,
                            // bottom order. For example, "10,0,10,5" gives Left 10, Top 0, Right
                            // 10, Bottom 5. A missing part makes ElementAt throw, and a
                            // non-numeric part makes int.Parse throw.
                            var margins = _model.FonteVisualizzata.Margin.Split(",".ToCharArray());

                            var thikness = new Thickness
                            {
                                Left = int.Parse(margins.ElementAt(0)),
                                Top = int.Parse(margins.ElementAt(1)),
                                Right = int.Parse(margins.ElementAt(2)),
                                Bottom = int.Parse(margins.ElementAt(3))
                            };
                            slLikeLeft.Margin = thikness;
                            slLikeRight.Margin = thikness;

                            CreateLikeButton("commento", v, nIndex, slLikeRight);


                            // Two auto rows and two columns: a separator line spans both columns
                            // in row 0, then row 1 holds the reactions (auto width) on the left
                            // and the comment button filling the rest.
                            var gridLike = new Grid();
                            gridLike.RowDefinitions = new RowDefinitionCollection();
                            RowDefinition rdO = new RowDefinition();
                            RowDefinition rdN = new RowDefinition();
                            rdO.Height = GridLength.Auto;
                            rdN.Height = GridLength.Auto;
                            gridLike.RowDefinitions.Add(rdO);
                            gridLike.RowDefinitions.Add(rdN);

                            gridLike.ColumnDefinitions = new ColumnDefinitionCollection();
                            var c1 = new ColumnDefinition();
                            var c2 = new ColumnDefinition();
                            c1.Width = GridLength.Auto;
                            c2.Width = GridLength.Star;
                            gridLike.ColumnDefinitions.Add(c1);
                            gridLike.ColumnDefinitions.Add(c2);

                            gridLike.Children.Add(slLikeLeft, 0, 1);
                            gridLike.Children.Add(slLikeRight, 1, 1);

                            var boxNews = new BoxView();
                            boxNews.HeightRequest = 1;
                            boxNews.BackgroundColor = (Color)Application.Current.Resources["middlecolor"];
                            boxNews.Margin = thikness;
                            // The arguments are left 0, right 2, top 0, bottom 1, so the one-pixel
                            // line covers both columns of the first row.
                            gridLike.Children.Add(boxNews, 0, 2, 0, 1);

                            slDescrizione.Children.Add(gridLike);

                            grid.Children.Add(gridLike, 0, rowIndex);
                            rowIndex++;
                        }

                        // Colore di sfondo
                        var gridSfondoStatico = new CustomGrid();
                        grid.Margin = new Thickness(5, 0);


                        gridSfondoStatico.Children.Add(bvNews);
                        gridSfondoStatico.Children.Add(grid);

                        gridSfondoStatico.Tag = v;
                        if (utilizzaScrollView)
                        {
                            sl.Children.Add(gridSfondoStatico);
                        }
                        else
                        {
                            // In list mode the card's BindingContext is the model, so the like
                            // buttons' LikeNotizie bindings resolve against it.
                            gridSfondoStatico.BindingContext = _model;

                            _model.NotizieItemList.Add(gridSfondoStatico);

                        }

                        // Horizontal swipes on the title, the description, the content grid or the
                        // image reach onLeftSwipe and onRightSwipe, which change the news source.
                        swipeListener = new SwipeListener(titoloLabel, this);
                        swipeListener = new SwipeListener(descLabel, this);
                        swipeListener = new SwipeListener(btn, this);

                        swipeListener = new SwipeListener(grid, this);
                        if (imageNews != null)
                        {
                            swipeListener = new SwipeListener(imageNews, this);
                        }

                    }

                }
            }

            // UI updates are marshalled to the main thread: the pull-to-refresh spinner is
            // stopped, and the new content is shown from the top.
            Device.BeginInvokeOnMainThread(() =>
            {
                notizieView.IsRefreshing = false;
                if (utilizzaScrollView)
                {
                    scrNotizie.Content = sl;
                    // The scroll is started without being awaited, so CreaNotizie returns before
                    // it finishes.
                    scrNotizie.ScrollToAsync(0, 0, false);
                    swipeListener = new SwipeListener(scr, this);
                }
                else
                {

                    lsvNotizie.ScrollTo(0, 0, ScrollToPosition.Start, true);
                }
            });

        }

        /// <summary>
        /// Appends an icon and a counter label to slLike for one reaction type. Both carry the same
        /// Tag string, which is also the ConverterParameter, so the converters and the click
        /// handlers must agree on its format.
        /// </summary>
        private void CreateLikeButton(string tipoLike, NotiziaEnt ent, int notiziaIndex, CustomStackLayout slLike)
        {
            string testo = tipoLike + ";" + ent.DateTimePubblicazione.Ticks.ToString() + ";" + ent.Fonte;
            TapGestureRecognizer tgr = new TapGestureRecognizer();
            var data = ent.DateTimePubblicazione;
            if (tipoLike == "commento")
            {
                var title = "";
                // Titles longer than 40 characters are cut to their first 40. The same cut is used
                // in CreaItemCommento* to match comments by DataId; a null title stays null.
                if ((ent.Titolo ?? "").Length > 40)
                {
                    title = ent.Titolo.Substring(0, 40);
                }
                else
                {
                    title = ent.Titolo;
                }
                // Comment format is "commento;ticks;source;title", the four fields
                // BtnCommenti_Clicked splits back out.
                testo = tipoLike + ";" + data.Ticks.ToString() + ";" + ent.Fonte + ";" + title;
                tgr.Tapped += BtnCommenti_Clicked;
            }
            else
            {
                // Reaction format is "type;UTC date text;source". The date is concatenated with
                // DateTime's default string conversion, not ticks.
                testo = tipoLike + ";" + ent.DateTimePubblicazione.ToUniversalTime()
                + ";" + ent.Fonte;
                tgr.Tapped += BtnLike_Clicked;
            }

            // Icona like
            CustomImage sl = new CustomImage();
            // Each call overwrites the container's Tag, so after the five reactions the left stack
            // keeps the last one's string.
            slLike.Tag = testo;
            slLike.Orientation = StackOrientation.Horizontal;
            sl.HorizontalOptions = LayoutOptions.Start;
            sl.VerticalOptions = LayoutOptions.Start;

            sl.Tag = testo;
            sl.GestureRecognizers.Add(tgr);

            // The image source, the scale and the counter text all bind to LikeNotizie with this
            // item's string as parameter, so they all re-evaluate together whenever that property
            // raises a change.
            var binding = new Binding();
            binding.Converter = new YourLikeSourceConverter();
            binding.Mode = BindingMode.Default;
            binding.ConverterParameter = testo;
            binding.Path = nameof(NotizieModel.LikeNotizie);

            sl.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, binding);

            sl.HeightRequest = 32;
            sl.WidthRequest = 32;

            var scaleLikeBinding = new Binding();
            scaleLikeBinding.Converter = new YourLikeFontSizeConverter();
            scaleLikeBinding.Mode = BindingMode.Default;
            scaleLikeBinding.ConverterParameter = testo;
            scaleLikeBinding.Path = nameof(NotizieModel.LikeNotizie);

            sl.SetBinding(ScaleProperty, scaleLikeBinding);

            slLike.Children.Add(sl);

            // Testo like
            CustomLabel lblCounter = new CustomLabel();
            lblCounter.Tag = testo;
            var txtLikeBinding = new Binding();
            if (tipoLike == "commento")
            {
                txtLikeBinding.Converter = new NumeroCommentiConverter();
            }
            else
            {
                txtLikeBinding.Converter = new YourLikeMiPiaceConverter();
            }
            txtLikeBinding.Mode = BindingMode.Default;
            txtLikeBinding.ConverterParameter = testo;
            txtLikeBinding.Path = nameof(NotizieModel.LikeNotizie);

            lblCounter.SetBinding(Label.TextProperty, txtLikeBinding);
            // One tap recognizer is shared by the icon and the counter. Either one fires the same
            // handler, and the sender is the tapped control, whose Tag is testo.
            lblCounter.GestureRecognizers.Add(tgr);
            slLike.Children.Add(lblCounter);
        }

        /// <summary>
        /// Adds a comment view under each news card, using whichever container the current layout
        /// mode filled. It must follow CreaNotizie.
        /// </summary>
        public void CreaItemCommento()
        {
            // Creazione ItemList per latest news
            if (utilizzaScrollView)
            {
                CreaItemCommentoScrollView();

            }
            else
            {
                CreaItemCommentoListView();
            }
        }

        /// <summary>
        /// For each news card this takes the last comment in CommentiEntNotizie whose type is
        /// "news", that is not a reply, whose DataId equals the title cut to 40 characters, and
        /// whose source matches. If one exists it shows a comment list view. Otherwise, only when
        /// ModalitaVisualizzaCommentiNotizie is "always", it shows an empty comment box prefilled
        /// with the current user's name and avatar.
        /// </summary>
        public void CreaItemCommentoListView()
        {
            foreach (View v in _model.NotizieItemList)
            {
                // Poll views and labels are not CustomGrid and are skipped. Ad grids are
                // CustomGrid but have no Tag, so the null check skips them.
                if (v is CustomGrid)
                {
                    CustomGrid g = (CustomGrid)v;
                    if (g.Tag != null)
                    {
                        var notiziaEnt = (NotiziaEnt)g.Tag;
                        var title = "";
                        if ((notiziaEnt.Titolo ?? "").Length > 40)
                        {
                            title = notiziaEnt.Titolo.Substring(0, 40);
                        }
                        else
                        {
                            title = notiziaEnt.Titolo;
                        }
                        LikeEnt entCommento = App.NotizieModel.CommentiEntNotizie.Where(l => l.Tipo == "news" && l.IsReply == false && l.DataId == title && l.Fonte == notiziaEnt.Fonte).LastOrDefault();
                        ContentView cvCommento = null;
                        if (entCommento != null)
                        {
                            cvCommento = new NotizieCommentoListView();

                        }
                        else
                        {
                            if (Global.OtherOptionsEnt.ModalitaVisualizzaCommentiNotizie == "always")
                            {
                                cvCommento = new NotizieCommentoView();

                            }
                        }

                        if (cvCommento != null)
                        {
                            if (entCommento == null)
                            {
                                entCommento = new LikeEnt { IsReply = false, DataId = title, Fonte = notiziaEnt.Fonte, UserName = Impostazioni.UserName, Avatar = Impostazioni.AvatarLink };
                            }
                            cvCommento.BindingContext = entCommento;
                            cvCommento.VerticalOptions = LayoutOptions.End;

                            var grid = (Grid)g.Children.ElementAt(1);
                            RowDefinition rd = new RowDefinition();
                            rd.Height = GridLength.Auto;
                            grid.RowDefinitions.Add(rd);
                            // A card uses at most rows 0 to 5 (source, date, image, title,
                            // description, likes). Row 6 is therefore always below them, and
                            // unused auto rows take no height.
                            var index = 6;
                            grid.Children.Add(cvCommento, 0, index);
                        }
                    }
                }

            }
        }

        public void CreaItemCommentoScrollView()
        {

            // The loop casts every child of sl to CustomGrid, so it must run while sl holds only
            // cards and ad grids, before CreaItemSondaggiScrollView inserts its poll view and
            // label.
            foreach (CustomGrid g in sl.Children)
            {


                if (g.Tag != null)
                {
                    var notiziaEnt = (NotiziaEnt)g.Tag;
                    var title = "";
                    if ((notiziaEnt.Titolo ?? "").Length > 40)
                    {
                        title = notiziaEnt.Titolo.Substring(0, 40);
                    }
                    else
                    {
                        title = notiziaEnt.Titolo;
                    }

                    LikeEnt entCommento = App.NotizieModel.CommentiEntNotizie.Where(l => l.Tipo == "news" && l.IsReply == false && l.DataId == title && l.Fonte == notiziaEnt.Fonte).LastOrDefault();
                    ContentView cvCommento = null;
                    if (entCommento != null)
                    {
                        cvCommento = new NotizieCommentoListView();
                    }
                    else
                    {
                        if (Global.OtherOptionsEnt.ModalitaVisualizzaCommentiNotizie == "always")
                        {
                            cvCommento = new NotizieCommentoView();

                        }
                    }

                    if (cvCommento != null)
                    {
                        if (entCommento == null)
                        {
                            entCommento = new LikeEnt { IsReply = false, DataId = title, Fonte = notiziaEnt.Fonte, UserName = Impostazioni.UserName, Avatar = Impostazioni.AvatarLink };
                        }
                        cvCommento.BindingContext = entCommento;
                        cvCommento.VerticalOptions = LayoutOptions.End;

                        var grid = (Grid)g.Children.ElementAt(1);
                        RowDefinition rd = new RowDefinition();
                        rd.Height = GridLength.Auto;
                        grid.RowDefinitions.Add(rd);
                        var index = 6;
                        grid.Children.Add(cvCommento, 0, index);
                    }
                }

            }
        }

        /// <summary>
        /// A tapped real ad turns off the banners and stores tomorrow's date under
        /// "dataultimoadvideo". The current page then rechecks its banner, and the news list is
        /// reloaded if the news page is still the current one.
        /// </summary>
        private void Ad1_Clicked(object sender, EventArgs e)
        {
            App.NotizieModel.InserisciFakeBanner = false;
            App.ShowBanner = false;
            CrossSettings.Current.AddOrUpdateValue("dataultimoadvideo", DateTime.Now.AddDays(1));

            App.NotizieModel.InserisciFakeBanner = false;

            ((PageBase)App.ActualPage).CheckForBanner();

            if (Global.PaginaAttuale == Global.PagineAppEnum.Notizie)
            {
                _model.CaricaNotizie();
            }
        }

        /// <summary>
        /// Stores the click time, opens the news detail through Btn_Clicked (so the sender's Tag
        /// must be a NotiziaEnt), and sends an "AdBanner" log entry through the cloud service.
        /// </summary>
        private void Ad1_FakeClicked(object sender, EventArgs e)
        {
            App.NotizieModel.InserisciFakeBanner = false;

            CrossSettings.Current.AddOrUpdateValue("dataultimofakeclick", DateTime.Now);
            Btn_Clicked(sender, e);

            var log = new Log
            {
                AppVersion = App.CurrentAppVersion.ToString(),
                DataEvento = System.DateTime.Now,
                TipoLog = "AdBanner",
                NoteLog = "Banner Fake Completed"
            };
            App.CreateService.CloudService().InserisciLog(log);
        }

        /// <summary>
        /// The sender must be a MyBaseControl whose Tag is a NotiziaEnt; any other Tag type makes
        /// the cast throw. Every clickable card element built in CreaNotizie satisfies this.
        /// </summary>
        private void Btn_Clicked(object sender, EventArgs e)
        {
            //Otteniamo il nostro oggetto
            if (Global.VibrationService.CanVibrate)
            {
                Global.VibrationService.Vibrate();
            }
            NotiziaEnt v = (NotiziaEnt)((MyBaseControl)sender).Tag;
            _model.ApriDettaglioNotiziaCommand.Execute(v);
        }

        private void BtnLike_Clicked(object sender, EventArgs e)
        {
            //Otteniamo il nostro oggetto
            var mainCtrl = ((MyBaseControl)sender);
            if (Global.VibrationService.CanVibrate)
            {
                Global.VibrationService.Vibrate();
            }
            // The command receives the reaction Tag string ("type;date;source") and runs only if
            // CanExecute allows it.
            if (_model.AggiungiLikeCommand.CanExecute(""))
            {
                _model.AggiungiLikeCommand.Execute(mainCtrl.Tag);
            }
        }
        private void BtnCommenti_Clicked(object sender, EventArgs e)
        {
            var mainCtrl = ((MyBaseControl)sender);

            if (Global.VibrationService.CanVibrate)
            {
                Global.VibrationService.Vibrate();
            }

            // The Tag is split into type, ticks, source and the truncated title; the title is held
            // in username and sent as DataId, and the ticks are sent as Id. A title containing ';'
            // gives more than four parts, and only its text before the first ';' reaches DataId.
            var c = ((MyBaseControl)sender).Tag.ToString().Split(";".ToCharArray());
            var tipo = "";
            var data = "";
            var fonte = "";
            var username = "";
            var elementi = c;
            tipo = elementi.ElementAt(0).ToString();
            data = elementi.ElementAt(1).ToString();
            fonte = elementi.ElementAt(2).ToString();
            username = elementi.ElementAt(3).ToString();
            var args = new CommentiEventArgs
            {
                Tipo = "news",
                Fonte = fonte,
                DataId = username,
                Id = data.ToString()
            };


            if (App.MainModel.CommentiCommand.CanExecute(""))
            {
                App.MainModel.CommentiCommand.Execute(args);
            }
        }

        /// <summary>
        /// The Tag holds a source name, compared case-insensitively with NomeNews. Each matching
        /// source is loaded in turn and awaited before the next.
        /// </summary>
        private async void BtnFonte_Clicked(object sender, EventArgs e)
        {
            if (Global.VibrationService.CanVibrate)
            {
                Global.VibrationService.Vibrate();
            }
            var nomeNews = ((MyBaseControl)sender).Tag.ToString();

            foreach (NewsEnt ent in _model.FontiList)
            {
                if (ent.NomeNews.ToLower() == nomeNews.ToLower())
                {
                    // Non posso usare il command, perché 
                    // per qualche motivo non viene creato dalla funzione di binding
                    await _model.VisualizzaNotizie(ent);
                }
            }

        }

        /// <summary>
        /// The Tag must be a NewsEnt. Its notification setting is toggled first, then that source's
        /// news are reloaded.
        /// </summary>
        private async void BtnNotifica_Clicked(object sender, EventArgs e)
        {
            //Otteniamo il nostro oggetto
            if (Global.VibrationService.CanVibrate)
            {
                Global.VibrationService.Vibrate();
            }
            var v = (NewsEnt)((MyBaseControl)sender).Tag;
            _model.CambiaNotificaNotizieCommand.Execute(v);
            await _model.VisualizzaNotizie(v);

        }

        /// <summary>
        /// Any exception from ScrollTo is swallowed, so a source missing from lsvFonti leaves the
        /// list where it is.
        /// </summary>
        public void ScrollToFonte(NewsEnt fonte)
        {
            try
            {
                lsvFonti.ScrollTo(fonte, position: ScrollToPosition.Start, animated: true);
            }
            catch (Exception)
            {
                // do nothing
            }

        }


        #endregion Menu

        #region Sondaggi

        /// <summary>
        /// Inserts one poll into whichever container the current layout mode filled. It must follow
        /// CreaNotizie, which resets SondaggioEnt.
        /// </summary>
        public void CreaItemSondaggi()
        {
            // Creazione ItemList per sondaggi
            if (utilizzaScrollView)
            {
                CreaItemSondaggiScrollView();

            }
            else
            {
                CreaItemSondaggiListView();
            }
        }

        /// <summary>
        /// Polls must be enabled, and the list must hold at least sondaggioIndex items so that
        /// Insert at index 1 is valid. A list of exactly one item still works, because inserting at
        /// Count appends.
        /// </summary>
        public void CreaItemSondaggiListView()
        {
            if (!(App.SondaggiAbilitati))
            {
                return;
            }
            if (_model.NotizieItemList.Count() < sondaggioIndex || _model.SondaggiList.Count() == 0)
            {
                return;
            }

            // Picks the first poll whose "sondaggio_<Id>" setting is -1 or missing. For example,
            // with Ids 7 and 9 where only "sondaggio_7" is stored, poll 9 is chosen. If every poll
            // has a stored value, SondaggioEnt ends up null and nothing is inserted.
            for (int i = 0; i < _model.SondaggiList.Count; i++)
            {
                _model.SondaggioEnt = _model.SondaggiList.ElementAt(i);
                if (CrossSettings.Current.GetValueOrDefault("sondaggio_" + _model.SondaggioEnt.Id, -1) == -1)
                {
                    break;
                }
                else
                {
                    _model.SondaggioEnt = null;
                }
            }

            if (_model.SondaggioEnt == null)
            {
                return;
            }
            // The chosen poll is flagged DaNotizie and shared with the poll detail model, so the
            // detail page works on the same instance.
            _model.SondaggioEnt.DaNotizie = true;

            App.NotizieModel.SondaggioEnt = _model.SondaggioEnt;
            App.DettaglioSondaggiModel.SondaggioEnt = _model.SondaggioEnt;


            SondaggioItemView sondaggio = new SondaggioItemView();

            sondaggio.BindingContext = _model.SondaggioEnt;

            // The poll view goes to index 1 and the "see all polls" label right after it, at index
            // 2.
            _model.NotizieItemList.Insert(sondaggioIndex, sondaggio);

            // Aggiungo la label
            var labelSondaggi = new CustomLabel { Text = AppResources.vedituttiisondaggi, FontSize = (double)Application.Current.Resources["fontmedium"], Style = (Style)Application.Current.Resources["labelNotizie"], Margin = new Thickness(0, 0, 0, 10), HorizontalOptions = LayoutOptions.Center };

            labelSondaggi.Click += labelSondaggi_Clicked;
            _model.NotizieItemList.Insert(sondaggioIndex + 1, labelSondaggi);

        }

        /// <summary>
        /// Same selection as the list version, but the poll view is placed by utilizzaScrollView
        /// while the label is always inserted into sl.
        /// </summary>
        public void CreaItemSondaggiScrollView()
        {

            if (!(App.SondaggiAbilitati))
            {
                return;
            }
            if (sl.Children.Count() < sondaggioIndex || _model.SondaggiList.Count() == 0)
            {
                return;
            }

            for (int i = 0; i < _model.SondaggiList.Count; i++)
            {
                _model.SondaggioEnt = _model.SondaggiList.ElementAt(i);
                if (CrossSettings.Current.GetValueOrDefault("sondaggio_" + _model.SondaggioEnt.Id, -1) == -1)
                {
                    break;
                }
                else
                {
                    _model.SondaggioEnt = null;
                }
            }

            if (_model.SondaggioEnt == null)
            {
                return;
            }

            App.DettaglioSondaggiModel.SondaggioEnt = _model.SondaggioEnt;

            SondaggioItemView sondaggio = new SondaggioItemView();

            sondaggio.BindingContext = _model.SondaggioEnt;
            if (utilizzaScrollView)
            {
                sl.Children.Insert(sondaggioIndex, sondaggio);
            }
            else
            {
                _model.NotizieItemList.Insert(sondaggioIndex, sondaggio);
            }

            // Aggiungo la label
            var labelSondaggi = new CustomLabel { Text = AppResources.vedituttiisondaggi, FontSize = (double)Application.Current.Resources["fontmedium"], Style = (Style)Application.Current.Resources["labelNotizie"], Margin = new Thickness(0, 0, 0, 10), HorizontalOptions = LayoutOptions.Center };
            labelSondaggi.Click += labelSondaggi_Clicked;
            sl.Children.Insert(sondaggioIndex + 1, labelSondaggi);

        }

        /// <summary>
        /// Opens the full poll list through the main model's command.
        /// </summary>
        private void labelSondaggi_Clicked(object sender, EventArgs e)
        {
            App.MainModel.SondaggiCommand.Execute("");
        }

        /// <summary>
        /// Rebuilds the poll view at sondaggioIndex so the current state of SondaggioEnt shows
        /// after returning to the page. It needs at least sondaggioIndex + 1 items, meaning a poll
        /// was actually inserted.
        /// </summary>
        private void AggiornaItemSondaggi()
        {
            if (!(App.SondaggiAbilitati))
            {
                return;
            }
            if (utilizzaScrollView)
            {
                if (sl.Children.Count() == 0 || sl.Children.Count() < sondaggioIndex + 1)
                {
                    return;
                }

                SondaggioItemView sondaggio = new SondaggioItemView();

                sondaggio.BindingContext = _model.SondaggioEnt;

                // Removing and then inserting at the same index replaces the old poll view in
                // place without shifting the cards around it.
                sl.Children.RemoveAt(sondaggioIndex);

                sl.Children.Insert(sondaggioIndex, sondaggio);
            }
            else
            {
                if (_model.NotizieItemList.Count() == 0 || _model.NotizieItemList.Count() < sondaggioIndex + 1)
                {
                    return;
                }

                CreaItemSondaggiScrollView();
                SondaggioItemView sondaggio = new SondaggioItemView();

                sondaggio.BindingContext = _model.SondaggioEnt;

                _model.NotizieItemList.RemoveAt(sondaggioIndex);

                _model.NotizieItemList.Insert(sondaggioIndex, sondaggio);
            }

        }

        #endregion Sondaggi

        #region Swipe
        /// <summary>
        /// A left swipe on a card moves to the next news source, with a vibration when the device
        /// supports it.
        /// </summary>
        void ISwipeCallBack.onLeftSwipe(View view)
        {
            if (Global.VibrationService.CanVibrate)
            {
                Global.VibrationService.Vibrate();
            }
            _model.ProssimaFonte();

        }

        /// <summary>
        /// A right swipe moves to the previous source, mirroring onLeftSwipe.
        /// </summary>
        void ISwipeCallBack.onRightSwipe(View view)
        {
            if (Global.VibrationService.CanVibrate)
            {
                Global.VibrationService.Vibrate();
            }
            _model.PrecedenteFonte();

        }

        /// <summary>
        /// Vertical swipes and swipes without direction are ignored, so vertical scrolling is left
        /// to the list.
        /// </summary>
        void ISwipeCallBack.onTopSwipe(View view)
        {

        }

        void ISwipeCallBack.onBottomSwipe(View view)
        {

        }

        void ISwipeCallBack.onNothingSwiped(View view)
        {

        }


        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            ControllaVibrazione();
        }

        /// <summary>
        /// The arrow buttons do the same as right and left swipes, without vibration.
        /// </summary>
        private void backFonteNews_Click(object sender, EventArgs e)
        {
            _model.PrecedenteFonte();
        }

        private void forwardFonteNews_Click(object sender, EventArgs e)
        {
            _model.ProssimaFonte();
        }

        #endregion

        /// <summary>
        /// Returns to the top, shows the source bar again and resets the scroll anchor used by
        /// lsvNotizie_Scrolled, so hiding starts over from zero.
        /// </summary>
        private async void btnScrollUpNotizie_Clicked(object sender, EventArgs e)
        {
            if (utilizzaScrollView)
            {
                await scrNotizie.ScrollToAsync(0, 0, true);
            }
            else
            {

                lsvNotizie.ScrollTo(0, -1, ScrollToPosition.MakeVisible, true);
            }

            _model.VisualizzaFontiNotizie = true;
            lastScrollIndex = 0;

        }

        /// <summary>
        /// In scroll-view mode the scroll-up button is visible whenever the offset is past the top.
        /// </summary>
        private void scrNotizie_Scrolled(object sender, ScrolledEventArgs e)
        {
            _model.ScrollUpIsVisible = e.ScrollY > 0;
        }

        /// <summary>
        /// In "removematch" mode the source bar hides once the list has scrolled more than the
        /// match header height plus 5 beyond the anchor, and the anchor then moves. For example,
        /// with a 100-high header and anchor 0, offset 110 hides the bar and sets the anchor to
        /// 110. Scrolling back to offset 0 with the first item visible is below 110 - 105 = 5, so
        /// the anchor returns to 0.
        /// </summary>
        private void lsvNotizie_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // The header height is captured only while the stored value is still zero, so the
            // first reading is kept afterwards.
            if (grdMatchSquadraHeight == 0)
                grdMatchSquadraHeight = grdMatchSquadra.Height;

            if (Global.OtherOptionsEnt.ScrollNotizie == "removematch")
            {
                if (e.VerticalOffset > lastScrollIndex + (grdMatchSquadra.Height + 5))
                {
                    _model.VisualizzaFontiNotizie = false;

                    lastScrollIndex = e.VerticalOffset;
                }
                else
                    if (e.VerticalOffset < lastScrollIndex - (grdMatchSquadra.Height + 5) && e.FirstVisibleItemIndex == 0)
                {

                    lastScrollIndex = e.VerticalOffset;

                }
            }

            // In list mode the scroll-up button depends on the first visible item rather than on
            // the pixel offset.
            _model.ScrollUpIsVisible = e.FirstVisibleItemIndex > 0;
        }
        double grdMatchSquadraHeight = 0;
        /// <summary>
        /// Offset at which the source bar was last hidden or re-anchored;
        /// btnScrollUpNotizie_Clicked resets it to zero.
        /// </summary>
        double lastScrollIndex = 0;

        /// <summary>
        /// Large mode hides the match header and status bar to give the list more room. Small mode
        /// and every Appearing restore them.
        /// </summary>
        private void btnLargeNotizie_Clicked(object sender, EventArgs e)
        {
            grdMatchSquadra.IsVisible = false;
            StatusBar.IsVisible = false;
        }

        private void btnSmallNotizie_Clicked(object sender, EventArgs e)
        {
            grdMatchSquadra.IsVisible = true;
            StatusBar.IsVisible = true;
        }
        #endregion Methods
    }
}
