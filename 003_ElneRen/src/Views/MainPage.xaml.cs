/*
 * Sets up the home page around one shared model held on App. The constructor registers that model
 * as an application resource, binds it, points it back at this page, and drops the first toolbar
 * item when the startup option is off. Each time the page appears, it resets navigation and page
 * state, marks the home page as current, and initializes the model only while the source list is
 * null or empty.
 */
using ElneRen.Entities;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{ 
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : PageBase
    {
        public MainPage()
        {
            // The key check stops a later construction from adding the same resource key a second
            // time.
            if (!Application.Current.Resources.ContainsKey("HomePageViewModel"))
            {
                // Added before InitializeComponent, so the resource already exists when the page's
                // markup is loaded.
                Application.Current.Resources.Add("HomePageViewModel", App.HomePageModel);
            }

            InitializeComponent();


            this.BindingContext = App.HomePageModel;
            App.HomePageModel.View = this;


            this.Appearing += MainPage_Appearing;


            NavigationPage. SetHasBackButton(this, false);



            // Requiring more than one item means at least one item is left after index 0 is
            // removed.
            if (!Impostazioni.VisualizzaNotizieAvvio_New &&
                this.ToolbarItems != null && this.ToolbarItems.Count() > 1)
            {
                //Tolgo il MenuItem della HomePage
                this.ToolbarItems.RemoveAt(0);
            }

        }

        private async void MainPage_Appearing(object sender, EventArgs e)
        {
            App.ConsentiNavigationBack = false;

            App.HomePageModel.SettaTema();

            App.ResetPagine();

            Common.Global.ControllaNavigationBack(this);


            Common.Global.PaginaAttuale = Common.Global.PagineAppEnum.HomePage;

            App.MainModel.AggiornaFunzioneAttuale();

            //Se non ho caricato le impostazioni le carico
            if(App.NotizieModel.FontiList == null ||
                App.NotizieModel.FontiList.Count == 0)
            {
                // Initialization runs only while no sources are loaded, so pages that appear again
                // skip it once the list is filled.
                await App.HomePageModel.Inizializza();
            }
            
        }


        public void RimuoviHomePageMenu()
        {
            //Tolgo il MenuIte della HomePage
            if (this.ToolbarItems != null && this.ToolbarItems.Count() > 0)
            {
                // Removes whatever item sits at index 0, so each further call removes the next
                // remaining item.
                this.ToolbarItems.RemoveAt(0);
            }
        }
    }
}
