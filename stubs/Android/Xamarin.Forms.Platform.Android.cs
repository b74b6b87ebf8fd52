// Stand-in for Xamarin.Forms.Platform.Android (Xamarin.Forms 5.0.0.2662's Android platform):
// Forms.Init, FormsAppCompatActivity, the custom-renderer base and Android's platform services.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute (Type handler, Type target) : base (handler, target) { }
	}

	public static class Forms
	{
		/// <summary>The activity given to Init.</summary>
		public static Context Context { get; set; }
		public static bool IsInitialized { get; private set; }

		/// <summary>What the Android platform does before an app is loaded: platform services on the
		/// main thread's Looper, device info, system resources, and the Export*/Dependency registrations.</summary>
		public static void Init (Context activity, Bundle bundle)
		{
			Context = activity;
			if (IsInitialized)
				return;
			Looper.PrepareMainLooper ();
			Device.PlatformServices = new AndroidPlatformServices ();
			Device.Info = new AndroidDeviceInfo ();
			// The idiom is always Phone here, whereas Xamarin.Forms on Android picks Tablet for a
			// device with a large enough screen.
			Device.SetIdiom (TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, ResourcesProvider> ();
			Registrar.RegisterAll (new [] { typeof (ExportRendererAttribute), typeof (ExportFontAttribute) });
			MessagingCenter.Subscribe<Page, AlertArguments> (Context, Page.AlertSignalName, (page, alert) => Stubs.Android.AppLauncher.ShowAlert (alert));
			IsInitialized = true;
		}
	}
}

namespace Xamarin.Forms.Platform.Android
{

	/// <summary>The Xamarin.Forms activity: it hosts an Application and passes its lifecycle on.</summary>
	public class FormsAppCompatActivity : global::Android.App.Activity
	{
		Application application;
		bool started, stopped;

		/// <summary>
		/// Only stores the app and makes it Current; Xamarin.Forms also builds the native view of
		/// its MainPage and sets it as the activity's content.
		/// </summary>
		protected void LoadApplication (Application app)
		{
			application = app;
			Application.Current = app;
		}

		/// <summary>As Xamarin.Forms does: Start on the first OnStart, Resume on a later one, Sleep on OnStop.</summary>
		protected override void OnStart ()
		{
			base.OnStart ();
			if (application == null)
				return;
			if (!started) {
				started = true;
				application.SendStart ();
			} else if (stopped) {
				stopped = false;
				application.SendResume ();
			}
		}

		protected override void OnStop ()
		{
			base.OnStop ();
			if (application != null && !stopped) {
				stopped = true;
				application.SendSleep ();
			}
		}

		/// <summary>Back goes to the page first; the activity finishes only when no page handles it.</summary>
		public override void OnBackPressed ()
		{
			if (application?.MainPage == null || !application.MainPage.SendBackButtonPressed ())
				base.OnBackPressed ();
		}
	}

