using System.IO;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace ElneRen.Entities
{
    /// <summary>
    /// Bindable image source that keeps a byte copy of a stream, so the image can be rebuilt many
    /// times.
    /// </summary>
    public class StreamableImageSource : BindableObject
    {
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create<StreamableImageSource, ImageSource>(p => p.ImageSource, (ImageSource)null);
        
        private byte[] ImageRaw { get; set; }

        /// <summary>
        /// call it to get the current stream and store it in raw for use in ImageSource
        /// to create a new stream for image source
        /// </summary>
        public Stream ImageStream
        {
            // Each read returns a new MemoryStream over the same bytes, so consumers never share a
            // read position.
            get
            {
                if (ImageRaw == null)
                    return null;
                return new MemoryStream(ImageRaw);
            }
            set
            {
                //Needs to be a writing stream (bits read)
                if (value != null)
                {
                    // Reading starts from the stream's current position and continues to its end.
                    using (var copy = new MemoryStream())
                    {
                        value.CopyTo(copy);
                        ImageRaw = copy.ToArray();
                    }
                    
                    // The factory creates a fresh stream on each call, because an ImageSource may
                    // ask for the stream more than once.
                    SetValue(ImageSourceProperty, ImageSource.FromStream(() => { return new MemoryStream(ImageRaw); }));
                }
            }
        }

        public ImageSource ImageSource
        {
            get
            {
                // When bytes are held, a new source is built from them and the stored property
                // value is ignored.
                if (ImageStream == null)
                    return (ImageSource)GetValue(ImageSourceProperty);
                return ImageSource.FromStream(() => { return ImageStream; });
            }
            // Clears the bytes so the getter returns this assigned value instead of rebuilding
            // from the old stream.
            set
            {
                //to allow binding to change the image rather than only the blank default
                ImageRaw = null;
                SetValue(ImageSourceProperty, value);
            }
        }
    }
}
