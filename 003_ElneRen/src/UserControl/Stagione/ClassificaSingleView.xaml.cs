/*
 * Code-behind for a standings view: a tap reads a team name from the tapped control's Tag, stores
 * it as the shared season model's selected team, then runs that model's team-detail command if
 * allowed.
 */
using System;
using ElneRen.UserControl;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl.Stagione
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassificaSingleView : ContentView
    {
        public ClassificaSingleView()
        {
            InitializeComponent();
        }

        private void dettaglioSquadra_Tapped(object sender, EventArgs e)
        {
            // The sender must be a MyBaseControl, or the cast throws.
            string _valore = ((MyBaseControl)sender).Tag?.ToString();
            
            // A missing or empty Tag leaves the current selection unchanged and opens nothing.
            if (_valore != null && _valore != "")
            {
                App.StagioneModel.SquadraSelezionataByName = _valore;

                if (App.StagioneModel.VisualizzaDettaglioSquadraCommand.CanExecute(""))
                {
                    App.StagioneModel.VisualizzaDettaglioSquadraCommand.Execute("");
                }

            }  
        }
    }
}
