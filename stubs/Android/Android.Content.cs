// Stand-in for Android.Content, Android.Content.Res, Android.Content.PM, Android.Net and
// Android.Provider (Mono.Android): contexts, intents and broadcasts, served by the host (Stubs.Android.AppLauncher).
using System;
using System.Collections.Generic;
using System.IO;
using Android.OS;
using Android.Runtime;
using Stubs.Android;

namespace Android.Content
{
	[Register ("android/content/Context", DoNotGenerateAcw = true)]
	public abstract class Context : Java.Lang.Object
	{
		public const string NotificationService = "notification";
		public const string VibratorService = "vibrator";

		protected Context () { }
		protected Context (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }

		public string PackageName => AppLauncher.Manifest.Package;
		public PM.PackageManager PackageManager { get; } = new PM.PackageManager ();
		public Res.AssetManager Assets { get; } = new Res.AssetManager ();
		public ContentResolver ContentResolver { get; } = new ContentResolver ();
		public Java.IO.File FilesDir => AppLauncher.DataFolder ("files");

		public Java.Lang.Object GetSystemService (string name) => AppLauncher.SystemService (name);
		public void SendBroadcast (Intent intent) => AppLauncher.SendBroadcast (intent);
		public void StartService (Intent service) => AppLauncher.StartService (service);
		public virtual void StartActivity (Intent intent) => AppLauncher.StartActivity (intent, -1);
	}

	public class ContextWrapper : Context
	{
		public ContextWrapper () { }
		protected ContextWrapper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}

	[Flags]
	public enum ActivityFlags { NewTask = 0x10000000 }

	[Register ("android/content/Intent", DoNotGenerateAcw = true)]
	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraIntent = "android.intent.extra.INTENT";

		readonly Dictionary<string, object> extras = new Dictionary<string, object> ();

		public Intent () { }
		public Intent (string action) { Action = action; }
		public Intent (string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent (Context packageContext, Type type) { Component = type; }

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public Type Component { get; set; }
		public ActivityFlags Flags { get; set; }

		public Intent SetAction (string action) { Action = action; return this; }
		public Intent SetData (Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType (string type) { Type = type; return this; }
		public Intent AddFlags (ActivityFlags flags) { Flags |= flags; return this; }
		public Intent PutExtra (string name, string value) { extras [name] = value; return this; }
		public Intent PutExtra (string name, IParcelable value) { extras [name] = value; return this; }

		public static Intent CreateChooser (Intent target, string title)
			=> new Intent (ActionChooser).PutExtra (ExtraIntent, target).PutExtra (ExtraTitle, title);

		public override string ToString ()
		{
			var s = "action=" + Action;
			if (Component != null) s += " component=" + Component.Name;
			if (Type != null) s += " type=" + Type;
			if (Data != null) s += " data=" + Data;
			foreach (var e in extras)
				s += " " + e.Key + "=" + (e.Value is Intent i ? "[" + i + "]" : e.Value);
			return s;
		}
	}

	[Register ("android/content/BroadcastReceiver", DoNotGenerateAcw = true)]
	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
		public abstract void OnReceive (Context context, Intent intent);
	}

	/// <summary>Opens the streams behind file and app-resource addresses.</summary>
	public class ContentResolver : Java.Lang.Object
	{
		public Stream OpenInputStream (Android.Net.Uri uri) => File.OpenRead (AppLauncher.LocalPath (uri.ToString ()));
	}
}

namespace Android.Content.Res
{
	/// <summary>The app's Assets folder, as shipped with the head.</summary>
	public class AssetManager : Java.Lang.Object
	{
		public Stream Open (string fileName) => File.OpenRead (Path.Combine (AppLauncher.AppDir, "Assets", fileName));
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum PackageInfoFlags { }

	[Flags]
	public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

	public class PackageInfo : Java.Lang.Object
	{
		public int VersionCode { get; internal set; }
	}

	/// <summary>Answers from the head's AndroidManifest.xml.</summary>
	public class PackageManager : Java.Lang.Object
	{
		public PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags)
		{
			var m = AppLauncher.Manifest;
			// Only the app's own package is known here, and any other name throws; Android returns
			// the info of any installed package. The result carries only VersionCode.
			if (packageName != m.Package)
				throw new NameNotFoundException (packageName);
			return new PackageInfo { VersionCode = m.VersionCode };
		}

		public class NameNotFoundException : Java.Lang.Exception
		{
			public NameNotFoundException (string name) : base (name) { }
		}
	}
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object, IParcelable
	{
		readonly string value;
		Uri (string value) { this.value = value; }
		public static Uri Parse (string uriString) => new Uri (uriString);
		public static Uri FromFile (Java.IO.File file) => new Uri ("file://" + file.AbsolutePath);
		public override string ToString () => value;
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";
			/// <summary>The device's id: made once per device and kept in its data folder.</summary>
			public static string GetString (Android.Content.ContentResolver resolver, string name)
			{
				// Only the device id is answered. Every other setting name gives null here, while
				// Android looks that setting up.
				if (name != AndroidId)
					return null;
				var file = Path.Combine (AppLauncher.DataFolder ("").AbsolutePath, "android_id");
				if (!File.Exists (file))
					File.WriteAllText (file, Guid.NewGuid ().ToString ("N").Substring (0, 16));
				return File.ReadAllText (file);
			}
		}
	}
}
