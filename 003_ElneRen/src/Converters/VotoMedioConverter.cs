using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// Average player rating (GiocatoreEnt.MediaVoto, nullable) with one decimal; no rating yet
    /// (null) gives an empty text.
    /// </summary>
    public class VotoMedioConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double media)
            {
                return media.ToString("0.0", culture);
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
