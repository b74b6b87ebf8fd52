/*
 * Resolves localized strings through a platform locale service taken from DependencyService,
 * reading the AppResources resource set in this assembly for the culture that service reports.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;

namespace ElneRen
{
    public class L10n
    {
        public static void SetLocale()
        {
            DependencyService.Get<ILocale>().SetLocale();
        }

        public static string Locale()
        {
            return DependencyService.Get<ILocale>().GetCurrent();
        }

        public static string Localize(string key, string comment)
        {
            var locale = Locale();
            var resourceManager = new ResourceManager("ElneRen.Resx.AppResources", typeof(L10n).GetTypeInfo().Assembly);
            // new CultureInfo throws on an unrecognized locale name, and GetString returns null
            // when the key is missing.
            return resourceManager.GetString(key, new CultureInfo(locale));
        }
    }
}
