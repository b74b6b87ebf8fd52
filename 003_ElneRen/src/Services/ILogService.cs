/*
 * Contract to create and append to a file, reading the old one as a string and the current one as
 * an IList<string>.
 */
using System.Collections.Generic;

namespace ElneRen.Services
{
    public interface ILogService
    {
        void AppendFile(string text);
        string ReadOldFile();
        void CreateFile();
        IList<string> ReadCurrentFile();
    }
}
