/*
 * Returns the avatar of the first non-reply "news" comment in App.NotizieModel.CommentiEntNotizie
 * whose source and data id match a semicolon-separated converter parameter; a missing list, short
 * parameter or no match gives an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using ElneRen.Entities;
using Xamarin.Forms;

namespace ElneRen {
	public  class UltimoCommentoAvatarConverter : IValueConverter {
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			if(App.NotizieModel.CommentiEntNotizie == null)
			{
				return "";
			}
			var delimiter = ";".ToCharArray ();
			var arr = parameter.ToString ().Split (delimiter);
			var param = arr;
			// For example, the parameter "a;b;web;42" gives fonte "web" and dataId "42"; only the
			// third and fourth parts are used.
			if (param.Length < 4)
			{
				return "";
			}
			var dataId = param [3].ToString();
			var fonte = (string)param [2];
			LikeEnt item = App.NotizieModel.CommentiEntNotizie.Where(l => l.Tipo == "news" && l.IsReply == false && l.DataId == dataId  && l.Fonte == fonte
			                                                     ).FirstOrDefault();
			if(item != null )
			{
				return item.Avatar;
			}

			return "";
		}

		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			return true;
		}
	}
}
