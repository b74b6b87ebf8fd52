/*
 * Contract that turns an image stream into a MemoryStream, given a maximum avatar size.
 */
using System.IO;

namespace ElneRen.Services
{
    public interface IBitmapServices
    {
        MemoryStream CreateBitmap(Stream imageStream, int maxAvatarSize);
    }
}
