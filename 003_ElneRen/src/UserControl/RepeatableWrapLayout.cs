/*
 * Arranges its children in rows that wrap, either after a fixed number of equal columns or when
 * the next child no longer fits the width. Measuring and arranging share one pass, Disponi.
 * OnMeasure runs it without placing anything to get the size, and LayoutChildren runs it again
 * with a callback that places each child, offset by the layout's origin. Changing Spacing or
 * UniformColumns invalidates the layout, so both passes run again.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    /// <summary>
    /// Wrapping layout. Children come from ItemsSource + ItemTemplate or are added directly.
    /// UniformColumns > 0 splits each row into that many equal columns; 0 wraps on measured width.
    /// </summary>
    public class RepeatableWrapLayout : Layout<View>
    {
        /// <summary>
        /// BindableLayout is set on this layout itself, so the generated item views become its
        /// Children and go through the same wrapping logic.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(propertyName: "ItemsSource", returnType: typeof(IEnumerable), declaringType: typeof(RepeatableWrapLayout), defaultValue: null,
            propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(b, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(propertyName: "ItemTemplate", returnType: typeof(DataTemplate), declaringType: typeof(RepeatableWrapLayout), defaultValue: null,
            propertyChanged: (b, o, n) => BindableLayout.SetItemTemplate(b, (DataTemplate)n));
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(propertyName: "Spacing", returnType: typeof(double), declaringType: typeof(RepeatableWrapLayout), defaultValue: 0.0,
            propertyChanged: (b, o, n) => ((RepeatableWrapLayout)b).InvalidateLayout());
        public static readonly BindableProperty UniformColumnsProperty = BindableProperty.Create(propertyName: "UniformColumns", returnType: typeof(int), declaringType: typeof(RepeatableWrapLayout), defaultValue: 0,
            propertyChanged: (b, o, n) => ((RepeatableWrapLayout)b).InvalidateLayout());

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
        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }
        public int UniformColumns
        {
            get { return (int)GetValue(UniformColumnsProperty); }
            set { SetValue(UniformColumnsProperty, value); }
        }

        // Walks the visible children row by row; posiziona receives each child's rectangle.
        // Returns the total size used.
        Size Disponi(double larghezza, double altezza, Action<View, Rectangle> posiziona)
        {
            double x = 0, y = 0, altezzaRiga = 0, larghezzaMax = 0;
            int colonna = 0;
            // Gives each column an equal share of the width left after the gaps: width 320,
            // Spacing 10 and 3 columns give (320 − 20) / 3 = 100. An infinite width or no
            // UniformColumns leaves 0, which switches to measured widths below, and Math.Max keeps
            // a too-narrow width from going negative.
            double larghezzaColonna = UniformColumns > 0 && !double.IsInfinity(larghezza)
                ? Math.Max(0, (larghezza - Spacing * (UniformColumns - 1)) / UniformColumns) : 0;
            foreach (View figlio in Children)
            {
                if (!figlio.IsVisible)
                {
                    continue;
                }
                // A child is measured against the column width when there is one, otherwise
                // against the whole width. In column mode its rectangle uses the column width even
                // if it asked for more.
                var richiesta = figlio.Measure(larghezzaColonna > 0 ? larghezzaColonna : larghezza, altezza, MeasureFlags.IncludeMargins).Request;
                double w = larghezzaColonna > 0 ? larghezzaColonna : richiesta.Width;
                // In column mode a row wraps after UniformColumns children. Otherwise it wraps
                // when the child would overflow, but never for a row's first child, which is
                // placed even when wider than the width. For example, width 300, x 250 and w 80
                // give 330 > 300, so the child wraps. With an infinite width nothing wraps, so an
                // unconstrained measure gives one row.
                bool aCapo = UniformColumns > 0 ? colonna == UniformColumns : x > 0 && x + w > larghezza;
                if (aCapo)
                {
                    x = 0;
                    // The next row starts below the tallest child of the previous row, plus
                    // Spacing.
                    y += altezzaRiga + Spacing;
                    altezzaRiga = 0;
                    colonna = 0;
                }
                posiziona?.Invoke(figlio, new Rectangle(x, y, w, richiesta.Height));
                x += w + Spacing;
                colonna++;
                altezzaRiga = Math.Max(altezzaRiga, richiesta.Height);
                // Subtracting Spacing drops the gap added after the row's last child, so the width
                // reported is the true extent of the widest row.
                larghezzaMax = Math.Max(larghezzaMax, x - Spacing);
            }
            // The height is the top of the last row plus its tallest child; with no visible
            // children the size is 0 by 0.
            return new Size(larghezzaMax, y + altezzaRiga);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // posiziona is null here, so the measure pass computes the size without moving any
            // child.
            return new SizeRequest(Disponi(widthConstraint, heightConstraint, null));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Disponi gives rectangles starting at 0,0; adding x and y moves them to the origin
            // that LayoutChildren receives.
            Disponi(width, height, (figlio, r) => LayoutChildIntoBoundingRegion(figlio, new Rectangle(x + r.X, y + r.Y, r.Width, r.Height)));
        }
    }
}
