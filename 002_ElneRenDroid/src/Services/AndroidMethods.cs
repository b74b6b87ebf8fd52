using System;
using System.Net.Http;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using Xamarin.Forms;

using ElneRen.Services;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// The device side of the shared code: device id, installed version, toasts, closing, review, immersive view.
    /// </summary>
    public class AndroidMethods : IAndroidServices
    {
        static readonly HttpClient http = new HttpClient();

        Context Contesto => Android.App.Application.Context;
        Activity Attivita => (Activity)Forms.Context;

        public string GetDeviceId()
        {
            return Android.Provider.Settings.Secure.GetString(Contesto.ContentResolver, Android.Provider.Settings.Secure.AndroidId) ?? "";
        }

        /// <summary>
        /// The versionCode of the installed package, as its manifest declares it.
        /// </summary>
        public int GetAppVersion()
        {
            return Contesto.PackageManager.GetPackageInfo(Contesto.PackageName, 0).VersionCode;
        }

        public Task CloseApp()
        {
            Attivita.RunOnUiThread(Attivita.FinishAffinity);
            return Task.CompletedTask;
        }

        public void AndroidCloseApp() => CloseApp();

        /// <summary>
        /// Not called by the shared code.
        /// </summary>
        public void ShowAdDialog()
        {
        }

        /// <summary>
        /// The HTML text of the page at the address s.
        /// </summary>
        public string CaricaPaginaHtml(string s)
        {
            return http.GetStringAsync(s).GetAwaiter().GetResult();
        }

        public void ShowToast(string testo, bool longLength = false)
        {
            Attivita.RunOnUiThread(() => Toast.MakeText(Contesto, testo, longLength ? ToastLength.Long : ToastLength.Short).Show());
        }

        /// <summary>
        /// Opens the store's review page of this package.
        /// </summary>
        public void ShowInAppReview()
        {
            Attivita.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + Contesto.PackageName)));
        }

        /// <summary>
        /// Immersive: the app's window goes full screen, without the status bar.
        /// </summary>
        public void ImmersiveView(bool immersive)
        {
            Attivita.RunOnUiThread(() =>
            {
                if (immersive)
                {
                    Attivita.Window.ClearFlags(WindowManagerFlags.ForceNotFullscreen);
                    Attivita.Window.AddFlags(WindowManagerFlags.Fullscreen);
                }
                else
                {
                    Attivita.Window.ClearFlags(WindowManagerFlags.Fullscreen);
                    Attivita.Window.AddFlags(WindowManagerFlags.ForceNotFullscreen);
                }
            });
        }
    }
}
