/*
 * Interstitial ad implementation of IMonetizeService. The caller sets UnitId, calls LoadVideo to
 * create a fresh InterstitialAd with a nested InterstitialAdListener, and later calls ShowVideo,
 * which shows the ad only once it has loaded. The service re-raises the listener's load, failure,
 * open and click callbacks as AdVideoLoaded, AdVideoFailedReceived, AdVideoCompleted and
 * AdVideoClicked, each with null event args. A click also sets App.ResumeFromInterstitial and
 * stores the click time under "dataultimoclick" in the settings.
 */
using System;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.App;
using Android.Widget;
using Android.Content;

using Com.Galvorio.Hms.Ads;
using Com.Galvorio.Hms.Ads.Banner;
using Com.Galvorio.Hms.Ads.Reward;

using Xamarin.Forms;

using Plugin.Settings;

using ElneRen.Services;
using ElneRen.Common;
using ElneRen.Droid;


namespace ElneRen.Droid.Services.Monetize
{
	public  class AdHMSIntService : Java.Lang.Object,IMonetizeService
	{
		/// <summary>
		/// Cast from Forms.Context in the constructor and again in Init. The cast throws if that
		/// context is not a MainActivity.
		/// </summary>
		MainActivity androidContext;

		public AdHMSIntService()
		{
			androidContext = (MainActivity)Forms.Context;
			videoIsCompleted = false;
			videoIsLoaded = false;
		}

		public string AppId { get; set; }

		public string UnitId { get; set; }

		public bool IsRewarded { get; set; }


		public bool IsTesting { get; set; }
		public  void Init()
		{
			androidContext = (MainActivity)Forms.Context;
		}


		/// <summary>
		/// Read once, when the instance is created; later changes to Forms.Context are not seen
		/// here.
		/// </summary>
		private Android.App.Activity currentActivity = (Android.App.Activity)Forms.Context;
		Com.Galvorio.Hms.Ads.InterstitialAd _ad;
        InterstitialAdListener intlistener;

        private bool videoIsLoaded;
		/// <summary>
		/// Each call replaces _ad and intlistener, so only the newest ad can be shown, and handlers
		/// stay attached to any earlier listener.
		/// </summary>
		public void LoadVideo()
		{
			_ad = new Com.Galvorio.Hms.Ads.InterstitialAd(androidContext);
            
            _ad.AdId = UnitId;
            intlistener = new InterstitialAdListener(_ad);
			intlistener.AdVideoLoaded += AdMobListener_AdVideoLoaded;
			intlistener.OnAdFailedToReceive += AdMobListener_AdVideoFailedReceived;
			intlistener.AdVideoOpened += AdMobListener_AdVideoCompleted;
			intlistener.AdVideoClicked += AdMobListener_AdVideoClicked;
			_ad.AdListener = intlistener;
			AdParam adParam = new AdParam.Builder().Build();
			// For test users the id is replaced after UnitId was applied but before LoadAd, so the
			// request uses the test id.
			if (Global.IsTestUser())
			{
				_ad.AdId = "testb4znbuh3n2";
			}
			_ad.LoadAd(adParam);
		}

		public void ShowVideo()
		{
			// Needs a prior LoadVideo call, since intlistener is only created there. Before the ad
			// has loaded, this does nothing.
			if (intlistener.AdIsLoaded())
			{
				intlistener.ShowAd();
			}
		}

		private void AdMobListener_AdVideoLoaded(object sender, EventArgs e)
		{
			AdVideoLoaded?.Invoke(this, null);
		}

		public event EventHandler<EventArgs> AdVideoLoaded;
		private void AdMobListener_AdVideoFailedReceived(object sender, EventArgs e)
		{
			AdVideoFailedReceived?.Invoke(this, null);
		}

		public event EventHandler<EventArgs> AdVideoFailedReceived;
		/// <summary>
		/// Wired to the listener's AdVideoOpened, so AdVideoCompleted fires when the ad opens.
		/// </summary>
		private void AdMobListener_AdVideoCompleted(object sender, EventArgs e)
		{
			AdVideoCompleted?.Invoke(this, null);
		}
		public event EventHandler<EventArgs> AdVideoCompleted;


		private void AdMobListener_AdVideoNotCompleted(object sender, EventArgs e)
		{
			AdVideoNotCompleted?.Invoke(this, null);

		}

		public event EventHandler<EventArgs> AdVideoNotCompleted;

		private bool videoIsCompleted;

		private void AdMobListener_AdVideoClicked(object sender, EventArgs e)
		{
			var myActivity = androidContext;
			AdVideoClicked?.Invoke(this, null);
            App.ResumeFromInterstitial = true;
        }

		public event EventHandler<EventArgs> AdVideoClicked;

		public  bool VideoIsLoaded { 
			get { return videoIsLoaded; }
		}

		public bool VideoIsCompleted
		{
			get { return videoIsCompleted; }
		}

        /// <summary>
        /// Wraps one InterstitialAd and turns its callbacks into .NET events. ShowAd and AdIsLoaded
        /// both read the wrapped ad's IsLoaded flag.
        /// </summary>
        public class InterstitialAdListener : Com.Galvorio.Hms.Ads.AdListener
        {
            private readonly Com.Galvorio.Hms.Ads.InterstitialAd _ad;

            public InterstitialAdListener(Com.Galvorio.Hms.Ads.InterstitialAd ad)
            {
                _ad = ad;
            }

            public override void OnAdLoaded()
            {
                base.OnAdLoaded();
                AdVideoLoaded?.Invoke(this, new EventArgs());
                Console.WriteLine("interstitial: OnAdLoaded");
            }
            public event EventHandler<EventArgs> AdVideoLoaded;

            public void ShowAd()
            {
                if (_ad.IsLoaded)
                {
                    _ad.Show();
                }
                Console.WriteLine("interstitial: ShowAd");
            }

            public bool AdIsLoaded()
            {
                return _ad.IsLoaded;
            }

            public override void OnAdFailed(int errorCode)
            {
                
                // Raises OnAdFailedToReceive first, then logs the numeric error code.
                OnAdFailedToReceive?.Invoke(this, new EventArgs());
                Console.WriteLine("interstitial: OnAdFailed - errorcode " +errorCode);
                
            }

            public event EventHandler<EventArgs> OnAdFailedToReceive;

            public override void OnAdOpened()
            {
                base.OnAdOpened();
                AdVideoOpened?.Invoke(this, new EventArgs());
            }
            public event EventHandler<EventArgs> AdVideoOpened;

            public override void OnAdClicked()
            {
                base.OnAdClicked();
                AdVideoClicked?.Invoke(this, new EventArgs());
                // Stores DateTime.Now, so the setting always holds the time of the most recent
                // click.
                CrossSettings.Current.AddOrUpdateValue("dataultimoclick", DateTime.Now);
            }
            public event EventHandler<EventArgs> AdVideoClicked;
        }

    }

    
}
