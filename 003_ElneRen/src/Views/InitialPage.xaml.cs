/*
 * Sets up the initial page: it shows the navigation bar, binds the page to the shared app model
 * and records this page in Global.
 */
using ElneRen.Common;
using ElneRen.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
	public partial class InitialPage : ContentPage
	{
        MainModel _model;

        public InitialPage ()
		{
			InitializeComponent ();
            NavigationPage.SetHasNavigationBar(this, true);

            _model = App.MainModel;
            BindingContext = _model;

            Global.PaginaAttuale = Global.PagineAppEnum.Initial;
        }
	}
}
