/*
 * Root master-detail page of the app: it binds itself to the shared App.MainModel, gives that
 * model a reference back to the page, and turns menu clicks into model commands. Its main logic is
 * the hardware back button, which first closes an open banner request on the news page and
 * otherwise asks for a second press within five seconds before closing the app, using one of two
 * rules for when that exit prompt applies.
 */
using System;
using Xamarin.Forms;
using GalaSoft.MvvmLight;
using ElneRen.ViewModel;
using Xamarin.Forms.Xaml;
using ElneRen.Common;
using ElneRen.Views;

namespace ElneRen
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class MasterPage : MasterDetailPage
    {
        private MainModel _model;

        /// <summary>
        /// Time of the last back press that showed the exit toast; MinValue means no toast has been
        /// shown yet.
        /// </summary>
        DateTime lastTimeBackButton = DateTime.MinValue;

        public MasterPage()
        {
            // Added before InitializeComponent so the key exists when the XAML loads; the
            // ContainsKey check stops a second page instance from adding the same key twice.
            if (!App.Current.Resources.ContainsKey("NotizieViewModel"))
            {
                App.Current.Resources.Add("NotizieViewModel", App.NotizieModel);
            }
            InitializeComponent();
            _model = App.MainModel;
           
            BindingContext = _model;
            // The model keeps a reference to this page.
            _model.View = this;

            NavigationPage.SetHasBackButton(this, false);
        }

        void btnImpostaUser_Clicked(object sender, EventArgs e)
        {
            // The ProfilePage option decides which of the two user commands runs.
            if (Global.OtherOptionsEnt.ProfilePage)
                _model.ProfiloUserCommand.Execute(null);
            else
                _model.ImpostaUserCommand.Execute(null);
        }

        protected override bool OnBackButtonPressed()
        {
            var paginaAttuale = Global.paginaAttuale;
            var paginaDiPartenza = Global.paginaDiPartenza;

            // An open banner request on the news page is closed first, and the press is consumed
            // without any exit prompt.
            if (ElneRen.Common.Global.PaginaAttuale == ElneRen.Common.Global.PagineAppEnum.Notizie && App.MainModel.RichiestaPerBannerIsVisible)
            {
                App.MainModel.ChiudiRichiestaPerBannerCommand.Execute("");
                return true;
            }
            // Old mode: whenever back navigation is not allowed, every press goes through the exit
            // prompt; otherwise the base handling runs.
            if(Global.OtherOptionsEnt.ChiudiAppOldMode)
            {
                if (!App.ConsentiNavigationBack)
                {
                    // The first press, or one more than five seconds after the last toast, shows
                    // the toast and restarts the window; e.g. presses at 0s and 3s close the app,
                    // while presses at 0s and 6s show the toast twice.
                    if (lastTimeBackButton == DateTime.MinValue ||
                        lastTimeBackButton.AddSeconds(5).CompareTo(DateTime.Now) < 0)
                    {
                        lastTimeBackButton = DateTime.Now;
                        App.CreateService.AndroidServices().ShowToast(ElneRen.Resx.AppResources.confermauscita);
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await closeApp();
                        });
                    }
                    return true;
                }

                return base.OnBackButtonPressed();
            }
            else
            {
                {
                    // New mode: the exit prompt applies only when back navigation is not allowed
                    // and the user is still on the starting section (news, live score or polls)
                    // with its NumPagine at most one; every other case falls to base navigation.
                    if (!App.ConsentiNavigationBack &&
                       (
                       (paginaAttuale == Global.PagineAppEnum.Notizie && paginaDiPartenza == Global.PagineAppEnum.Notizie && NotiziePage.NumPagine <= 1) ||
                       (paginaAttuale == Global.PagineAppEnum.LiveScore && paginaDiPartenza == Global.PagineAppEnum.LiveScore && LiveScoreListPage.NumPagine <= 1) ||
                       (paginaAttuale == Global.PagineAppEnum.Sondaggi && paginaDiPartenza == Global.PagineAppEnum.Sondaggi && SondaggiPage.NumPagine <= 1)
                       )
                       )
                    {
                        if (lastTimeBackButton == DateTime.MinValue ||
                            lastTimeBackButton.AddSeconds(5).CompareTo(DateTime.Now) < 0)
                        {
                            lastTimeBackButton = DateTime.Now;
                            App.CreateService.AndroidServices().ShowToast(ElneRen.Resx.AppResources.confermauscita);
                        }
                        else
                        {
                            // Closing is posted to the main thread, and the press is still
                            // reported as handled.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await closeApp();
                            });
                        }
                        return true;
                    }

                    return base.OnBackButtonPressed();
                }
            }
        }

        async System.Threading.Tasks.Task closeApp()
        {
            App.CreateService.AndroidServices().AndroidCloseApp();
        }

        void impostaSquadraPreferita_Click(object sender, EventArgs e)
        {
            _model.ImpostaSquadraPreferitaCommand.Execute("");
        }

        void vibrazioneButton_Click(object sender, EventArgs e)
        {
            // Vibrates only where the service reports that it can.
            if (Global.VibrationService.CanVibrate)
                Global.VibrationService.Vibrate();
        }
    }
}
