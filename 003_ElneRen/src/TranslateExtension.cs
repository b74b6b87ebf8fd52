/*
 * Lets XAML write a translated string inline: the content text serves as the resource key for
 * L10n.Localize, and a null key gives null.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen {
    [ContentProperty ("Text")]
    public class TranslateExtension : IMarkupExtension {
        public string Text { get; set; }
        public object ProvideValue (IServiceProvider serviceProvider) {
          
            if (Text == null)
                return null;

            return L10n.Localize(Text, Text);
        }
    }
}
