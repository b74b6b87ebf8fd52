/*
 * Audio contract: a player is created from a resource name or a URL, then played, stopped and
 * released, with an active flag and events for download complete, download error and playback end.
 */
using System;

namespace ElneRen.Services
{
    public interface IMediaService
    {
        void CreateAudioFromResource(string resourceName);
        void CreateAudioFromUrl(string linkName);
        void PlayAudio();
        void StopAudio();
        void ReleaseAudio();
        bool MusicIsActive { get; }
        event EventHandler<EventArgs> DownloadComplete;
        event EventHandler<EventArgs> DownloadError;
        event EventHandler<EventArgs> PlayerComplete;
    }
}
