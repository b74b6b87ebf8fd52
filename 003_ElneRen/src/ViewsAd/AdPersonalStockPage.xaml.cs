/*
 * Ad page whose button, when a store id is set, opens that id as a URI, hides the banner for two
 * days, refreshes the news list if the news page is current, and logs the click to the cloud
 * service. The click also sets a flag that the Disappearing handler reads to show a thank-you
 * flyout.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Views;

namespace ElneRen.ViewsAd
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AdPerosnalStockPage : PageBase
    {

        /// <summary>
        /// Set only after a click with a non-empty store id; read when the page disappears.
        /// </summary>
        bool rimuoviBanner;
        private string storeId = "";

        public AdPerosnalStockPage()
        {
            InitializeComponent();
            BindingContext = this;

            App.ConsentiNavigationBack = true;

            // An empty store id makes the button do nothing.
            storeId = App.HomeAd.StoreId;

            Disappearing += AdMusicDuelloPage_Disappearing;

            rimuoviBanner = false;
        }

        public bool AdHomeGiftIsVisible
        {
            get
            {
                return !App.UltimaVersioneApp;
            }
        }


        private void AdMusicDuelloPage_Disappearing(object sender, EventArgs e)
        {

            if (rimuoviBanner)
            {
                App.NotizieModel.TestoFlyout = Resx.AppResources.adhome_md_thx;
                // Four seconds: the TimeSpan arguments are days, hours, minutes, seconds.
                App.NotizieModel.ShowFlyout(new TimeSpan(0, 0, 0, 4));
            }
        }



        private async void Button_Clicked(object sender, EventArgs e)
        {

            if (storeId != "")
            {
                // The Uri constructor needs storeId to be an absolute URI.
                Device.OpenUri(new Uri(storeId));

                // Il banner non lo visualizzo più per 2 giorni
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("dataultimoadvideo", DateTime.Now.AddDays(2));

                // Both flags are cleared before CheckForBanner so the current page re-evaluates
                // its banner with them off.
                App.ShowBanner = false;
                App.NotizieModel.InserisciFakeBanner = false;
                ((PageBase)App.ActualPage).CheckForBanner();


                // Only the news page reloads, so its list is rebuilt after InserisciFakeBanner is
                // cleared.
                if (Global.PaginaAttuale == Global.PagineAppEnum.Notizie)
                {
                    await App.NotizieModel.CaricaNotizie();
                }

                rimuoviBanner = true;

                // Salvo anche il log:
                Log nuovoLogAd = new Log();
                nuovoLogAd.AppVersion = App.CurrentAppVersion.ToString();
                nuovoLogAd.DataEvento = DateTime.Now;
                nuovoLogAd.TipoLog = "AdVideo";
                nuovoLogAd.NoteLog = "Click Ad Home Music Duello";

                App.CreateService.CloudService().InserisciLog(nuovoLogAd);
            }
        }


    }
}
