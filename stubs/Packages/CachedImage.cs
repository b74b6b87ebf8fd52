// Stands in for Xamarin.FFImageLoading.Forms: CachedImage is a Xamarin.Forms Image whose CacheDuration
// sets how long a downloaded (Uri) source stays cached; ImageSourceConverter turns a name or address into a source.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty CacheDurationProperty = BindableProperty.Create(nameof(CacheDuration), typeof(TimeSpan?), typeof(CachedImage), null,
            propertyChanged: (b, o, n) => ((CachedImage)b).ApplyCacheDuration());

        public TimeSpan? CacheDuration
        {
            get { return (TimeSpan?)GetValue(CacheDurationProperty); }
            set { SetValue(CacheDurationProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName)
                ApplyCacheDuration();
        }

        void ApplyCacheDuration()
        {
            if (Source is UriImageSource uriSource && CacheDuration.HasValue)
                uriSource.CacheValidity = CacheDuration.Value;
        }
    }

    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            return new Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString(value);
        }
    }
}
