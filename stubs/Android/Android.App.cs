// Stand-in for Android.App (Mono.Android): Application, Activity, Service, IntentService and the
// notification types; the host (Stubs.Android.AppLauncher) drives their lifecycle and records notifications.
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Stubs.Android;

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1 }

	[Register ("android/app/Application", DoNotGenerateAcw = true)]
	public class Application : ContextWrapper
	{
		/// <summary>The process's application context, set by the host when it launches the app.</summary>
		public static Context Context { get; set; }
	}

	[Register ("android/app/Activity", DoNotGenerateAcw = true)]
	public class Activity : ContextWrapper
	{
		public Intent Intent { get; set; }
		public bool IsFinishing { get; private set; }
		public Android.Views.Window Window { get; } = new Android.Views.Window ();
		public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; } = Android.Content.PM.ScreenOrientation.Unspecified;

		protected virtual void OnCreate (Bundle savedInstanceState) { }
		protected virtual void OnStart () { }
		protected virtual void OnResume () { }
		protected virtual void OnPause () { }
		protected virtual void OnStop () { }
		protected virtual void OnDestroy () { }
		protected virtual void OnNewIntent (Intent intent) { }
		protected virtual void OnActivityResult (int requestCode, Result resultCode, Intent data) { }
		public virtual void OnBackPressed () => Finish ();

		public void RunOnUiThread (Action action)
		{
			if (Looper.MainLooper.IsCurrentThread) action ();
			else new Handler (Looper.MainLooper).Post (action);
		}
		public void StartActivityForResult (Intent intent, int requestCode) => AppLauncher.StartActivity (intent, requestCode);
		/// <summary>Closes the activity: OnPause, OnStop and OnDestroy follow on the main loop.</summary>
		public void Finish ()
		{
			if (IsFinishing)
				return;
			IsFinishing = true;
			DeviceLog.Record ("activity", "finish " + GetType ().Name);
			new Handler (Looper.MainLooper).Post (() => { OnPause (); OnStop (); OnDestroy (); });
		}
		public void FinishAffinity () => Finish ();

		// The host's entry points into the lifecycle.
		internal void Create (Bundle b) => OnCreate (b);
		internal void Start () => OnStart ();
		internal void Resume () => OnResume ();
		internal void ActivityResult (int code, Result result, Intent data) => OnActivityResult (code, result, data);
	}

	public enum StartCommandResult { NotSticky = 2, Sticky = 1, RedeliverIntent = 3 }
	[Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

	[Register ("android/app/Service", DoNotGenerateAcw = true)]
	public abstract class Service : ContextWrapper
	{
		public Service () { }
		protected Service (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public abstract IBinder OnBind (Intent intent);
		public virtual void OnCreate () { }
		public virtual StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
		public virtual void OnDestroy () { }
		public void StopSelf () => AppLauncher.StopService (this);
		/// <summary>
		/// Only writes a device-log line. Android posts the foreground notification, but this stub
		/// adds nothing to NotificationManager's shown notifications.
		/// </summary>
		public void StartForeground (int id, Notification notification) => DeviceLog.Record ("foreground", GetType ().Name + " #" + id + " " + notification);
		public void StopForeground (bool removeNotification)
		{
			DeviceLog.Record ("foreground", GetType ().Name + " stopped");
			// Passing true empties every shown notification here, whereas Android removes only the
			// service's own foreground notification.
			if (removeNotification)
				NotificationManager.Shown.Clear ();
		}
	}

	/// <summary>Handles each intent on one worker thread, in order, then stops.</summary>
	public abstract class IntentService : Service
	{
		Task work = Task.CompletedTask;
		int lastStartId;
		protected IntentService (string name) { }
		protected abstract void OnHandleIntent (Intent intent);
		public override IBinder OnBind (Intent intent) => null;
		public override StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId)
		{
			lock (this) {
				lastStartId = startId;
				work = work.ContinueWith (_ => {
					try {
						OnHandleIntent (intent);
					} catch (Exception e) {
						DeviceLog.Record ("crash", e.ToString ());
					}
					if (startId == lastStartId)
						StopSelf ();
				}, TaskScheduler.Default);
				AppLauncher.AddBackgroundWork (work);
			}
			return StartCommandResult.NotSticky;
		}
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public bool Exported { get; set; }
		public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ServiceAttribute : Attribute
	{
		public bool Exported { get; set; }
		public bool Enabled { get; set; }
		public string Name { get; set; }
	}

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute (string[] actions) { Actions = actions; }
		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public int Priority { get; set; }
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
	}

	public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }
	public enum NotificationVisibility { Secret = -1, Private = 0, Public = 1 }
	public enum NotificationPriority { Min = -2, Low = -1, Default = 0, High = 1, Max = 2 }

	public class Notification : Java.Lang.Object
	{
		public string ChannelId { get; internal set; }
		public string Title { get; internal set; }
		public string Text { get; internal set; }
		public int SmallIcon { get; internal set; }
		public override string ToString () => Title + ": " + Text;
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel (string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
		public string Id { get; }
		public string Name { get; }
		public NotificationImportance Importance { get; set; }
		public NotificationVisibility LockscreenVisibility { get; set; }
		public bool Vibration { get; private set; }
		public bool Lights { get; private set; }
		public bool ShowBadge { get; private set; } = true;
		public void EnableVibration (bool on) => Vibration = on;
		public void EnableLights (bool on) => Lights = on;
		public void SetShowBadge (bool on) => ShowBadge = on;
	}

	/// <summary>The device's notification shade: channels and shown notifications, each also in the device log.</summary>
	public class NotificationManager : Java.Lang.Object
	{
		internal static readonly System.Collections.Generic.Dictionary<int, Notification> Shown = new System.Collections.Generic.Dictionary<int, Notification> ();
		internal static readonly System.Collections.Generic.Dictionary<string, NotificationChannel> Channels = new System.Collections.Generic.Dictionary<string, NotificationChannel> ();

		public void CreateNotificationChannel (NotificationChannel channel)
		{
			// A channel whose id was already created is ignored here, while Android updates the
			// existing channel's name and description.
			if (Channels.TryAdd (channel.Id, channel))
				DeviceLog.Record ("channel", channel.Id + " (" + channel.Name + ")");
		}
		public void Notify (int id, Notification notification)
		{
			Shown [id] = notification;
			DeviceLog.Record ("notification", "#" + id + " " + notification);
		}
		public void Cancel (int id) => Shown.Remove (id);
	}
}
