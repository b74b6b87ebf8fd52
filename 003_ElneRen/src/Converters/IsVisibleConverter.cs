using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// True when the value has content: a true bool, a non-empty string or collection, a non-zero
    /// number, any other non-null object. The parameter "!" inverts the result.
    /// </summary>
    public class IsVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return HaValore(value) != Inverti(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }

        /// <summary>
        /// The content rule shared by the visibility converters.
        /// </summary>
        public static bool HaValore(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case bool b:
                    return b;
                case string s:
                    return s != "";
                case ICollection c:
                    return c.Count > 0;
                case IConvertible n when n.GetTypeCode() >= TypeCode.SByte && n.GetTypeCode() <= TypeCode.Decimal:
                    return n.ToDouble(CultureInfo.InvariantCulture) != 0;
                default:
                    return true;
            }
        }

        public static bool Inverti(object parameter)
        {
            return parameter != null && parameter.ToString() == "!";
        }
    }
}
