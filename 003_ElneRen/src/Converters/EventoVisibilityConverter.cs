using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// Evento.Tipo: 0 goal, 1 yellow card, 2 red card, 3 player in, 4 player out are team events,
    /// shown on the home/away side; any other value is a match milestone (kick-off, half time,
    /// end) shown centred. True for a team event; the parameter "!" gives true for a milestone.
    /// </summary>
    public class EventoVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return EventoDiSquadra(value) != IsVisibleConverter.Inverti(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }

        public static bool EventoDiSquadra(object tipo)
        {
            return tipo is int t && t >= 0 && t <= 4;
        }
    }
}
