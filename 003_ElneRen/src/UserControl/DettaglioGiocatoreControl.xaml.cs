/*
 * A content view driven by the shared App.RosaSquadraModel. The constructor registers that model
 * as the application resource RosaSquadraViewModel before InitializeComponent, so the resource
 * exists when the markup loads. A star tap writes the chosen rating into
 * DettaglioGiocatore.TuoVoto and runs VotaGiocatoreCommand.
 */
using static ElneRen.Common.Global;
using System;
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    public partial class DettaglioGiocatoreControl : ContentView
    {
        private ViewModel.RosaSquadraModel _model;
        public DettaglioGiocatoreControl()
        {
            // The key check stops a second instance from adding the same key again, which
            // ResourceDictionary.Add would reject with an exception.
            if (!Application.Current.Resources.ContainsKey("RosaSquadraViewModel"))
            {
                Application.Current.Resources.Add("RosaSquadraViewModel", App.RosaSquadraModel);
            }
            InitializeComponent();
            _model = App.RosaSquadraModel;
        }

        public event EventHandler Clicked;
        private void grid_Clicked(object sender, EventArgs e)
        {
            EventHandler handler = Clicked;
            // Re-raised with this control as the sender, not the inner element that was tapped.
            handler?.Invoke(this, new EventArgs());
        }

        private void starClicked_click(object sender, EventArgs e)
        {
            if (VibrationService.CanVibrate)
            {
                VibrationService.Vibrate();
            }
            // ActualStar is text, and int.Parse throws unless it is a whole number; for example
            // "4" sets TuoVoto to 4 before the command runs.
            _model.DettaglioGiocatore.TuoVoto = int.Parse(((StarControl)sender).ActualStar);
            _model.VotaGiocatoreCommand.Execute(e);
        }
    }
}
