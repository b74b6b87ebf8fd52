// Stands in for the device part of Xamarin.Essentials that the app calls (the served package's netstandard
// build only throws): Connectivity, DeviceInfo.Manufacturer, Launcher. The host may set DeviceInfo.HostManufacturer
// and Launcher.HostOpen.
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { None, Internet }

    public static class Connectivity
    {
        // Internet when a network interface other than loopback or tunnel is up.
        public static NetworkAccess NetworkAccess => NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.None;
    }

    public static class DeviceInfo
    {
        /// <summary>Host hook: the device maker as the host reports it.</summary>
        public static Func<string> HostManufacturer;

        const string VendorFile = "/sys/class/dmi/id/sys_vendor";

        public static string Manufacturer =>
            HostManufacturer?.Invoke() ?? (File.Exists(VendorFile) ? File.ReadAllText(VendorFile).Trim() : "unknown");
    }

    public static class Launcher
    {
        /// <summary>Host hook: opens an address the way the host does (an intent on the Android stand-in).</summary>
        public static Action<Uri> HostOpen;

        public static Task OpenAsync(Uri uri)
        {
            if (HostOpen != null)
                HostOpen(uri);
            else
                Console.WriteLine("Launcher: open " + uri);
            return Task.CompletedTask;
        }
    }
}
