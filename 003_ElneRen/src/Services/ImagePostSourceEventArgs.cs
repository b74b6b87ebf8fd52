/*
 * Event data for a chosen post image that also does work when it is built. The constructor
 * requires an image source and keeps the stream as given. It then scales the stream through the
 * bitmap service and passes the result to the post view model.
 */
using ElneRen.Common;
using System;
using System.IO;
using Xamarin.Forms;

namespace ElneRen.Services
{
    public class ImagePostSourceEventArgs : EventArgs
    {
        public ImagePostSourceEventArgs(ImageSource imageSource, Stream imageStream)
        {
            if (imageSource == null)
            {
                throw new ArgumentNullException(nameof(imageSource));
            }

            ImageSource = imageSource;
            ImageStream = imageStream;

            MemoryStream scaledBitmap = null;

            // Errors from scaling are not caught here, so they escape the constructor and the post
            // image is not updated.
            scaledBitmap = App.CreateService.BitmapServices().CreateBitmap(ImageStream, Global.MaxAvatarSize);
            App.PostViewModel.AggiornaImmaginePost(ImageSource, scaledBitmap);

        }

        public Stream ImageStream { get; private set; }
        public ImageSource ImageSource { get; private set; }
    }
}
