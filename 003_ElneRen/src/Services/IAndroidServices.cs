/*
 * Platform contract covering device id and app version, closing the app either as a Task or
 * directly, an ad dialog, HTML loading, toasts, in-app review and immersive mode.
 */
using System.Threading.Tasks;

namespace ElneRen.Services
{
    public interface IAndroidServices
    {
        string GetDeviceId();
        int GetAppVersion();
        Task CloseApp();
        void AndroidCloseApp();
        void ShowAdDialog();
        string CaricaPaginaHtml(string s);
        void ShowToast(string testo, bool longLength = false);
        void ShowInAppReview();
        void ImmersiveView(bool immersive);
    }
}
