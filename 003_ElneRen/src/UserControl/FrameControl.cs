/*
 * A frame that turns a tap anywhere on it into a Click event, vibrating first when the device can
 * and a handler is attached. With no handler, a tap does nothing. The bindable Tag lets bound data
 * travel with the control to whoever handles the click.
 */
using static ElneRen.Common.Global;
using System;
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    public class FrameControl : Frame, MyBaseControl
    {
        public static readonly BindableProperty TagProperty = BindableProperty.Create("Tag", typeof(object), typeof(CustomImage), null, BindingMode.TwoWay);

        public FrameControl()
        {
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
            if (Click != null)
            {
                if (VibrationService.CanVibrate)
                {
                    VibrationService.Vibrate();
                }
                // The handler receives the sender passed in by the gesture recognizer's Tapped
                // event.
                Click(sender, e);
            }
        }

        public delegate void ClickHandler(object sender, EventArgs e);

        public event ClickHandler Click;
    }
}
