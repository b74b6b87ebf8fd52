/*
 * An Entry with extra bindable settings for font, alignment, border, placeholder colour, length
 * limit and decimal places, plus swipe events fired through internal methods. When the keyboard is
 * numeric, gaining focus swaps every comma or dot for the en-US decimal separator. Losing focus
 * swaps them for the current culture's separator, parses the text as a decimal, and writes it back
 * rounded to MaximumNumberDecimalDigits. The bindable properties are created in the static
 * constructor, so they exist before any instance reads them.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElneRen.UserControl
{
    public class ExtendedEntry : Entry
    {
        public static readonly BindableProperty FontProperty;

        public static readonly BindableProperty XAlignProperty;

        public static readonly BindableProperty HasBorderProperty;

        public static readonly BindableProperty PlaceholderTextColorProperty;

        public static readonly BindableProperty MaxLengthProperty;

        public static readonly BindableProperty MaximumNumberDecimalDigitsProperty;

        /// <summary>
        /// These are public fields rather than events, so any code holding the entry can also
        /// assign or invoke them directly.
        /// </summary>
        public EventHandler LeftSwipe;

        public EventHandler RightSwipe;

        /// <summary>
        /// The separators are read once per instance in the constructor, so a culture change after
        /// the entry is created is not picked up.
        /// </summary>
        string decimalSeparator_EnUs = "";
        string groupSeparator_EnUs = "";
        string decimalSeparator = "";
        string groupSeparator = "";
        public ExtendedEntry()
        {
            decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            groupSeparator = CultureInfo.CurrentCulture.NumberFormat.CurrencyGroupSeparator;
            // en-US uses '.' as its decimal separator, so the focused text shows dots.
            CultureInfo culture = new CultureInfo("en-US");
            decimalSeparator_EnUs = culture.NumberFormat.CurrencyDecimalSeparator;
            groupSeparator_EnUs = culture.NumberFormat.CurrencyGroupSeparator;

            this.Focused += ExtendedEntry_Focused;
            this.Unfocused += ExtendedEntry_Unfocused;
        }

        private void ExtendedEntry_Focused(object sender, FocusEventArgs e)
        {
            if (this.Keyboard == Keyboard.Numeric)
            {
                var text = this.Text;
                if (text != null)
                {
                    // Both replacements map to the same character, so group separators turn into
                    // decimal points as well: "1,234.5" becomes "1.234.5".
                    text = text.ToString().Replace(",", decimalSeparator_EnUs).ToString();
                    text = text.ToString().Replace(".", decimalSeparator_EnUs).ToString();
                }
                // Null text is written back unchanged as null.
                this.Text = text;
            }

        }


        private void ExtendedEntry_Unfocused(object sender, FocusEventArgs e)
        {
            if (this.Keyboard == Keyboard.Numeric)
            {
                var text = this.Text;
                // Starting at 0 means null text ends up displayed as "0".
                decimal decimalvalue = 0;
                if (text != null)
                {
                    // Example in a culture whose separator is ',': "12.345" becomes "12,345",
                    // which parses to 12.345 and, with two digits, rounds to 12.34.
                    text = text.ToString().Replace(",", decimalSeparator).ToString();
                    text = text.ToString().Replace(".", decimalSeparator).ToString();
                    // The success flag is ignored; on failure TryParse sets decimalvalue to 0, so
                    // unparsable text is shown as "0".
                    Decimal.TryParse(text, out decimalvalue);
                    // Math.Round on a decimal uses round-half-to-even by default (12.345 gives
                    // 12.34, 12.355 gives 12.36) and throws if the digit count is outside 0 to 28.
                    decimalvalue = Math.Round(decimalvalue, MaximumNumberDecimalDigits);
                }
                // ToString uses the current culture, so the stored text carries the local
                // separator.
                this.Text = decimalvalue.ToString();
            }
        }

        public int MaxLength
        {
            get
            {
                return (int)GetValue(MaxLengthProperty);
            }
            set
            {
                SetValue(MaxLengthProperty, value);
            }
        }

        public Font Font
        {
            get
            {
                return (Font)GetValue(FontProperty);
            }
            set
            {
                SetValue(FontProperty, value);
            }
        }

        public TextAlignment XAlign
        {
            get
            {
                return (TextAlignment)GetValue(XAlignProperty);
            }
            set
            {
                SetValue(XAlignProperty, value);
            }
        }

        public bool HasBorder
        {
            get
            {
                return (bool)GetValue(HasBorderProperty);
            }
            set
            {
                SetValue(HasBorderProperty, value);
            }
        }

        public Color PlaceholderTextColor
        {
            get
            {
                return (Color)GetValue(PlaceholderTextColorProperty);
            }
            set
            {
                SetValue(PlaceholderTextColorProperty, value);
            }
        }

        public int MaximumNumberDecimalDigits
        {
            get
            {
                return (int)GetValue(MaximumNumberDecimalDigitsProperty);
            }
            set
            {
                SetValue(MaximumNumberDecimalDigitsProperty, value);
            }
        }
        /// <summary>
        /// Raises LeftSwipe with this entry as sender, whatever sender was passed in. Being
        /// internal, it can only be called from within the same assembly.
        /// </summary>
        internal void OnLeftSwipe(object sender, EventArgs e)
        {
            EventHandler handler = LeftSwipe;
            handler?.Invoke(this, e);
        }

        internal void OnRightSwipe(object sender, EventArgs e)
        {
            EventHandler handler = RightSwipe;
            handler?.Invoke(this, e);
        }
        /// <summary>
        /// Defaults: MaxLength is int.MaxValue, which puts no practical limit on length, HasBorder
        /// is true, alignment is Start, and two decimal digits are kept.
        /// </summary>
        static ExtendedEntry()
        {
            FontProperty = BindableProperty.Create("Font", typeof(Font), typeof(ExtendedEntry), default(Font), BindingMode.TwoWay, null, null, null, null);
            XAlignProperty = BindableProperty.Create("XAlign", typeof(TextAlignment), typeof(ExtendedEntry), TextAlignment.Start, BindingMode.TwoWay, null, null, null, null);
            HasBorderProperty = BindableProperty.Create("HasBorder", typeof(bool), typeof(ExtendedEntry), true, BindingMode.TwoWay, null, null, null, null);
            PlaceholderTextColorProperty = BindableProperty.Create("PlaceholderTextColor", typeof(Color), typeof(ExtendedEntry), Color.Default, BindingMode.TwoWay, null, null, null, null);
            MaxLengthProperty = BindableProperty.Create("MaxLength", typeof(int), typeof(ExtendedEntry), int.MaxValue, BindingMode.TwoWay, null, null, null, null);
            MaximumNumberDecimalDigitsProperty = BindableProperty.Create("MaximumNumberDecimalDigits", typeof(int), typeof(int), 2, BindingMode.TwoWay, null, null, null, null);
        }
    }
}
