/*
 * Shares the app-wide App.HomePageModel with this view: it registers it as an application resource
 * before the XAML loads and binds to it, then runs its full-ranking command on click and vibrates
 * when supported.
 */
using System;
using static ElneRen.Common.Global;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Main_Classifica : ContentView
    {
        public Main_Classifica()
        {
            // Resources.Add throws on a duplicate key, so only the first instance registers the
            // model; this happens before InitializeComponent so the resource already exists when
            // the XAML loads.
            if (!Application.Current.Resources.ContainsKey("HomePageModel"))
            {
                Application.Current.Resources.Add("HomePageModel", App.HomePageModel);
            }
            InitializeComponent();

            BindingContext = App.HomePageModel;
        }

        private void Classifica_Click(object sender, EventArgs e)
        {
            App.HomePageModel.TuttaLaClassificaCommand.Execute("");
        }

        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            if (VibrationService.CanVibrate)
            {
                VibrationService.Vibrate();
            }
        }
    }
}
