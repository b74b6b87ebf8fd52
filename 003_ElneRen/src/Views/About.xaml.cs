/*
 * Code-behind for the about page: it binds to the app-wide AboutModel and registers itself as that
 * model's View, and on each appearance updates the global current-page state. Its handlers send a
 * feedback mail and trigger a vibration.
 */
using ElneRen.Common;
using ElneRen.ViewModel;
using System;
using Xamarin.Forms;

namespace ElneRen.Views
{
    public partial class AboutPage : ContentPage
    {
        private AboutModel _model;

        public AboutPage()
        {
            InitializeComponent();
            _model = App.AboutModel;
            this.BindingContext = _model;
            this.Appearing += AboutPage_Appearing;


            _model.View = this;
        }

        private void AboutPage_Appearing(object sender, EventArgs e)
        {
            Global.ControllaNavigationBack(this);
            Global.PaginaAttuale = Global.PagineAppEnum.About;
            App.MainModel.AggiornaFunzioneAttuale();
        }

        private void feedback_Click(object sender, EventArgs e)
        {
            // The mail subject is the fixed text with App.SquadraApp appended, and sending goes
            // through the cloud service from App.CreateService.
            App.CreateService.CloudService().SendMail("mailto:feedback@mail.example?subject=Passion" + App.SquadraApp);
        }


        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            if (Global.VibrationService.CanVibrate)
            {
                Global.VibrationService.Vibrate();
            }
        }


    }
}
