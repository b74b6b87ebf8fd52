/*
 * Defines a compiled-XAML view whose button handler vibrates the device through VibrationService
 * from Global, only when CanVibrate allows it.
 */
using System;
using static ElneRen.Common.Global;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.UserControl.ControlViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListOfTeamView : ContentView
    {
        public ListOfTeamView()
        {
            // Builds the controls declared in the XAML; it must run before they are used.
            InitializeComponent();
        }

        #region Metodi di gestione 
        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            //Faccio vibrare il dispositivo alla pressione del bottone
            if (VibrationService.CanVibrate)
            {
                // Devices reporting no vibration support skip this call.
                VibrationService.Vibrate();
            }
        }

        #endregion
    }
}
