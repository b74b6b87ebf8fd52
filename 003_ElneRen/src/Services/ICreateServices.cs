/*
 * Factory contract whose methods each return a service interface; only TimerService takes an
 * argument, a timer name, and AdMobIntService and AdMobRewardService both return IMonetizeService.
 */
namespace ElneRen.Services
{
    public interface ICreateServices
    {
        ICloudService CloudService();
        ITimerService TimerService(string nomeTimer);
        IAndroidServices AndroidServices();
        IMediaService MediaService();
        IYouTubeServices YouTubeServices();
        ITwitterServices TwitterServices();
        ILogService LogService();
        IMonetizeService AdMobIntService();
        IMonetizeService AdMobRewardService();
        IShareService ShareService();
        IVibratorServices VibratorServices();
        IBitmapServices BitmapServices();
    }
}
