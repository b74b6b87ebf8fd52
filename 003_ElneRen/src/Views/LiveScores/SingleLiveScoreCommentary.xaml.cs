/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views.LiveScores
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleLiveScoreCommentary : ContentView
    {
        public SingleLiveScoreCommentary()
        {
            // Builds the XAML-declared elements; skipping it leaves the view empty.
            InitializeComponent();
        }
    }
}
