using Plugin.Settings;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]


    public partial class StoricoVideoPage : PageBase

    {

    }
}
