/*
 * Label that turns a tap into a Click event, vibrating first when the device can, and holds a
 * bindable Tag so handlers can tell labels apart.
 */
using System;
using static ElneRen.Common.Global;
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    public class CustomLabel : Label, MyBaseControl
    {
        public delegate void ClickHandler(object sender, EventArgs e);
        public event ClickHandler Click;

        public static readonly BindableProperty TagProperty = BindableProperty.Create(propertyName: "Tag", returnType: typeof(object), declaringType: typeof(CustomLabel), defaultValue: null);

        public CustomLabel()
        {
            var LogoTapGestureRecognizer = new TapGestureRecognizer();
            LogoTapGestureRecognizer.Tapped += Btn_Clicked;
            this.GestureRecognizers.Add(LogoTapGestureRecognizer);
        }
        void Btn_Clicked(object sender, EventArgs e)
        {
            // With no Click subscribers the tap is ignored, vibration included.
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
        /// Tag is stored through TagProperty, so it can be bound as well as set directly; it
        /// defaults to null.
        /// </summary>
        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }
    }
}
