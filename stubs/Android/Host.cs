// The host: what Android does for an app on a phone (launch, lifecycle, services, broadcasts,
// activity results), and the device log in which the platform stand-ins record what the device shows or does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Stubs.Android
{
	/// <summary>What the device showed or did (toasts, vibrations, notifications, intents, media, log lines), in order.</summary>
	public static class DeviceLog
	{
		static readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>> ();

		public static void Record (string kind, string text)
		{
			lock (entries)
				entries.Add (new KeyValuePair<string, string> (kind, text));
		}

		/// <summary>The entries of one kind (all kinds when null), each as "kind: text".</summary>
		public static IReadOnlyList<string> Entries (string kind = null)
		{
			lock (entries)
				return entries.Where (e => kind == null || e.Key == kind).Select (e => e.Key + ": " + e.Value).ToList ();
		}

		public static string Last (string kind)
		{
			lock (entries)
				return entries.LastOrDefault (e => e.Key == kind).Value;
		}
	}

	/// <summary>The head's AndroidManifest.xml: package, versionCode.</summary>
	public sealed class AppManifest
	{
		static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
		public string Package { get; private set; } = "app";
		public int VersionCode { get; private set; } = 1;

		internal static AppManifest Load (string appDir)
		{
			var file = new [] { Path.Combine (appDir, "Properties", "AndroidManifest.xml"), Path.Combine (appDir, "AndroidManifest.xml") }.FirstOrDefault (File.Exists);
			if (file == null)
				return new AppManifest ();
			var root = XDocument.Load (file).Root;
			return new AppManifest {
				Package = (string) root.Attribute ("package") ?? "app",
				VersionCode = int.TryParse ((string) root.Attribute (android + "versionCode"), out var v) ? v : 1,
			};
		}
	}

	/// <summary>Launches the app's activity and does Android's part for it. Call it from the main thread
	/// (the one that launched); StartService, SendBroadcast, CompleteActivity and PickImage may come from any thread.</summary>
	public static class AppLauncher
	{
		sealed class HostApplication : Application { }

		static readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object> ();
		static readonly Dictionary<Type, Service> running = new Dictionary<Type, Service> ();
		static readonly List<Task> background = new List<Task> ();
		static int pendingRequest = -1, startId;

		/// <summary>Folder of the app's shipped files: Properties/AndroidManifest.xml, Assets/, Resources/.</summary>
		public static string AppDir { get; private set; } = AppContext.BaseDirectory;
		/// <summary>The device's storage for the app (files/, cache/); default under the user's local data folder.</summary>
		public static string DataDir { get; set; }
		public static AppManifest Manifest { get; private set; } = new AppManifest ();
		/// <summary>The activity on screen.</summary>
		public static Activity Activity { get; private set; }

		/// <summary>Starts the app: makes this thread the main thread, creates the Application and the
		/// activity, and delivers OnCreate, OnStart and OnResume.</summary>
		public static T Launch<T> (string appDir = null, Intent intent = null) where T : Activity, new()
		{
			Looper.PrepareMainLooper ();
			// The system language reaches the app as the process culture, as Android's runtime sets it at start.
			var culture = new CultureInfo (Java.Util.Locale.Default.ToLanguageTag ());
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
			CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = culture;
			AppDir = appDir ?? AppDir;
			Manifest = AppManifest.Load (AppDir);
			DataDir ??= Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "android-host", Manifest.Package);
			Application.Context ??= new HostApplication ();
			PackageHooks.Attach ();
			var activity = new T { Intent = intent ?? new Intent (Intent.ActionMain) };
			Activity = activity;
			DeviceLog.Record ("activity", "start " + typeof (T).Name);
			activity.Create (null);
			activity.Start ();
			activity.Resume ();
			Xamarin.Forms.Platform.Android.Platform.Update ();
			return activity;
		}

		/// <summary>The app comes back (OnStart, OnResume).</summary>
		public static void Resume () { Activity.Start (); Activity.Resume (); }
		/// <summary>The user presses the back button.</summary>
		public static void Back () => Activity.OnBackPressed ();

		internal static void SetOrientation (Xamarin.Forms.Internals.DeviceOrientation orientation)
		{
			var info = Xamarin.Forms.Device.Info;
			if (info.CurrentOrientation == orientation)
				return;
			info.CurrentOrientation = orientation;
			DeviceLog.Record ("orientation", orientation.ToString ());
			Xamarin.Forms.Platform.Android.Platform.Relayout ();
			PackageHooks.OrientationChanged (orientation);
		}

		/// <summary>Runs the main loop for the given time, creating renderers for what comes on screen.</summary>
		public static void Pump (TimeSpan duration)
		{
			var end = DateTime.UtcNow + duration;
			do {
				var slice = end - DateTime.UtcNow;
				Looper.MainLooper.Pump (slice < TimeSpan.FromMilliseconds (50) ? slice : TimeSpan.FromMilliseconds (50));
				Xamarin.Forms.Platform.Android.Platform.Update ();
			} while (DateTime.UtcNow < end);
		}

		/// <summary>Pumps until the visible page's text has not changed for <paramref name="quiet"/>
		/// and no service work is running, or until <paramref name="max"/>; true when it settled.</summary>
		public static bool PumpUntilSettled (TimeSpan quiet, TimeSpan max)
		{
			var end = DateTime.UtcNow + max;
			var last = PrintPage ();
			var since = DateTime.UtcNow;
			while (DateTime.UtcNow < end) {
				Pump (TimeSpan.FromMilliseconds (100));
				var now = PrintPage ();
				bool busy;
				lock (background) {
					background.RemoveAll (t => t.IsCompleted);
					busy = background.Count > 0;
				}
				if (now != last || busy) {
					last = now;
					since = DateTime.UtcNow;
				} else if (DateTime.UtcNow - since >= quiet)
					return true;
			}
			return false;
		}

		static readonly Queue<Xamarin.Forms.Internals.AlertArguments> alerts = new Queue<Xamarin.Forms.Internals.AlertArguments> ();

		/// <summary>An alert dialog comes on screen; it stays until <see cref="AnswerAlert"/> taps a button.</summary>
		public static void ShowAlert (Xamarin.Forms.Internals.AlertArguments alert)
		{
			DeviceLog.Record ("alert", alert.Title + ": " + alert.Message);
			alerts.Enqueue (alert);
		}

		/// <summary>Taps the accept (true) or cancel button of the oldest alert on screen; false when none is open.</summary>
		public static bool AnswerAlert (bool accept)
		{
			while (alerts.Count > 0) {
				var alert = alerts.Dequeue ();
				if (alert.Result.Task.IsCompleted)
					continue;
				alert.SetResult (accept);
				return true;
			}
			return false;
		}

		/// <summary>The visible page as text: title, each visible text, list rows.</summary>
		public static string PrintPage () => Xamarin.Forms.Platform.Android.Platform.PrintPage ();

		/// <summary>Starts (or reuses) the service the intent names by class or by an [IntentFilter] action;
		/// delivers OnCreate once and OnStartCommand, on the main thread. Returns the service.</summary>
		public static Service StartService (Intent intent)
		{
			var type = intent.Component ?? ServiceFor (intent.Action);
			if (type == null) {
				DeviceLog.Record ("service", "no service for " + intent);
				return null;
			}
			Service s;
			lock (running) {
				if (!running.TryGetValue (type, out s))
					running [type] = s = null;
			}
			if (s == null) {
				s = OnMain (() => {
					var created = (Service) Activator.CreateInstance (type, true);
					created.OnCreate ();
					return created;
				});
				lock (running)
					running [type] = s;
				DeviceLog.Record ("service", "start " + type.Name);
			}
			OnMain (() => s.OnStartCommand (intent, 0, ++startId));
			return s;
		}

		internal static void StopService (Service s)
		{
			lock (running) {
				if (!running.Remove (s.GetType ()))
					return;
			}
			DeviceLog.Record ("service", "stop " + s.GetType ().Name);
			new Handler (Looper.MainLooper).Post (s.OnDestroy);
		}

		static Type ServiceFor (string action)
			=> action == null ? null : AppDomain.CurrentDomain.GetAssemblies ().Where (a => !a.IsDynamic)
				.SelectMany (a => { try { return a.GetTypes (); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where (t => t != null).ToArray (); } })
				.FirstOrDefault (t => typeof (Service).IsAssignableFrom (t) && !t.IsAbstract
					&& t.GetCustomAttributes (typeof (IntentFilterAttribute), false).Cast<IntentFilterAttribute> ().Any (f => f.Actions.Contains (action)));

		static TR OnMain<TR> (Func<TR> f)
		{
			if (Looper.MainLooper == null || Looper.MainLooper.IsCurrentThread)
				return f ();
			var tcs = new TaskCompletionSource<TR> ();
			new Handler (Looper.MainLooper).Post (() => { try { tcs.SetResult (f ()); } catch (Exception e) { tcs.SetException (e); } });
			return tcs.Task.GetAwaiter ().GetResult ();
		}

		/// <summary>Background work of services (IntentService) that settling waits for.</summary>
		internal static void AddBackgroundWork (Task t) { lock (background) background.Add (t); }

		/// <summary>Records the broadcast; the app registers no receiver for it.</summary>
		public static void SendBroadcast (Intent intent) => DeviceLog.Record ("broadcast", intent.ToString ());

		/// <summary>Records an activity the app asks for (share sheet, browser, picker). One started
		/// for a result waits until <see cref="CompleteActivity"/> or <see cref="PickImage"/>.</summary>
		public static void StartActivity (Intent intent, int requestCode)
		{
			DeviceLog.Record ("activity", (requestCode >= 0 ? "for result " + requestCode + ": " : "") + intent);
			if (requestCode >= 0)
				pendingRequest = requestCode;
		}

		/// <summary>The activity started for a result finishes: OnActivityResult reaches the app on the main thread.</summary>
		public static void CompleteActivity (Result result, Intent data)
		{
			int code = pendingRequest;
			pendingRequest = -1;
			if (code >= 0)
				new Handler (Looper.MainLooper).Post (() => Activity.ActivityResult (code, result, data));
		}

		/// <summary>The user picks this image file in the gallery the app opened.</summary>
		public static void PickImage (string path)
			=> CompleteActivity (Result.Ok, new Intent ().SetData (global::Android.Net.Uri.FromFile (new Java.IO.File (Path.GetFullPath (path)))));

		internal static Java.IO.File DataFolder (string name)
		{
			var dir = Path.Combine (DataDir ?? Path.Combine (Path.GetTempPath (), "android-host"), name);
			Directory.CreateDirectory (dir);
			return new Java.IO.File (dir);
		}

		/// <summary>The file behind a path, file:// or android.resource://package/folder/name address.</summary>
		internal static string LocalPath (string address)
		{
			if (address == null)
				return "";
			if (address.StartsWith ("file://"))
				return new Uri (address).LocalPath;
			if (address.StartsWith ("android.resource://")) {
				var parts = address.Substring ("android.resource://".Length).Split ('/');
				var dir = Path.Combine (AppDir, "Resources", parts.Length > 2 ? parts [1] : "raw");
				var name = parts [parts.Length - 1];
				return Directory.Exists (dir) ? Directory.GetFiles (dir, name + "*").FirstOrDefault () ?? Path.Combine (dir, name) : Path.Combine (dir, name);
			}
			return address;
		}

		internal static Java.Lang.Object SystemService (string name)
		{
			lock (systemServices) {
				if (!systemServices.TryGetValue (name, out var s)) {
					s = name == Context.NotificationService ? new NotificationManager ()
						: name == Context.VibratorService ? new Vibrator () : (Java.Lang.Object) null;
					systemServices [name] = s;
				}
				return s;
			}
		}
	}
}
