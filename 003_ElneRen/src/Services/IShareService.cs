/*
 * Asynchronous share contract taking a title, a message and a file path.
 */
using System.Threading.Tasks;

namespace ElneRen.Services
{
    public interface IShareService
    {
        Task Show(string title, string message, string filePath);
    }
}
