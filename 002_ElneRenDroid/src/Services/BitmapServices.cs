using System;
using System.IO;

using Android.Graphics;

using ElneRen.Services;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// Scales an image so that its longer side is at most maxAvatarSize, keeping its proportions (a smaller
    /// image keeps its size), and returns it as PNG, positioned at its start. Null when the stream is no image.
    /// </summary>
    public class BitmapServices : IBitmapServices
    {
        public MemoryStream CreateBitmap(Stream imageStream, int maxAvatarSize)
        {
            Bitmap originale = BitmapFactory.DecodeStream(imageStream);
            if (originale == null)
                return null;

            double scala = Math.Min(1.0, (double)maxAvatarSize / Math.Max(originale.Width, originale.Height));
            int larghezza = Math.Max(1, (int)Math.Round(originale.Width * scala));
            int altezza = Math.Max(1, (int)Math.Round(originale.Height * scala));

            Bitmap scalata = Bitmap.CreateScaledBitmap(originale, larghezza, altezza, true);
            var ms = new MemoryStream();
            scalata.Compress(Bitmap.CompressFormat.Png, 100, ms);
            scalata.Recycle();
            originale.Recycle();
            ms.Position = 0;
            return ms;
        }
    }
}
