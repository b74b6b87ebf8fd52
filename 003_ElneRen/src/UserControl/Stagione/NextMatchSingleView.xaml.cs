/*
 * Handles a tap on a team control: it reads the control's Tag as a team name, stores it on the
 * shared App.StagioneModel, then runs that model's team-detail command if it can execute.
 */
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl.Stagione
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NextMatchSingleView : ContentView
    {
        public NextMatchSingleView()
        {
            InitializeComponent();
        }

        async void dettaglioSquadra_Tapped(object sender, EventArgs e)
        {
            // The sender must be a MyBaseControl, or the cast throws; a null Tag gives a null
            // name.
            string tagSquadra = ((MyBaseControl)sender).Tag?.ToString();
            // A null or empty name skips both the selection and the command.
            if ((tagSquadra != null) && (tagSquadra != ""))
            {
                // The selection is set first, so it is already in place when the command runs.
                App.StagioneModel.SquadraSelezionataByName = tagSquadra;
                if (App.StagioneModel.VisualizzaDettaglioSquadraCommand.CanExecute(""))
                {
                    await App.StagioneModel.VisualizzaDettaglioSquadraCommand.Execute("");
                }
            }
        }
   }
}
