using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// Scale of a like button (parameter "type;date;source", see YourLikeSourceConverter): the
    /// reaction the user gave to the news item is enlarged to 1.3, the others stay at 1.
    /// </summary>
    public class YourLikeFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = (parameter ?? "").ToString().Split(";".ToCharArray());
            var tuoLike = YourLikeSourceConverter.TuoLike(param);
            return tuoLike != null && tuoLike.TipoLike == param[0] ? 1.3 : 1.0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
