using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    public class BackgroundVotoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a bool (Voto.Votato). True picks highlightcolor from application
            // resources, false leaves the background transparent.
            if (value is bool votato && votato)
                return Application.Current.Resources["highlightcolor"];
            else
                return Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }
}
