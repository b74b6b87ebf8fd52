/*
 * Picks a background color resource by a boolean binding: false gives "notificationbackcolor",
 * true gives "defaultbackcolor".
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    public class BackgroundNotificationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Casting to bool throws if the bound value is null or is not a bool.
            if ((bool)value == false)
                return Application.Current.Resources["notificationbackcolor"];
            else
                return Application.Current.Resources["defaultbackcolor"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }
}
