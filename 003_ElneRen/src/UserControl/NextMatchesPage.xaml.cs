/*
 * Registers the shared live-score model as an application resource and then loads the view's XAML,
 * so the markup can reference it by key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace ElneRen.UserControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NextMatchesPage : ContentView
    {

        public NextMatchesPage()
        {
            // Adding a key that already exists throws, so every later instance reuses the first
            // registration.
            if (!Xamarin.Forms.Application.Current.Resources.ContainsKey("LiveScoreViewModel"))
            { 
                Xamarin.Forms.Application.Current.Resources.Add("LiveScoreViewModel", App.LiveScoreModel);
            }
            // This runs after registration, so any XAML lookups of the key can find it.
            InitializeComponent();
            

        }
    }
}
