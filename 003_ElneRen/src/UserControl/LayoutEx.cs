/*
 * Declares an attached boolean IsItemsHost, default false, that any Layout<View> can carry, with
 * the static Get and Set pair that XAML uses to read and write it.
 */
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    public static class LayoutEx
    {
        public static readonly BindableProperty IsItemsHostProperty = BindableProperty.CreateAttached(
            "IsItemsHost",
            typeof(bool),
            typeof(Layout<View>),
            default(bool)
        );
        public static bool GetIsItemsHost(Layout<View> layout)
        {
            return (bool)layout.GetValue(IsItemsHostProperty);
        }
        public static void SetIsItemsHost(Layout<View> layout, bool value)
        {
            layout.SetValue(IsItemsHostProperty, value);
        }
    }
}
