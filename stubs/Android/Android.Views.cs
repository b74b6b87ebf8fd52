// Stand-in for Android.Views, Android.Widget, Android.Util, Android.Webkit and Android.Database
// (Mono.Android). Toast and Log write to the device log; views only carry what renderers set on them.
using System;
using Android.Content;
using Android.Runtime;
using Stubs.Android;

namespace Android.Views
{
	public class View : Java.Lang.Object
	{
		public View (Context context) { Context = context; }
		public Context Context { get; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
	}

	public class ViewGroup : View
	{
		public ViewGroup (Context context) : base (context) { }

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public LayoutParams (int width, int height) { }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams (int width, int height) : base (width, height) { }
		}
	}

	[Flags]
	public enum WindowManagerFlags { Fullscreen = 1024, ForceNotFullscreen = 2048 }

	/// <summary>The activity's window; flag changes go to the device log.</summary>
	public class Window : Java.Lang.Object
	{
		public WindowManagerFlags Flags { get; private set; }
		public void AddFlags (WindowManagerFlags flags) { Flags |= flags; DeviceLog.Record ("window", "flags " + Flags); }
		public void ClearFlags (WindowManagerFlags flags) { Flags &= ~flags; DeviceLog.Record ("window", "flags " + Flags); }
	}
}

namespace Android.Widget
{
	public class LinearLayout : Android.Views.ViewGroup
	{
		public LinearLayout (Context context) : base (context) { }

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams (int width, int height) : base (width, height) { }
		}
	}

	public enum ToastLength { Short = 0, Long = 1 }

	/// <summary>A toast: Show writes its text to the device log, as the screen would show it.</summary>
	public class Toast : Java.Lang.Object
	{
		readonly string text;
		readonly ToastLength length;
		Toast (string text, ToastLength length) { this.text = text; this.length = length; }
		public static Toast MakeText (Context context, string text, ToastLength duration) => new Toast (text, duration);
		public void Show () => DeviceLog.Record ("toast", text + (length == ToastLength.Long ? " (long)" : ""));
	}
}

namespace Android.Util
{
	/// <summary>Logcat: each line goes to the device log under "log".</summary>
	public static class Log
	{
		static int Write (string level, string tag, string msg) { DeviceLog.Record ("log", level + "/" + tag + ": " + msg); return 0; }
		public static int Warn (string tag, string msg) => Write ("W", tag, msg);
		public static int Error (string tag, string msg) => Write ("E", tag, msg);
	}
}

namespace Android.Webkit
{
	[Register ("android/webkit/SslErrorHandler", DoNotGenerateAcw = true)]
	public class SslErrorHandler : Java.Lang.Object { }
}

namespace Android.Database
{
	[Register ("android/database/Cursor", DoNotGenerateAcw = true)]
	public interface ICursor : IJavaObject { }
}
