/*
 * Code-behind that binds the page to the shared App.InfoNotiziaModel, registers itself as that
 * model's View and turns the back button on. On each appearance it records InfoNotizia as the
 * current page, which also persists it, before asking the main model to refresh. close_Click only
 * vibrates, and only when the device supports it.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.ViewModel;
using Xamarin.Forms;
using ElneRen.Resx;
using System;

namespace ElneRen.Views
{
	public partial class InfoNotiziaPage : PageBase
	{
        private InfoNotiziaModel _model;

        public InfoNotiziaPage()
        {
            InitializeComponent();
            
            _model = App.InfoNotiziaModel;
            BindingContext = _model;
            Appearing += InfoNotiziaPage_Appearing;
            // The model keeps a reference to this page, so the most recently constructed page
            // replaces any earlier one as its View.
            _model.View = this;
            App.ConsentiNavigationBack = true;
            Xamarin.Forms.NavigationPage.SetHasBackButton(this, true);
        }

		private void InfoNotiziaPage_Appearing(object sender, EventArgs e)
		{
			Global.PaginaAttuale = Global.PagineAppEnum.InfoNotizia;
            App.MainModel.AggiornaFunzioneAttuale();
        }

		void close_Click(object sender, EventArgs e)
		{
            if (Global.VibrationService.CanVibrate)
                Global.VibrationService.Vibrate();
		}
    }
}
