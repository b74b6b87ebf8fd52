using System;
using System.Collections.Generic;
using System.IO;

using ElneRen.Services;

namespace ElneRen.Droid.Services
{
    /// <summary>
    /// The debug log: a text file in the app's storage folder, each text on its own line. CreateFile keeps the
    /// current file as the old one and starts an empty current file.
    /// </summary>
    public class LogService : ILogService
    {
        static readonly object locker = new object();

        static string Cartella
        {
            get
            {
                string cartella = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ElneRen", "log");
                Directory.CreateDirectory(cartella);
                return cartella;
            }
        }

        static string FileAttuale => Path.Combine(Cartella, "debuglog.txt");
        static string FileVecchio => Path.Combine(Cartella, "debuglog_old.txt");

        public void CreateFile()
        {
            lock (locker)
            {
                if (File.Exists(FileAttuale))
                    File.Copy(FileAttuale, FileVecchio, true);
                File.WriteAllText(FileAttuale, "");
            }
        }

        /// <summary>
        /// Adds the text as a line; the file is made when missing.
        /// </summary>
        public void AppendFile(string text)
        {
            lock (locker)
                File.AppendAllText(FileAttuale, text + Environment.NewLine);
        }

        /// <summary>
        /// The whole old file; "" when there is none.
        /// </summary>
        public string ReadOldFile()
        {
            lock (locker)
                return File.Exists(FileVecchio) ? File.ReadAllText(FileVecchio) : "";
        }

        public IList<string> ReadCurrentFile()
        {
            lock (locker)
                return File.Exists(FileAttuale) ? new List<string>(File.ReadAllLines(FileAttuale)) : new List<string>();
        }
    }
}
