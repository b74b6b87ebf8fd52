using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalaSoft.MvvmLight.Command;
using ElneRen.Models;
using ElneRen.ViewModels;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StoricoVideoPage : PageBase
    {
    }
}
