// Stand-in for Xamarin.Forms.Platform.Android's WebViewRenderer: Android's WebView as a loader, no browser.
// It loads a UrlWebViewSource's address over HTTP (an HtmlWebViewSource's HTML as given), raises Navigating,
// then Navigated (Success, or Failure when the address does not answer), loads again when Source changes,
// and keeps the loaded page's title and text (tags stripped) for the page as text.
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer (typeof (WebView), typeof (WebViewRenderer))]

namespace Xamarin.Forms.Platform.Android
{
	public class WebViewRenderer : ViewRenderer<WebView, global::Android.Views.View>, IWebViewDelegate
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds (10) };
		int loads;

		public WebViewRenderer (Context context) : base (context) { }

		/// <summary>The loaded page's title and text, as the screen shows it.</summary>
		public string PageText { get; private set; }

		protected override void OnElementChanged (ElementChangedEventArgs<WebView> e)
		{
			base.OnElementChanged (e);
			e.NewElement?.Source?.Load (this);
		}

		protected override void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == WebView.SourceProperty.PropertyName)
				Element.Source?.Load (this);
		}

		public void LoadUrl (string url) => Navigate (url, async () => await (await http.GetAsync (url)).Content.ReadAsStringAsync ());

		public void LoadHtml (string html, string baseUrl) => Navigate (baseUrl, () => Task.FromResult (html ?? ""));

		void Navigate (string url, Func<Task<string>> content)
		{
			WebView element = Element;
			var source = element.Source;
			var navigating = new WebNavigatingEventArgs (WebNavigationEvent.NewPage, source, url);
			((IWebViewController) element).SendNavigating (navigating);
			if (navigating.Cancel)
				return;
			int load = ++loads;
			var work = Task.Run (async () => { try { return await content (); } catch (Exception) { return null; } });
			Stubs.Android.AppLauncher.AddBackgroundWork (work);
			work.ContinueWith (t => Device.BeginInvokeOnMainThread (() => {
				if (load != loads || element != Element)
					return;
				PageText = t.Result == null ? null : Text (t.Result);
				var result = t.Result == null ? WebNavigationResult.Failure : WebNavigationResult.Success;
				Stubs.Android.DeviceLog.Record ("web", result + " " + url);
				((IWebViewController) element).SendNavigated (new WebNavigatedEventArgs (WebNavigationEvent.NewPage, source, url, result));
			}));
		}

		static string Text (string html)
		{
			const RegexOptions o = RegexOptions.IgnoreCase | RegexOptions.Singleline;
			string Clean (string s) => Regex.Replace (WebUtility.HtmlDecode (Regex.Replace (s, "<[^>]*>", " ")), @"\s+", " ").Trim ();
			var title = Clean (Regex.Match (html, "<title[^>]*>(.*?)</title>", o).Groups [1].Value);
			var body = Clean (Regex.Replace (html, @"<(head|script|style)\b.*?</\1>", " ", o));
			return title.Length == 0 ? body : title + Environment.NewLine + body;
		}
	}
}
