/*
 * Shows a news item from the shared App.NotizieModel and drives the model's BusyRunning flag from
 * the WebView. Navigating sets BusyRunning and Navigated clears it. A timer created in the
 * constructor also clears it on Tick, as a fallback when Navigated does not arrive. The timer is
 * stopped and dropped on the first Navigated or on Disappearing.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Services;
using ElneRen.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DettaglioNotiziaPage : PageBase
    {
        private NotizieModel _model;
        private ITimerService timerNotizia;
        public DettaglioNotiziaPage()
        {
            InitializeComponent();
            _model = App.NotizieModel;
            this.BindingContext = _model;
            _model.DettaglioView = this;
            //V11117 Let's allow navigation back
            App.ConsentiNavigationBack = true;
            NavigationPage.SetHasBackButton(this, true);
            if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion)
            {
                if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                    ad1 = new CustomAdGMSView();
                else
                    ad1 = new CustomAdHMSView();
                ad1.AdClicked += Ad_AdClicked;
                relBanner.HeightRequest = Global.BannerSmallHeight;
                relBanner.Children.Add((View)ad1);
            }
            if (timerNotizia != null)
            {
                timerNotizia.Stop();
                timerNotizia = null;
            }
            this.Appearing += this.DettaglioNotiziaPage_Appearing;
            this.Disappearing += this.DettaglioNotiziaPage_Disappearing;
            // The timer exists only in the constructor, so a page shown again after disappearing
            // has no fallback timer.
            timerNotizia = App.CreateService.TimerService("dettaglionotizia");
            timerNotizia.Tick += TimerNotizia_Tick;
            timerNotizia.Start(5000, 0);
        }

        private void DettaglioNotiziaPage_Appearing(object sender, EventArgs e)
        {
            // The setting is written before the toast, so the hint appears once per install even
            // if showing it fails. The hint is in Italian when the language is "it" and in English
            // otherwise.
            if(!Plugin.Settings.CrossSettings.Current.GetValueOrDefault("InfoNewsPublisher", false))
            {
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("InfoNewsPublisher",true);
                if (Global.TwoLetterLanguage == "it")
                    App.CreateService.AndroidServices().ShowToast("Per informazioni su notizie ed editore, premere 'i' sulla barra degli strumenti in alto", false);
                else
                    App.CreateService.AndroidServices().ShowToast("For information about news and publisher, press 'i' on the top toolbar", true);
            }
            Global.PaginaAttuale = Global.PagineAppEnum.DettaglioNotizia;
            App.MainModel.AggiornaFunzioneAttuale();
        }

        /// <summary>
        /// Leaving the page clears the busy flag so it does not stay set on the shared model. The
        /// timer is stopped so Tick cannot fire after the page is gone.
        /// </summary>
        private void DettaglioNotiziaPage_Disappearing(object sender, EventArgs e)
        {
            _model.BusyRunning = false;
            if (timerNotizia != null)
            {
                timerNotizia.Stop();
                timerNotizia = null;
            }
        }

        private void TimerNotizia_Tick(object sender, EventArgs e)
        {
            _model.BusyRunning = false;
        }

        /// <summary>
        /// Once a load completes, the timer is stopped and set to null. Later navigations inside
        /// the WebView then depend on Navigated alone to clear BusyRunning.
        /// </summary>
        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            _model.BusyRunning = false;
			if (timerNotizia != null)
			{
				timerNotizia.Stop();
				timerNotizia = null;
			}
		}

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            _model.BusyRunning = true;
        }
    }
}
