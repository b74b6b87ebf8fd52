/*
 * Starts the Android app. It overlays the connect-services configuration, initializes
 * Xamarin.Forms, registers the platform services the shared App uses and records whether Google
 * Play services are installed. It then creates and loads the App and starts the push registration
 * service. Image-picker results are passed on to the gallery service.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

using Com.Galvorio.Agconnect.Config;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using ElneRen.Common;
using ElneRen.Droid.Services;
using ElneRen.Services;

[assembly: ExportRenderer(typeof(CustomAdHMSView), typeof(ElneRen.Droid.BannerAdViewRenderer))]

namespace ElneRen.Droid
{
    [Activity(Label = "PassioneSassuolo", Icon = "@drawable/icon", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Runs right after the base OnCreate, ahead of Forms and of the registration service
            // started at the end.
            AGConnectServicesConfig.FromContext(this).OverlayWith(new HmsLazyInputStream(this));

            Forms.Init(this, savedInstanceState);
            DependencyService.Register<ILocale, Localize>();
            DependencyService.Register<IGalleryImageService, GalleryImageService>();
            // The App's static services are set before the App instance is created and loaded
            // below.
            App.SetCreateService(new CreateServices());
            App.SetParseServicesParse(new ParseServices(new CloudService()));
            // Google Play services count as available only when the device has their package.
            try { PackageManager.GetPackageInfo("com.google.android.gms", 0); App.IsPlayServiceAvailable = true; }
            catch (PackageManager.NameNotFoundException) { App.IsPlayServiceAvailable = false; }

            var app = new App();
            LoadApplication(app);
            // The master page starts only after LoadApplication has made this App the running
            // Forms application.
            app.StartMasterPage();

            // The push registration service starts last, once the App and its services are ready.
            StartService(new Intent(this, typeof(RegistrationIntentHMSService)));
        }

        /// <summary>
        /// The image picker's answer goes to the gallery service that opened it.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            (DependencyService.Get<IGalleryImageService>() as GalleryImageService)?.ImmagineScelta(requestCode, resultCode, data);
        }
    }
}
