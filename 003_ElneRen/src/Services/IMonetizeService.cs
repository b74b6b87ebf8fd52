/*
 * Video ad contract: AppId, UnitId and the testing and rewarded flags are settable, Init,
 * LoadVideo and ShowVideo drive it, two read-only flags report loaded and completed state, and
 * five events report outcomes.
 */
using System;

namespace ElneRen.Services
{
    public interface IMonetizeService
    {
        string AppId { get; set; }
        string UnitId { get; set; }
        void Init();
        void LoadVideo();
        bool VideoIsLoaded { get; }
        void ShowVideo();
        bool VideoIsCompleted { get; }
        bool IsTesting { get; set; }
        bool IsRewarded { get; set; }
        event EventHandler<EventArgs> AdVideoLoaded;
        event EventHandler<EventArgs> AdVideoFailedReceived;
        event EventHandler<EventArgs> AdVideoCompleted;
        event EventHandler<EventArgs> AdVideoNotCompleted;
        event EventHandler<EventArgs> AdVideoClicked;
    }
}
