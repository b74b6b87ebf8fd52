// The host's side of the package stand-ins (stubs/Packages): Xamarin.Essentials.Launcher opens addresses
// with a VIEW intent, and Plugin.DeviceOrientation follows and locks the host's screen orientation.
using Android.Content;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Stubs.Android
{
	static class PackageHooks
	{
		static bool attached;

		internal static void Attach ()
		{
			if (attached)
				return;
			attached = true;
			Xamarin.Essentials.Launcher.HostOpen = uri => global::Android.App.Application.Context.StartActivity (
				new Intent (Intent.ActionView, global::Android.Net.Uri.Parse (uri.ToString ())).AddFlags (ActivityFlags.NewTask));
			DeviceOrientationImplementation.LockRequested += o => {
				var activity = AppLauncher.Activity;
				if (activity == null)
					return;
				activity.RequestedOrientation = o == null ? global::Android.Content.PM.ScreenOrientation.Unspecified
					: o == DeviceOrientations.Landscape || o == DeviceOrientations.LandscapeFlipped ? global::Android.Content.PM.ScreenOrientation.Landscape
					: global::Android.Content.PM.ScreenOrientation.Portrait;
				DeviceLog.Record ("orientation", "locked " + activity.RequestedOrientation);
				if (o != null)
					AppLauncher.SetOrientation (activity.RequestedOrientation == global::Android.Content.PM.ScreenOrientation.Landscape ? DeviceOrientation.Landscape : DeviceOrientation.Portrait);
			};
		}

		internal static void OrientationChanged (DeviceOrientation o)
			=> DeviceOrientationImplementation.NotifyOrientationChange (o == DeviceOrientation.Landscape ? DeviceOrientations.Landscape : DeviceOrientations.Portrait);
	}
}
