using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// Evento.AwayHome is "A" for the home team and "B" for the away team (LiveScoreDetailModel).
    /// The parameter "imageLeft" is true for home events, "imageRight" for away events.
    /// </summary>
    public class VisibilityImageLiveScoreConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (parameter as string)
            {
                case "imageLeft":
                    return (value as string) == "A";
                case "imageRight":
                    return (value as string) == "B";
                default:
                    return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }
}
