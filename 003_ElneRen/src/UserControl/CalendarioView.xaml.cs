/*
 * Click handlers for a calendar view: each reads the Tag of the tapped control and passes it to a
 * command on the app-wide season or calendar model, running that command only when CanExecute
 * allows it.
 */
using System;
using ElneRen.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarioView : ContentView
    {
        public CalendarioView()
        {
            InitializeComponent();
        }

        async private void dettaglioSquadra_Click(object sender, EventArgs e)
        {
            // A null Tag gives a null string here, so null and empty tags both skip the team
            // detail.
            string s = ((MyBaseControl)sender).Tag?.ToString();
            if (s != "" && s != null)
            {
                // The team is selected by name before the command runs, because the command itself
                // receives only an empty parameter.
                App.StagioneModel.SquadraSelezionataByName = s;

                if (App.StagioneModel.VisualizzaDettaglioSquadraCommand.CanExecute(""))
                {
                    await App.StagioneModel.VisualizzaDettaglioSquadraCommand.Execute("");
                }
            }
        }

        private void calendario_Click(object sender, EventArgs e)
        {
            // The Tag must hold a CalendarioEnt, or the cast throws.
            CalendarioEnt c = (CalendarioEnt)(((MyBaseControl)sender).Tag);
            if (App.CalendarioModel.DettaglioPartitaCommand.CanExecute(c))
            {
                App.CalendarioModel.DettaglioPartitaCommand.Execute(c);
            }
        }

        private void btnVideo_Clicked(object sender, EventArgs e)
        {
            CalendarioEnt c = (CalendarioEnt)((CustomImage)sender).Tag;
            // A null Tag means no match is attached, so the video command is not run.
            if (c != null)
            {
                if (App.CalendarioModel.MostraVideoPartitaCommand.CanExecute(c))
                {
                    App.CalendarioModel.MostraVideoPartitaCommand.Execute(c);
                }
            }
        }
    }
}
