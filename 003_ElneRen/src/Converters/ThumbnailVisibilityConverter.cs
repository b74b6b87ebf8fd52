/*
 * Decides whether an event thumbnail is shown by passing the bound text to the shared
 * IsVisibleConverter.HaValore rule.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen
{
    /// <summary>
    /// Visible when the event has a thumbnail URL (ThumbnailPlayer/ThumbnailGoal).
    /// </summary>
    public class ThumbnailVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string becomes null and hides the thumbnail; an empty string
            // hides it too, but whitespace counts as content.
            return IsVisibleConverter.HaValore(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }
}
