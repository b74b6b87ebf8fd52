using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// The separator line under a live-score row is shown under match milestones (Evento.Tipo not a
    /// team event, see EventoVisibilityConverter), so it divides the periods of the match.
    /// </summary>
    public class VisibilityLineLiveScoreConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !EventoVisibilityConverter.EventoDiSquadra(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }
}
