using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// Visible when the match has at least one video (Videos list not null or empty).
    /// </summary>
    public class ShowVideoIsVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IsVisibleConverter.HaValore(value as System.Collections.ICollection);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }
}
