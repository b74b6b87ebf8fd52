/*
 * Drives a five-step welcome intro whose current step lives in paginaCorrente; CambiaPagina turns
 * that step into visibility flags for four page panels and five buttons, and each flag raises a
 * property change so the bound view follows. The code that sets PaginaCorrente must then call
 * CambiaPagina, since the setter only stores the value. On step 4 a default welcome post is filled
 * in once, and on step 5 InviaPost sends it if it is enabled. Step 5 then saves the settings
 * locally and opens the app's main content. ControllaTestoPost checks the post text and reports
 * problems through View, and NotizieRaggruppate copies its value to the news model and to
 * persisted settings.
 */
using System;
using System.Threading.Tasks;

using GalaSoft.MvvmLight;
using ElneRen.Common;
using GalaSoft.MvvmLight.Command;
using ElneRen.Entities;
using ElneRen.Resx;
using ElneRen.Services;
using Xamarin.Forms;
using Plugin.Settings;
using ElneRen.Views;

namespace ElneRen.ViewModel
{
    public class WelcomePageModel : ModelBase
    {
        #region Property Bindable

        /// <summary>
        /// Backing field for NotizieRaggruppate; starts false and is only written by that setter.
        /// </summary>
        bool _notizieRaggruppate;
        /// <summary>
        /// Upper bound for PaginaCorrente: with 5, the values 1 to 5 are accepted; pages 1 to 4
        /// have panels, and step 5 is the finishing state with none.
        /// </summary>
        public int numeroPagine = 5;
        /// <summary>
        /// The step that CambiaPagina reads; it starts at 1 to match the default panel flags below.
        /// </summary>
        int paginaCorrente = 1;

        /// <summary>
        /// Button flags, rewritten as a full set by each case of CambiaPagina.
        /// </summary>
        bool _indietroIsVisible;
        bool _avantiIsVisible;
        bool _saltaIsVisible;
        bool _chiudiIsVisible;
        bool _fineIntroIsVisible;

        /// <summary>
        /// True by default so the initial state already matches step 1.
        /// </summary>
        bool _pagina1IsVisible = true;
        bool _pagina2IsVisible;
        bool _pagina3IsVisible;
        bool _pagina4IsVisible;        

        /// <summary>
        /// When false, ControllaTestoPost passes without checking and InviaPost sends nothing.
        /// </summary>
        bool _welcomePostEnabled = true;
        /// <summary>
        /// An empty string means "not filled yet": step 4 writes the default text only in that
        /// case, so text the user edited survives moving back and forth between pages.
        /// </summary>
        string _welcomePost = "";
        #endregion Property Bindable

        #region "Constructori"

        /// <summary>
        /// The commands are created first, then step 1 is applied so every flag is consistent
        /// before the view binds.
        /// </summary>
        public WelcomePageModel()
        {
            SaltaIntroCommand = new RelayCommand(SaltaIntro, CanSaltaIntro);
            ProssimaPaginaCommand = new RelayCommand(ProssimaPagina, CanProssimaPagina);

            paginaCorrente = 1;
            CambiaPagina();
        }
        #endregion "Constructori"

        #region "Properties"

        /// <summary>
        /// Out-of-range values are silently ignored: with numeroPagine 5, the value 6 fails value
        /// &lt; 6 and 0 fails value &gt; 0, so the step stays unchanged. No change notification is
        /// raised here.
        /// </summary>
        public int PaginaCorrente
        {
            get
            {
                return paginaCorrente;
            }
            set
            {
                if (value > 0 && value < numeroPagine + 1)
                    paginaCorrente = value;
            }
        }

        /// <summary>
        /// Used as the host for DisplayAlert, so it must be assigned before ControllaTestoPost can
        /// report an error.
        /// </summary>
        public Views.WelcomePage View
        {
            get;
            set;
        }

        public string Intro_1
        {
            get
            {
                // Fills the %1 placeholder of the localized intro text with a fixed phrase.
                return AppResources.intro_1.Replace("%1", "del Sassuolo");
            }
        }

