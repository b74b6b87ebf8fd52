/*
 * Code-behind for the profile page: the XAML is compiled at build time and the constructor only
 * loads it.
 */
using ElneRen.DB;
using ElneRen.UserControl;
using ElneRen.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;


namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : PageBase
    {
        public ProfilePage()
        {
            InitializeComponent();
        }
    }
}
