/*
 * Code-behind for the settings page. It registers the shared post and settings view models as
 * application resources, then loads the XAML and binds to the app-wide settings model. It also
 * decides whether the back button shows and may add an ad banner. Its handlers pass user actions
 * to that model, which does the saving and applies the theme.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.ViewModel;
using System;
using Xamarin.Forms;

namespace ElneRen.Views
{
	public partial class ImpostazioniPage : PageBase
    {
        ImpostazioniModel _model;

		public ImpostazioniPage ()
		{
            // Registration happens before InitializeComponent so resource lookups in the XAML can
            // find these keys. The ContainsKey checks let the page be built more than once without
            // adding a key twice.
            if (!Application.Current.Resources.ContainsKey("PostViewModel"))
                Application.Current.Resources.Add("PostViewModel", App.PostViewModel);
            if (!Application.Current.Resources.ContainsKey("ImpostazioniViewModel"))
                Application.Current.Resources.Add("ImpostazioniViewModel", App.ImpostazioniModel);

			InitializeComponent ();

            // The model is a single shared instance, so its state outlasts this page. Setting View
            // gives the model a reference back to this page.
            _model = App.ImpostazioniModel;
            _model.View = this;
            BindingContext = _model;
            this.Appearing += ImpostazioniPage_Appearing;

            // Back navigation is allowed only when the news-at-startup setting is off. For
            // example, VisualizzaNotizieAvvio = true hides the back button.
            App.ConsentiNavigationBack = !Impostazioni.VisualizzaNotizieAvvio;
            NavigationPage.SetHasBackButton(this, App.ConsentiNavigationBack);

            // A banner is added only when it is not hidden for today, banners are enabled and the
            // version is not ad-free.
            if (!App.HideBannerForToday && (App.ShowBanner && !Impostazioni.AdFreeVersion))
            {
                // AdMob selects the GMS view; any other TipoBanner value selects the HMS view.
                if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                    ad1 = new Common.CustomAdGMSView();
                else
                    ad1 = new Common.CustomAdHMSView();

                ad1.AdClicked += Ad_AdClicked;

                relBanner.HeightRequest = Global.BannerSmallHeight;
                relBanner.Children.Add((View)ad1);
            }
        }

        /// <summary>
        /// Each time the page appears, it records itself as the current page and then asks the main
        /// model to refresh.
        /// </summary>
        void ImpostazioniPage_Appearing(object sender, EventArgs e)
        {
            Global.ControllaNavigationBack(this);
            Global.PaginaAttuale = Global.PagineAppEnum.Impostazioni;
            App.MainModel.AggiornaFunzioneAttuale();
        }

        void txtUserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The model gets every keystroke, but the name is only saved when the field loses
            // focus.
            _model.UserName = txtUserName.Text;
        }

        void txtUserName_Unfocused(object sender, FocusEventArgs e)
        {
            // The user name is saved first, and then the full local settings.
            _model.SalvaUserName();
            _model.SalvaImpostazioniInLocale();
        }

        async void btnGenerali_Clicked(object sender, EventArgs e)
        {
            // The pressed look is applied before the command runs. It is released only after
            // Execute returns.
            await PressButton(boxGenerali, true);
            _model.VisualizzaImpostazioniGeneraliCommand.Execute(null);
            await PressButton(boxGenerali, false);
        }

        async void btnUser_Clicked(object sender, EventArgs e)
        {

            await PressButton(boxUtente, true);
            _model.VisualizzaImpostazioniUtenteCommand.Execute(null);
            await PressButton(boxUtente, false);
        }

        async void btnSfondo_Clicked(object sender, EventArgs e)
        {
            await PressButton(boxSfondo, true);
            _model.VisualizzaImpostazioniSfondoCommand.Execute(null);
            await PressButton(boxSfondo, false);
        }

        async void avatar_Clicked(object sender, EventArgs e)
        {
            // No press effect here; the image picker command runs directly.
            _model.ScegliImmagineCommand.Execute(null);
        }

        void vibrazioneButton_Click(object sender, EventArgs e)
        {
            ControllaVibrazione();
        }

        async void temaChiaro_Clicked(object sender, EventArgs e)
        {
            // Exactly one theme option is checked and saved before SettaTema applies it. The other
            // two theme handlers do the same for their own option.
            _model.TemaChiaro.IsChecked = true;
            _model.TemaScuro.IsChecked = false;
            _model.TemaDefault.IsChecked = false;
            _model.TemaCustom.IsChecked = false;
            _model.SalvaImpostazioniInLocale();
            _model.SettaTema(_model.TemaChiaro, true, false);
        }

        async void temaScuro_Clicked(object sender, EventArgs e)
        {
            _model.TemaChiaro.IsChecked = false;
            _model.TemaScuro.IsChecked = true;
            _model.TemaDefault.IsChecked = false;
            _model.TemaCustom.IsChecked = false;
            _model.SalvaImpostazioniInLocale();
            _model.SettaTema(_model.TemaScuro, true, false);
        }

        async void temaDefault_Clicked(object sender, EventArgs e)
        {
            _model.TemaChiaro.IsChecked = false;
            _model.TemaScuro.IsChecked = false;
            _model.TemaDefault.IsChecked = true;
            _model.TemaCustom.IsChecked = false;
            _model.SalvaImpostazioniInLocale();
            _model.SettaTema(_model.TemaDefault, true, false);
        }
    }
}
