using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : PageBase
    {
    }
}