	public interface IVisualElementRenderer
	{
		VisualElement Element { get; }
		void SetElement (VisualElement element);
	}

	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs (TElement newElement) { NewElement = newElement; }
		public TElement NewElement { get; }
	}

	/// <summary>Base of custom renderers: it follows its element and holds the native control.</summary>
	public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer
		where TView : View where TNativeView : global::Android.Views.View
	{
		protected ViewRenderer (Context context) : base (context) { }

		public TView Element { get; private set; }
		public TNativeView Control { get; private set; }
		VisualElement IVisualElementRenderer.Element => Element;

		public void SetElement (VisualElement element)
		{
			var old = Element;
			if (old != null)
				old.PropertyChanged -= OnElementPropertyChanged;
			Element = (TView) element;
			if (Element != null)
				Element.PropertyChanged += OnElementPropertyChanged;
			OnElementChanged (new ElementChangedEventArgs<TView> (Element));
		}

		/// <summary>
		/// Only stores the control; the real renderer also adds it as its child view.
		/// </summary>
		protected void SetNativeControl (TNativeView control) => Control = control;

		protected virtual void OnElementChanged (ElementChangedEventArgs<TView> e) { }
		protected virtual void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e) { }
	}

	/// <summary>Android's IPlatformServices: the main thread is the Looper's, timers are its delayed messages.</summary>
	sealed class AndroidPlatformServices : IPlatformServices
	{
		static readonly HttpClient http = new HttpClient ();
		readonly Handler main = new Handler (Looper.MainLooper);

		public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
		public string RuntimePlatform => Device.Android;
		/// <summary>
		/// Always Light here, whereas Xamarin.Forms on Android reads the device's night mode.
		/// </summary>
		public OSAppTheme RequestedTheme => OSAppTheme.Light;

		public void BeginInvokeOnMainThread (Action action) => main.Post (action);
		public Ticker CreateTicker () => new AndroidTicker (main);
		public Assembly[] GetAssemblies () => AppDomain.CurrentDomain.GetAssemblies ();
		public string GetHash (string input) => GetMD5Hash (input);
		public string GetMD5Hash (string input)
		{
			var sb = new StringBuilder ();
			foreach (var b in MD5.HashData (Encoding.UTF8.GetBytes (input)))
				sb.Append (b.ToString ("x2"));
			return sb.ToString ();
		}

		/// <summary>Android's text sizes in dp.</summary>
		public double GetNamedSize (NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size) {
			case NamedSize.Micro: return 10;
			case NamedSize.Small: return 14;
			case NamedSize.Medium: return 17;
			case NamedSize.Large: return 22;
			case NamedSize.Body: return 16;
			case NamedSize.Caption: return 12;
			case NamedSize.Header: return 96;
			case NamedSize.Subtitle: return 16;
			case NamedSize.Title: return 24;
			default: return 14;
			}
		}

		/// <summary>
		/// Every name gives Color.Default, whereas Xamarin.Forms looks the name up among Android's
		/// system colors.
		/// </summary>
		public Color GetNamedColor (string name) => Color.Default;

		public async Task<Stream> GetStreamAsync (Uri uri, CancellationToken cancellationToken)
		{
			var r = await http.GetAsync (uri, cancellationToken).ConfigureAwait (false);
			return r.IsSuccessStatusCode ? await r.Content.ReadAsStreamAsync ().ConfigureAwait (false) : null;
		}

		public IIsolatedStorageFile GetUserStoreForApplication () => new AppStorage (Stubs.Android.AppLauncher.DataDir ?? Path.GetTempPath ());

		/// <summary>Opens the address with a VIEW intent, as Android does.</summary>
		public void OpenUriAction (Uri uri) => Forms.Context.StartActivity (new Intent (Intent.ActionView, global::Android.Net.Uri.Parse (uri.ToString ())));

		public void StartTimer (TimeSpan interval, Func<bool> callback)
		{
			void Tick () { if (callback ()) main.PostDelayed (Tick, (long) interval.TotalMilliseconds); }
			main.PostDelayed (Tick, (long) interval.TotalMilliseconds);
		}

		public void QuitApplication () => (Forms.Context as global::Android.App.Activity)?.Finish ();

		/// <summary>Estimates a view's size from its text and font size, as a TextView would measure it.</summary>
		public SizeRequest GetNativeSize (VisualElement view, double widthConstraint, double heightConstraint)
		{
			var text = view.GetType ().GetProperty ("Text")?.GetValue (view) as string;
			// A view with no Text property, or with null text, gets a fixed 40x40 instead of a
			// measured size.
			if (text == null)
				return new SizeRequest (new Size (40, 40));
			var fs = view.GetType ().GetProperty ("FontSize")?.GetValue (view) is double d && d > 0 ? d : 14;
			double full = text.Length * fs * 0.55, width = Math.Min (full, double.IsInfinity (widthConstraint) ? full : widthConstraint);
			double lines = Math.Max (1, Math.Ceiling (full / Math.Max (1, width)));
			return new SizeRequest (new Size (width, lines * fs * 1.3));
		}
	}

	sealed class AndroidTicker : Ticker
	{
		readonly Handler main;
		bool on;
		public AndroidTicker (Handler main) { this.main = main; }
		protected override void EnableTimer ()
		{
			on = true;
			void Frame () { if (!on) return; SendSignals (); main.PostDelayed (Frame, 16); }
			main.PostDelayed (Frame, 16);
		}
		protected override void DisableTimer () => on = false;
	}

	/// <summary>A 360x640 dp phone at density 3; the sides swap in landscape.</summary>
	sealed class AndroidDeviceInfo : DeviceInfo
	{
		public AndroidDeviceInfo () { CurrentOrientation = DeviceOrientation.Portrait; }
		bool Landscape => CurrentOrientation.IsLandscape ();
		/// <summary>
		/// The sizes are fixed here, whereas the real device info reads them from the display's
		/// metrics.
		/// </summary>
		public override Size PixelScreenSize => Landscape ? new Size (1920, 1080) : new Size (1080, 1920);
		public override Size ScaledScreenSize => Landscape ? new Size (640, 360) : new Size (360, 640);
		public override double ScalingFactor => 3;
	}

	/// <summary>The system styles Android gives Device.Styles.</summary>
	sealed class ResourcesProvider : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources ()
		{
			var d = new ResourceDictionary ();
			void Add (string key, NamedSize size) => d [key] = new Style (typeof (Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize (size, typeof (Label)) } } };
			Add (Device.Styles.TitleStyleKey, NamedSize.Title);
			Add (Device.Styles.SubtitleStyleKey, NamedSize.Subtitle);
			Add (Device.Styles.BodyStyleKey, NamedSize.Body);
			Add (Device.Styles.CaptionStyleKey, NamedSize.Caption);
			Add (Device.Styles.ListItemTextStyleKey, NamedSize.Medium);
			Add (Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small);
			return d;
		}
	}

	/// <summary>The app's private storage, a folder on the device.</summary>
	sealed class AppStorage : IIsolatedStorageFile
	{
		readonly string root;
		public AppStorage (string root) { this.root = root; Directory.CreateDirectory (root); }
		string P (string path) => Path.Combine (root, path);
		public Task CreateDirectoryAsync (string path) { Directory.CreateDirectory (P (path)); return Task.CompletedTask; }
		public Task<bool> GetDirectoryExistsAsync (string path) => Task.FromResult (Directory.Exists (P (path)));
		public Task<bool> GetFileExistsAsync (string path) => Task.FromResult (File.Exists (P (path)));
		public Task<DateTimeOffset> GetLastWriteTimeAsync (string path) => Task.FromResult (new DateTimeOffset (File.GetLastWriteTimeUtc (P (path))));
		public Task<Stream> OpenFileAsync (string path, FileMode mode, FileAccess access) => Task.FromResult<Stream> (File.Open (P (path), mode, access));
		public Task<Stream> OpenFileAsync (string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream> (File.Open (P (path), mode, access, share));
	}
}
