/*
 * Hosts one survey item, making the shared survey model available as an application resource and
 * forwarding its button clicks to that model's commands.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElneRen.UserControl;
using ElneRen.Entities;
using static ElneRen.Common.Global;
using ElneRen.Common;

namespace ElneRen.Views.Sondaggi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class SondaggioItemView : ContentView
    {
        public SondaggioItemView()
        {
            // The key is added only once, so later item views reuse it without a duplicate-key
            // error; it is done before InitializeComponent so the markup loaded there can find it.
            if (!Application.Current.Resources.ContainsKey("SondaggioViewModel"))
                Application.Current.Resources.Add("SondaggioViewModel", App.SondaggiModel);
            this.InitializeComponent();
        }

        private async void partecipaSondaggio_Click(object sender, EventArgs e)
        {

            // The clicked control's Tag holds the survey to join.
            SondaggioEnt sondaggio = (SondaggioEnt)((MyBaseControl)sender).Tag;
            if (App.SondaggiModel.ParticipaSondaggioCommand.CanExecute(sondaggio))
                App.SondaggiModel.ParticipaSondaggioCommand.Execute(sondaggio);
        }

        private async void btnAltriSondaggi_Clicked(object sender, EventArgs e)
        {
            // Haptic feedback comes before the load.
            ControllaVibrazione();
            await App.SondaggiModel.CaricaAltriSondaggiCommand.Execute("");
        }

        protected void ControllaVibrazione()
        {
            // Devices without vibration skip it silently.
            if (VibrationService.CanVibrate)
                VibrationService.Vibrate();
        }

    }
}
