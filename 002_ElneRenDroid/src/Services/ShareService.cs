using System.IO;
using System.Threading.Tasks;

using Android.Content;

using Xamarin.Forms;

using ElneRen.Services;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// Android's share sheet. filePath, when it names a file, goes as an attachment; otherwise (a link,
    /// as the news pages pass) it follows the message text.
    /// </summary>
    public class ShareService : IShareService
    {
        public Task Show(string title, string message, string filePath)
        {
            var intent = new Intent(Intent.ActionSend).SetType("text/plain");
            intent.PutExtra(Intent.ExtraSubject, title);
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                intent.SetType("*/*").PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(new Java.IO.File(filePath)));
                intent.PutExtra(Intent.ExtraText, message);
            }
            else
            {
                intent.PutExtra(Intent.ExtraText, string.IsNullOrEmpty(filePath) ? message : message + "\n" + filePath);
            }
            Forms.Context.StartActivity(Intent.CreateChooser(intent, title));
            return Task.CompletedTask;
        }
    }
}
