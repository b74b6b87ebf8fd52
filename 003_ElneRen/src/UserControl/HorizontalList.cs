/*
 * Wraps a StackLayout in a ScrollView and lets the stack do the item work. ItemsSource and
 * ItemTemplate are forwarded to the inner stack through BindableLayout, which creates one view per
 * item, while ListOrientation turns the stack and the scroll direction together. The constructor
 * installs the stack as Content and applies the orientation itself, because a property-changed
 * callback does not run for a default value.
 */
using System.Collections;
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    /// <summary>
    /// A scrollable list that builds one ItemTemplate view per item of ItemsSource, laid out
    /// along ListOrientation (horizontal by default).
    /// </summary>
    public class HorizontalList : ScrollView
    {
        /// <summary>
        /// The value is forwarded, not used here: the getter still reads the bindable value, but
        /// only the inner stack builds views from it.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(propertyName: "ItemsSource", returnType: typeof(IEnumerable), declaringType: typeof(HorizontalList), defaultValue: null,
            propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(((HorizontalList)b).stack, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(propertyName: "ItemTemplate", returnType: typeof(DataTemplate), declaringType: typeof(HorizontalList), defaultValue: null,
            propertyChanged: (b, o, n) => BindableLayout.SetItemTemplate(((HorizontalList)b).stack, (DataTemplate)n));
        public static readonly BindableProperty ListOrientationProperty = BindableProperty.Create(propertyName: "ListOrientation", returnType: typeof(StackOrientation), declaringType: typeof(HorizontalList), defaultValue: StackOrientation.Horizontal,
            propertyChanged: (b, o, n) => ((HorizontalList)b).ImpostaOrientamento((StackOrientation)n));

        /// <summary>
        /// Spacing 0 puts the items edge to edge, so any gap between them has to come from the item
        /// template.
        /// </summary>
        readonly StackLayout stack = new StackLayout { Spacing = 0 };

        public HorizontalList()
        {
            Content = stack;
            ImpostaOrientamento(ListOrientation);
        }

        void ImpostaOrientamento(StackOrientation orientamento)
        {
            stack.Orientation = orientamento;
            // Keeps the scroll direction matched to the stacking direction, so the stack is given
            // unlimited room along the direction in which it grows.
            Orientation = orientamento == StackOrientation.Horizontal ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
        public StackOrientation ListOrientation
        {
            get { return (StackOrientation)GetValue(ListOrientationProperty); }
            set { SetValue(ListOrientationProperty, value); }
        }
    }
}
