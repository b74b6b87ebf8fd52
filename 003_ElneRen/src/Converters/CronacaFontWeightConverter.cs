using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// Commentary lines that carry a minute (CommentaryEnt.Minuto not empty) are bold; the
    /// narrative lines without a minute are normal.
    /// </summary>
    public class CronacaFontWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrWhiteSpace(value as string) ? FontAttributes.None : FontAttributes.Bold;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
