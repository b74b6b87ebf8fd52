using Xamarin.Forms;

namespace ElneRen.UserControl
{
    /// <summary>
    /// Toolbar item used by the pages; Command/CommandProperty come from MenuItem.
    /// </summary>
    public class ToolbarItemControl : ToolbarItem
    {
    }
}
