/*
 * Event data for a background image that also does work when it is built. The constructor requires
 * an image source and keeps the stream as given. It then scales the stream and passes the result
 * to the settings model as the new background.
 */
using ElneRen.Common;
using System;
using System.IO;
using Xamarin.Forms;

namespace ElneRen.Services
{
    public class ImageSfondoSourceEventArgs : EventArgs
    {
        public ImageSfondoSourceEventArgs(ImageSource imageSource, Stream imageStream)
        {
            if (imageSource == null)
            {
                throw new ArgumentNullException(nameof(imageSource));
            }

            ImageSource = imageSource;
            ImageStream = imageStream;

            MemoryStream scaledBitmap = null;

            // Passes twice Global.MaxAvatarSize as the size argument. Errors from scaling escape
            // the constructor before the background is updated.
            scaledBitmap = App.CreateService.BitmapServices().CreateBitmap(ImageStream, Global.MaxAvatarSize * 2);
            App.ImpostazioniModel.AggiornaImmagineSfondo(ImageSource, scaledBitmap);
        }

        public Stream ImageStream { get; private set; }
        public ImageSource ImageSource { get; private set; }
    }
}
