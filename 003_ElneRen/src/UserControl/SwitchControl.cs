using Xamarin.Forms;

namespace ElneRen.UserControl
{
    /// <summary>
    /// A Switch that carries a Tag, so Toggled handlers can read their item from the sender.
    /// </summary>
    public class SwitchControl : Switch, MyBaseControl
    {
        public static readonly BindableProperty TagProperty = BindableProperty.Create(propertyName: "Tag", returnType: typeof(object), declaringType: typeof(SwitchControl), defaultValue: null);

        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }
    }
}
