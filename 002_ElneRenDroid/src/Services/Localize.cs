using System.Globalization;
using System.Threading;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// The device's language (the system's UI culture), applied to the app's thread.
    /// </summary>
    public class Localize : ILocale
    {
        public string GetCurrent()
        {
            return CultureInfo.CurrentUICulture.Name;
        }

        public void SetLocale()
        {
            var cultura = new CultureInfo(GetCurrent());
            Thread.CurrentThread.CurrentCulture = cultura;
            Thread.CurrentThread.CurrentUICulture = cultura;
        }
    }
}
