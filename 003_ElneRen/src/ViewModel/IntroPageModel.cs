/*
 * Supplies the intro page with news. CaricaDati waits for global initialisation, has the shared
 * news model load the intro items, then announces that NotizieList changed; NotizieList just reads
 * that shared model's list. CreaNotizie builds a tree of Xamarin.Forms views in code from a list
 * of items. On the main thread it wraps that tree in a ContentView, stores it in the field behind
 * NotizieView, and raises that property's change so bound views pick up the new content. Each
 * item's block and its labels carry the item's link in ClassId.
 */
using ElneRen.Entities;
using GalaSoft.MvvmLight.Command;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using ElneRen.Services;
using ElneRen.Common;

namespace ElneRen.ViewModel
{
    public class IntroPageModel : ModelBase
    {
        /// <summary>
        /// Replaced only inside CreaNotizie, on the main thread; it stays null until the first
        /// CreaNotizie run has finished.
        /// </summary>
        private Xamarin.Forms.ContentView _notizieView;

        /// <summary>
        /// The page binds to this to show the most recently built news block.
        /// </summary>
        public Xamarin.Forms.View NotizieView { get { return _notizieView; }
            set { RaisePropertyChanged("NotizieView"); } }

        /// <summary>
        /// Order matters: loading waits for Global to finish initialising, and the NotizieList
        /// notification comes only after loading completes, so bindings re-read the filled list.
        /// </summary>
        public async Task CaricaDati()
        {
            await Global.AttendiInizizializzazione();

            await App.NotizieModel.LeggiNotiziePerIntro();

            RaisePropertyChanged("NotizieList");
        }

        /// <summary>
        /// Builds one vertical block per news item: source in brackets, publication date and time,
        /// title, description, and an image only when the item has an image link. An empty list
        /// gives an empty layout.
        /// </summary>
        public void CreaNotizie(List<NotiziaEnt> notizieList)
        {
            Xamarin.Forms.StackLayout sl = new Xamarin.Forms.StackLayout();
            Xamarin.Forms.Label lbl;
            Xamarin.Forms.Label lbl1;
            Xamarin.Forms.Label lbl2;
            Xamarin.Forms.Image img = null;
            Xamarin.Forms.ScrollView scr = new Xamarin.Forms.ScrollView() { Orientation = Xamarin.Forms.ScrollOrientation.Vertical };

            int numberOfViews = 0;

            foreach (NotiziaEnt notizia in notizieList)
            {
                numberOfViews++;

                // One recogniser per item is shared by all of that item's labels and its image, so
                // a tap anywhere in the block reaches the same handler.
                Xamarin.Forms.TapGestureRecognizer tgr = new Xamarin.Forms.TapGestureRecognizer();
                tgr.Tapped += Btn_Clicked; // subscribe to the Tapped event  

                var classS = new Xamarin.Forms.StackLayout();
                // ClassId holds the item's link, so the block and each label inside it carry the
                // link of the item they belong to.
                classS = new Xamarin.Forms.StackLayout()
                {
                    ClassId = notizia.Link,
                    HorizontalOptions = Xamarin.Forms.LayoutOptions.Start,
                    Orientation = Xamarin.Forms.StackOrientation.Vertical,
                    Padding = new Xamarin.Forms.Thickness(10, 0, 10, 15)
                };

                lbl = new Xamarin.Forms.Label()
                {
                    ClassId = notizia.Link,
                    Text = "[" + notizia.Fonte + "]",
                    FontSize = 14,
                    Style = (Xamarin.Forms.Style)(Xamarin.Forms.Application.Current.Resources["labelNotizie"])
                };
                lbl.GestureRecognizers.Add(tgr);
                classS.Children.Add(lbl);

                lbl=new Xamarin.Forms.Label()
                {
                    ClassId = notizia.Link,
                    Text = notizia.DataPubblicazione + " " + notizia.OraPubblicazione,
                    Style = (Xamarin.Forms.Style)(Xamarin.Forms.Application.Current.Resources["labelNotizie"])
                };
                lbl.GestureRecognizers.Add(tgr);
                classS.Children.Add(lbl);

                lbl1=new Xamarin.Forms.Label()
                {
                    ClassId = notizia.Link,
                    Text = notizia.Titolo,
                    FontSize = 20,
                    Style = (Xamarin.Forms.Style)(Xamarin.Forms.Application.Current.Resources["labelNotizie"])
                };
                lbl1.GestureRecognizers.Add(tgr);
                classS.Children.Add(lbl1);

                // Three rows: the first two size to their content and the last takes the remaining
                // space. Only the last row receives a child, so the first two have nothing to size
                // to.
                Xamarin.Forms.Grid gr = new Xamarin.Forms.Grid() { RowDefinitions = new Xamarin.Forms.RowDefinitionCollection() };
                Xamarin.Forms.RowDefinition row0 = new Xamarin.Forms.RowDefinition();
                Xamarin.Forms.RowDefinition row123 = new Xamarin.Forms.RowDefinition();
                Xamarin.Forms.RowDefinition row4 = new Xamarin.Forms.RowDefinition();
                row0.Height = Xamarin.Forms.GridLength.Auto;
                gr.RowDefinitions.Add(row0);
                row123.Height = Xamarin.Forms.GridLength.Auto;
                gr.RowDefinitions.Add(row123);
                row4.Height = Xamarin.Forms.GridLength.Star;
                gr.RowDefinitions.Add(row4);

                lbl2=new Xamarin.Forms.Label()
                {
                    ClassId = notizia.Link,
                    Text = notizia.Descrizione,
                    Style = (Xamarin.Forms.Style)(Xamarin.Forms.Application.Current.Resources["labelNotizie"]),
                    FontAttributes = Xamarin.Forms.FontAttributes.None
                };
                lbl2.GestureRecognizers.Add(tgr);
                // The arguments are column 0 and row 2, which places the description in the
                // star-sized third row.
                gr.Children.Add(lbl2, 0, 2);
                classS.Children.Add(gr);
                // The image is added only when the link is neither null nor empty. A string of
                // spaces still passes this test and creates an image.
                if (notizia.ImageLink != null && notizia.ImageLink != "")
                {
                    // Assigning the string converts it implicitly to an ImageSource.
                    img = new Xamarin.Forms.Image()
                    {
                        HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
                        Source = notizia.ImageLink
                    };
                    img.GestureRecognizers.Add(tgr);
                    // These minimums only come into play when the layout has to shrink the image
                    // below its requested size.
                    img.MinimumHeightRequest = 120;
                    img.MinimumWidthRequest = 180;
                    classS.Children.Add(img);

                }

                sl.Children.Add(classS);
            }

            // The views above are built on the calling thread. Only publishing the new content and
            // raising the change notification are posted to the main thread, where UI updates must
            // happen.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                scr.Content = sl;
                _notizieView = new Xamarin.Forms.ContentView();
                _notizieView.Content = sl;
                RaisePropertyChanged("NotizieView");
            });
        }

        private void Btn_Clicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Read-only pass-through to the shared news model, refreshed by the notification raised in
        /// CaricaDati.
        /// </summary>
        public List<NotiziaEnt> NotizieList
        {
            get { return App.NotizieModel.NotizieList; }
        }
    }
}
