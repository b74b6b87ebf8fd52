/*
 * Five navigation modes with default values, from Back at 0 through Reset at 4.
 */
namespace ElneRen.UserControl
{
    public enum WebViewerNavigationMode
    {
        Back,
        Forward,
        New,
        Refresh,
        Reset
    }
}
