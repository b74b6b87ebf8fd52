/*
 * Event data with a progress count, a total, and a Tag that starts as an empty string rather than
 * null.
 */
using System;

namespace ElneRen.Services
{
    public class DownloadProgressEventArgs : EventArgs
    {
        public int Progr;
        public int Totale;
        public string Tag = "";
    }
}