        /// <summary>
        /// For steps 1 to 4 exactly one page panel ends up visible, and for step 5 none is; a step
        /// outside 1 to 5 matches no case and leaves every flag as it was.
        /// </summary>
        public async void CambiaPagina()
        {
            switch (paginaCorrente)
            {
                case 1:
                    Pagina1IsVisible = true;
                    Pagina2IsVisible = false;
                    Pagina3IsVisible = false;
                    Pagina4IsVisible = false;

                    // The first page offers Avanti and Salta but no Indietro, since there is no
                    // earlier page.
                    AvantiIsVisible = true;
                    SaltaIsVisible = true;
                    IndietroIsVisible = false;
                    ChiudiIsVisible = false;
                    FineIntroIsVisible = false;

                    break;
                case 2:
                    Pagina1IsVisible = false;
                    Pagina2IsVisible = true;
                    Pagina3IsVisible = false;
                    Pagina4IsVisible = false;

                    AvantiIsVisible = true;
                    SaltaIsVisible = false;
                    IndietroIsVisible = true;
                    ChiudiIsVisible = false;
                    FineIntroIsVisible = false;
                    break;
                case 3:
                    Pagina1IsVisible = false;
                    Pagina2IsVisible = false;
                    Pagina3IsVisible = true;
                    Pagina4IsVisible = false;

                    AvantiIsVisible = true;
                    SaltaIsVisible = false;
                    IndietroIsVisible = true;
                    ChiudiIsVisible = false;
                    FineIntroIsVisible = false;
                    break;
                case 4:
                    // The default is built only once, while the text is still empty.
                    if (_welcomePost == "")
                    {
                        // For Italian a fixed phrase replaces %1; for other languages
                        // App.SquadraApp is used, or a generic phrase when App.MultiTeam is set.
                        // In both cases %2 receives the user name.
                        if (Common.Global.TwoLetterLanguage == "it")
                        {
                            _welcomePost =
                                AppResources.welcomepost_predefinito.Replace("%1", "del Sassuolo").Replace("%2",
                                    App.ImpostazioniModel.UserName);
                        }
                        else
                        {
                            string squadra = App.SquadraApp;
                            if (App.MultiTeam)
                                squadra = "of football";

                            _welcomePost =
                                AppResources.welcomepost_predefinito.Replace("%1", squadra).Replace("%2",
                                    App.ImpostazioniModel.UserName);
                        }
                    }

                    // The field above is written directly, bypassing the WelcomePost setter, so
                    // the change notifications are raised here by hand.
                    RaisePropertyChanged("WelcomePost");
                    RaisePropertyChanged("WelcomePostEnabled");

                    Pagina1IsVisible = false;
                    Pagina2IsVisible = false;
                    Pagina3IsVisible = false;
                    Pagina4IsVisible = true;

                    // On the last page Chiudi takes the place of Avanti.
                    AvantiIsVisible = false;
                    SaltaIsVisible = false;
                    IndietroIsVisible = true;
                    ChiudiIsVisible = true;
                    FineIntroIsVisible = false;
                    break;
                // Finishing state: every panel is hidden and only the end-of-intro flag is shown.
                case 5:
                    Pagina1IsVisible = false;
                    Pagina2IsVisible = false;
                    Pagina3IsVisible = false;
                    Pagina4IsVisible = false;

                    AvantiIsVisible = false;
                    SaltaIsVisible = false;
                    IndietroIsVisible = false;
                    ChiudiIsVisible = false;
                    FineIntroIsVisible = true;

                    // The post is sent before the settings are saved and before the app navigates
                    // away from the intro.
                    await InviaPost();

                    App.ImpostazioniModel.SalvaImpostazioniInLocale();

                    // If news should show at startup, the main model starts with it; otherwise a
                    // new MainPage wrapped in a NavigationPage becomes the detail of the main
                    // view, which is cast to a FlyoutPage.
                    if (Entities.Impostazioni.VisualizzaNotizieAvvio)
                        App.MainModel.AppStart(true);
                    else
                    {
                        Page newPage = new MainPage();
                        ((Xamarin.Forms.FlyoutPage)App.MainModel.View).Detail = new NavigationPage(newPage);
                    }
                    break;
            }
        }

        public bool NotizieRaggruppate
        {
            get { return _notizieRaggruppate; }
            // Acts only on a real change: it updates the news model, sets RileggiNotizie to false
            // there, and persists the value under the key "NotizieRaggruppate".
            set
            {
                if (_notizieRaggruppate != value)
                {
                    _notizieRaggruppate = value;
                    RaisePropertyChanged("NotizieRaggruppate");
                    App.NotizieModel.NotizieRaggruppate = value;
                    App.NotizieModel.RileggiNotizie = false;
                    CrossSettings.Current.AddOrUpdateValue("NotizieRaggruppate", value);
                }
            }
        }

        public bool WelcomePostEnabled
        {
            get
            {
                return _welcomePostEnabled;
            }
            set
            {
                // Notifies only when the value actually changes.
                if (_welcomePostEnabled != value)
                {
                    _welcomePostEnabled = value;

                    RaisePropertyChanged("WelcomePostEnabled");
                }
            }
        }

        public string WelcomePost
        {
            get
            {
                return _welcomePost;
            }
            set
            {
                // Notifies only when the text actually changes.
                if (_welcomePost != value)
                {
                    _welcomePost = value;

                    RaisePropertyChanged("WelcomePost");
                }
            }
        }

