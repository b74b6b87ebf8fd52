/*
 * Renders a cross-platform CustomAdHMSView as a native BannerView on Android. When an element is
 * first attached, CreateAdView chooses a size from AdUnitSize, chooses the ad id, attaches a
 * CallbackAdHMSListener and starts loading at once. Clicks go from the listener's OnClicked event
 * to AdListener_OnClicked, which forwards them to the element and sets App.ResumeFromBanner. A
 * later AdUnitId change rewrites the id on the existing control.
 */
using System;
using System.ComponentModel;

using Com.Galvorio.Hms.Ads;
using Com.Galvorio.Hms.Ads.Banner;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using ElneRen.Droid;
using ElneRen.Common;

namespace ElneRen.Droid
{
	public class BannerAdViewRenderer : ViewRenderer<CustomAdHMSView, BannerView>
    {
        private CallbackAdHMSListener adListener;

        public BannerAdViewRenderer(Android.Content.Context context) : base(context)
        {
          
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CustomAdHMSView> e)
        {
            base.OnElementChanged(e);

            // Only the first attach builds a view. Attaching a new element to a renderer that
            // already has a Control keeps the existing banner.
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(CreateAdView());
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == "AdUnitId")
            {
                Control.AdId = Element.AdUnitId;
                // An empty AdUnitId falls back to Global.AdMobSpace, so the control never keeps a
                // blank id from the element.
                if (Control.AdId == "")
                {
                    Control.AdId = Global.AdMobSpace;
                }
                  
            }
        }

        private BannerView CreateAdView()
        {
            BannerView adView = new BannerView(Context);
            // "medium" and "largebanner" both map to BannerSize360144. Any other value, including
            // null, falls to the default BannerSize32050.
            switch (Element.AdUnitSize)
            {
                case "medium": adView.BannerAdSize = Com.Galvorio.Hms.Ads.BannerAdSize.BannerSize360144; break;
                case "largebanner": adView.BannerAdSize = Com.Galvorio.Hms.Ads.BannerAdSize.BannerSize360144; break;
                default: adView.BannerAdSize = Com.Galvorio.Hms.Ads.BannerAdSize.BannerSize32050; break;
            }

            // Test users get the fixed test id, and so does a missing or empty Global.AdMobSpace.
            if (Global.IsTestUser() || Global.AdMobSpace == null || Global.AdMobSpace=="")
            {
                adView.AdId = "testw6vs28auh3";
            }
            else {
                adView.AdId = Global.AdMobSpace;
            }
            adView.LayoutParameters = new Android.Widget.LinearLayout.LayoutParams(Android.Widget.LinearLayout.LayoutParams.MatchParent, Android.Widget.LinearLayout.LayoutParams.MatchParent);

            // The listener is assigned before LoadAd, so clicks on the first loaded banner are
            // already routed to the element.
            adListener = new CallbackAdHMSListener();
            adListener.OnClicked += AdListener_OnClicked;

            adView.AdListener = adListener;

            AdParam adParam = new AdParam.Builder().Build();
            adView.LoadAd(adParam);
         
            return adView;
        }

        private void AdListener_OnClicked(object sender, EventArgs e)
        {
            Element.OnClicked(Element, e);
            App.ResumeFromBanner = true;
        }
    }

    /// <summary>
    /// Logs load, impression and failure callbacks, with the numeric code for failures, and
    /// re-raises ad clicks as the OnClicked event.
    /// </summary>
    public class CallbackAdHMSListener : Com.Galvorio.Hms.Ads.AdListener
    {
       public CallbackAdHMSListener()
        {
          
        }

        public override void OnAdFailed(int p0)
        {
            base.OnAdFailed(p0);
            System.Console.WriteLine("OnAdFailed: "+p0);
        }

        public override void OnAdClicked()
        {
            OnClicked?.Invoke(this, new EventArgs());
        }

        public event EventHandler<EventArgs> OnClicked;

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            System.Console.WriteLine("OnAdLoaded");
        }

        public override void OnAdClosed()
        {
            base.OnAdOpened();
        }

        public override void OnAdImpression()
        {
            base.OnAdImpression();
            System.Console.WriteLine("OnAdImpression");
        }

      
    }
}
