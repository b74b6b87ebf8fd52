/*
 * A Xamarin.Forms view that binds to the app-wide flyout model and passes both button clicks to
 * the news model, which opens the flyout link or hides the flyout.
 */
using ElneRen.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyoutPage : ContentView
    {
        public FlyoutModel model;
        public FlyoutPage()
        {
            InitializeComponent();
            model = App.FlyoutModel;
            // XAML bindings in this view resolve against the shared flyout model.
            BindingContext = model;
        }

        private void flyout_Clicked(object sender, EventArgs e)
        {
            App.NotizieModel.ApriFlyoutLink();
        }

        private void closeFlyout_Clicked(object sender, EventArgs e)
        {
            App.NotizieModel.HideFlyout();
        }
    }
}
