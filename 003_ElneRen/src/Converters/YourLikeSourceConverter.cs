using System;
using System.Globalization;
using System.Linq;
using ElneRen.Entities;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// Icon of a like button of a news item. The binding is on NotizieModel.LikeNotizie (only to be
    /// refreshed); the parameter is the button tag "type;date;source" built by NotiziePage. The
    /// reaction the user gave to that news item gets the "_on" icon.
    /// </summary>
    public class YourLikeSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = (parameter ?? "").ToString().Split(";".ToCharArray());
            var tipoLike = param[0];
            if (tipoLike == "commento")
            {
                return ImageSource.FromFile("ic_add_comment_black_48dp.png");
            }
            var tuoLike = TuoLike(param);
            return ImageSource.FromFile("like_" + tipoLike + (tuoLike != null && tuoLike.TipoLike == tipoLike ? "_on" : "") + ".png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }

        /// <summary>
        /// The date field of the tag, read as NotizieModel.AggiungiLike reads it; null if malformed.
        /// </summary>
        public static DateTime? DataLike(string[] param)
        {
            if (param.Length < 3 || !DateTime.TryParse(param[1], out DateTime data))
            {
                return null;
            }
            return data;
        }

        /// <summary>
        /// The user's reaction to the news item of the tag, matched like NotizieModel.AggiungiLike
        /// (function "news", same date and source, last match wins); null if none.
        /// </summary>
        public static YourLikeEnt TuoLike(string[] param)
        {
            var data = DataLike(param);
            var lista = App.NotizieModel.YourLikeEntList;
            if (data == null || lista == null)
            {
                return null;
            }
            return lista.LastOrDefault(y => y.Funzione == "news" && y.Data.CompareTo(data.Value) == 0 && y.Fonte == param[2]);
        }

        /// <summary>
        /// The reaction totals of the news item of the tag (matched on the date); null if none.
        /// </summary>
        public static LikeEnt TotaleLike(string[] param)
        {
            var data = DataLike(param);
            var lista = App.NotizieModel.LikeEntNotizie;
            if (data == null || lista == null)
            {
                return null;
            }
            return lista.FirstOrDefault(l => l.Data.CompareTo(data.Value) == 0);
        }
    }
}
