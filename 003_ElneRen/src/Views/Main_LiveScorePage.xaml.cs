/*
 * Shows live scores bound to the app-wide home page model, which is also registered as a named
 * application resource. Tapping a live-score control passes that control's Tag to the model's
 * detail command, and another button vibrates the device when it can.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static ElneRen.Common.Global;
using ElneRen.UserControl;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Main_LiveScore : ContentView
	{
		public Main_LiveScore ()
		{
            // Check first, because Add would throw on a duplicate key when this view is created
            // again.
            if (!Xamarin.Forms.Application.Current.Resources.ContainsKey("HomePageModel"))
            {
                Application.Current.Resources.Add("HomePageModel", App.HomePageModel);

            }
            InitializeComponent();
            this.BindingContext = App.HomePageModel;
		}

        void LiveScore_Click(System.Object sender, System.EventArgs e)
        {
            // Throws if the sender is not a MyBaseControl or its Tag is not a string.
            var tag = (String)((MyBaseControl)sender).Tag;
            App.HomePageModel.DettaglioLiveCommand.Execute(tag);

        }

        void vibrazioneButton_Click(System.Object sender, System.EventArgs e)
        {
            // Skipped on devices without vibration support.
            if (VibrationService.CanVibrate)
                VibrationService.Vibrate();
        }

    }
}
