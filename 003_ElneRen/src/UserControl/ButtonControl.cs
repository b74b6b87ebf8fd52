using System;
using static ElneRen.Common.Global;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    class ButtonControl : Button, MyBaseControl
    {
        public ButtonControl()
        {
            // Taps reach Button_Clicked through a gesture recognizer, not through the Button's own
            // Clicked event.
            var tap = new TapGestureRecognizer();
            tap.Tapped += Button_Clicked;
            GestureRecognizers.Add(tap);
        }

        public delegate void ClickHandler(object sender, EventArgs e);

        public event ClickHandler Click;

        void Button_Clicked(object sender, EventArgs e)
        {
            // With no Click subscriber a tap does nothing, not even vibrate; otherwise the device
            // vibrates first when it can, then Click is raised with the recognizer as sender.
            if (Click != null)
            {
                if (VibrationService.CanVibrate)
                {
                    VibrationService.Vibrate();
                } 
                Click(sender, e);
            }
        }
        /// <summary>
        /// Tag holds any caller-supplied object in a bindable property so it can be data-bound; it
        /// defaults to null.
        /// </summary>
        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }
        public static readonly BindableProperty TagProperty =
            BindableProperty.Create(
            propertyName: nameof(Tag),
            returnType: typeof(object),
            declaringType: typeof(CustomImage),
            defaultValue: default(object),
            defaultBindingMode: BindingMode.OneWay);
    }
}
