using System;
using System.Globalization;
using ElneRen.Resx;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// Shows a player's role (GiocatoreEnt.Ruolo) in the app language. Known roles, in Italian or
    /// English and in any case, map to their AppResources text; any other text is shown as it is.
    /// </summary>
    public class RuoloConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ruolo = value as string;
            if (string.IsNullOrEmpty(ruolo))
            {
                return "";
            }
            switch (ruolo.Trim().ToLowerInvariant())
            {
                case "portiere":
                case "goalkeeper":
                    return AppResources.portiere;
                case "difensore":
                case "defender":
                    return AppResources.difensore;
                case "centrocampista":
                case "midfielder":
                    return AppResources.centrocampista;
                case "attaccante":
                case "attacker":
                case "forward":
                    return AppResources.attaccante;
                case "allenatore":
                case "coach":
                    return AppResources.allenatore;
                case "allenatoreseconda":
                    return AppResources.allenatoreseconda;
                case "preparatoreportieri":
                    return AppResources.preparatoreportieri;
                default:
                    return ruolo;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
