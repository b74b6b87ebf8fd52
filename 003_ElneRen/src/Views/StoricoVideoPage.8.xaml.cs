/*
 * Builds a match-history page whose list rows show a match's date, series, teams, score and video
 * count, and opens a stats flyout when a row or its icon is tapped. The constructor picks a
 * background image from the HD colour setting, and OnAppearing then replaces it with the theme
 * background every time the page shows. CreaTemplatePartita builds each row in code and looks up
 * its styles with TrovaRisorsa, which checks page resources before application resources. Both the
 * row grid and its icon send taps to btnMostraPartite_Click, which reads the tapped row's bound
 * item and pushes the flyout modally.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FFImageLoading;
using FFImageLoading.Forms;
using ElneRen.Common;
using ElneRen.UserControl;
using ElneRen.ViewModel;
using PassioneCalcio.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoricoVideoPage : PageBase
    {
        private IEnumerable<MyMatch_Dto> lstPartiteOrig;
        private int lastIndex = 0;

        public StoricoVideoPage() 
        {
            // Must run first: imgBkMain and the page resources only exist after
            // InitializeComponent, so setting the source earlier would fail.
            InitializeComponent();
            Title = "PassioneCalcio - Storico Video";
            // Only the exact strings "Black" and "White" change the image; any other value, null
            // included, keeps the source InitializeComponent set.
            if (Settings.SfondoColoreHD == "Black")
            {
                imgBkMain.Source = ImageSource.FromResource("ElneRen.SharedCalcio.Base.Assets.BKHomeBlackHD.jpg", typeof(StoricoVideoPage).GetTypeInfo().Assembly);
            }
            else if (Settings.SfondoColoreHD == "White")
            {
                imgBkMain.Source = ImageSource.FromResource("ElneRen.SharedCalcio.Base.Assets.WhiteBackgroundHD.jpg", typeof(StoricoVideoPage).GetTypeInfo().Assembly);
            }
        }

        protected override void OnAppearing()
        {
            AmbVisibilitaCampioneCombo();

            // Runs on every appearance, so the theme background from Settings always wins over the
            // HD image the constructor chose.
            imgBkMain.Source = Settings.SfondoTema;
        }

        // Modello della riga della lista partite (data, serie, squadre, risultato, numero di video)
        private DataTemplate CreaTemplatePartita()
        {
            // The factory runs once per cell the list creates, so each row gets its own controls,
            // triggers and Click subscriptions.
            return new DataTemplate(() =>
            {
                var griglia = new CustomGrid
                {
                    Padding = new Thickness(0),
                    Margin = new Thickness(5, 10),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center
                };
                // Tag gets the whole row item, but the click handler reads BindingContext, which
                // the cell passes down to the grid.
                griglia.SetBinding(CustomGrid.TagProperty, new Binding("."));
                griglia.Click += btnMostraPartite_Click;
                // Column 0 stretches and holds the text rows; column 1 sizes to the video icon.
                // Rows 0–2 hold text and row 3 holds the separator.
                griglia.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                griglia.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                griglia.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                griglia.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                griglia.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                griglia.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // Riga 0: data e serie
                var stackIntestazione = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(stackIntestazione, 0);

                var lblData = new Label();
                lblData.SetBinding(Label.TextProperty, "DataMatch");
                // A dynamic resource re-applies if the style resource is replaced later, while
                // styles fetched through TrovaRisorsa are fixed when the cell is built.
                lblData.SetDynamicResource(VisualElement.StyleProperty, "labelStoricoVideoBold");
                stackIntestazione.Children.Add(lblData);

                var lblTrattino = new Label { Text = "-", Margin = new Thickness(5, 0) };
                lblTrattino.SetDynamicResource(VisualElement.StyleProperty, "labelStoricoVideoBold");
                stackIntestazione.Children.Add(lblTrattino);

                var lblSerie = new Label();
                lblSerie.SetBinding(Label.TextProperty, "Serie");
                lblSerie.SetDynamicResource(VisualElement.StyleProperty, "labelStoricoVideoBold");
                stackIntestazione.Children.Add(lblSerie);

                griglia.Children.Add(stackIntestazione);

                // Riga 1: squadre e risultato
                var grigliaRisultato = new Grid();
                Grid.SetRow(grigliaRisultato, 1);
                // Seven columns: the outer star columns 0 and 6 stay empty and split the spare
                // width, centring the five auto columns. For example, "Home 2 : 1 Away" fills
                // columns 1 to 5.
                grigliaRisultato.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grigliaRisultato.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grigliaRisultato.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grigliaRisultato.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grigliaRisultato.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grigliaRisultato.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grigliaRisultato.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var lblCasa = new Label
                {
                    Margin = new Thickness(5, 0),
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.End,
                    Style = (Style)TrovaRisorsa("labelStoricoVideo")
                };
                Grid.SetColumn(lblCasa, 1);
                lblCasa.SetBinding(Label.TextProperty, "HomeTeam");
                grigliaRisultato.Children.Add(lblCasa);

                // If TrovaRisorsa finds no resource it returns null, the cast gives a null Style,
                // and the label keeps its default look.
                var lblGolCasa = new Label { Style = (Style)TrovaRisorsa("labelStoricoVideo") };
                Grid.SetColumn(lblGolCasa, 2);
                lblGolCasa.SetBinding(Label.TextProperty, "HomeGoal");
                grigliaRisultato.Children.Add(lblGolCasa);

                var lblSeparatore = new Label
                {
                    Margin = new Thickness(0),
                    Style = (Style)TrovaRisorsa("labelStoricoVideo"),
                    Text = ":"
                };
                Grid.SetColumn(lblSeparatore, 3);
                grigliaRisultato.Children.Add(lblSeparatore);

                var lblGolOspite = new Label { Style = (Style)TrovaRisorsa("labelStoricoVideo") };
                Grid.SetColumn(lblGolOspite, 4);
                lblGolOspite.SetBinding(Label.TextProperty, "AwayGoal");
                grigliaRisultato.Children.Add(lblGolOspite);

                var lblOspite = new Label
                {
                    Margin = new Thickness(5, 0),
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)TrovaRisorsa("labelStoricoVideo")
                };
                Grid.SetColumn(lblOspite, 5);
                lblOspite.SetBinding(Label.TextProperty, "AwayTeam");
                grigliaRisultato.Children.Add(lblOspite);

                griglia.Children.Add(grigliaRisultato);

                // Riga 2: numero di video
                var grigliaVideo = new Grid();
                Grid.SetRow(grigliaVideo, 2);
                // Same centring idea: two star columns around the caption and the count, so
                // "numero di video: 3" sits in the middle of the row.
                grigliaVideo.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grigliaVideo.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grigliaVideo.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grigliaVideo.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var lblNumeroVideoTitolo = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.End,
                    Style = (Style)TrovaRisorsa("labelListView")
                };
                Grid.SetColumn(lblNumeroVideoTitolo, 1);
                // The translation is resolved once, as a plain string, when the cell is built; it
                // is not bound to a language change.
                lblNumeroVideoTitolo.Text = (string)((IMarkupExtension)new TranslateExtension { Text = "numerodivideo" }).ProvideValue(null);
                grigliaVideo.Children.Add(lblNumeroVideoTitolo);

                var lblNumeroVideo = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Style = (Style)TrovaRisorsa("labelStoricoVideo")
                };
                Grid.SetColumn(lblNumeroVideo, 2);
                lblNumeroVideo.SetBinding(Label.TextProperty, "NumeroDiVideo");
                grigliaVideo.Children.Add(lblNumeroVideo);

                griglia.Children.Add(grigliaVideo);

                // Icona video, bianca o nera in base al tema
                var imgVideo = new CustomImage
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    HeightRequest = 32,
                    WidthRequest = 32,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // Spans rows 0–2 in column 1, so the 32-pixel icon plus its 10-pixel left margin
                // sets that auto column to about 42 wide, beside all three text rows.
                Grid.SetRowSpan(imgVideo, 3);
                Grid.SetColumn(imgVideo, 1);
                imgVideo.SetBinding(CustomImage.TagProperty, new Binding("."));
                imgVideo.Click += btnMostraPartite_Click;

                // This binding's source is the StoricoViewModel resource, not the row item. A
                // value of "0" shows the white icon and "1" the black one. Any other value fires
                // neither trigger, and the icon gets no source from them.
                var triggerBianco = new DataTrigger(typeof(CustomImage))
                {
                    Binding = new Binding("SfondoTema", source: TrovaRisorsa("StoricoViewModel")),
                    Value = "0"
                };
                triggerBianco.Setters.Add(new Setter
                {
                    Property = CachedImage.SourceProperty,
                    Value = ImageSource.FromFile("ic_video_library_white_48dp.png")
                });
                imgVideo.Triggers.Add(triggerBianco);

                var triggerNero = new DataTrigger(typeof(CustomImage))
                {
                    Binding = new Binding("SfondoTema", source: TrovaRisorsa("StoricoViewModel")),
                    Value = "1"
                };
                triggerNero.Setters.Add(new Setter
                {
                    Property = CachedImage.SourceProperty,
                    Value = ImageSource.FromFile("ic_video_library_black_48dp.png")
                });
                imgVideo.Triggers.Add(triggerNero);

                griglia.Children.Add(imgVideo);

                // Riga 3: separatore
                var separatore = new BoxView { Margin = new Thickness(0, 5) };
                // Row 3 spans both columns, so the line runs under the text and the icon.
                Grid.SetRow(separatore, 3);
                Grid.SetColumnSpan(separatore, 2);
                separatore.SetDynamicResource(VisualElement.StyleProperty, "styleSeparator");
                griglia.Children.Add(separatore);

                return new ViewCell { View = griglia };
            });
        }

        /// <summary>
        /// Looks in the page's own resources first, then in the application resources. It returns
        /// null when the key is in neither, or when either dictionary or Application.Current is
        /// null.
        /// </summary>
        private object TrovaRisorsa(string chiave)
        {
            object valore;
            if (Resources != null && Resources.TryGetValue(chiave, out valore))
                return valore;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(chiave, out valore))
                return valore;
            return null;
        }

        void btnMostraPartite_Click(object sender, EventArgs e)
        {
            try
            {
                // Works for both senders, CustomGrid and CustomImage, since both are bindable and
                // receive the row item as their BindingContext.
                var button = (BindableObject)sender;
                // A null context skips navigation. A context that is not a myMatchStats_Dto
                // throws, and the catch below reports it.
                var buttonTag = (myMatchStats_Dto)button.BindingContext;

                if (buttonTag != null)
                {
                    var stats_page = new MatchStats_FlyOut(buttonTag);

                    // The modal stack is cleared before the new flyout is pushed, in that order.
                    App.Navigation.ModalStack.Clear();
                    // The returned task is not awaited, so the handler returns as soon as the push
                    // has started.
                    App.Navigation.PushModalAsync(stats_page);
                }
            }
            catch (Exception ex)
            {
                string msgerr = ex.Message;
                // Appends the inner exception's message when there is one, e.g. "Outer Detail:
                // Inner", so the dialog shows the underlying cause.
                if (ex != null && ex.InnerException != null)
                    msgerr += " Detail: " + ex.InnerException.Message;

                IoC.MessageBox.ShowError(msgerr, "Error");
                // The log gets the full exception text, including its stack trace, while the
                // dialog shows only the messages.
                Log.Diagnostic("btnMostraPartite Error: " + ex);
            }
        }
    }
}
