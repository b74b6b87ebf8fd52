/*
 * Shows a video detail screen whose bindings and state come from the shared
 * App.DettaglioVideoModel, which is also put into the application resources under a fixed key. Web
 * view and button events are passed straight to the model's commands with an empty string
 * argument. Each time the page appears, it marks itself as the current page and asks the main
 * model to update the current function.
 */
using ElneRen.Common;
using ElneRen.ViewModel;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DettaglioVideoPage : PageBase
    {
        DettaglioVideoModel _model;
        
        /// <summary>
        /// inizializzazione pagina
        /// </summary>
        public DettaglioVideoPage()
        {
            // Resources.Add throws on a duplicate key, so the check lets the page be built more
            // than once; registering before InitializeComponent makes the entry available while
            // the XAML loads.
            if (!Application.Current.Resources.ContainsKey("DettaglioVideoViewModel"))
            {
                Application.Current.Resources.Add("DettaglioVideoViewModel", App.DettaglioVideoModel);
            }
            InitializeComponent();

            _model = App.DettaglioVideoModel;
            BindingContext = _model;
            App.ConsentiNavigationBack = true;
            NavigationPage.SetHasBackButton(this, true);

            this.Appearing += DettaglioVideoPage_Appearing;
            this.Disappearing += DettaglioVideoPage_Disappearing;
        }

        void DettaglioVideoPage_Disappearing(object sender, EventArgs e)
        {
        }

        void DettaglioVideoPage_Appearing(object sender, EventArgs e)
        {
            // Set first, so the update that follows already sees this page as current.
            Global.PaginaAttuale = Global.PagineAppEnum.DettaglioVideo;
            App.MainModel.AggiornaFunzioneAttuale();
        }        

        void webView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Runs after every navigation the web view completes, not just the first load.
            _model.VideoCaricatoCommand.Execute("");
        }

        void btnRefreshVideo_Clicked(object sender, EventArgs e)
        {
              _model.AggiornaVideoPartitaCommand.Execute("");
        }

        void vibrazioneButton_Click(object sender, EventArgs e)
        {
            ControllaVibrazione();
        }
    }
}
