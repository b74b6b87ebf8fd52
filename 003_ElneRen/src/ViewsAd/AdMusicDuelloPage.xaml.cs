/*
 * Page that sends the user to a store link; a click opens the store URI from App.HomeAd, saves a
 * date two days ahead, turns banners off, reloads the news on the news page, and logs the click to
 * the cloud service. If the page then disappears, a four-second thank-you flyout appears.
 */
using System;
using Plugin.Settings;
using ElneRen.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.ViewsAd
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdMusicDuelloPage : PageBase
    {
        private bool rimuoviBanner;
        /// <summary>
        /// An empty value makes the button do nothing.
        /// </summary>
        private string storeId = "";

        public AdMusicDuelloPage()
        {
            InitializeComponent();
		    BindingContext = this;
            App.ConsentiNavigationBack = true;
            storeId = App.HomeAd.StoreId;

            Disappearing += AdMusicDuelloPage_Disappearing;
            rimuoviBanner = false;
        }

        public bool AdHomeGiftIsVisible => !App.UltimaVersioneApp;

        private void AdMusicDuelloPage_Disappearing(object sender, EventArgs e)
        {
            // Only Button_Clicked sets this flag, so the flyout appears only after a click.
            if (rimuoviBanner)
            {
                App.NotizieModel.TestoFlyout = ElneRen.Resx.AppResources.adhome_md_thx;
                App.NotizieModel.ShowFlyout(new TimeSpan(0,0,0,4,0));
            }
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            if (storeId != "")
            {
                Device.OpenUri(new Uri(storeId));
                // A click at noon on the 10th stores noon on the 12th.
                CrossSettings.Current.AddOrUpdateValue("dataultimoadvideo", DateTime.Now.AddDays(2));
                App.ShowBanner = false;
                App.NotizieModel.InserisciFakeBanner = false;
                ((PageBase)App.ActualPage).CheckForBanner();

                // This runs after the banner flags are cleared, so the news load sees banners as
                // off.
                if (Common.Global.PaginaAttuale == Common.Global.PagineAppEnum.Notizie)
                {
                    await App.NotizieModel.CaricaNotizie();
                }

                this.rimuoviBanner = true;

                Entities.Log log = new Entities.Log
                {
                    AppVersion = App.CurrentAppVersion.ToString(),
                    DataEvento = DateTime.Now,
                    TipoLog = "AdVideo",
                    NoteLog = "Click Ad Home Music Duello"
                };

                // The returned value is not awaited or checked.
                App.CreateService.CloudService().InserisciLog(log);
            }
        }
    }
}
