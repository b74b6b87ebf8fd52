/*
 * Binds the view to the shared App.HomePageModel, passes the tapped control's SondaggioEnt to its
 * detail command, and vibrates the device when it can.
 */
using System;
using ElneRen.Entities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace ElneRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Main_Sondaggi : ContentView
	{
		public Main_Sondaggi()
		{
			// Registered before InitializeComponent so the XAML can resolve this key; the
			// ContainsKey check keeps Add from throwing when the view is built again.
			if (!Application.Current.Resources.ContainsKey("HomePageModel")) { Application.Current.Resources.Add("HomePageModel", App.HomePageModel); }
			InitializeComponent();
			this.BindingContext = App.HomePageModel;
		}

		private void Sondaggio_Click(object sender, EventArgs e)
		{
			// The sender must be a MyBaseControl whose Tag holds a SondaggioEnt, or the casts
			// throw.
			SondaggioEnt sondaggio = (SondaggioEnt)((UserControl.MyBaseControl)sender).Tag;
			App.HomePageModel.DettaglioSondaggioCommand.Execute(sondaggio);
		}

		private void vibrazioneButton_Click(object sender, EventArgs e)
		{
			// Vibrates only where the service reports support.
			if (Common.Global.VibrationService.CanVibrate)
			{
				Common.Global.VibrationService.Vibrate();
			}
		}
	}
}
