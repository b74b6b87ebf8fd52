/*
 * Starts the system chooser with a request code that records which image is being picked, then
 * turns the returned content into a byte array and raises the one event that matches the code. One
 * picked image feeds both an ImageSource and a separate stream.
 */
using System;
using System.IO;

using Android.App;
using Android.Content;

using Xamarin.Forms;

using ElneRen.Services;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// The device's image picker. Each Select opens it for a result; MainActivity hands the result to
    /// ImmagineScelta, which raises the matching event with the chosen image.
    /// </summary>
    public class GalleryImageService : IGalleryImageService
    {
        /// <summary>
        /// Codes must stay distinct: ImmagineScelta switches on them to pick the event.
        /// </summary>
        public const int RichiestaAvatar = 1000;
        public const int RichiestaPost = 1001;
        public const int RichiestaSfondo = 1002;

        public event EventHandler<ImageSourceEventArgs> ImageSelected;
        public event EventHandler<ImagePostSourceEventArgs> ImagePostSelected;
        public event EventHandler<ImageSfondoSourceEventArgs> ImageSfondoSelected;

        public void SelectImage()
        {
            ApriGalleria(RichiestaAvatar);
        }

        public void SelectPostImage()
        {
            ApriGalleria(RichiestaPost);
        }

        public void SelectSfondoImage()
        {
            ApriGalleria(RichiestaSfondo);
        }

        void ApriGalleria(int richiesta)
        {
            var intent = new Intent(Intent.ActionGetContent).SetType("image/*");
            ((Activity)Forms.Context).StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), richiesta);
        }

        /// <summary>
        /// The picker's answer: nothing happens when the user cancelled.
        /// </summary>
        public void ImmagineScelta(int requestCode, Result resultCode, Intent data)
        {
            // A null data or a missing content URI counts as no choice, like a cancel.
            if (resultCode != Result.Ok || data?.Data == null)
                return;

            byte[] immagine;
            using (var stream = Forms.Context.ContentResolver.OpenInputStream(data.Data))
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                // The bytes are kept in memory so the content URI's stream is read only once and
                // can then be closed.
                immagine = ms.ToArray();
            }
            // The factory makes a new MemoryStream per call, so the image can be loaded more than
            // once.
            ImageSource source = ImageSource.FromStream(() => new MemoryStream(immagine));

            // A code other than the three raises no event.
            switch (requestCode)
            {
                // Each event gets its own stream positioned at 0, independent of the ImageSource.
                case RichiestaAvatar: ImageSelected?.Invoke(this, new ImageSourceEventArgs(source, new MemoryStream(immagine))); break;
                case RichiestaPost: ImagePostSelected?.Invoke(this, new ImagePostSourceEventArgs(source, new MemoryStream(immagine))); break;
                case RichiestaSfondo: ImageSfondoSelected?.Invoke(this, new ImageSfondoSourceEventArgs(source, new MemoryStream(immagine))); break;
            }
        }
    }
}
