/*
 * A box view holding two bindable colours, TopColor and BottomColor. Nothing in this class draws
 * them; it only stores and exposes the values for bindings and for code that reads them.
 */
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    public class GradientBoxView : BoxView
    {
        /// <summary>
        /// TwoWay binding lets a colour set on the control flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty TopColorProperty = BindableProperty.Create("TopColor", typeof(Color), typeof(GradientBoxView), null, BindingMode.TwoWay);

        public static readonly BindableProperty BottomColorProperty = BindableProperty.Create("BottomColor", typeof(Color), typeof(GradientBoxView), null, BindingMode.TwoWay);

        public Color TopColor
        {
            get { return (Color)GetValue(TopColorProperty); }
            set { SetValue(TopColorProperty, value); }
        }

        public Color BottomColor
        {
            get { return (Color)GetValue(BottomColorProperty); }
            set { SetValue(BottomColorProperty, value); }
        }
    }
}
