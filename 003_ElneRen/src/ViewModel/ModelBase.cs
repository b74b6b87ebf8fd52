/*
 * Serves as the common view model for the app's pages. It exposes bindable properties that are
 * either backed by fields or computed from the static Global, App and Impostazioni state, and it
 * raises change notifications through NotifyPropertyChanged, which swallows handler exceptions.
 * The team-selection setters write the chosen team and its series into Global, and the two
 * team-detail commands initialise App.DettaglioSquadraModel before pushing a new detail page. A
 * flyout is shown, optionally hidden again by a timer service, and its link is dispatched to the
 * main model's survey command. Computed flags have no setters, so bindings see changes only when a
 * notification is raised, as AggiornaFunzioneAttuale and AggiornaToolbar do.
 */
using GalaSoft.MvvmLight;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Resx;
using ElneRen.Services;
using ElneRen.Views;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ElneRen.ViewModel
{
    public class ModelBase : NotifyPropertyChanged
    {
        /// <summary>
        /// Returned by SfondoTema and SfondoTema2 to tell the views which colour scheme to use for
        /// text.
        /// </summary>
        public enum ThemeEnum
        {
            White,
            Black
        }

        private Command _dettaglioSquadraCommand;
        private string squadraSelezionataByName;
        private string squadraSelezionataById;
        /// <summary>
        /// Holds the most recently pushed detail page; each of the two navigation paths replaces it
        /// with a new instance.
        /// </summary>
        private DettaglioSquadraPage _dettaglioSquadraPage;

        #region Comandi
        public Command DettaglioSquadraCommand
        {
            get
            {
                // Created lazily on first read and then cached, so every binding that reads the
                // property gets the same Command instance.
                return _dettaglioSquadraCommand ??
                    (_dettaglioSquadraCommand = new Command
                    (async () => await ExecuteDettaglioSquadraCommand()));
            }
        }

        /// <summary>
        /// Navigates through this model's own View, so View must be assigned before the command
        /// runs. The detail model is initialised before the page is constructed, so the new page
        /// finds its data ready.
        /// </summary>
        async Task ExecuteDettaglioSquadraCommand()
        {
            this.BusyRunning = true;
            App.DettaglioSquadraModel.Inizializza();
            _dettaglioSquadraPage = new DettaglioSquadraPage();
            await View.Navigation.PushAsync(_dettaglioSquadraPage);
            // BusyRunning is cleared only after PushAsync completes.
            this.BusyRunning = false;
        }

        public PageBase View { get; set; }
        #endregion

        #region Custom Elements
        /// <summary>
        /// Write-only; the value selects a team in Global.SquadreList and then updates the selected
        /// series to match.
        /// </summary>
        public String SquadraSelezionataByName
        {
            set
            {
                squadraSelezionataByName = value;
                // When the value is a dictionary key, the team is chosen by a case-insensitive
                // exact match on Nome. Otherwise every team is scanned and the last one whose name
                // contains the value wins. For example, "ab" against teams named "Abc" and then
                // "Xab" selects "Xab".
                if (Global.SquadreList.ContainsKey(squadraSelezionataByName))
                {
                    Global.SquadraSelezionata = Global.SquadreList.Where(s => s.Value.Nome.ToLower() == value.ToLower()).FirstOrDefault().Value;
                }
                else
                    foreach (var item in Global.SquadreList)
                    {
                        if (item.Value.Nome.ToLower().Contains(value.ToLower()))
                            Global.SquadraSelezionata = item.Value;
                    }
                // The series is derived from whichever team ended up selected, so it reads the
                // previous Global.SquadraSelezionata if no name matched.
                Global.SerieSelezionata = App.ImpostaSerie(Global.SquadraSelezionata.Serie);
            }
        }

        public String SquadraSelezionataById
        {
            set
            {
                squadraSelezionataById = value;
                // Takes the first team whose XmlSoccerTeamID equals the value. The value is
                // expected to match an existing team, because the next line reads that team's
                // Serie.
                Global.SquadraSelezionata = Global.SquadreList.Where(s => s.Value.XmlSoccerTeamID == value).FirstOrDefault().Value;
                Global.SerieSelezionata = App.ImpostaSerie(Global.SquadraSelezionata.Serie);
            }
        }

        #endregion

        #region Fields
        private string _statusBarText = "";
        private bool _statusBarVisible;
        private bool _busyRunning;
        private bool scrollUpIsVisible;
        private string _pageName = "";
        private int downloadProgress;
        /// <summary>
        /// Tracks at most one active flyout timer; ShowFlyout detaches from any previous one before
        /// replacing it.
        /// </summary>
        private ITimerService timerService;
        private FlyoutLinkEnum flyoutLink;
        private ContentView flyoutPage;
        private bool flyoutIsVisible;
        private bool termsOfUseIsVisible;
        #endregion

        public ModelBase()
        {
            // The can-execute check always returns true, so the command is never disabled by this
            // model.
            VisualizzaDettaglioSquadraCommand = new AsyncCommand(VisualizzaDettaglioSquadra, CanVisualizzaDettaglioSquadra);
        }

        #region Public Methods
        public ElneRen.Common.AsyncCommand VisualizzaDettaglioSquadraCommand { get; set; }
        public bool CanVisualizzaDettaglioSquadra()
        {
            return true;
        }
        /// <summary>
        /// Unlike ExecuteDettaglioSquadraCommand, this pushes onto the Detail navigation of the
        /// main model's view. That view must therefore be a Xamarin.Forms.FlyoutPage, which is
        /// written out in full here because Views.FlyoutPage is a different type.
        /// </summary>
        public async Task VisualizzaDettaglioSquadra()
        {
            BusyRunning = true;
            App.ConsentiNavigationBack = true;
            App.DettaglioSquadraModel.Inizializza();
            _dettaglioSquadraPage = new DettaglioSquadraPage();
            await ((Xamarin.Forms.FlyoutPage)App.MainModel.View).Detail.Navigation.PushAsync(_dettaglioSquadraPage);
            App.ConsentiNavigationBack = true;
            BusyRunning = false;
        }

        public String AppName
        {
            get
            {
                // The resource text contains a "<team>" placeholder that is replaced with
                // App.SquadraApp.
                return AppResources.appname.Replace("<team>", App.SquadraApp);
            }
        }
        /// <summary>
        /// Passing true shows the download-error text in the status bar; passing false clears the
        /// text and hides the bar.
        /// </summary>
        public void ProblemaRicezioneDati(bool value)
        {
            if (value == true)
            {
                this.StatusBarText = AppResources.dwnloaderror;
                this.StatusBarVisible = true;
            }
            else
            {
                this.StatusBarText = "";
                this.StatusBarVisible = false;
            }
        }

        public string StatusBarText
        {
            get { return _statusBarText; }
            set
            {
                _statusBarText = value;
                RaisePropertyChanged("StatusBarText");
            }
        }

        public bool StatusBarVisible
        {
            get { return _statusBarVisible; }
            set
            {
                _statusBarVisible = value;
                RaisePropertyChanged("StatusBarVisible");
            }
        }

        public bool BusyRunning
        {
            get
            {
                return _busyRunning;
            }

            set
            {
                _busyRunning = value;
                RaisePropertyChanged("BusyRunning");
            }
        }

        public string PageName
        {
            get { return _pageName; }
            set
            {
                _pageName = value;
                RaisePropertyChanged("PageName");
            }
        }

        public String Language
        {
            get
            {
                // Lower-cased so that bindings can compare it against lower-case language codes.
                return App.TwoLetterLanguage.ToLower();
            }
        }

        /// <summary>
        /// Test users always see the menu bar. Otherwise it is hidden only when the HomePage option
        /// is on and news-at-startup is turned off in the settings.
        /// </summary>
        public bool MenuBarIsVisible
        {
            get
            {
                if (Global.IsTestUser())
                    return true;
                if (Global.OtherOptionsEnt.HomePage)
                    if (!Impostazioni.VisualizzaNotizieAvvio)
                        return false;
                return true;
            }
        }

        /// <summary>
        /// This and CalendarioIsEnabled are always opposites. With VideoOfMatch set and
        /// InSubmission off, video is enabled and the calendar is not; every other combination
        /// gives the reverse.
        /// </summary>
        public bool VideoMatchIsEnabled
        {
            get
            {
                if (Global.VideoOfMatch)
                    if (!App.InSubmission)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// When App.IsHuaweyStore is set, news is shown regardless of InSubmission; otherwise news
        /// is hidden while InSubmission is true.
        /// </summary>
        public bool NewsIsVisible
        {
            get
            {
                if (App.IsHuaweyStore)
                    return true;
                return !App.InSubmission;
            }
        }

        /// <summary>
        /// Follows the same App.IsHuaweyStore override as NewsIsVisible but with the opposite
        /// result under InSubmission.
        /// </summary>
        public bool TermsOfUseDaVisualizzare
        {
            get
            {
                if (App.IsHuaweyStore)
                    return true;
                return (App.InSubmission);
            }
        }

        public bool NewsIsNotVisible
        {
            get
            {
                return !NewsIsVisible;
            }
        }

        public bool CalendarioIsEnabled
        {
            get
            {
                if (App.InSubmission == true || Global.VideoOfMatch == false)
                    return true;
                return false;
            }
        }

        public bool SondaggiIsEnabled
        {
            get
            {
                // Surveys need both the App.SondaggiAbilitati switch and the Italian language code
                // in Global.
                if (App.SondaggiAbilitati)
                    if (Global.TwoLetterLanguage == "it")
                        return true;
                return false;
            }
        }

        public bool NotizieTwitterIsEnabled
        {
            get
            {
                
                // Hidden whenever news is hidden. Otherwise it is enabled only if the selected
                // team has at least one Twitter source, and each link of that chain is
                // null-checked first.
                if (!NewsIsVisible)
                    return false;
                if (Global.SquadraSelezionata!=null && Global.SquadraSelezionata.Twitter!=null && Global.SquadraSelezionata.Twitter.Sources!=null && Global.SquadraSelezionata.Twitter.Sources.Count()>0)
                    return true;
                return false;
            }
        }

        public Double SfondoOpacita
        {
            get
            {
                // Reads and writes go straight to the Impostazioni settings store, so the opacity
                // persists there rather than in a field of this model.
                return Impostazioni.SfondoOpacita;
            }
            set
            {
                Impostazioni.SfondoOpacita = value;
                RaisePropertyChanged("SfondoOpacita");
            }
        }
        public ImageSource SfondoImmagine
        {
            get
            {
                ImageSource imgsrc = null;
                try
                {
                    // A custom image is decoded only when the option is on and a non-empty Base64
                    // string is stored.
                    if ((Impostazioni.SfondoPersonalizzato == true) && (Impostazioni.SfondoImmagineString != null && Impostazioni.SfondoImmagineString != ""))
                    {
                        MemoryStream stream = Base64toStream(Impostazioni.SfondoImmagineString);
                        // The lambda returns the same decoded stream object on every call.
                        imgsrc = ImageSource.FromStream(() => stream);
                    }
                }
                catch (Exception)
                {
                    // Decoding failures, such as invalid Base64, switch the custom background off
                    // in the settings, so later reads go straight to null.
                    Impostazioni.SfondoPersonalizzato = false;
                    imgsrc = null;
                }
                return imgsrc;
            }
        }

        public bool SfondoPersonalizzato
        {
            get
            {
                return Impostazioni.SfondoPersonalizzato;
            }
            set
            {
                Impostazioni.SfondoPersonalizzato = value;
                RaisePropertyChanged("SfondoPersonalizzato");
            }
        }

        public ThemeEnum SfondoTema
        {
            get
            {
                // ScritteBianche set to true selects White; SfondoTema2 returns the same value for
                // bindings that use a second property.
                if (Impostazioni.ScritteBianche == false)
                    return ThemeEnum.Black;
                else
                    return ThemeEnum.White;
            }
        }

        public ThemeEnum SfondoTema2
        {
            get
            {
                if (Impostazioni.ScritteBianche == false)
                    return ThemeEnum.Black;
                else
                    return ThemeEnum.White;
            }
        }

        public String FunzioneAttuale
        {
            get
            {
                // Maps the current page to a short key for the views; pages not listed here give
                // an empty string.
                switch (Global.PaginaAttuale)
                {
                    case Global.PagineAppEnum.Notizie: return "news";
                    case Global.PagineAppEnum.LiveScore: return "live";
                    case Global.PagineAppEnum.Post: return "post";
                    case Global.PagineAppEnum.Video: return "video";
                    case Global.PagineAppEnum.Calendario: return "calendario";
                    case Global.PagineAppEnum.Stagione: return "nextmatches";
                    case Global.PagineAppEnum.Impostazioni: return "settings";
                    default: return "";
                }
            }
        }

        /// <summary>
        /// FunzioneAttuale has no setter and is computed from Global.PaginaAttuale, so callers run
        /// this after changing the page to make bindings re-read it.
        /// </summary>
        public void AggiornaFunzioneAttuale()
        {
            RaisePropertyChanged("FunzioneAttuale");
        }

        public bool ScrollUpIsVisible
        {
            get { return scrollUpIsVisible; }
            set
            {
                scrollUpIsVisible = value;
                RaisePropertyChanged("ScrollUpIsVisible");
            }
        }

        public int DownloadProgress
        {
            get
            {
                return downloadProgress;
            }

            set
            {
                downloadProgress = value;
                RaisePropertyChanged("DownloadProgress");
            }
        }
        public String DownloadProgressPerc
        {
            get
            {
                // Integer arithmetic scales the raw progress against 340. For example, 170 gives
                // 170*100/340 = 50, and 100 gives 10000/340, which truncates to 29.
                return ((int)(double)(downloadProgress * 100 / 340)).ToString();
            }
        }
        protected bool downloadProgressVisible;
        public bool DownloadProgressVisible
        {
            get
            {
                return downloadProgressVisible;
            }

            set
            {
                downloadProgressVisible = value;
                RaisePropertyChanged("DownloadProgressVisible");
            }
        }

        /// <summary>
        /// Both phase counters start at 1, and their setters raise notifications like the other
        /// properties.
        /// </summary>
        protected int numeroFasiProgress=1;

        public int NumeroFasiProgress
        {
            get
            {
                return numeroFasiProgress;
            }

            set
            {
                numeroFasiProgress = value;
                RaisePropertyChanged("NumeroFasiProgress");
            }
        }
        protected int faseProgress=1;

        public int FaseProgress
        {
            get
            {
                return faseProgress;
            }

            set
            {
                faseProgress = value;
                RaisePropertyChanged("FaseProgress");
            }
        }

        /// <summary>
        /// Reads ms.Length bytes starting at the stream's current position into a buffer of the
        /// same size, then encodes that buffer.
        /// </summary>
        public String StreamToBase64(MemoryStream ms)
        {
            Byte[] nbytes = new Byte[ms.Length];
            ms.Read(nbytes, 0, Convert.ToInt32(ms.Length));
            return Convert.ToBase64String(nbytes);
        }

        /// <summary>
        /// Throws FormatException on invalid Base64; SfondoImmagine relies on this to fall back to
        /// no image.
        /// </summary>
        public MemoryStream Base64toStream(string data)
        {
            return new MemoryStream(System.Convert.FromBase64String(data));
        }

        /// <summary>
        /// Only raises notifications for IsFullVersion and IsNotFullVersion, so bindings re-read
        /// those values.
        /// </summary>
        public void AggiornaToolbar()
        {
            RaisePropertyChanged("IsFullVersion");
            RaisePropertyChanged("IsNotFullVersion");
        }
        public bool HideAdRequest
        {
            get
            {
                // Ads stay hidden while the run count is at most one above the configured minimum
                // and this is the latest app version. For example, with a minimum of 3, runs 1 to
                // 4 hide the banner.
                if (Global.AdMonetizeBannerMedium != null && Global.NumeroEsecuzioni <= Global.AdMonetizeBannerMedium.NumMinEsecuzioni + 1 && App.UltimaVersioneApp)
                    return true;
                // Past that point the banner shows only when ShowBanner is on and it has not been
                // hidden for today.
                if (App.ShowBanner == true && App.HideBannerForToday == false)
                    return false;
                return true;
            }
        }
        public bool NotHideAdRequest
        {
            get
            {
                return !HideAdRequest;
            }
        }

        public bool LiveMatchIsVisible
        {
            get
            {
                // Live matches are hidden only when the ControlloLiveMatch option is on and no
                // push token is stored, whether null or empty.
                if (Global.OtherOptionsEnt.ControlloLiveMatch == true && (Impostazioni.PushToken == null || Impostazioni.PushToken == ""))
                    return false;
                return true;
            }
        }

        public void ShowFlyout(TimeSpan time)
        {
            // Unsubscribing from the old timer first stops its tick from hiding a flyout that
            // belongs to this newer call.
            if (timerService != null)
                timerService.Tick -= FlyoutTimerService_Tick;
            timerService = App.CreateService.TimerService("Flyout");
            timerService.Start(0, (int)time.TotalMilliseconds);
            timerService.Tick += FlyoutTimerService_Tick;

            // The overload below makes the flyout visible and gives it a new page, the same as a
            // call without a timeout.
            ShowFlyout();
        }
        public void ShowFlyout()
        {
            FlyoutIsVisible = true;
            // Views.FlyoutPage is this app's content view, not the Xamarin.Forms navigation page
            // used in VisualizzaDettaglioSquadra.
            FlyoutPage = new Views.FlyoutPage();
        }

        /// <summary>
        /// Runs once: it hides the flyout, detaches itself and drops the timer reference, so the
        /// next ShowFlyout starts clean.
        /// </summary>
        private void FlyoutTimerService_Tick(object sender, EventArgs e)
        {
            FlyoutIsVisible = false;
            timerService.Tick -= FlyoutTimerService_Tick;
            timerService = null;
        }

        /// <summary>
        /// Detaches the tick handler, so a pending timeout cannot act after a manual hide; the
        /// timer reference is kept until the next ShowFlyout replaces it.
        /// </summary>
        public void HideFlyout()
        {
            FlyoutIsVisible = false;
            if (timerService != null)
                timerService.Tick -= FlyoutTimerService_Tick;
        }

        public void ApriFlyoutLink()
        {
            // The flyout is hidden before the link runs. Only Sondaggi dispatches anything, and
            // only if the main model's command allows execution; None and any other value do
            // nothing.
            HideFlyout();
            switch (flyoutLink)
            {
                case FlyoutLinkEnum.Sondaggi:
                    if (App.MainModel.SondaggiCommand.CanExecute(""))
                        App.MainModel.SondaggiCommand.Execute("");
                    break;
                default:
                    break;
            }
        }

        public FlyoutLinkEnum FlyoutLink
        {
            get
            {
                return flyoutLink;
            }

            set
            {
                flyoutLink = value;
                RaisePropertyChanged("FlyoutLink");
            }
        }

        public ContentView FlyoutPage
        {
            get
            {
                return flyoutPage;
            }

            set
            {
                flyoutPage = value;
                RaisePropertyChanged("FlyoutPage");
            }
        }

        private string testo = "";
        public string TestoFlyout
        {
            get
            {
                return testo;
            }

            set
            {
                testo = value;
                RaisePropertyChanged("TestoFlyout");
            }
        }
        public bool FlyoutIsVisible
        {
            get
            {
                return flyoutIsVisible;
            }

            set
            {
                flyoutIsVisible = value;
                RaisePropertyChanged("FlyoutIsVisible");
            }
        }

        public bool TermsOfUseIsVisible
        {
            get
            {
                return termsOfUseIsVisible;
            }

            set
            {
                termsOfUseIsVisible = value;
                RaisePropertyChanged("TermsOfUseIsVisible");
            }
        }
        /// <summary>
        /// Starts as true, unlike the other flags, which start false.
        /// </summary>
        private bool termsOfUseAccepted = true;
        public bool TermsOfUseAccepted
        {
            get
            {
                return termsOfUseAccepted;
            }

            set
            {
                termsOfUseAccepted = value;
                RaisePropertyChanged("TermsOfUseAccepted");
            }
        }
        #endregion

        public enum FlyoutLinkEnum
        {
            None = 0,
            Sondaggi = 1,
        }
    }

    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        /// <summary>
        /// The event is checked for null before raising, and any exception thrown by a handler is
        /// swallowed, so a failing binding never propagates into the property setter that raised
        /// it.
        /// </summary>
        public void RaisePropertyChanged(string propertyname)
        {
            if (PropertyChanged != null)
            {
                try
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
                }
                catch (Exception)
                {
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
