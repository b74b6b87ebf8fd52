/*
 * Contract that returns the current locale as a string and sets the locale with no arguments.
 */
namespace ElneRen
{
    public interface ILocale
    {
        string GetCurrent();
        void SetLocale();
    }
}
