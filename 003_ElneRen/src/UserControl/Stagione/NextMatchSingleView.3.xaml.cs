using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl.Stagione
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NextMatchSingleView : ContentView
    {
        
    }
}
