using Xamarin.Forms;

namespace ElneRen.Views
{
    /// <summary>
    /// ScrollView used by IntroPage; the Android head may give it its own renderer.
    /// </summary>
    public class AndroidScrollViewRender : ScrollView
    {
    }
}
