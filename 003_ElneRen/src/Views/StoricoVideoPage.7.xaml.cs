using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using ElneRen.Service;
using ElneRen.AbstractClasses;


namespace ElneRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StoricoVideoPage : PageBase
	{
	}
}
