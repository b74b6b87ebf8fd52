/*
 * Content view whose XAML is compiled at build time; the constructor only loads that layout.
 */
using ElneRen.Common;
using ElneRen.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleMatchListView : ContentView
    {
        public SingleMatchListView()
        {
            InitializeComponent();
        }
    }
}
