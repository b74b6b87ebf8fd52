/*
 * Wraps a check box so that a tap also raises its own Click event, with a vibration first when the
 * device can, and carries a bindable Tag for handlers to read. CheckEnabled keeps its own flag
 * alongside the control's enabled state.
 */
using System;
using static ElneRen.Common.Global;
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    class CheckBoxControl : CheckBox, MyBaseControl
    {
        public delegate void ClickHandler(object sender, EventArgs e);
        public event ClickHandler Click;

        public static readonly BindableProperty TagProperty = BindableProperty.Create(propertyName: "Tag", returnType: typeof(object), declaringType: typeof(CustomImage), defaultValue: null);

        bool _checkEnabled;
        public CheckBoxControl()
        {
            var LogoTapGestureRecognizer = new TapGestureRecognizer();
            LogoTapGestureRecognizer.Tapped += CheckBox_Clicked;
            this.GestureRecognizers.Add(LogoTapGestureRecognizer);
        }
        void CheckBox_Clicked(object sender, EventArgs e)
        {
            // Vibration and Click happen only when at least one handler is subscribed; with none,
            // a tap does nothing here.
            if(Click != null)
            {
                if (VibrationService.CanVibrate)
                {
                    VibrationService.Vibrate();
                }
                Click(sender, e);
            }
        }
        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }
        /// <summary>
        /// The getter returns the stored flag, so it keeps the last value set here even if
        /// IsEnabled is changed directly.
        /// </summary>
        public bool CheckEnabled
        {
            get
            {
                return _checkEnabled;
            }
            set
            {
                _checkEnabled = value;
                this.IsEnabled = value;
            }
        }
    }
}
