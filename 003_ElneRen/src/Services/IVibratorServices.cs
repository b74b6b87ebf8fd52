/*
 * Vibration contract with a capability flag, plus a default vibrate and a millisecond-length one.
 */
namespace ElneRen.Services
{
    public interface IVibratorServices
    {
        bool CanVibrate { get; }
        void Vibrate();
        void Vibrate(int milliseconds);
    }
}
