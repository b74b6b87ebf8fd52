/*
 * A Xamarin.Forms post view bound to the shared App.HomePageModel; tapping a post passes its Tag
 * string to the model's detail command, and a separate handler vibrates the device when vibration
 * is available.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static ElneRen.Common.Global;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Main_Post : ContentView
    {
        public Main_Post()
        {
            InitializeComponent();
            this.BindingContext = App.HomePageModel;
        }

        private void Post_Click(object sender, EventArgs e)
        {
            var s1 = ((UserControl.MyBaseControl)sender).Tag;
            // The cast fails for a Tag that is neither string nor null.
            string s2 = (string)s1;
            App.HomePageModel.DettaglioPostCommand.Execute(s2);
        }
        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            if (VibrationService.CanVibrate)
                VibrationService.Vibrate();
        }
    }
}
