using System;
using System.Globalization;
using ElneRen.Common;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// Bold for the favourite team's name (Global.SquadraPreferita.Nome, case ignored), normal for
    /// any other team or when no favourite is set.
    /// </summary>
    public class FontWeigthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var squadra = value as string;
            if (Global.SquadraPreferita == null || string.IsNullOrEmpty(Global.SquadraPreferita.Nome) || squadra == null)
            {
                return FontAttributes.None;
            }
            return string.Equals(squadra.Trim(), Global.SquadraPreferita.Nome, StringComparison.OrdinalIgnoreCase) ? FontAttributes.Bold : FontAttributes.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
