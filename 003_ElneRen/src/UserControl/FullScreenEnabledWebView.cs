using Xamarin.Forms;

namespace ElneRen.UserControl
{
    /// <summary>
    /// WebView for the match videos; the platform renderer may let its player go full screen.
    /// </summary>
    public class FullScreenEnabledWebView : WebView
    {
    }
}
