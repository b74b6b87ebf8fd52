using System;
using System.IO;

using Android.Media;

using ElneRen.Services;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// One audio source at a time on Android's MediaPlayer. A "resource" is a sound file the cloud
    /// service has saved in the app's storage folder (Categoria_NomeSuono_Progr.wav).
    /// </summary>
    public class MediaService : IMediaService
    {
        MediaPlayer player;

        public event EventHandler<EventArgs> DownloadComplete;
        public event EventHandler<EventArgs> DownloadError;
        public event EventHandler<EventArgs> PlayerComplete;

        public bool MusicIsActive
        {
            get { return player != null && player.IsPlaying; }
        }

        MediaPlayer NuovoPlayer(string sorgente)
        {
            ReleaseAudio();
            player = new MediaPlayer();
            player.Completion += (s, e) => PlayerComplete?.Invoke(this, EventArgs.Empty);
            player.SetDataSource(sorgente);
            return player;
        }

        /// <summary>
        /// Ready at once; a missing file throws.
        /// </summary>
        public void CreateAudioFromResource(string resourceName)
        {
            string cartella = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ElneRen");
            NuovoPlayer(Path.Combine(cartella, resourceName)).Prepare();
        }

        public void CreateAudioFromUrl(string linkName)
        {
            var p = NuovoPlayer(linkName);
            p.Prepared += (s, e) => DownloadComplete?.Invoke(this, EventArgs.Empty);
            p.Error += (s, e) => DownloadError?.Invoke(this, EventArgs.Empty);
            p.PrepareAsync();
        }

        public void PlayAudio()
        {
            player?.Start();
        }

        public void StopAudio()
        {
            player?.Stop();
        }

        public void ReleaseAudio()
        {
            player?.Release();
            player = null;
        }
    }
}
