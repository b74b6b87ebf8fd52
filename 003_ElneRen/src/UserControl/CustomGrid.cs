/*
 * A grid that turns taps into a Click event, vibrating only when a handler is attached, and that
 * can cap the space it measures in. MaxWidth and MaxHeight default to -1, meaning no cap. Any
 * value of zero or more clamps the matching constraint before the base measure runs, so children
 * are offered at most that much room.
 */
using static ElneRen.Common.Global;
using System;
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    public class CustomGrid : Grid, MyBaseControl
    {
        /// <summary>
        /// Any negative value, including the default -1, turns the cap off in OnMeasure.
        /// </summary>
        public static readonly BindableProperty MaxWidthProperty = BindableProperty.Create("MaxWidth", typeof(double), typeof(CustomGrid), -1D, BindingMode.TwoWay);
        public static readonly BindableProperty MaxHeightProperty = BindableProperty.Create("MaxHeight", typeof(double), typeof(CustomGrid), -1D, BindingMode.TwoWay);

        public CustomGrid()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += Btn_Clicked;
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        private void Btn_Clicked(object sender, EventArgs e)
        {
            // The buzz comes before the handler runs, and only when a handler exists.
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

        public static readonly BindableProperty TagProperty = BindableProperty.Create("Tag", typeof(object), typeof(CustomGrid), null, BindingMode.TwoWay);

        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }

        public double MaxWidth
        {
            get
            {
                return (double)GetValue(MaxWidthProperty);
            }
            set
            {
                SetValue(MaxWidthProperty, value);
            }
        }
        public double MaxHeight
        {
            get
            {
                return (double)GetValue(MaxHeightProperty);
            }
            set
            {
                SetValue(MaxHeightProperty, value);
            }
        }
        /// <summary>
        /// Example: MaxWidth 200 with a width constraint of 350 measures at 200, a constraint of
        /// 150 stays 150, and MaxWidth -1 leaves 350 untouched. An infinite constraint is also
        /// clamped, because infinity is greater than any cap.
        /// </summary>
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            if (MaxHeight >= 0 && heightConstraint > MaxHeight)
            {
                heightConstraint = MaxHeight;
            }
            if (MaxWidth >= 0 && widthConstraint > MaxWidth)
            {
                widthConstraint = MaxWidth;
            }
            return base.OnMeasure(widthConstraint, heightConstraint);
        }
    }
}
