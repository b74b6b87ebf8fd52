using ElneRen.Droid.Services.Monetize;
using ElneRen.Services;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// The platform services the shared code asks for through App.CreateService; each call gives a new one.
    /// </summary>
    public class CreateServices : ICreateServices
    {
        public ICloudService CloudService() => new CloudService();
        public ITimerService TimerService(string nomeTimer) => new TimerService(nomeTimer);
        public IAndroidServices AndroidServices() => new AndroidMethods();
        public IMediaService MediaService() => new MediaService();
        public IYouTubeServices YouTubeServices() => new YouTubeServices();
        public ITwitterServices TwitterServices() => new TwitterServices();
        public ILogService LogService() => new LogService();
        // This build (versionCode 400356) is the HMS store build: both ads are the HMS interstitial.
        public IMonetizeService AdMobIntService() => new AdHMSIntService();
        public IMonetizeService AdMobRewardService() => new AdHMSIntService();
        public IShareService ShareService() => new ShareService();
        public IVibratorServices VibratorServices() => new VibratorServices();
        public IBitmapServices BitmapServices() => new BitmapServices();
    }
}
