/*
 * Event data for an avatar image. The constructor requires an image source, keeps the stream, and
 * scales it through the bitmap service. It updates the settings model's avatar only when scaling
 * produced a bitmap.
 */
using ElneRen.Common;
using System;
using System.IO;
using Xamarin.Forms;

namespace ElneRen.Services
{
    public class ImageSourceEventArgs : EventArgs
    {
        public ImageSourceEventArgs(ImageSource imageSource, Stream imageStream)
        {
            if (imageSource == null)
            {
                throw new ArgumentNullException(nameof(imageSource));
            }
            ImageSource = imageSource;
            ImageStream = imageStream;

            MemoryStream scaledBitmap = null;
            // Any error from scaling is caught and leaves scaledBitmap null. The null check below
            // then skips the avatar update, so the constructor still succeeds and the old avatar
            // stays.
            try
            {
                scaledBitmap = App.CreateService.BitmapServices().CreateBitmap(ImageStream, Global.MaxAvatarSize);
            }
            catch (Exception ex) { }
            if (scaledBitmap != null)
            {
                App.ImpostazioniModel.AggiornaAvatar(ImageSource, scaledBitmap);
            }
        }

        public Stream ImageStream { get; private set; }
        public ImageSource ImageSource { get; private set; }
    }
}
