using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// Shows a header row when the item is a header (Intestazione true). The parameter "!" shows the
    /// match rows instead.
    /// </summary>
    public class IntestazioneConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IsVisibleConverter.HaValore(value) != IsVisibleConverter.Inverti(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }
}
