/*
 * Declares a partial resource dictionary type whose constructor runs no code.
 */
using Xamarin.Forms;

namespace ElneRen
{
    public partial class Custom : ResourceDictionary
    {
        public Custom()
        {
        }
    }
}
