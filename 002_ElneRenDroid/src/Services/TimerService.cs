using System;

using Android.OS;

using ElneRen.Services;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// A named timer on the main thread's Looper: Start waits millisecondDelay, then raises Tick every
    /// millisecondWait (once only when millisecondWait is 0 or less). Tick always runs on the main thread.
    /// </summary>
    public class TimerService : ITimerService
    {
        readonly Handler handler = new Handler(Looper.MainLooper);
        readonly object locker = new object();
        int attesa;
        int giro;

        public TimerService(string nomeTimer)
        {
            NomeTimer = nomeTimer;
        }

        public string NomeTimer { get; set; }

        public event EventHandler<EventArgs> Tick;

        public void Start(int millisecondDelay, int millisecondWait)
        {
            lock (locker)
            {
                handler.RemoveCallbacksAndMessages(null);
                attesa = millisecondWait;
                Programma(++giro, millisecondDelay);
            }
        }

        /// <summary>
        /// New interval: the next Tick comes millisecondWait from now, then every millisecondWait.
        /// </summary>
        public void Change(int millisecondWait)
        {
            Start(millisecondWait, millisecondWait);
        }

        public void Stop()
        {
            lock (locker)
            {
                giro++;
                handler.RemoveCallbacksAndMessages(null);
            }
        }

        void Programma(int g, int ritardo)
        {
            handler.PostDelayed(() => Scatta(g), Math.Max(0, ritardo));
        }

        void Scatta(int g)
        {
            lock (locker)
            {
                if (g != giro)
                    return;
            }
            Tick?.Invoke(this, EventArgs.Empty);
            lock (locker)
            {
                // A Start, Change or Stop inside Tick has already decided what comes next.
                if (g == giro && attesa > 0)
                    Programma(g, attesa);
            }
        }
    }
}
