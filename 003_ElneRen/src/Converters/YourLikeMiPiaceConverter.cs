/*
 * Turns a reaction button's tag into the number shown beside it. The bound value is never read.
 * The tag is split on semicolons, YourLikeSourceConverter.TotaleLike finds the news item's totals
 * by the date field, and the first field picks which of the totals to show.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// Counter next to a reaction button (parameter "type;date;source", see
    /// YourLikeSourceConverter): the total of that reaction for the news item, empty when zero.
    /// </summary>
    public class YourLikeMiPiaceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var param = (parameter ?? "").ToString().Split(";".ToCharArray());
            var totale = YourLikeSourceConverter.TotaleLike(param);
            // A tag with fewer than three fields, a date that does not parse, or no totals for
            // that date all give null here, so the counter stays empty.
            if (totale == null)
            {
                return "";
            }
            int numero;
            switch (param[0])
            {
                case "mipiace": numero = totale.NumMiPiace; break;
                case "cuore": numero = totale.NumCuore; break;
                case "sorpresa": numero = totale.NumSorpresa; break;
                case "arrabbiato": numero = totale.NumArrabbiato; break;
                case "lacrima": numero = totale.NumLacrima; break;
                case "risata": numero = totale.NumRisata; break;
                case "commento": numero = totale.NumCommenti; break;
                // An unknown type reads as zero and shows nothing, like a real zero count; for
                // example "cuore" with NumCuore 4 shows "4".
                default: numero = 0; break;
            }
            return numero > 0 ? numero.ToString(culture) : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
