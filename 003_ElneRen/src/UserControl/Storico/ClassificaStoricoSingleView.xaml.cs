/*
 * Displays a historical standings entry; clicking its control passes the team name to the shared
 * season model and opens that team's details.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl.Storico
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassificaStoricoSingleView : ContentView
    {
        public ClassificaStoricoSingleView()
        {
            InitializeComponent();
        }

        async void dettaglioSquadra_Click(object sender, EventArgs e)
        {
            MyBaseControl myBtn = (MyBaseControl)sender;
            // The team name is carried in the control's Tag, and a missing Tag yields null.
            string NomeSquadraToCheck = myBtn.Tag?.ToString();

            // Empty or missing names skip both the selection and the command.
            if (NomeSquadraToCheck != null && NomeSquadraToCheck != "")
            {
                App.StagioneModel.SquadraSelezionataByName = NomeSquadraToCheck;
                // The selection is stored first, and the command runs only when CanExecute allows
                // it.
                if (App.StagioneModel.VisualizzaDettaglioSquadraCommand.CanExecute(""))
                {
                    await App.StagioneModel.VisualizzaDettaglioSquadraCommand.Execute("");
                }
            }
        }
    }
}
