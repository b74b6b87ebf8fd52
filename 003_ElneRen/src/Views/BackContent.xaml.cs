/*
 * Content view that registers the app's two back-content colors as application resources, so its
 * XAML and later instances can look them up by key.
 */
using ElneRen.Common;
using ElneRen.Entities;
using Xamarin.Forms;

namespace ElneRen.Views
{
    public partial class BackContent : ContentView
    {
        public BackContent()
        {
            InitializeComponent();

            if (!Application.Current.Resources.ContainsKey("firstbackcontentcolor"))
            {
                Application.Current.Resources.Add("firstbackcontentcolor", App.FirstBackContentColor);
                Application.Current.Resources.Add("secondbackcontentcolor", App.SecondBackContentColor);
            }
        }
    }
}
