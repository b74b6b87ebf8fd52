/*
 * Code-behind for a multi-step welcome page. Before its XAML loads, it registers two shared view
 * models as application resources. It then binds to App.WelcomePageModel and sends each control
 * event either to that model or to App.ImpostazioniModel. Moving between steps means changing
 * model.PaginaCorrente and then calling CambiaPagina. The theme handlers leave exactly one of
 * three flags checked, save the settings locally, then apply the chosen theme.
 */
using System;
using ElneRen.Common;
using ElneRen.Services;
using ElneRen.UserControl;
using ElneRen.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Global = ElneRen.Common.Global;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : PageBase
    {
        WelcomePageModel model;

        public WelcomePage()
        {
            // Each key is added only when missing, because adding an existing key to the resource
            // dictionary throws, so a second construction of the page still works. Both run before
            // InitializeComponent, so resource lookups made while the XAML loads can find them.
            if (!Application.Current.Resources.ContainsKey("ImpostazioniViewModel"))
            {
                Application.Current.Resources.Add("ImpostazioniViewModel", App.ImpostazioniModel);
            }

            if (!Application.Current.Resources.ContainsKey("SceltaNotizieViewModel"))
            {
                Application.Current.Resources.Add("SceltaNotizieViewModel", App.SceltaNotizieModel);
            }

            InitializeComponent();

            model = App.WelcomePageModel;
            BindingContext = model;
            // View gives the model a reference back to this page.
            model.View = this;

            // The handler is attached once here but runs on every appearance, not only the first.
            this.Appearing += WelcomePage_Appearing;

            Global.PaginaAttuale = Global.PagineAppEnum.WelcomePage;
        }

        private async void WelcomePage_Appearing(object sender, EventArgs e)
        {
            // prima carico le impostazioni
            App.ImpostazioniModel.VisualizzaImpostazioniCommand.Execute("");
            // View is reassigned on each appearance, so the settings model refers to this page
            // whenever it is shown.
            App.ImpostazioniModel.View = this;
        }

        private void txtUserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke updates the user name and clears WelcomePost, while the name is saved
            // only when the field loses focus.
            App.ImpostazioniModel.UserName = e.NewTextValue;
            model.WelcomePost = "";
        }

        private void txtUserName_Unfocused(object sender, FocusEventArgs e)
        {
            App.ImpostazioniModel.SalvaUserName();
        }
        private async void temaChiaro_Clicked(object sender, EventArgs e)
        {
            // Flags are set and saved before SettaTema applies the theme, so the stored choice
            // matches the theme being shown.
            App.ImpostazioniModel.TemaChiaro.IsChecked = true;
            App.ImpostazioniModel.TemaScuro.IsChecked = false;
            App.ImpostazioniModel.TemaDefault.IsChecked = false;
            App.ImpostazioniModel.SalvaImpostazioniInLocale();
            App.ImpostazioniModel.SettaTema(App.ImpostazioniModel.TemaChiaro, false, true);
        }

        private async void temaScuro_Clicked(object sender, EventArgs e)
        {
            App.ImpostazioniModel.TemaChiaro.IsChecked = false;
            App.ImpostazioniModel.TemaScuro.IsChecked = true;
            App.ImpostazioniModel.TemaDefault.IsChecked = false;
            App.ImpostazioniModel.SalvaImpostazioniInLocale();
            App.ImpostazioniModel.SettaTema(App.ImpostazioniModel.TemaScuro, false, true);
        }

        private async void temaDefault_Clicked(object sender, EventArgs e)
        {
            App.ImpostazioniModel.TemaChiaro.IsChecked = false;
            App.ImpostazioniModel.TemaScuro.IsChecked = false;
            App.ImpostazioniModel.TemaDefault.IsChecked = true;
            App.ImpostazioniModel.SalvaImpostazioniInLocale();
            App.ImpostazioniModel.SettaTema(App.ImpostazioniModel.TemaDefault, false, true);
        }

        private void notifichePush_Click(object sender, EventArgs e)
        {
            // Each click flips the flag, so two clicks restore the previous value.
            App.ImpostazioniModel.PushNotification = !App.ImpostazioniModel.PushNotification;
        }

        private void notificaNuoveNotizie_Click(object sender, EventArgs e)
        {
            App.ImpostazioniModel.NotificaNuoveNotizie = !App.ImpostazioniModel.NotificaNuoveNotizie;
        }

        private void visualizzaNotizieAvvio_Click(object sender, EventArgs e)
        {
            App.ImpostazioniModel.VisualizzaNotizieAvvioWelcomePage = !App.ImpostazioniModel.VisualizzaNotizieAvvioWelcomePage;
        }

        private void scriviWelcomePost_Click(object sender, EventArgs e)
        {
            App.WelcomePageModel.WelcomePostEnabled = !App.WelcomePageModel.WelcomePostEnabled;
        }

        private void indietrointro_Click(object sender, EventArgs e)
        {
            // Example: from step 3, Back sets PaginaCorrente to 2 and then calls CambiaPagina.
            model.PaginaCorrente--;
            model.CambiaPagina();
        }

        private async void avantiintro_Click(object sender, EventArgs e)
        {
            // The busy indicator and status text appear for every forward step, but the user check
            // runs only when leaving step 2.
            model.BusyRunning = true;
            model.StatusBarText = Resx.AppResources.controllonomeutente;
            model.StatusBarVisible = true;

            // Example: at step 2, if ControllaUtente returns false, the indicator is cleared and
            // the index stays at 2. At any other step, the index goes up by one.
            if (model.PaginaCorrente == 2)
            {
                if (!await App.ImpostazioniModel.ControllaUtente())
                {
                    model.BusyRunning = false;
                    model.StatusBarText = "";
                    model.StatusBarVisible = false;
                    return;
                }
            }

            model.BusyRunning = false;
            model.StatusBarText = "";
            model.StatusBarVisible = false;
            model.PaginaCorrente++;
            model.CambiaPagina();
        }

        private void saltaintro_Click(object sender, EventArgs e)
        {
            // Skip jumps straight to numeroPagine in one assignment instead of stepping forward.
            model.PaginaCorrente = model.numeroPagine;
            model.CambiaPagina();
        }

        private async void chiudiintro_Click(object sender, EventArgs e)
        {
            // The index advances only when ControllaTestoPost returns true; otherwise the page
            // stays on its current step.
            if (await model.ControllaTestoPost())
            {
                model.PaginaCorrente++;
                model.CambiaPagina();
            }
        }

        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            ControllaVibrazione();
        }
    }
}
