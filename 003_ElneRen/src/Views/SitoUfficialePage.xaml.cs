/*
 * Code-behind for the official site page, which shows the site in a web view. When the page
 * appears it marks itself as current. When the web view finishes navigating, it runs the model's
 * loaded command.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.ViewModel;

namespace ElneRen.Views
{
    public partial class SitoUfficialePage : Xamarin.Forms.ContentPage
    {
        SitoUfficialeModel _model;

        public SitoUfficialePage()
        {
            InitializeComponent();

            _model = App.SitoUfficialeModel;
            BindingContext = _model;

            this.Appearing += SitoUfficialePage_Appearing;
        }

        void SitoUfficialePage_Appearing(object sender, System.EventArgs e)
        {
            Global.ControllaNavigationBack(this);
            Global.PaginaAttuale = Global.PagineAppEnum.SitoUfficiale;
            App.MainModel.AggiornaFunzioneAttuale();
        }

        void webView_Navigated(object sender, Xamarin.Forms.WebNavigatedEventArgs e)
        {
            // Runs after every completed navigation, including later link clicks, with an empty
            // string as the parameter.
            _model.SitoCaricatoCommand.Execute("");
        }
    }
}
