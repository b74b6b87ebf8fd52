/*
 * Code-behind that binds the view to App.HomePageModel, sends a tapped video to its detail command
 * and vibrates on a button press where supported.
 */
using System;
using static ElneRen.Common.Global;
using ElneRen.Entities;
using ElneRen.UserControl;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Main_Video : ContentView
	{
		public Main_Video ()
		{
            // Add throws on a duplicate key, so a second instance of this view must skip it.
            if (!Application.Current.Resources.ContainsKey("HomePageModel"))
            {
                Application.Current.Resources.Add("HomePageModel", App.HomePageModel);
            }
			InitializeComponent ();
            BindingContext = App.HomePageModel;
        }
				
		void Video_Click(object sender, EventArgs e)
		{
			// The sender's Tag must hold a Video, or the cast throws.
			ElneRen.Entities.Video video = (ElneRen.Entities.Video)((MyBaseControl)sender).Tag;
			App.HomePageModel.DettaglioVideoCommand.Execute(video);
		}

        void vibrazioneButton_Click(object sender, EventArgs e)
        {
            if (ElneRen.Common.Global.VibrationService.CanVibrate)
            {
                ElneRen.Common.Global.VibrationService.Vibrate();
            }
        }
    }
}