        /// <summary>
        /// Returns true if the post is disabled or the text is acceptable. Empty or null text is
        /// checked before the blocked-word check, so ParolaCorretta never receives an empty post.
        /// On either error an alert titled with the app name, with "&lt;team&gt;" replaced by
        /// App.SquadraApp, is awaited, and the method returns false.
        /// </summary>
        public async Task<bool> ControllaTestoPost()
        {
            if (!_welcomePostEnabled)
                return true;


            string testoErrore = "";
            if (_welcomePost == null || _welcomePost == "")
            {
                testoErrore = AppResources.testovuoto;
            }
            else if (!Common.Global.ParoleBloccate.ParolaCorretta(_welcomePost))
            {
                testoErrore = AppResources.testobloccato;
            }

            if (testoErrore != "")
            {
                await
                    View.DisplayAlert(
                        AppResources.appname.Replace("<team>", App.SquadraApp),
                        testoErrore, "Ok");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a PostItem from the current WelcomePost and user name, with zero ids, no reply
        /// and FromWelcome set, stamped with the current time; "t" gives the short time pattern of
        /// the current culture.
        /// </summary>
        public async Task InviaPost()
        {
            if (_welcomePostEnabled)
            {
                ICloudService ParseServicePost = App.CreateService.CloudService();

                PostItem post = new PostItem
                {
                    DataOraIns = DateTime.Now,
                    DataOraInsShort = DateTime.Now.ToString("t"),
                    IsEnabled = true,
                    PostIdSort = "0",
                    Progr = 0,
                    UltimoPost = false,
                    IsReply = false,
                    Text = WelcomePost,
                    UserName = App.ImpostazioniModel.UserName,
                    UserId = "0",
                    ReplyId = "0",
                    ReplyUser = "<no reply>",
                    FromWelcome = true
                };

                string id = "";

                // The insert is started on a background task and not awaited, so InviaPost returns
                // before it completes and step 5 goes on at once.
                Task.Run(async () =>
                {
                    id = await ParseServicePost.InserisciPost(post);
                });
            }
        }
        /// <summary>
        /// These visibility setters raise a change on every assignment, even an unchanged one,
        /// unlike WelcomePost.
        /// </summary>
        public bool IndietroIsVisible
        {
            get
            {
                return _indietroIsVisible;
            }
            set
            {
                _indietroIsVisible = value;
                RaisePropertyChanged("IndietroIsVisible");
            }
        }

        public bool AvantiIsVisible
        {
            get
            {
                return _avantiIsVisible;
            }
            set
            {
                _avantiIsVisible = value;
                RaisePropertyChanged("AvantiIsVisible");
            }
        }

        public bool SaltaIsVisible
        {
            get
            {
                return _saltaIsVisible;
            }
            set
            {
                _saltaIsVisible = value;
                RaisePropertyChanged("SaltaIsVisible");
            }
        }

        public bool ChiudiIsVisible
        {
            get
            {
                return _chiudiIsVisible;
            }
            set
            {
                _chiudiIsVisible = value;
                RaisePropertyChanged("ChiudiIsVisible");
            }
        }

        public bool FineIntroIsVisible
        {
            get
            {
                return _fineIntroIsVisible;
            }
            set
            {
                _fineIntroIsVisible = value;
                RaisePropertyChanged("FineIntroIsVisible");
            }
        }


        /// <summary>
        /// The page panel flags, set in groups by CambiaPagina so that at most one panel is visible
        /// at a time.
        /// </summary>
        public bool Pagina1IsVisible
        {
            get
            {
                return _pagina1IsVisible;
            }
            set
            {
                _pagina1IsVisible = value;
                RaisePropertyChanged("Pagina1IsVisible");
            }
        }

        public bool Pagina2IsVisible
        {
            get
            {
                return _pagina2IsVisible;
            }
            set
            {
                _pagina2IsVisible = value;
                RaisePropertyChanged("Pagina2IsVisible");
            }
        }

        public bool Pagina3IsVisible
        {
            get
            {
                return _pagina3IsVisible;
            }
            set
            {
                _pagina3IsVisible = value;
                RaisePropertyChanged("Pagina3IsVisible");
            }
        }

        public bool Pagina4IsVisible
        {
            get
            {
                return _pagina4IsVisible;
            }
            set
            {
                _pagina4IsVisible = value;
                RaisePropertyChanged("Pagina4IsVisible");
            }
        }

        #endregion "Properties"

        #region "Comandi"

        public RelayCommand SaltaIntroCommand { get; private set; }

        /// <summary>
        /// Always returns true, so the command stays enabled.
        /// </summary>
        bool CanSaltaIntro()
        {
            return true;
        }

        void SaltaIntro()
        {
        }

        public RelayCommand ProssimaPaginaCommand { get; private set; }

        /// <summary>
        /// Always returns true, so the command stays enabled.
        /// </summary>
        bool CanProssimaPagina()
        {
            return true;
        }

        void ProssimaPagina()
        {
        }

        #endregion "Comandi"
    }
}
