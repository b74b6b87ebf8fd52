using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// Counter next to the comment button. The parameter is "commento;ticks;source;title" (title cut
    /// to 40 characters by NotiziePage); it counts the top-level news comments whose DataId is that
    /// title and whose Fonte is that source, as UltimoCommentoAvatarConverter matches them. Empty
    /// when there are none.
    /// </summary>
    public class NumeroCommentiConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = (parameter ?? "").ToString().Split(";".ToCharArray());
            if (App.NotizieModel.CommentiEntNotizie == null || param.Length < 4)
            {
                return "";
            }
            var fonte = param[2];
            // A title that holds ';' was split too: the rest of the tag is the title.
            var dataId = string.Join(";", param.Skip(3));
            var numero = App.NotizieModel.CommentiEntNotizie.Count(l => l.Tipo == "news" && l.IsReply == false && l.DataId == dataId && l.Fonte == fonte);
            return numero > 0 ? numero.ToString(culture) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
