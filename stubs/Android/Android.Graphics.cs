// Stand-in for Android.Graphics (Bitmap, BitmapFactory; decoding, scaling and encoding hand on to SkiaSharp)
// and Android.Media.MediaPlayer (Mono.Android), which records what it plays in the device log.
using System;
using System.IO;
using System.Net.Http;
using Android.Content;
using SkiaSharp;
using Stubs.Android;

namespace Android.Graphics
{
	public class Bitmap : Java.Lang.Object
	{
		readonly SKBitmap sk;
		Bitmap (SKBitmap sk) { this.sk = sk; }
		internal static Bitmap From (SKBitmap sk) => sk == null ? null : new Bitmap (sk);

		public int Width => sk.Width;
		public int Height => sk.Height;

		public static Bitmap CreateScaledBitmap (Bitmap src, int dstWidth, int dstHeight, bool filter)
			=> From (src.sk.Resize (new SKImageInfo (dstWidth, dstHeight), new SKSamplingOptions (filter ? SKFilterMode.Linear : SKFilterMode.Nearest)));

		public bool Compress (CompressFormat format, int quality, Stream stream)
		{
			using (var image = SKImage.FromBitmap (sk))
			using (var data = image.Encode (format.Format, quality)) {
				if (data == null) return false;
				data.SaveTo (stream);
				return true;
			}
		}

		public void Recycle () => sk.Dispose ();

		public sealed class CompressFormat : Java.Lang.Object
		{
			internal readonly SKEncodedImageFormat Format;
			CompressFormat (SKEncodedImageFormat f) { Format = f; }
			public static readonly CompressFormat Png = new CompressFormat (SKEncodedImageFormat.Png);
		}
	}

	/// <summary>Decodes images; null when the data is no image, as on Android.</summary>
	public static class BitmapFactory
	{
		public static Bitmap DecodeStream (Stream stream) => Bitmap.From (SKBitmap.Decode (stream));
	}
}

namespace Android.Media
{
	/// <summary>The device's audio player. It checks that its source can be read (a file, an app
	/// resource or an address that answers) and records start and stop in the device log.</summary>
	public class MediaPlayer : Java.Lang.Object
	{
		static readonly HttpClient http = new HttpClient ();
		string source;

		public event EventHandler Prepared;
		public event EventHandler Completion;
		public event EventHandler<ErrorEventArgs> Error;

		public bool IsPlaying { get; private set; }

		public void SetDataSource (string path) => source = path;

		public void Prepare ()
		{
			if (!File.Exists (AppLauncher.LocalPath (source)))
				throw new IOException ("cannot open " + source);
		}

		/// <summary>Checks the source off the main thread, then raises Prepared or Error on it.</summary>
		public void PrepareAsync ()
		{
			var main = new Android.OS.Handler (Android.OS.Looper.MainLooper);
			var src = source;
			System.Threading.Tasks.Task.Run (async () => {
				bool ok;
				try {
					if (src.StartsWith ("http", StringComparison.OrdinalIgnoreCase))
						using (var r = await http.GetAsync (src, HttpCompletionOption.ResponseHeadersRead)) ok = r.IsSuccessStatusCode;
					else
						ok = File.Exists (AppLauncher.LocalPath (src));
				} catch (Exception) {
					ok = false;
				}
				main.Post (() => {
					if (ok) Prepared?.Invoke (this, EventArgs.Empty);
					else Error?.Invoke (this, new ErrorEventArgs ());
				});
			});
		}

		/// <summary>Plays: a local WAV file ends after its length, and then Completion is raised on the main thread.</summary>
		public void Start ()
		{
			IsPlaying = true;
			DeviceLog.Record ("media", "play " + source);
			var playing = source;
			var path = playing == null || playing.StartsWith ("http", StringComparison.OrdinalIgnoreCase) ? null : AppLauncher.LocalPath (playing);
			if (path == null || !File.Exists (path))
				return;
			var main = new Android.OS.Handler (Android.OS.Looper.MainLooper);
			System.Threading.Tasks.Task.Delay (WavLength (path)).ContinueWith (_ => main.Post (() => {
				if (!IsPlaying || source != playing)
					return;
				IsPlaying = false;
				DeviceLog.Record ("media", "completed " + playing);
				Completion?.Invoke (this, EventArgs.Empty);
			}));
		}

		static TimeSpan WavLength (string path)
		{
			try {
				using (var f = File.OpenRead (path)) {
					var header = new byte [44];
					int byteRate = f.Read (header, 0, 44) == 44 ? BitConverter.ToInt32 (header, 28) : 0;
					return byteRate > 0 ? TimeSpan.FromSeconds ((double) (f.Length - 44) / byteRate) : TimeSpan.Zero;
				}
			} catch (IOException) {
				return TimeSpan.Zero;
			}
		}
		public void Stop () { if (IsPlaying) DeviceLog.Record ("media", "stop " + source); IsPlaying = false; }
		public void Reset () { Stop (); source = null; }
		public void Release () => Reset ();

		public class ErrorEventArgs : EventArgs { }
	}
}
