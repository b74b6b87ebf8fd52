/*
 * Code-behind for a view that passes taps on to the shared view models held on App. A video tap
 * reads a CalendarioEnt from the tapped image's Tag and runs the calendar model's video command. A
 * team tap stores the team name as the season model's selection, then runs its detail command.
 */
using ElneRen.Entities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarioCoppeView : ContentView
    {
        #region Costruttore
        public CalendarioCoppeView()
        {
            InitializeComponent();
        }
        #endregion

       
        #region Eventi
        private void calendario_Click(object sender, EventArgs e)
        {
           
        }
        private void btnVideo_Clicked(object sender, EventArgs e)
        {
            // The tapped sender must be a CustomImage whose Tag is a CalendarioEnt, otherwise the
            // cast throws.
            CalendarioEnt calendarioEnt = (CalendarioEnt)((CustomImage)sender).Tag;
            if (calendarioEnt != null)
            {
                // Execute runs only if CanExecute accepts the same entity.
                if (App.CalendarioModel.MostraVideoPartitaCommand.CanExecute(calendarioEnt))
                    App.CalendarioModel.MostraVideoPartitaCommand.Execute(calendarioEnt);
            }

        }
      
        private async void dettaglioSquadra_Click(object sender, EventArgs e)
        {
            // A null Tag gives null here, so both a missing and an empty name skip the command.
            string nomeSquadra = ((MyBaseControl)sender).Tag?.ToString();
            if (nomeSquadra != null && nomeSquadra != "")
            {
                // The selection is set before the command is checked and run, because both calls
                // pass only an empty string and never the name.
                App.StagioneModel.SquadraSelezionataByName = nomeSquadra;
                if (App.StagioneModel.VisualizzaDettaglioSquadraCommand.CanExecute(""))
                {
                    await App.StagioneModel.VisualizzaDettaglioSquadraCommand.Execute("");
                }
            }
        }
        #endregion
    }
}
