/*
 * A stack layout that raises Click on tap and then vibrates when the device can. Unlike the
 * document's other tappable controls, it vibrates even when no Click handler is attached. It calls
 * App.CreateService.VibratorServices() both for the check and for the vibration.
 */
using System;
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    public class CustomStackLayout : StackLayout, MyBaseControl
    {
        public static readonly BindableProperty TagProperty = BindableProperty.Create("Tag", typeof(object), typeof(CustomImage), null, BindingMode.TwoWay);

        public CustomStackLayout()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += Btn_Clicked;
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        private void Btn_Clicked(object sender, EventArgs e)
        {
            // Handlers run before the vibration, so an exception thrown by a handler skips the
            // buzz.
            if (Click != null)
                Click(sender, e);
            if (App.CreateService.VibratorServices().CanVibrate)
            {
                App.CreateService.VibratorServices().Vibrate();
            }
        }

        public delegate void ClickHandler(object sender, EventArgs e);

        public event ClickHandler Click;
    }
}
