/*
 * Declares a Xamarin.Forms banner-ad placeholder whose ad unit id and size are bindable
 * properties, defaulting to an empty string and "smart", so a platform renderer can read and bind
 * them. Clicks reported to OnClicked are forwarded to AdClicked subscribers. SetIsVisible reads
 * and writes the view's own IsVisible.
 */
using System;
using Xamarin.Forms;

namespace ElneRen.Common
{
    public class CustomAdHMSView : View, ICustomAdView
    {
        public delegate void ClickedHandler(object sender, EventArgs e);

        /// <summary>
        /// The property name string must match the AdUnitId wrapper below so bindings and
        /// GetValue/SetValue resolve to the same slot.
        /// </summary>
        public static readonly BindableProperty AdUnitIdProperty =
            BindableProperty.Create(
                propertyName: "AdUnitId",
                returnType: typeof(string),
                declaringType: typeof(CustomAdHMSView),
                defaultValue: String.Empty);

        public static readonly BindableProperty AdUnitSizeProperty =
            BindableProperty.Create(
                propertyName: "AdUnitSize",
                returnType: typeof(string),
                declaringType: typeof(CustomAdHMSView),
                defaultValue: "smart");

        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set { SetValue(AdUnitIdProperty, value); }
        }

        public string AdUnitSize
        {
            get { return (string)GetValue(AdUnitSizeProperty); }
            set { SetValue(AdUnitSizeProperty, value); }
        }

        public event EventHandler<EventArgs> AdClicked;

        public bool SetIsVisible
        {
            get
            {
                return IsVisible;
            }

            set
            {
                IsVisible = value;
            }
        }

        /// <summary>
        /// The caller's sender and args are passed on unchanged rather than this view; with no
        /// subscribers the click is dropped.
        /// </summary>
        public void OnClicked(object sender, EventArgs e)
        {
            if (AdClicked != null)
            {
                AdClicked(sender, e);
            }
        }
    }
}
