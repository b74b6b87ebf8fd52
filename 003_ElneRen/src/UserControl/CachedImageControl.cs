/*
 * Wraps a cached image so that a tap raises its own Click event, buzzing the device first when
 * vibration is available. A tap with no Click subscriber does nothing. Downloaded images stay
 * cached for three days, and a free bindable Tag can carry data along to the handler.
 */
using FFImageLoading.Forms;
using static ElneRen.Common.Global;
using System;
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    public class CachedImageControl : CachedImage, MyBaseControl
    {
        public static readonly BindableProperty TagProperty = BindableProperty.Create("Tag", typeof(object), typeof(CustomImage), null, BindingMode.TwoWay);

        public CachedImageControl()
        {
            // TimeSpan(3, 0, 0, 0) reads as days, hours, minutes, seconds, so cached images expire
            // after three days.
            CacheDuration = new TimeSpan(3, 0, 0, 0);

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += Button_Clicked;
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // Vibration is tied to having a listener, so an image nobody subscribed to gives no
            // feedback.
            if (Click != null)
            {
                if (VibrationService.CanVibrate)
                {
                    VibrationService.Vibrate();
                }
                Click(sender, e);
            }

        }

        public delegate void ClickHandler(object sender, EventArgs e);

        public event ClickHandler Click;
    }
}
