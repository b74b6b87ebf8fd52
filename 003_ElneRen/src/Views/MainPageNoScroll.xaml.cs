/*
 * Builds a non-scrolling home page that shares the single App.HomePageModel as an application
 * resource and as its binding context, and registers itself as that model's view. Each time the
 * page appears it turns off back navigation, applies the theme, resets pages, and initializes the
 * model only while no news sources are loaded.
 */
using ElneRen.Entities;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageNoScroll : PageBase
	{
		public MainPageNoScroll ()
		{
            // Add throws on a key that already exists, so any later instance reuses the first
            // entry.
            if (!Application.Current.Resources.ContainsKey("HomePageViewModel"))
            {
                Application.Current.Resources.Add("HomePageViewModel", App.HomePageModel);
            }

            InitializeComponent();

            this.BindingContext = App.HomePageModel;
            App.HomePageModel.View = this;

            this.Appearing += MainPage_Appearing;
            NavigationPage.SetHasBackButton(this, false);

            // Requiring more than one item means the last remaining toolbar item is never removed
            // here.
            if (!Impostazioni.VisualizzaNotizieAvvio_New && this.ToolbarItems != null && this.ToolbarItems.Count() > 1)
                this.ToolbarItems.RemoveAt(0);
        }

        private async void MainPage_Appearing(object sender, EventArgs e)
        {
            App.ConsentiNavigationBack = false;
            App.HomePageModel.SettaTema();
            App.ResetPagine();

            // Null or empty sources trigger loading, so later appearances skip initialization once
            // sources exist.
            if (App.NotizieModel.FontiList == null || App.NotizieModel.FontiList.Count == 0)
            {
                await App.HomePageModel.Inizializza();
            }
        }

        public void RimuoviHomePageMenu()
		{
			// Unlike the constructor, this removes the first item even when it is the only one.
			if (this.ToolbarItems != null && this.ToolbarItems.Count() > 0)
				this.ToolbarItems.RemoveAt(0);
		}
    }
}
