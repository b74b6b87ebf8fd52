/*
 * Displays live matches: the constructor registers the shared live-score model as an application
 * resource before loading the XAML, and tapping a match passes its tag to the main model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LiveMatchPage : ContentView
    {
        public LiveMatchPage()
        {
            // Resources.Add throws on a duplicate key, so only the first instance registers the
            // model.
            if (!Application.Current.Resources.ContainsKey("LiveScoreViewModel"))
            {
                Application.Current.Resources.Add("LiveScoreViewModel", App.LiveScoreModel);
            }
            InitializeComponent();
        }
        private async void LiveMatch_Click(object sender, EventArgs e)
        {
            // The sender must be a MyBaseControl with a non-null Tag, or the cast or ToString
            // throws.
            string s = ((MyBaseControl)sender).Tag.ToString();
            await App.MainModel.LiveScore_task(s);
        }
    }
}
