// Stand-in for the HMS Ads Kit (Com.Galvorio.Hms.Ads, .Banner, .Reward): ads load and report through
// the listener's callbacks, on the main thread, and show only a blank placeholder, never a real or paid ad.
using System;
using Android.Content;
using Android.OS;
using Stubs.Android;

namespace Com.Galvorio.Hms.Ads
{
	public class AdListener : Java.Lang.Object
	{
		public virtual void OnAdFailed (int errorCode) { }
		public virtual void OnAdClicked () { }
		public virtual void OnAdLoaded () { }
		public virtual void OnAdClosed () { }
		public virtual void OnAdImpression () { }
		public virtual void OnAdOpened () { }
	}

	public class AdParam : Java.Lang.Object
	{
		/// <summary>The SDK's error codes.</summary>
		public static class ErrorCode
		{
			public const int InvalidRequest = 1;
		}

		public class Builder : Java.Lang.Object
		{
			public AdParam Build () => new AdParam ();
		}
	}

	public class BannerAdSize : Java.Lang.Object
	{
		BannerAdSize (int w, int h) { Width = w; Height = h; }
		public int Width { get; }
		public int Height { get; }
		public static BannerAdSize BannerSize32050 { get; } = new BannerAdSize (320, 50);
		public static BannerAdSize BannerSize360144 { get; } = new BannerAdSize (360, 144);
		public override string ToString () => Width + "x" + Height;
	}

	/// <summary>A full-screen ad: loading fails for a missing ad id, else it loads a placeholder.</summary>
	public class InterstitialAd : Java.Lang.Object
	{
		public InterstitialAd (Context context) { }
		public string AdId { get; set; }
		public AdListener AdListener { get; set; }
		public bool IsLoaded { get; private set; }

		public void LoadAd (AdParam adParam)
		{
			var id = AdId;
			new Handler (Looper.MainLooper).Post (() => {
				if (string.IsNullOrEmpty (id)) {
					AdListener?.OnAdFailed (AdParam.ErrorCode.InvalidRequest);
					return;
				}
				IsLoaded = true;
				DeviceLog.Record ("ad", "interstitial loaded " + id);
				AdListener?.OnAdLoaded ();
			});
		}

		/// <summary>Shows the placeholder; it stays open until <see cref="Stubs.Hms.AdHost.CloseInterstitial"/>.</summary>
		public void Show ()
		{
			if (!IsLoaded)
				return;
			IsLoaded = false;
			DeviceLog.Record ("ad", "interstitial shown " + AdId + " (placeholder)");
			Stubs.Hms.AdHost.Shown = this;
			AdListener?.OnAdOpened ();
			AdListener?.OnAdImpression ();
		}
	}
}

namespace Com.Galvorio.Hms.Ads.Banner
{
	/// <summary>A banner: it loads a blank placeholder of its size and reports load and impression.</summary>
	public class BannerView : Android.Views.View
	{
		public BannerView (Context context) : base (context) { }
		public string AdId { get; set; }
		public BannerAdSize BannerAdSize { get; set; }
		public AdListener AdListener { get; set; }

		public void LoadAd (AdParam adParam)
		{
			var id = AdId;
			new Handler (Looper.MainLooper).Post (() => {
				if (string.IsNullOrEmpty (id)) {
					AdListener?.OnAdFailed (AdParam.ErrorCode.InvalidRequest);
					return;
				}
				DeviceLog.Record ("ad", "banner " + BannerAdSize + " " + id + " (placeholder)");
				AdListener?.OnAdLoaded ();
				AdListener?.OnAdImpression ();
			});
		}
	}
}

namespace Com.Galvorio.Hms.Ads.Reward
{
	/// <summary>A rewarded ad; the app names the namespace but loads none.</summary>
	public class RewardAd : Java.Lang.Object { }
}

namespace Stubs.Hms
{
	/// <summary>The user's side of the ads: the interstitial on screen.</summary>
	public static class AdHost
	{
		public static Com.Galvorio.Hms.Ads.InterstitialAd Shown { get; internal set; }

		/// <summary>The user taps the interstitial on screen.</summary>
		public static void ClickInterstitial ()
		{
			DeviceLog.Record ("ad", "interstitial clicked " + Shown?.AdId);
			Shown?.AdListener?.OnAdClicked ();
		}

		/// <summary>The user closes the interstitial on screen.</summary>
		public static void CloseInterstitial ()
		{
			var ad = Shown;
			Shown = null;
			DeviceLog.Record ("ad", "interstitial closed " + ad?.AdId);
			ad?.AdListener?.OnAdClosed ();
		}
	}
}
