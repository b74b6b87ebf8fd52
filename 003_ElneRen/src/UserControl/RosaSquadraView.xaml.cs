/*
 * Registers the shared App.RosaSquadraModel as an application resource, loads the XAML, and passes
 * the tapped view's ClassId to that model's DettaglioGiocatoriCommand.
 */
using System;
using System.ComponentModel.Design;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RosaSquadraView : ContentView
    {
        public RosaSquadraView()
        {
            // The check avoids Add throwing on a duplicate key when a second instance is built;
            // registration precedes InitializeComponent so XAML can resolve the key.
            if (!Application.Current.Resources.ContainsKey("RosaSquadraViewModel"))
            {
                Application.Current.Resources.Add("RosaSquadraViewModel", App.RosaSquadraModel);
            }
            InitializeComponent();
        }

        void rosaSquadra_Click(object sender, EventArgs e)
        {
            string val = ((View)sender).ClassId;
            App.RosaSquadraModel.DettaglioGiocatoriCommand.Execute(val);
        }
    }
}
