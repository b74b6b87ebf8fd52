using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl.ControlViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NextMatchView : ContentView
    {
    }
}
