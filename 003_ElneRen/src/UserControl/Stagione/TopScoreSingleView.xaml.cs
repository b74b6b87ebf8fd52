/*
 * Handles taps in a top-score view by selecting the tapped control's team in the shared season
 * model, then running the team-detail command if it can execute.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl.Stagione
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TopScoreSingleView : ContentView
	{
		public TopScoreSingleView()
		{
            InitializeComponent();
        }

		private void dettaglioSquadra_Tapped(object sender, EventArgs e)
		{
			// A null Tag gives null here, so the tap is ignored.
			String pSquadraName = ((MyBaseControl)sender).Tag?.ToString();
            if (pSquadraName != null && pSquadraName != "")
            {
                // The team reaches the command only through this property, so it must be set
                // before the command runs.
                App.StagioneModel.SquadraSelezionataByName = pSquadraName;
                if (App.StagioneModel.VisualizzaDettaglioSquadraCommand.CanExecute(""))
                {
                    App.StagioneModel.VisualizzaDettaglioSquadraCommand.Execute("");
                }
            }
		}

	}
}
