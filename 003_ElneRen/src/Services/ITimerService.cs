/*
 * Named timer contract: Start takes a delay and a wait in milliseconds, Change takes a new wait,
 * and Tick fires.
 */
using System;
namespace ElneRen.Services
{
    public interface ITimerService
    {
        void Change(int millisecondWait);
        void Start(int millisecondDelay, int millisecondWait);
        void Stop();
        event EventHandler<EventArgs> Tick;
        string NomeTimer { get; set; }
    }
}
