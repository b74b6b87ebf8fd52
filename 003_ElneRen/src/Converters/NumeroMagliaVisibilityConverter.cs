using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// The number on the shirt is shown only when it is a real number (GiocatoreEnt.Numero greater
    /// than 0), so 0 is never printed.
    /// </summary>
    public class NumeroMagliaVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int numero && numero > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }
}
