/*
 * Reads a team name from the Tag of the control that raised the click, stores it on the shared
 * App.StagioneModel, then runs that model's VisualizzaDettaglioSquadraCommand.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.ServiceModel.Syndication;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl.Storico
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopScoresStoricoSingleView : ContentView
    {
        public TopScoresStoricoSingleView()
        {
            InitializeComponent();
        }

        private async void dettaglioSquadra_Click(object sender, EventArgs e)
        {
            //sender raccogliere il tag
            string SquadraName = ((MyBaseControl)sender).Tag?.ToString();

            // A missing or empty Tag ends the handler without changing the selection.
            if ((SquadraName != null) && SquadraName != "")
            {
                // Set before the command runs, so the selection is in place first.
                App.StagioneModel.SquadraSelezionataByName = SquadraName;

                // Execution is skipped when the command reports it cannot run.
                if (App.StagioneModel.VisualizzaDettaglioSquadraCommand.CanExecute(""))
                { await App.StagioneModel.VisualizzaDettaglioSquadraCommand.Execute(""); }

            }
        }

    }
}
