/*
 * Binds this view to App.HomePageModel, forwards a tapped control's string Tag to that model's
 * DettaglioNotiziaCommand, and vibrates when the device allows it.
 */
using ElneRen;
using static ElneRen.Common.Global;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Main_NotiziePage : ContentView
    {
        public Main_NotiziePage()
        {
            InitializeComponent();

            // Set once at construction, so later reassigning App.HomePageModel won't rebind this
            // view.
            BindingContext = App.HomePageModel;
        }

        private void Notizia_Click(object sender, EventArgs e)
        {
            // A null Tag passes through as null, while a sender that isn't a MyBaseControl makes
            // the cast throw.
            var tag = (string)((ElneRen.UserControl.MyBaseControl)sender).Tag;
            App.HomePageModel.DettaglioNotiziaCommand.Execute(tag);
        }

        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            if (VibrationService.CanVibrate)
                VibrationService.Vibrate();
        }
    }
}
