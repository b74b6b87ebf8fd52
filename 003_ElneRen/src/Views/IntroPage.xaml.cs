/*
 * Binds the page to the intro model held by App and, each time the page appears, awaits that
 * model's data load. Two helpers build news layouts in code. One stacks two vertical scroll areas
 * of fixed height with a grey frame between them, each wrapping a two-row grid whose second row
 * holds one of the news stacks. The other turns a list of news entries into a vertical stack of
 * blocks, storing each entry's link in the ClassId of the block and its labels and attaching one
 * tap recognizer per entry.
 */
using Plugin.DeviceOrientation;
using ElneRen.Entities;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElneRen.ViewModel;
using ElneRen.UserControl;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntroPage : PageBase
    {
        IntroPageModel model;
        ContentView _notizieView = new ContentView();

        ScrollView scrollIntro, scrollIntro2;

        StackLayout slIntro, slNotizie = new StackLayout(), slNotizie2 = new StackLayout(), slNotizie3 = new StackLayout();

        public IntroPage()
        {
            InitializeComponent();

            // The model is taken from App rather than created here, so the page reuses whatever
            // instance App holds.
            model = App.IntroPageModel;

            // The handler is subscribed before BindingContext is assigned, so the assignment on
            // the next line already raises the event.
            this.BindingContextChanged += IntroPage_BindingContextChanged;

            this.BindingContext = model;

            this.Appearing += IntroPage_Appearing;

        }

        void IntroPage_BindingContextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This runs on every appearance, so the data is loaded again whenever the page comes back
        /// into view, not only on first display.
        /// </summary>
        async void IntroPage_Appearing(object sender, EventArgs e)
        {
            await model.CaricaDati();
        }

        void CreaPagina()
        {
            // Row 0 sizes to its content and row 1 takes the remaining space; the news stack goes
            // into row 1 and row 0 stays empty.
            Grid grid1 = new Grid()
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Star},

                }
            };

            // The arguments are column 0 and row 1.
            grid1.Children.Add(slNotizie, 0, 1);

            #region

            slIntro = new StackLayout() { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };


            // The fixed height of 350 keeps the area at that size, and longer content scrolls
            // inside it.
            scrollIntro = new ScrollView()
            {
                Orientation = ScrollOrientation.Vertical,
                HeightRequest = 350,
                Content = grid1

            };

            slIntro.Children.Add(scrollIntro);


            // A grey frame of height 100 separates the two scroll areas.
            var linea = new Frame() {HeightRequest = 100, BackgroundColor = Color.Gray };
            slIntro.Children.Add(linea);


            Grid grid2 = new Grid()
            {
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = GridLength.Star},

                }
            };

            grid2.Children.Add(slNotizie2, 0, 1);

            scrollIntro2 = new ScrollView()
            {
                Orientation = ScrollOrientation.Vertical,
                HeightRequest = 350,
                Content = grid2
            };

            slIntro.Children.Add(scrollIntro2);

            #endregion

        }

        /// <summary>
        /// Each entry yields a block with a "[source]" label, a date and time label, and a
        /// horizontal row holding an optional image and the title. An empty list returns an empty
        /// StackLayout, and a null list throws when the foreach starts.
        /// </summary>
        public StackLayout CreaNotizieView(List<NotiziaEnt> notizieList)
        {
            StackLayout notizie = new StackLayout();
            ScrollView notizieScroll = new ScrollView();
            notizieScroll.Orientation = ScrollOrientation.Vertical;

            Label labelTitolo, labelDataPub, labelFonte;
            Image image = null;
            int cnt = 0;

            foreach (NotiziaEnt stEnt in notizieList)
            {
                cnt++;

                // One recognizer per entry is shared by that entry's source label, date label,
                // image and title.
                var notiziaTouch = new TapGestureRecognizer();

                StackLayout notiziaStack = new StackLayout();
                notiziaStack = new StackLayout() { ClassId = stEnt.Link, HorizontalOptions = LayoutOptions.Start, Orientation = StackOrientation.Vertical, Padding = new Thickness(10, 0, 10, 15) };


                // The style is read from the application resources by key, and the indexer throws
                // if "labelNotizie" is missing. A source "X" is shown as "[X]".
                labelFonte = new Label() { ClassId = stEnt.Link, Text = "[" + stEnt.Fonte + "]", FontSize = 14, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelNotizie"] };
                labelFonte.GestureRecognizers.Add(notiziaTouch);
                notiziaStack.Children.Add(labelFonte);

                Grid noziaGrid = new Grid()
                {
                    RowDefinitions =
                        {
                            new RowDefinition {Height = GridLength.Auto},
                            new RowDefinition {Height = GridLength.Auto},
                            new RowDefinition {Height = GridLength.Star},

                        }
                };
                // Date and time are joined with a single space.
                labelDataPub = new Label() { ClassId = stEnt.Link, Text = stEnt.DataPubblicazione + " " + stEnt.OraPubblicazione, Style = (Style)Xamarin.Forms.Application.Current.Resources["labelNotizie"] };
                labelDataPub.GestureRecognizers.Add(notiziaTouch);
                notiziaStack.Children.Add(labelDataPub);

                var imgTitoloStack = new StackLayout() { Orientation = StackOrientation.Horizontal };

                // The image is added only for a non-null, non-empty link; otherwise the title
                // fills the row alone.
                if (stEnt.ImageLink != null && stEnt.ImageLink != "")
                {
                    image = new Image();
                    image.HorizontalOptions = LayoutOptions.Center;
                    image.Source = stEnt.ImageLink;
                    image.GestureRecognizers.Add(notiziaTouch);
                    // The thumbnail is requested at 80 by 60.
                    image.HeightRequest = 60;
                    image.WidthRequest = 80;
                    imgTitoloStack.Children.Add(image);
                }

                // Word wrap lets a long title break across lines beside the image.
                labelTitolo = new Label() { ClassId = stEnt.Link, Text = stEnt.Titolo, FontSize = 14, LineBreakMode = LineBreakMode.WordWrap };
                labelTitolo.GestureRecognizers.Add(notiziaTouch);
                imgTitoloStack.Children.Add(labelTitolo);

                notiziaStack.Children.Add(imgTitoloStack);

                notizie.Children.Add(notiziaStack);
            }

            return notizie;
        }



    }
}
