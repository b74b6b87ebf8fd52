using Android.App;
using Android.Content;
using Android.OS;

using ElneRen.Entities;
using ElneRen.Services;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// The button vibration: only when the user turned it on in the settings (Impostazioni.VibrazionePulsanti)
    /// and the device has a vibrator; Vibrate() lasts the Lenght set there.
    /// </summary>
    public class VibratorServices : IVibratorServices
    {
        Vibrator Vibratore => (Vibrator)Android.App.Application.Context.GetSystemService(Context.VibratorService);

        public bool CanVibrate
        {
            get { return Impostazioni.VibrazionePulsanti != null && Impostazioni.VibrazionePulsanti.IsEnabled && Vibratore.HasVibrator; }
        }

        public void Vibrate()
        {
            Vibrate(Impostazioni.VibrazionePulsanti?.Lenght ?? new VibrationEnt().Lenght);
        }

        public void Vibrate(int milliseconds)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                Vibratore.Vibrate(VibrationEffect.CreateOneShot(milliseconds, VibrationEffect.DefaultAmplitude));
            else
                Vibratore.Vibrate(milliseconds);
        }
    }
}
