/*
 * Compiled-XAML view that puts App.StagioneModel into the app-wide resources before loading its
 * markup.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl.ControlViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NextMatchView : ContentView
    {
        public NextMatchView()
        {
            // Later instances skip Add, which throws on a duplicate key.
            if (!Application.Current.Resources.ContainsKey("StagioneViewModel"))
            {
                Application.Current.Resources.Add("StagioneViewModel", App.StagioneModel);
            }
            // Runs after registration so the markup can resolve the resource.
            InitializeComponent();
        }
        void dettaglioSquadra_Tapped(System.Object sender, System.EventArgs e)
        {
        }
    }
}
