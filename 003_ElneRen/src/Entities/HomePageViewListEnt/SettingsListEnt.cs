/*
 * Declares an empty public class with no fields, properties or methods.
 */
using Xamarin.Forms;

namespace ElneRen.Entities.HomePageViewListEnt
{
    public class SettingsListEnt
    {

    }
}
