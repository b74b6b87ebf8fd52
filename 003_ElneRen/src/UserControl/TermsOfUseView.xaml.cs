/*
 * Shows the terms-of-use panel and handles its events. The two link handlers open the terms and
 * privacy addresses from OtherOptionsEnt through the system launcher. The switch and close
 * handlers read BindingContext as a ModelBase each time they run and set its acceptance and
 * visibility flags. The switch state is also stored in persistent settings.
 */
using System;

using static ElneRen.Common.Global;
using ElneRen.ViewModel;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TermsOfUseView : ContentView
	{
		ModelBase model;
		bool introBlogIsVisible = true;
		public TermsOfUseView()
		{
			InitializeComponent();
		}

		async void terminiECondizioniLink_Click(object sender, EventArgs e)
		{
			await Launcher.OpenAsync(new Uri(OtherOptionsEnt.TermsOfUse));
		}

		async void policyPrivacyLink_Click(object sender, EventArgs e)
		{
			await Launcher.OpenAsync(new Uri(OtherOptionsEnt.PolicyPrivacy));
		}

		void chiudiTermsOfUse_Click(object sender, EventArgs e)
		{
			if (VibrationService.CanVibrate)
			{
				VibrationService.Vibrate();
			}
			// BindingContext is read again on each tap, so the current model is updated; a null
			// context skips both updates.
			model = (ModelBase)BindingContext;
			if (model != null)
			{
				model.TermsOfUseIsVisible = false;
				model.TermsOfUseAccepted = true;
			}
		}

		void chkTermsOfUse_Toggled(object sender, ToggledEventArgs e)
		{

			model = (ModelBase)BindingContext;
			// The switch state sets whether the terms are accepted, which enables the OK button
			// because its IsEnabled is bound to TermsOfUseAccepted.
			model.TermsOfUseAccepted = e.Value;
			// Stores the switch state under this key so it persists across app launches.
			Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("IntroBlogVisualizzato", chkTermsOfUse.IsToggled);
		}

		public bool IntroBlogIsVisible
		{
			get
			{
				return introBlogIsVisible;
			}
			set
			{
				introBlogIsVisible = value;
				// Shows or hides the introBlog element directly, then notifies any bindings on
				// IntroBlogIsVisible.
				introBlog.IsVisible = value;
				OnPropertyChanged("IntroBlogIsVisible");
			}
		}
	}
}
