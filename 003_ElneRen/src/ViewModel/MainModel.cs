/*
 * Drives app start-up, navigation between the app's sections, and the start-up prompts for
 * updates, reviews, purchases and video ads, behind a flyout page whose Detail area it swaps.
 * AppStart reads the notification parameters saved in settings and runs the one-time initial
 * requests. It then opens either the page named by the notification or the page saved from the
 * last session. Each menu command records the team and series in Global, then calls a task that
 * hides the flyout and returns early (often refreshing) when that page is already current.
 * Otherwise the task waits for global initialisation, checks the connection, sets
 * Global.PaginaAttuale and hands the page to ChangeDetail. The ad flows pick an entry from
 * Global.AdMonetize, create the AdMob services held on App, and subscribe to their events; dates
 * and counters kept in CrossSettings throttle how often the ads run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using ElneRen.Services;
using ElneRen.Entities;
using Plugin.Settings;
using Xamarin.Forms;
using ElneRen.Views;
using ElneRen.Common;
using Xamarin.Auth;


namespace ElneRen.ViewModel
{
    /// <summary>
    /// View model bound to the MasterPage. It keeps little state of its own and works mostly by
    /// setting static state on Global and App and calling the page models stored on App.
    /// </summary>
    public class MainModel : ModelBase
    {

        /// <summary>
        /// Wait in milliseconds applied at the start of every ChangeDetail call, and again in
        /// Notizie between the page change and loading the news.
        /// </summary>
        private int delayMillisecond = 50;
        /// <summary>
        /// Set by every ChangeDetail call. HomePage_task and InitialPage skip pushing their page
        /// while it is true, so the home or initial page is not pushed twice in a row.
        /// </summary>
        private bool _isInitialPage;
        private Page _calendarioPageAltreSquadre;
        private Page _rosaSquadraAltreSquadre;
        private NavigationPage _navigationPage;
        /// <summary>
        /// Guards RichiesteIniziali so the version, review, purchase and ad checks run at most once
        /// per instance. It is set before the await so that a second AppStart started meanwhile
        /// does not repeat them.
        /// </summary>
        private bool richiesteInizialiEffettuate = false;
        /// <summary>
        /// True while AppStart handles a start from a notification. RichiesteIniziali requires it
        /// to be false before it shows a video ad to a normal user.
        /// </summary>
        private bool startDaNotifica = false;
        /// <summary>
        /// Ad entry last selected by MostraProssimoVideoAd. The rewarded-video flow reads its
        /// enable flag, hour window, ids and validity days, and the interstitial click handler
        /// reads NumGiorniValidita from it.
        /// </summary>
        private AdMonetizeEnt adMoneyEnt;
        /// <summary>
        /// Ad entry used by the interstitial flow. ControlloVideoAdMobInt and the loaded handler
        /// return without doing anything while it is null.
        /// </summary>
        private AdMonetizeEnt adMoneyAdmobInterstitialEnt;
        /// <summary>
        /// Copy of the flag passed to the last ControlloVideoAdMobInt call. The later event
        /// handlers use it to bypass the show conditions and to choose the log text.
        /// </summary>
        private bool forzaVisualizzazione;
        /// <summary>
        /// On the first execution, the welcome page is shown only once per instance. After that,
        /// AppStart runs the normal start sequence.
        /// </summary>
        private bool richiestaWelcomePage = true;
        private string log = "";
        private string richiestaPerBannerTesto = "";
        private bool richiestaPerBannerIsVisible;
        private bool homePageMenuIsVisible = true;
        /// <summary>
        /// The flyout page. Code casts it to FlyoutPage to reach Detail and its navigation stack,
        /// and calls DisplayAlert and DisplayActionSheet on it for every prompt.
        /// </summary>
        public MasterPage View { get; set; }

        /// <summary>
        /// Creates one RelayCommand per menu action. Commands typed with SquadraEnt open the same
        /// sections for a team other than the favourite, and the parameterless ones take no
        /// argument from the binding.
        /// </summary>
        public MainModel()
        {
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "<mainmodel>";

            StagioneCommand = new RelayCommand<string>(Stagione);
            ClassificaCommand = new RelayCommand<string>(Classifica);
            MarcatoriCommand = new RelayCommand<string>(Marcatori);
            ProssimePartiteCommand = new RelayCommand<string>(ProssimePartite);
            LiveScoreCommand = new RelayCommand<string>(LiveScore);
            CalendarioCommand = new RelayCommand<string>(Calendario);
            RosaSquadraCommand = new RelayCommand<string>(RosaSquadra);
            NotizieSquadraCommand = new RelayCommand<string>(NotizieSquadra);
            NotizieTwitterSquadraCommand = new RelayCommand<string>(NotizieTwitterSquadra);
            PostCommand = new RelayCommand<string>(Post);
            MostraVideoCommand = new RelayCommand<string>(MostraVideo);
            SondaggiCommand = new RelayCommand<string>(Sondaggi);
            HomePageCommand = new RelayCommand<string>(HomePage);
            StoricoStagioniCommand = new RelayCommand<string>(StoricoStagioni);

            ClassificaAltraSquadraCommand = new RelayCommand<SquadraEnt>(ClassificaAltraSquadra);
            MarcatoriAltraSquadraCommand = new RelayCommand<SquadraEnt>(MarcatoriAltraSquadra);
            ProssimePartiteAltraSquadraCommand = new RelayCommand<SquadraEnt>(ProssimePartiteAltraSquadra);
            CalendarioAltraSquadraCommand = new RelayCommand<SquadraEnt>(CalendarioAltraSquadra);
            RosaAltraSquadraCommand = new RelayCommand<SquadraEnt>(RosaAltraSquadra);
            NotizieAltraSquadraCommand = new RelayCommand<SquadraEnt>(NotizieAltraSquadra);
            PostAltraSquadraCommand = new RelayCommand<SquadraEnt>(PostAltraSquadra);
            MostraVideoAltraSquadraCommand = new RelayCommand<SquadraEnt>(MostraVideoAltraSquadra);
            MostraCoppeCommand = new RelayCommand<string>(MostraCoppe);

            ImpostaSquadraPreferitaCommand = new RelayCommand(ImpostaSquadraPreferita);
            ImpostazioniCommand = new RelayCommand<string>(Impostazioni);
            SitoUfficialeCommand = new RelayCommand<string>(SitoUfficiale);
            AboutCommand = new RelayCommand<string>(About);
            CloseAppCommand = new RelayCommand<string>(CloseApp);
            InitialPageCommand = new RelayCommand<string>(InitialPage);

            ImpostaUserCommand = new RelayCommand<string>(ImpostaUser);
            AltreSquadreCommand = new RelayCommand<string>(AltreSquadre);
            ProfiloUserCommand = new RelayCommand<ProfiloEnt>(ProfiloUser);

            CommentiCommand = new RelayCommand<CommentiEventArgs>(Commenti);

            ChiudiRichiestaPerBannerCommand = new RelayCommand(ChiudiRichiestaPerBanner);
        }

        #region InitialRun
        /// <summary>
        /// Start sequence. The order is: a first-run welcome page, the one-time initial requests,
        /// loading the news sources, then opening the notification target or the saved page, and
        /// finally reporting the device as online. Being async void, its exceptions are not
        /// returned to the caller, so the risky steps are wrapped in empty catches.
        /// </summary>
        public async void AppStart(bool initialStartMode)
        {
            // A pending value in Global.FunzioneImmagine makes this call only clear it and return,
            // so the whole start sequence is skipped once.
            if (Global.FunzioneImmagine != "")
            {
                Global.FunzioneImmagine = "";

                return;
            }

            #region Lettura parametri esecuzione (notifica)
                
            // Notification data stored in settings before start-up. An empty first parameter means
            // a normal start; both values are cleared after they are handled, so the next start
            // does not replay the notification.
            string startFirstParameter = CrossSettings.Current.GetValueOrDefault("StartFirstParameter", "");
            string startSecondParameter = CrossSettings.Current.GetValueOrDefault("StartSecondParameter", "");

            #endregion

            #region Versione corrente
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "AppStart_Task";
            #endregion

            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "AppStart";

            // Makes the bound menu re-read the list of other teams and the calendar enable state
            // now that start-up has begun.
            RaisePropertyChanged("AltreSquadreList");
            RaisePropertyChanged("CalendarioIsEnabled");

            #region Primo avvio
            // First execution: the edited-news flag is reset and the theme marked IsDefault is
            // applied. The Detail is then replaced with the welcome page, and the method returns
            // before any network request or navigation.
            if (Global.NumeroEsecuzioni == 1)
            {
                CrossSettings.Current.AddOrUpdateValue("NotizieModificate", false);

                if (richiestaWelcomePage)
                {
                    App.ImpostazioniModel.SettaTema(App.ImpostazioniModel.TemiList.Where(t => t.IsDefault).FirstOrDefault());
                    richiestaWelcomePage = false;

                    Page detailView = ((Xamarin.Forms.FlyoutPage)(View)).Detail;
                    ((Xamarin.Forms.FlyoutPage)(View)).Detail = new NavigationPage(App.WelcomePage);

                    return;
                }
            }
            #endregion

            // The initial requests run only with a connection, only once, and only for a normal
            // start, so a start from a notification never shows the update, review, purchase or
            // video prompts. Their failures are swallowed so start-up continues.
            if (await Global.InternetIsAvailable() && !richiesteInizialiEffettuate && startFirstParameter == "")
            {
                richiesteInizialiEffettuate = true;
                try { await RichiesteIniziali(); } catch { }
            }

            // Created lazily once and then kept for the life of the instance.
            if (_navigationPage == null) {    _navigationPage = new NavigationPage();     }

            // Loads the news sources before any news page can open; a failure leaves them as they
            // were and start-up continues.
            try
            { await App.NotizieModel.CaricaFontiList(); } catch { }

            Page view = ((Xamarin.Forms.FlyoutPage)(View)).Detail;


            // Refreshes the user name, avatar and guest-login bindings in the flyout header.
            AggiornaAvatar();
 
            startDaNotifica = false;
            // Unknown is not a real page, so it is mapped to the news page before anything reads
            // paginaDiPartenza.
            if (Global.paginaDiPartenza == Global.PagineAppEnum.Unknown) { Global.paginaDiPartenza = Global.PagineAppEnum.Notizie; }

            // Every navigation below needs global initialisation to be complete, so the method
            // waits for it here.
            await Global.AttendiInizizializzazione();

            // Notification start: the first parameter chooses the section and the second is passed
            // on as its target. The PaginaDiPartenza set in each case records where the app was
            // opened.
            if (startFirstParameter != "")
            {
                startDaNotifica = true;

                switch (startFirstParameter)
                {
                    // The second parameter is a poll id; Sondaggi_Task shows the poll list and
                    // then opens that poll.
                    case "poll":
                        Global.paginaDiPartenza = Global.PagineAppEnum.Sondaggi;
                        await Sondaggi_Task(startSecondParameter);
                        break;
                    // The second parameter names a post. For example "PostId[Abc12]" becomes the
                    // key "abc12" in Post_task, which shows the list and then that post's detail.
                    case "post":
                        Global.paginaDiPartenza = Global.PagineAppEnum.Post;
                        await Post_task(startSecondParameter);
                        break;
                    // A comment notification opens the live score section with the literal
                    // argument "reply" in place of a match id.
                    case "comment":
                        Global.paginaDiPartenza = Global.PagineAppEnum.Commenti;
                        await LiveScore_task("reply");
                        break;
                    // News notification: the push test user is sent to live score with a fixed
                    // match id, other users get the team news when news is visible, and otherwise
                    // the season page.
                    case "news":
                        Global.paginaDiPartenza = Global.PagineAppEnum.Notizie;
                        NotiziePage.NumPagine = 0;
                        if (Global.IsPushLiveTestUser())
                        {
                            Global.paginaDiPartenza = Global.PagineAppEnum.LiveScore;
                            LiveScoreListPage.NumPagine = 0;
                            await LiveScore_task("1068151");
                        }
                        else if (NewsIsVisible)
                        {
                            await NotizieSquadra_task(startSecondParameter, true);
                        }
                        else
                        {
                            ProssimePartiteCommand.Execute("");
                        }
                        break;
                    // Any other value, including an unrecognised one, is treated as a live-score
                    // notification whose second parameter is the match id.
                    default:
                        Global.paginaDiPartenza = Global.PagineAppEnum.LiveScore;
                        LiveScoreListPage.NumPagine = 0;
                        await LiveScore_task(startSecondParameter);
                        break;
                }
                // Clears the consumed notification so a later normal start follows the saved-page
                // path.
                CrossSettings.Current.AddOrUpdateValue("StartFirstParameter", "");
                CrossSettings.Current.AddOrUpdateValue("StartSecondParameter", "");
            }
            else
            {
                // Without a notification, the page saved in settings is restored. It falls back to
                // Unknown when nothing is stored.
                Global.paginaAttuale = (Global.PagineAppEnum)CrossSettings.Current.GetValueOrDefault("PaginaAttuale", (int)Global.PagineAppEnum.Unknown);
                // Sub-function saved with the page; the default branch below passes it to the news
                // command so the same news view reopens.
                Global.paginaAttuale_funz = CrossSettings.Current.GetValueOrDefault("PaginaAttuale_Funzione", "");
                // No saved page: team news opens only when NewsIsVisible is false and either the
                // home page option is off or news-at-start is on. Otherwise the current Detail
                // stays as it is.
                if (Global.PaginaAttuale == Global.PagineAppEnum.Unknown)
                {
                    if (!NewsIsVisible)
                    {
                        if (!Global.OtherOptionsEnt.HomePage || ElneRen.Entities.Impostazioni.VisualizzaNotizieAvvio)
                        { await NotizieSquadra_task("", true); }
                    }
                    // When the poll notice flag is raised, it is persisted and shown once as a
                    // toast.
                    if (App.AvvisoSondaggi)
                    {
                        CrossSettings.Current.AddOrUpdateValue("avvisosondaggi", true);
                        App.CreateService.AndroidServices().ShowToast(Resx.AppResources.sondaggi_avviso, true);
                    }
                }
                else 
                {
                    // A saved page is reopened only on an initial start. A resume keeps whatever
                    // Detail is already shown.
                    if (initialStartMode)
                    {
                        // Maps each saved page to its menu command. Stagione reopens through
                        // ProssimePartite, and every page without its own case falls to news, or
                        // to the season page when news is not visible.
                        switch (Global.PaginaAttuale)
                        {
                            case Global.PagineAppEnum.Sondaggi:
                                SondaggiCommand.Execute("");
                                break;
                            case Global.PagineAppEnum.Post:
                                PostCommand.Execute("");
                                break;
                            case Global.PagineAppEnum.AltreSquadre:
                                AltreSquadreCommand.Execute("");
                                break;
                            case Global.PagineAppEnum.Impostazioni:
                                ImpostazioniCommand.Execute("");
                                break;
                            case Global.PagineAppEnum.Calendario:
                                CalendarioCommand.Execute("");
                                break;
                            case Global.PagineAppEnum.LiveScore:
                                LiveScoreCommand.Execute("");
                                break;
                            case Global.PagineAppEnum.Stagione:
                                ProssimePartiteCommand.Execute("");
                                break;
                            case Global.PagineAppEnum.RosaSquadra:
                                RosaSquadraCommand.Execute("");
                                break;
                            case Global.PagineAppEnum.Video:
                                MostraVideoCommand.Execute("");
                                break;
                            default:
                                if (NewsIsVisible)   { NotizieSquadraCommand.Execute(Global.paginaAttuale_funz); }
                                else                 { ProssimePartiteCommand.Execute(""); }
                                break;
                        }
                    }
                }
            }

            // Reports the device as online unless the cloud request level is "low". The call is
            // not awaited, so AppStart finishes without waiting for it.
            ICloudService loginService = App.CreateService.CloudService();
            if (Global.OtherOptionsEnt.NumRichiesteCloud != "low") 
            {
                loginService.SalvaDeviceAsync(ElneRen.Entities.Impostazioni.UserName, ElneRen.Entities.Impostazioni.UserName, "online");  
            }
        }

        /// <summary>
        /// Maps download progress to the progress bar width, across numeroFasiProgress phases of
        /// equal width. Example: with width 300, 3 phases, phase 2, and 50 of 100 downloaded, the
        /// offset is (300/3)*1 = 100 and the phase share is 50*300/100/3 = 50, so the bar is at
        /// 150.
        /// </summary>
        public void InizializzazioneAmbiente_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            int progressOffset = 0;
            if (numeroFasiProgress > 1)
            {
                // The offset skips the widths of the phases already finished; with a single phase
                // it stays 0.
                progressOffset = (Global.ProgressBarMaxWidth / numeroFasiProgress) * (faseProgress-1);
            }
            DownloadProgress = (e.Progr * Global.ProgressBarMaxWidth) / e.Totale / numeroFasiProgress + progressOffset;
            RaisePropertyChanged("DownloadProgress");
        }

        #endregion

        #region AVVISI
        /// <summary>
        /// Shows at most one modal prompt per start, in priority order: a required update, then a
        /// review request, then the full-version offer, each only when none before it was shown. It
        /// then decides whether to run a video ad and whether the news list gets a fake banner. The
        /// method always returns true.
        /// </summary>
        private async Task<bool> RichiesteIniziali()
        {
            bool ctlVersione = false; 
            bool ctlReview = false; 
            bool ctlAcquisto = false;

            #region Controllo di versione
            try
            {
                // The version check is skipped on the Huawei store build, and a failure counts as
                // no prompt shown.
                if (App.IsHuaweyStore == false) { ctlVersione = await ControlloDiVersione(); }
            }
            catch { }
            #endregion
            
            #region Review App
            if (ctlVersione == false && App.IsHuaweyStore == false) { ctlReview = await ReviewApp(); }
            #endregion

            #region Verifica se full version
            // A full version turns banners off. A free version is offered the purchase only if
            // neither the update nor the review prompt appeared.
            bool fv = await VerificaSeFullVersion();
            if (fv == false) { if (ctlVersione == false && ctlReview == false) { ctlAcquisto = await RichiestaAcquistoFull(); } }
            else { App.ShowBanner = false; }
            #endregion

            App.AvvisoSondaggi = false;

            int sondaggiDaRispondere = 0; 
            // dataultimoadvideo is set by the ad-click handlers to now plus the ad's validity
            // days. While that date is still ahead, banners stay hidden for the day instead of
            // showing another ad, except for the live-testing user.
            DateTime vDate = CrossSettings.Current.GetValueOrDefault("dataultimoadvideo", DateTime.MinValue);
            if (sondaggiDaRispondere == 0 && vDate.CompareTo(DateTime.Now) >= 0 && ElneRen.Entities.Impostazioni.UserName.ToLower() != App.UserForLiveTesting.ToLower())
            { App.HideBannerForToday = true; }
            else if (ElneRen.Entities.Impostazioni.UserName.ToLower() == App.UserForLiveTesting.ToLower() || (App.ShowBanner == true && startDaNotifica == false && fv == false 
                && ctlVersione == false && ctlReview == false && ctlAcquisto == false && App.AvvisoSondaggi == false)) 
            { MostraProssimoVideoAd(); }

            AdMonetizeEnt adBannerMedium = null;
            bool bannerMediumToBeShownByDate = false;
            // When no click was ever recorded, the device creation date from InfoDeviceEnt is
            // used, which VerificaSeFullVersion may just have refreshed.
            DateTime dataUltimoClick = CrossSettings.Current.GetValueOrDefault("dataultimoclick", App.InfoDeviceEnt.DataCreazione);
            App.NotizieModel.InserisciFakeBanner = false;
            if (Global.AdMonetizeBannerMedium != null) 
            { 
                adBannerMedium = Global.AdMonetizeBannerMedium; 
                // The fake banner becomes eligible only when its entry enables it and more than
                // GiorniPerAttivareFakeBanner days have passed since the last click. For example,
                // a last click 10 days ago with a threshold of 7 qualifies.
                bannerMediumToBeShownByDate = adBannerMedium.UseFakeBanner && (DateTime.Now.CompareTo(dataUltimoClick.AddDays(adBannerMedium.GiorniPerAttivareFakeBanner)) > 0); 
            }
            // Test users make the fake banner eligible by date and lower the minimum executions to
            // 2 on the shared entry itself.
            if (Global.IsTestUser() && adBannerMedium != null)
            {
                adBannerMedium.NumMinEsecuzioniFakeBanner = 2;
                bannerMediumToBeShownByDate = true;
            }
            // Final draw: Next(0, 100) gives 0 to 99, so a PercFakeBanner of 30 inserts the fake
            // banner on about 30 percent of eligible starts, and only while the execution count
            // lies within the entry's min/max range inclusive.
            if (App.ShowBanner && App.HideBannerForToday == false && App.HideFakeBanner == false && bannerMediumToBeShownByDate && adBannerMedium != null && Global.NumeroEsecuzioni >= adBannerMedium.NumMinEsecuzioniFakeBanner && Global.NumeroEsecuzioni <= adBannerMedium.NumMaxEsecuzioniFakeBanner && new Random().Next(0, 100) < adBannerMedium.PercFakeBanner)
            { App.NotizieModel.InserisciFakeBanner = true; }

            return true;
        }

        /// <summary>
        /// Fire-and-forget overload for callers that do not force the ad.
        /// </summary>
        public async void MostraProssimoVideoAd() { await MostraProssimoVideoAd(false); }

        /// <summary>
        /// Takes enabled, unused AdMob entries by ascending Priorita, but every branch returns, so
        /// only the first entry is acted on. A rewarded entry is marked used so the next call moves
        /// to the following entry. Interstitial and any other key stay unused, so they are picked
        /// again, and with no AdMob entry nothing happens.
        /// </summary>
        public async Task MostraProssimoVideoAd(bool forzaVisualizzazione)
        {
            foreach (AdMonetizeEnt adMonetize in Global.AdMonetize.Where(m => (m.AlreadyUsed == false) && (m.AdType == "admob") && (m.IsEnabled)).OrderBy(m => m.Priorita))
            {
                adMoneyEnt = adMonetize;
                switch (adMonetize.Key)
                {
                    case "admob_rewarded":
                        adMonetize.AlreadyUsed = true;
                        ControlloVideoAdMobReward();
                        return;
                        
                    case "admob_interstitial":
                        adMonetize.AlreadyUsed = false;
                        adMoneyAdmobInterstitialEnt = adMonetize;
                        ControlloVideoAdMobInt(forzaVisualizzazione);
                        return;

                    default:
                        adMonetize.AlreadyUsed = false;
                        adMoneyAdmobInterstitialEnt = adMonetize;
                        ControlloVideoAdMobInt(forzaVisualizzazione);
                        return;
                }
            }
        }

        /// <summary>
        /// Picks one enabled, unused own-ad entry at random and stores it in App.HomeAd. Returns
        /// whether an own ad is to replace the AdMob interstitial, and records the request date
        /// when it is kept, which also throttles the interstitial.
        /// </summary>
        private bool VediSeUtilizzareOwnAd()
        {
            App.HomeAd = null;
            var homeAdList = Global.AdMonetize.Where(m => (m.AlreadyUsed == false) && (m.AdType == "ownad") && (m.IsEnabled)).OrderBy(m => m.Priorita);
            var homeAdListCount = homeAdList.Count();
            if (homeAdList.Count() > 0) 
            {
                var homeAdListIndex = new Random().Next(0, homeAdList.Count());
                App.HomeAd = homeAdList.ElementAt(homeAdListIndex); 
                // Roll from 1 to 99. Once the execution count reaches NumMinEsecuzioni, the ad is
                // dropped when the roll exceeds PercUtilizzoAd; for example, with 30 a roll of 45
                // drops it and 20 keeps it. Below the minimum, the picked ad is always kept.
                homeAdListIndex = new Random().Next(1, 100);
                if (Global.NumeroEsecuzioni >= App.HomeAd.NumMinEsecuzioni && homeAdListIndex > App.HomeAd.PercUtilizzoAd)
                { App.HomeAd = null; }
                else { CrossSettings.Current.AddOrUpdateValue("dataultimarichiestaadvideo", DateTime.Now); }
            }
            if (App.HomeAd == null ) { return false; } else { return true; }
        }

        /// <summary>
        /// Pushes the page matching the own ad's key onto the Detail stack. An unknown key pushes
        /// nothing, and in every case App.HomeAd is cleared afterwards.
        /// </summary>
        private async Task VisualizzaHomeAd()
        {
            ContentPage viewContentPage = null; 
            switch (App.HomeAd.Key)
            {
                case "ad_musicduello":
                    viewContentPage = new ViewsAd.AdMusicDuelloPage();
                    await ((Xamarin.Forms.FlyoutPage)View).Detail.Navigation.PushAsync((Page)viewContentPage);
                    break;
                case "ad_personalstock":
                    viewContentPage = new ViewsAd.AdPerosnalStockPage();
                    await ((Xamarin.Forms.FlyoutPage)View).Detail.Navigation.PushAsync((Page)viewContentPage);
                    break;
                default:
                    break;
            }
            App.HomeAd = null;
        }

        /// <summary>
        /// Unforced overload, subject to every timing condition below.
        /// </summary>
        public void ControlloVideoAdMobInt() { ControlloVideoAdMobInt(false); }
        /// <summary>
        /// Decides whether to load an interstitial, replaces it with an own ad when one is drawn,
        /// and otherwise creates the AdMob service, subscribes and starts loading. Showing happens
        /// later in the loaded handler.
        /// </summary>
        public async void ControlloVideoAdMobInt(bool forzaVisualizzazione)
        {
            if (adMoneyAdmobInterstitialEnt == null) { return; }

            this.forzaVisualizzazione = forzaVisualizzazione;

            // Unforced requests need an enabled entry, the current hour inside
            // OraMinima..OraMassima inclusive (with 8 and 22, hours 8 to 22 pass and 23 does not),
            // and at least NumMinEsecuzioni executions.
            if (forzaVisualizzazione == false && 
                (adMoneyAdmobInterstitialEnt.IsEnabled == false
                || DateTime.Now.Hour < adMoneyAdmobInterstitialEnt.OraMinima
                || DateTime.Now.Hour > adMoneyAdmobInterstitialEnt.OraMassima
                || Global.NumeroEsecuzioni < adMoneyAdmobInterstitialEnt.NumMinEsecuzioni)) { return; }

            DateTime dataUltimoAd = CrossSettings.Current.GetValueOrDefault("dataultimarichiestaadvideo", DateTime.MinValue);

            // Unforced requests are throttled: with RichiediOgniNumOre set to 6, a request
            // recorded 2 hours ago stops here and one recorded 7 hours ago goes on.
            if (forzaVisualizzazione == false && dataUltimoAd.AddHours(adMoneyAdmobInterstitialEnt.RichiediOgniNumOre).CompareTo(DateTime.Now) >= 0) { return; }

            // When an own ad is drawn, AdMob is not loaded at all, and the own-ad page is pushed
            // only for a forced request.
            if (VediSeUtilizzareOwnAd())
            {
                if (forzaVisualizzazione) { await VisualizzaHomeAd(); }
                return;
            }

            // A new service is created on each call and stored on App, where the loaded, click and
            // banner-request handlers read it.
            App.AdMobIntService = App.CreateService.AdMobIntService();
            // TipoBanner 0 uses the AdMob ids, and any other value uses the HMS ids of the same
            // entry.
            if (App.TipoBanner == 0) 
            {
                App.AdMobIntService.AppId = adMoneyAdmobInterstitialEnt.AppId;
                App.AdMobIntService.UnitId = adMoneyAdmobInterstitialEnt.UnitId;
            }
            else 
            {
                App.AdMobIntService.AppId = adMoneyAdmobInterstitialEnt.AppHMSId;
                App.AdMobIntService.UnitId = adMoneyAdmobInterstitialEnt.UnitHMSId;
            }

            App.AdMobIntService.IsTesting = adMoneyAdmobInterstitialEnt.IsTesting;
            App.AdMobIntService.Init();
            App.AdMobIntService.AdVideoLoaded += AdMobIntService_AdVideoLoaded;
            App.AdMobIntService.AdVideoFailedReceived += AdMobIntService_AdVideoFailedReceived;
            App.AdMobIntService.LoadVideo();
        }

        /// <summary>
        /// Records the request time so the RichiediOgniNumOre throttle counts from the load,
        /// unsubscribes so one load is handled only once, and shows the ad from a separate task.
        /// </summary>
        private async void AdMobIntService_AdVideoLoaded(object sender, EventArgs e)
        {
            if (adMoneyAdmobInterstitialEnt == null) { return; }

            CrossSettings.Current.AddOrUpdateValue("dataultimarichiestaadvideo", DateTime.Now);
            App.AdMobIntService.AdVideoLoaded -= AdMobIntService_AdVideoLoaded;
            new Task(async () =>
            {
                await MostraVideoInterstitial();
            }).Start();
        }

        /// <summary>
        /// Waits for initialisation, then works on the main thread. Both branches show the
        /// interstitial. The first also fills in RichiestaPerBannerTesto and shows it as a toast
        /// through ChiudiRichiestaPerBanner, and the second shows the ad directly.
        /// </summary>
        private async Task MostraVideoInterstitial()
        {
            await Global.AttendiInizizializzazione();
            Device.BeginInvokeOnMainThread(() =>
                        {
                            Random rnd = new Random((int)DateTime.Now.Ticks);
                            int rndValue = rnd.Next(0, 100);
                            Global.NumeroAdMobIntClick = CrossSettings.Current.GetValueOrDefault("numeroadmobint_click", 0);
                            // The message path applies when the request was forced, or to Italian,
                            // non-test users outside submission who are below NumeroMaxDiAvvisi
                            // clicks, have a positive validity, and either run the app more than
                            // NumMinEsecuzioni + 1 times (with a minimum of 4, from 6 on) or lack
                            // the latest version.
                            if (forzaVisualizzazione 
                                || (App.TwoLetterLanguage == "it"
                                    && Global.IsTestUser() == false
                                    && App.InSubmission == false
                                    && Global.NumeroAdMobIntClick < adMoneyAdmobInterstitialEnt.NumeroMaxDiAvvisi
                                    && adMoneyAdmobInterstitialEnt.NumGiorniValidita > 0
                                    && (Global.NumeroEsecuzioni > adMoneyAdmobInterstitialEnt.NumMinEsecuzioni + 1
                                        || App.UltimaVersioneApp == false))) 
                            {
                                // The text for one day is used as is. Otherwise "<numgiorni>" is
                                // replaced with the validity, so 3 days yields the n-days text
                                // with "3".
                                if (adMoneyAdmobInterstitialEnt.NumGiorniValidita == 1)
                                { RichiestaPerBannerTesto = Resx.AppResources.richiestavideoadmobint_1giorno; }
                                else 
                                { RichiestaPerBannerTesto = Resx.AppResources.richiestavideoadmobint_ngiorni.Replace("<numgiorni>", adMoneyAdmobInterstitialEnt.NumGiorniValidita.ToString()); }
                                this.ChiudiRichiestaPerBannerCommand.Execute("");
                            }
                            else
                            {
                                App.AdMobIntService.AdVideoCompleted += AdMobIntService_AdVideoCompleted;
                                App.AdMobIntService.AdVideoNotCompleted += AdMobIntService_AdVideoNotCompleted;
                                App.AdMobIntService.AdVideoClicked += AdMobIntService_AdVideoClicked;
                                App.AdMobIntService.ShowVideo();
                            }
                        });
        }

        private void AdMobIntService_AdVideoFailedReceived(object sender, EventArgs e)
        {
        }

        private async void AdMobIntService_AdVideoCompleted(object sender, EventArgs e)
        {
            App.AdMobIntService.AdVideoCompleted -= AdMobIntService_AdVideoCompleted;
            App.AdMobIntService.AdVideoCompleted -= AdMobIntService_AdVideoClicked;
            App.AdMobIntService.AdVideoCompleted -= AdMobIntService_AdVideoCompleted;
        }

        /// <summary>
        /// A click sets the banner-free date to now plus the validity days of adMoneyEnt and
        /// increments the persisted click counter that MostraVideoInterstitial compares with
        /// NumeroMaxDiAvvisi. It then turns banners off, re-checks the current page's banner and
        /// reloads the news to drop any fake banner, and logs the click to the cloud.
        /// </summary>
        private async void AdMobIntService_AdVideoClicked(object sender, EventArgs e)
        {
            App.AdMobIntService.AdVideoCompleted -= AdMobIntService_AdVideoCompleted;
            App.AdMobIntService.AdVideoCompleted -= AdMobIntService_AdVideoClicked;
            App.AdMobIntService.AdVideoCompleted -= AdMobIntService_AdVideoCompleted;
            CrossSettings.Current.AddOrUpdateValue("dataultimoadvideo", DateTime.Now.AddDays(adMoneyEnt.NumGiorniValidita));
            Global.NumeroAdMobIntClick = CrossSettings.Current.GetValueOrDefault("numeroadmobint_click", 0);
            Global.NumeroAdMobIntClick++;
            CrossSettings.Current.AddOrUpdateValue("numeroadmobint_click", Global.NumeroAdMobIntClick);
            App.ShowBanner = false;
            App.NotizieModel.InserisciFakeBanner = false;
            ((PageBase)App.ActualPage).CheckForBanner();
            if (Global.PaginaAttuale == Global.PagineAppEnum.Notizie) { await App.NotizieModel.CaricaNotizie(); }
            Log log = new Log
            {
                AppVersion = App.CurrentAppVersion.ToString(),
                DataEvento = DateTime.Now,
                TipoLog = "AdVideo",
                NoteLog = forzaVisualizzazione ? "AdMob Requested Interstitial Clicked" : "AdMob Interstitial Clicked"
            };
            App.CreateService.CloudService().InserisciLog(log);
        }

        /// <summary>
        /// Logs to the cloud that the interstitial was not watched to the end; nothing else
        /// changes.
        /// </summary>
        private async void AdMobIntService_AdVideoNotCompleted(object sender, EventArgs e)
        {
            App.AdMobIntService.AdVideoCompleted -= AdMobIntService_AdVideoCompleted;
            App.AdMobIntService.AdVideoCompleted -= AdMobIntService_AdVideoClicked;
            App.AdMobIntService.AdVideoCompleted -= AdMobIntService_AdVideoCompleted;

            Log log = new Log
            {
                AppVersion = App.CurrentAppVersion.ToString(),
                DataEvento = DateTime.Now,
                TipoLog = "AdVideo",
                NoteLog = "AdMob Interstitial Not Completed"
            };
            await App.CreateService.CloudService().InserisciLog(log);
        }

        public RelayCommand ChiudiRichiestaPerBannerCommand { get; private set; }
        /// <summary>
        /// Hides the request panel, subscribes the completion, not-completed and click handlers,
        /// shows the already loaded interstitial, and shows the request text as a toast. It needs
        /// App.AdMobIntService to have been created and loaded by ControlloVideoAdMobInt.
        /// </summary>
        public void ChiudiRichiestaPerBanner()
        {
            RichiestaPerBannerIsVisible = false;
            App.AdMobIntService.AdVideoCompleted += AdMobIntService_AdVideoCompleted;
            App.AdMobIntService.AdVideoNotCompleted += AdMobIntService_AdVideoNotCompleted;
            App.AdMobIntService.AdVideoClicked += AdMobIntService_AdVideoClicked;
            App.AdMobIntService.ShowVideo();
            App.CreateService.AndroidServices().ShowToast(RichiestaPerBannerTesto, true);
        }
        public string RichiestaPerBannerTesto
        {
            get { return richiestaPerBannerTesto; }
            set
            {
                richiestaPerBannerTesto = value;
                RaisePropertyChanged("RichiestaPerBannerTesto");
            }
        }
        public bool RichiestaPerBannerIsVisible
        {
            get { return richiestaPerBannerIsVisible; }
            set
            {
                richiestaPerBannerIsVisible = value;
                RaisePropertyChanged("RichiestaPerBannerIsVisible");
            }
        }

        #region ControlloVideoAdMobReward
        /// <summary>
        /// Rewarded-video counterpart of the interstitial check, using the same enable flag,
        /// inclusive hour window and minimum executions. The throttle works by calendar day, and
        /// only the AdMob ids are used.
        /// </summary>
        private void ControlloVideoAdMobReward()
        {
            if (adMoneyEnt.IsEnabled == true 
                && DateTime.Now.Hour >= adMoneyEnt.OraMinima
                && DateTime.Now.Hour <= adMoneyEnt.OraMassima
                && Global.NumeroEsecuzioni >= adMoneyEnt.NumMinEsecuzioni)
            {
                DateTime dataUltimoAd = CrossSettings.Current.GetValueOrDefault("dataultimarichiestaadvideo", DateTime.MinValue).Date;
                // A request already recorded today or later blocks a new one, except for the
                // live-testing user; only the else branch loads the video.
                if (dataUltimoAd.CompareTo(DateTime.Now.Date) >= 0 && ElneRen.Entities.Impostazioni.UserName.ToLower() != App.UserForLiveTesting.ToLower()) { true.ToString(); } else
                {
                    App.AdMobRewardService = App.CreateService.AdMobRewardService();
                    App.AdMobRewardService.AppId = adMoneyEnt.AppId;
                    App.AdMobRewardService.UnitId = adMoneyEnt.UnitId;
                    App.AdMobRewardService.IsTesting = adMoneyEnt.IsTesting;
                    App.AdMobRewardService.Init();
                    App.AdMobRewardService.AdVideoLoaded += AdMobRewardService_AdVideoLoaded;
                    App.AdMobRewardService.AdVideoFailedReceived += AdMobRewardService_AdVideoFailedReceived;
                    App.AdMobRewardService.LoadVideo();
                }
            }
        }

        /// <summary>
        /// Italian users record the request date and are asked, with a one-day or n-days message,
        /// whether to watch. Other languages show the video without asking and without recording
        /// the date, so for them the daily throttle does not advance here.
        /// </summary>
        private async void AdMobRewardService_AdVideoLoaded(object sender, EventArgs e)
        {
            App.AdMobRewardService.AdVideoLoaded -= AdMobRewardService_AdVideoLoaded;
            bool risultato;
            if (App.TwoLetterLanguage == "it")
            {
                CrossSettings.Current.AddOrUpdateValue("dataultimarichiestaadvideo", DateTime.Now);
                if (adMoneyEnt.NumGiorniValidita == 1)
                {
                    risultato = await View.DisplayAlert(Resx.AppResources.appname.Replace("<team>", App.SquadraApp), Resx.AppResources.richiestavideoadmobreward_1giorno, Resx.AppResources.si, "No");
                }
                else
                {
                    risultato = await View.DisplayAlert(Resx.AppResources.appname.Replace("<team>", App.SquadraApp), Resx.AppResources.richiestavideoadmobreward_ngiorni.Replace("<numgiorni>", adMoneyEnt.NumGiorniValidita.ToString()), Resx.AppResources.si, "No");
                }
            }
            else
            {
                risultato = true;
            }
            if (risultato)
            {
                App.AdMobRewardService.AdVideoCompleted += AdMobRewardService_AdVideoCompleted;
                App.AdMobRewardService.AdVideoNotCompleted += AdMobRewardService_AdVideoNotCompleted;
                App.AdMobRewardService.AdVideoClicked += AdMobRewardService_AdVideoClicked;
                App.AdMobRewardService.ShowVideo();
            }
        }

        private void AdMobRewardService_AdVideoFailedReceived(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Completing the rewarded video sets the banner-free date to now only. The &gt;= now check
        /// in RichiesteIniziali therefore fails on later starts and hides no banners then, but
        /// banners are turned off for the current session.
        /// </summary>
        private async void AdMobRewardService_AdVideoCompleted(object sender, EventArgs e)
        {
            App.AdMobRewardService.AdVideoCompleted -= AdMobRewardService_AdVideoCompleted;
            App.AdMobRewardService.AdVideoCompleted -= AdMobRewardService_AdVideoClicked;
            App.AdMobRewardService.AdVideoCompleted -= AdMobRewardService_AdVideoCompleted;
            CrossSettings.Current.AddOrUpdateValue("dataultimoadvideo", DateTime.Now);
            App.ShowBanner = false;
            ((PageBase)App.ActualPage).CheckForBanner();

            Log log = new Log
            {
                AppVersion = App.CurrentAppVersion.ToString(),
                DataEvento = DateTime.Now,
                TipoLog = "AdVideo",
                NoteLog = "AdMob Video Rewarded Completed"
            };
            await App.CreateService.CloudService().InserisciLog(log);
        }

        /// <summary>
        /// Clicking the rewarded video sets the banner-free date to now plus the validity days, so
        /// later starts hide banners until then. It also turns banners off now and logs the click.
        /// </summary>
        private async void AdMobRewardService_AdVideoClicked(object sender, EventArgs e)
        {
            App.AdMobRewardService.AdVideoCompleted -= AdMobRewardService_AdVideoCompleted;
            App.AdMobRewardService.AdVideoCompleted -= AdMobRewardService_AdVideoClicked;
            App.AdMobRewardService.AdVideoCompleted -= AdMobRewardService_AdVideoCompleted;
            CrossSettings.Current.AddOrUpdateValue("dataultimoadvideo", DateTime.Now.AddDays(adMoneyEnt.NumGiorniValidita));
            App.ShowBanner = false;
            ((PageBase)App.ActualPage).CheckForBanner();

            Log log = new Log
            {
                AppVersion = App.CurrentAppVersion.ToString(),
                DataEvento = DateTime.Now,
                TipoLog = "AdVideo",
                NoteLog = "AdMob Video Rewarded Clicked"
            };
            await App.CreateService.CloudService().InserisciLog(log);
        }

        /// <summary>
        /// Logs to the cloud that the rewarded video was not completed.
        /// </summary>
        private async void AdMobRewardService_AdVideoNotCompleted(object sender, EventArgs e)
        {
            App.AdMobRewardService.AdVideoCompleted -= AdMobRewardService_AdVideoCompleted;
            App.AdMobRewardService.AdVideoCompleted -= AdMobRewardService_AdVideoClicked;
            App.AdMobRewardService.AdVideoCompleted -= AdMobRewardService_AdVideoCompleted;

            Log log = new Log
            {
                AppVersion = App.CurrentAppVersion.ToString(),
                DataEvento = DateTime.Now,
                TipoLog = "AdVideo",
                NoteLog = "AdMob Video Rewarded Not Completed"
            };
            await App.CreateService.CloudService().InserisciLog(log);
        }


        #endregion

        #region ControlloVersione
        /// <summary>
        /// Two thresholds compared with the current version as decimals. MinAppVersion2 forces an
        /// update with an OK-only alert and then opens the store. MinAppVersion offers one with
        /// yes/no and opens the store only on yes. For example, a minimum of 2.1 against a current
        /// 2.0 triggers the prompt. Returns true whenever either prompt was shown.
        /// </summary>
        private static async Task<bool> ControlloDiVersione()
        {
            string appVersion2 = App.MinAppVersion2.ToString();
            if (appVersion2 != null && appVersion2 != "" && decimal.Parse(appVersion2) > (decimal)App.CurrentAppVersion)
            {
                await App.MainModel.View.DisplayAlert(Resx.AppResources.appname.Replace("<team>", App.SquadraApp), Resx.AppResources.aggiornareversione2, "Ok");
                Device.OpenUri(new Uri(App.StoreName));
                return true;
            }
            else
            {
                string appVersion = App.MinAppVersion.ToString();
                if (appVersion != null && appVersion != "" && decimal.Parse(appVersion) > (decimal)App.CurrentAppVersion)
                {
                    bool risultato = await App.MainModel.View.DisplayAlert(Resx.AppResources.appname.Replace("<team>", App.SquadraApp), Resx.AppResources.aggiornareversione, Resx.AppResources.si, "No");
                    if (risultato)
                    {
                        Device.OpenUri(new Uri(App.StoreName));
                    }
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region ReviewApp
        /// <summary>
        /// Asks for a review at execution 5 and at each multiple of 12 (12, 24, 36, …), at most
        /// three times and never again once accepted. The counter rises before the question, so a
        /// declined prompt still uses one of the three. Returns true when the prompt was shown.
        /// </summary>
        private static async Task<bool> ReviewApp()
        {
            bool reviewApp = CrossSettings.Current.GetValueOrDefault("reviewapp", false);
            int numRequestForReview = CrossSettings.Current.GetValueOrDefault("numrichiestereviewapp", 0);
            if (!reviewApp && numRequestForReview < 3)
            {
                if (Global.NumeroEsecuzioni == 5 || (Global.NumeroEsecuzioni > 1 && Global.NumeroEsecuzioni % 12 == 0))
                {
                    numRequestForReview++;
                    CrossSettings.Current.AddOrUpdateValue("numrichiestereviewapp", numRequestForReview);
                    bool risultato = await App.MainModel.View.DisplayAlert(Resx.AppResources.appname.Replace("<team>", App.SquadraApp), Resx.AppResources.reviewapp.Replace("<team>", App.SquadraApp), Resx.AppResources.si, "No");
                    if (risultato)
                    {
                        CrossSettings.Current.AddOrUpdateValue("reviewapp", true);
                        // On acceptance, "inapp" opens the in-app review flow, "store" opens the
                        // store page, and any other setting does nothing more.
                        if (Global.OtherOptionsEnt.ModalitaAppReview == "inapp") { App.CreateService.AndroidServices().ShowInAppReview();}
                        else if (Global.OtherOptionsEnt.ModalitaAppReview == "store") { Device.OpenUri(new Uri(App.StoreName)); }
                    }
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region FullVersion
        /// <summary>
        /// Returns whether the app is the full version. A fixed identifier matching the device or
        /// installation id returns true at once. Otherwise the device info is refreshed from the
        /// cloud, and the checks then run in order: the local ad-free flag, the full-version id
        /// list, and the cloud IsFullVersion flag.
        /// </summary>
        private async Task<bool> VerificaSeFullVersion()
        {
            if (ElneRen.Entities.Impostazioni.DeviceId == "15b1aa8c-15ed-44f4-bb38-6b4a0b4592bd" ||
                ElneRen.Entities.Impostazioni.InstallationId == "15b1aa8c-15ed-44f4-bb38-6b4a0b4592bd")
            { return true; }
            
            if (Global.OtherOptionsEnt.NumRichiesteCloud != "low") 
            {
                ICloudService ParseService = App.CreateService.CloudService();
                // When the first read returns nothing, the second read is awaited. When it returns
                // something, the second read runs in the background and replaces App.InfoDeviceEnt
                // later.
                App.InfoDeviceEnt = await ParseService.LeggiInfoDevice(ElneRen.Entities.Impostazioni.InstallationId, true);
                if (App.InfoDeviceEnt == null)
                { App.InfoDeviceEnt = await ParseService.LeggiInfoDevice(ElneRen.Entities.Impostazioni.InstallationId, false); }
                else
                { new Task(async () => { App.InfoDeviceEnt = await ParseService.LeggiInfoDevice(ElneRen.Entities.Impostazioni.InstallationId, false); }).Start(); }
            }

            if (ElneRen.Entities.Impostazioni.AdFreeVersion == true) { return true; }
            // A match in the id list or the cloud flag is saved into the local ad-free setting, so
            // later starts return at the earlier local check.
            if (Global.FullVersionIds != null && Global.FullVersionIds.Count > 0 && Global.FullVersionIds.ControllaEsistenzaID(App.SquadraApp, ElneRen.Entities.Impostazioni.DeviceId, ""))
            {
                ElneRen.Entities.Impostazioni.AdFreeVersion = true;
                App.ImpostazioniModel.SalvaImpostazioniInLocale();
                return true;
            }
            if (App.InfoDeviceEnt != null && App.InfoDeviceEnt.IsFullVersion == true) { ElneRen.Entities.Impostazioni.AdFreeVersion = true; App.ImpostazioniModel.SalvaImpostazioniInLocale(); return true; }
            return false;
        }

        /// <summary>
        /// Offers the full version on a schedule: at execution FirstExecution, or strictly between
        /// NumMinExecution and NumMaxExecution on multiples of Step. With 3, 10, 50 and 10, the
        /// offer comes at executions 3, 20, 30 and 40. Returns true whenever the offer was shown,
        /// whatever the answer.
        /// </summary>
        public async Task<bool> RichiestaAcquistoFull()
        {
            string[] acquistiMulti = null;
            if (Global.ProductsDetails != null && Global.ProductsDetails.Count() > 0)
            {
                // Enabled full-version products ordered by Progr; their descriptions become the
                // choices of the action sheet.
                acquistiMulti = (from product in Global.ProductsDetails.Values
                            where product.IsEnabled && product.Type == "fullversion"
                            orderby product.Progr
                            select product.Description).ToArray();
            }

            bool buyValue = false;
            if (App.FullVersion_Name != "" && Global.Products != null && Global.Products.Count > 0 && Global.Products.ContainsKey("fullversion"))
            {
                if (Global.NumeroEsecuzioni == Global.Products["fullversion"].FirstExecution ||
                    (Global.NumeroEsecuzioni > Global.Products["fullversion"].NumMinExecution
                        && Global.NumeroEsecuzioni < Global.Products["fullversion"].NumMaxExecution
                        && Global.NumeroEsecuzioni % Global.Products["fullversion"].Step == 0))
                {
                    if (Global.Products["fullversion"].IsEnabled)
                    {
                        if (acquistiMulti != null && acquistiMulti.Count() > 0)
                        {
                            string action = await View.DisplayActionSheet(Resx.AppResources.buyfullversion_multi, Resx.AppResources.chiudi, null, acquistiMulti);
                            // A null result, or any choice whose text starts with "no" or "c"
                            // ignoring case, is treated as dismissal. Otherwise the product is
                            // found by its description, ignoring case.
                            if (action != null && !(action.ToLower().StartsWith("no") || action.ToLower().StartsWith("c")))
                            {
                                var flv = Global.ProductsDetails.Where(p => p.Value.Description.ToLower() == action.ToLower()).FirstOrDefault();
                                await EseguiAcquistoFullVersion(flv.Value.Product); 
                            }
                        }
                        else if (await View.DisplayAlert(Resx.AppResources.appname.Replace("<team>", App.SquadraApp), Resx.AppResources.buyfullversion_single.Replace("<team>", App.SquadraApp), Resx.AppResources.si, "No"))
                        { await EseguiAcquistoFullVersion(App.FullVersion_Name); }
                        buyValue = true;
                    }
                }
            }
            return buyValue;
        }

        /// <summary>
        /// Uses the flyout page as the host for the purchase.
        /// </summary>
        public async Task<bool> EseguiAcquistoFullVersion(string productName)
        {
            return await EseguiAcquistoFullVersion(App.MainModel.View, productName);
        }

        public async Task<bool> EseguiAcquistoFullVersion(Page view, string productName)
        {
            return false;
        }
        #endregion

        #endregion




        /// <summary>
        /// Shown only when the language is not Italian; exactly the reverse of AboutIsVisible.
        /// </summary>
        public bool AboutNewsPublisherIsVisible
        {
            get { return Global.TwoLetterLanguage != "it"; }
        }

        public bool AboutIsVisible
        {
            get { return Global.TwoLetterLanguage == "it"; }
        }

        #region PrimoAccessoIsVisible
        private bool _primoAccessoIsVisible;
        public bool PrimoAccessoIsVisible
        {
            get { return _primoAccessoIsVisible; }
            set
            {
                _primoAccessoIsVisible = value;
                RaisePropertyChanged("PrimoAccessoIsVisible");
            }
        }
        #endregion

        /// <summary>
        /// Language-specific image name; for example "it" gives "nuvoletta_funzioni_it.png".
        /// </summary>
        public string InfoFunzioniAppSource
        {
            get { return "nuvoletta_funzioni_" + Global.TwoLetterLanguage + ".png"; }
        }

        #region ImpostaSquadraPreferita
        public RelayCommand ImpostaSquadraPreferitaCommand { get; private set; }

        /// <summary>
        /// Opens the favourite-team selection. It shares the AltreSquadre page value with the
        /// other-teams list, so it does nothing while that list is current. Without a connection,
        /// only the status bar message is set.
        /// </summary>
        public async void ImpostaSquadraPreferita()
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.AltreSquadre) { return; }
            App.ConsentiNavigationBack = false;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "SquadraPreferita";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                
                Global.PaginaAttuale = Global.PagineAppEnum.AltreSquadre;
                App.SquadraPreferitaModel.Inizializza();
                ChangeDetail(App.SquadraPreferitaPage);
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }

        /// <summary>
        /// Empty when no favourite team is set or it is a multi-team entry, otherwise the team
        /// name.
        /// </summary>
        public string SquadraPreferita
        {
            get { if (Global.SquadraPreferita == null || Global.SquadraPreferita.MultiTeam) { return ""; } else { return Global.SquadraPreferita.Nome; } }
        }

        public bool IsMultiTeam
        {
            get { return App.MultiTeam; }
        }

        public bool SquadraPreferitaEnabled
        {
            get { return Global.SquadraPreferita != null && Global.SquadraPreferita.MultiTeam == false; }
        }
        #endregion
        

        /// <summary>
        /// Exact complement of SquadraPreferitaEnabled.
        /// </summary>
        public bool SquadraPreferitaDisabled
        {
            get { return Global.SquadraPreferita == null || Global.SquadraPreferita.MultiTeam == true; }
        }
        /// <summary>
        /// The home-page menu entry appears only when news is not shown at start-up.
        /// </summary>
        public bool HomePageMenuIsVisible
        {
            get { return ElneRen.Entities.Impostazioni.VisualizzaNotizieAvvio == false; }
        }

        #region HomePage
        public RelayCommand<string> HomePageCommand { get; private set; }

        /// <summary>
        /// Resets the selection to the favourite team and series before opening the home page.
        /// </summary>
        public async void HomePage(string arg)
        {
            App.ConsentiNavigationBack = false;
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            await HomePage_task(arg);
        }

        /// <summary>
        /// Marks the home page current. It initialises and pushes the home page only when the last
        /// ChangeDetail was not an initial-page change, and pushes it with isInitialPage set so
        /// that a repeat call does not push it again.
        /// </summary>
        private async Task HomePage_task(string arg)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.HomePage) { return; }
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "HomePage";
            App.ConsentiNavigationBack = false;
            Global.PaginaAttuale = Global.PagineAppEnum.HomePage;
            if (_isInitialPage == false)
            {
                await App.HomePageModel.Inizializza();
                ChangeDetail(App.HomePage, true);
            }
        }
        #endregion

        #region LiveScore
        public RelayCommand<string> LiveScoreCommand { get; private set; }

        /// <summary>
        /// Live score for the favourite team; arg is an optional match id to open directly.
        /// </summary>
        public async void LiveScore(string arg)
        {
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            await LiveScore_task(arg);
        }

        /// <summary>
        /// When live score is already current, the list is refreshed instead. Otherwise it records
        /// the match id from the notification, switches the page, waits 250 ms, initialises the
        /// list, and with a non-empty id opens that match's detail.
        /// </summary>
        public async Task LiveScore_task(string arg)
        {
            IsMasterVisible = false;
            App.PaginaCambiata = true;
            if (Global.PaginaAttuale == Global.PagineAppEnum.LiveScore) 
            {
                await App.LiveScoreListModel.UpdateLiveScore_Aggiorna(true);
                return; 
            }
            App.ConsentiNavigationBack = false;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "LiveScore";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
            
            Global.PaginaAttuale = Global.PagineAppEnum.LiveScore;
                App.ConsentiNavigationBack = false;
                App.LiveScoreListModel.PartitaIdDaPush = arg;
                ChangeDetail(App.LiveScoreListPage);
                await Task.Delay(250);
                BusyRunning = false;
                App.LiveScoreListModel.Inizializza();
                if (arg != null && arg != "")
                {
                    App.LiveScoreListModel.PartitaId = arg;
                    await App.LiveScoreListModel.VisualizzaDettaglioLiveScoreCommand.Execute("");
                }
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region Commenti
        public RelayCommand<CommentiEventArgs> CommentiCommand { get; private set; }

        /// <summary>
        /// Opens comments for the favourite team, with back navigation turned off.
        /// </summary>
        public async void Commenti(CommentiEventArgs arg)
        {
            App.ConsentiNavigationBack = false;
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            await Commenti_task(arg);
        }

        /// <summary>
        /// Comments pushes a new CommentiPage straight onto the Detail stack, bypassing
        /// ChangeDetail, and then shows the comments described by arg. BusyRunning stays true while
        /// the push runs.
        /// </summary>
        public async Task Commenti_task(CommentiEventArgs arg)
        {
            IsMasterVisible = false;
            App.PaginaCambiata = true;
            if (Global.PaginaAttuale == Global.PagineAppEnum.Commenti) { return; }
            

            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "Commenti";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                this.BusyRunning = true;
                Global.PaginaAttuale = Global.PagineAppEnum.Commenti;
                CommentiPage viewContentPage = new CommentiPage();
                await ((Xamarin.Forms.FlyoutPage)View).Detail.Navigation.PushAsync((Page)viewContentPage);
                App.CommentiViewModel.VisualizzaCommentiCommand.Execute(arg);
                this.BusyRunning = false;
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region StagioneMenuIsVisible
        public RelayCommand<string> StagioneCommand { get; private set; }

        /// <summary>
        /// Only toggles the season submenu in the flyout; it navigates nowhere and ignores arg.
        /// </summary>
        public async void Stagione(string arg)
        {
            StagioneMenuIsVisible = !StagioneMenuIsVisible;
        }

        private bool _stagioneMenuIsVisible;
        public bool StagioneMenuIsVisible
        {
            get { return _stagioneMenuIsVisible; }
            set
            {
                _stagioneMenuIsVisible = value;
                RaisePropertyChanged("StagioneMenuIsVisible");
            }
        }
        #endregion

        #region MarcatoriAltreSquadre
        public RelayCommand<SquadraEnt> MarcatoriAltraSquadraCommand { get; private set; }

        /// <summary>
        /// Other-team entry point: back navigation is allowed and
        /// Global.SquadraSelezionata/SerieSelezionata take the chosen team. Marcatori_Task itself
        /// still gives the season model the favourite team.
        /// </summary>
        public async void MarcatoriAltraSquadra(SquadraEnt arg)
        {
            App.ConsentiNavigationBack = true;
            Global.SquadraSelezionata = arg;
            Global.SerieSelezionata = App.ImpostaSerie(arg.Serie);
            await Marcatori_Task("");
        }
        #endregion

        #region Marcatori
        public RelayCommand<string> MarcatoriCommand { get; private set; }

        /// <summary>
        /// Favourite-team scorers; the selection is reset to the favourite team and series first.
        /// </summary>
        public async void Marcatori(string arg)
        {
            App.ConsentiNavigationBack = false;
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            await Marcatori_Task(arg);
        }

        /// <summary>
        /// Returns when the season page already shows scorers. Otherwise it opens the full season
        /// page and loads the "marcatori" view. The team and series are assigned again after
        /// Inizializza, so they are the values in place when AggiornaDatiCommand runs.
        /// </summary>
        private async Task Marcatori_Task(string arg)
        {
            IsMasterVisible = false;
            App.PaginaCambiata = true;
            if (Global.PaginaAttuale == Global.PagineAppEnum.Stagione && App.StagioneModel.MarcatoriIsVisible) { return; }

            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "Marcatori";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                App.StagioneModel.SquadraDaVisualizzare = Global.SquadraPreferita;
                App.StagioneModel.SerieSelezionata = App.ImpostaSerie(Global.SquadraPreferita.Serie);
                Global.PaginaAttuale = Global.PagineAppEnum.Stagione;
                ChangeDetail(App.StagionePage);
                App.StagioneModel.Inizializza(StagioneModel.TipoStagioneEnum.Completa);
                App.StagioneModel.SquadraDaVisualizzare = Global.SquadraPreferita;
                App.StagioneModel.SerieSelezionata = App.ImpostaSerie(Global.SquadraPreferita.Serie);
                App.StagioneModel.AggiornaDatiCommand.Execute("marcatori");
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region ClassificaAltreSquadre
        public RelayCommand<SquadraEnt> ClassificaAltraSquadraCommand { get; private set; }

        /// <summary>
        /// Other-team standings, with back navigation allowed; the selection in Global carries the
        /// chosen team.
        /// </summary>
        public async void ClassificaAltraSquadra(SquadraEnt arg)
        {
            App.ConsentiNavigationBack = true;
            Global.SquadraSelezionata = arg;
            Global.SerieSelezionata = App.ImpostaSerie(arg.Serie);
            await Classifica_Task("");
        }
        #endregion

        #region Classifica
        public RelayCommand<string> ClassificaCommand { get; private set; }

        /// <summary>
        /// Favourite-team standings; arg is not passed on.
        /// </summary>
        public async void Classifica(string arg)
        {
            App.ConsentiNavigationBack = false;
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            await Classifica_Task("");
        }

        /// <summary>
        /// Same sequence as Marcatori_Task, but it returns when the standings are already visible
        /// and loads the "classifica" view.
        /// </summary>
        private async Task Classifica_Task(string arg)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.Stagione && App.StagioneModel.ClassificaIsVisible) { return;}

            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "Classifica";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                App.StagioneModel.SquadraDaVisualizzare = Global.SquadraPreferita;
                App.StagioneModel.SerieSelezionata = App.ImpostaSerie(Global.SquadraPreferita.Serie);
                Global.PaginaAttuale = Global.PagineAppEnum.Stagione;
                ChangeDetail(App.StagionePage);
                App.StagioneModel.Inizializza(StagioneModel.TipoStagioneEnum.Completa);
                App.StagioneModel.SquadraDaVisualizzare = Global.SquadraPreferita;
                App.StagioneModel.SerieSelezionata = App.ImpostaSerie(Global.SquadraPreferita.Serie);
                App.StagioneModel.AggiornaDatiCommand.Execute("classifica");
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region ProssimePartiteAltreSquadre
        public RelayCommand<SquadraEnt> ProssimePartiteAltraSquadraCommand { get; private set; }

        /// <summary>
        /// Other-team fixtures, with back navigation allowed.
        /// </summary>
        public async void ProssimePartiteAltraSquadra(SquadraEnt arg)
        {
            App.ConsentiNavigationBack = true;
            Global.SquadraSelezionata = arg;
            Global.SerieSelezionata = App.ImpostaSerie(arg.Serie);
            await ProssimePartite_task("");
        }
        #endregion  

        #region ProssimePartite
        public RelayCommand<string> ProssimePartiteCommand { get; private set; }

        public async void ProssimePartite(string arg)
        {
            App.ConsentiNavigationBack = false;
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            await ProssimePartite_task(arg);
        }

        /// <summary>
        /// When the fixtures are already visible, the data is refreshed with an empty argument
        /// instead of switching page. Otherwise it initialises the season model first and then
        /// assigns the favourite team and series before loading "prossimepartite".
        /// </summary>
        private async Task ProssimePartite_task(string arg)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.Stagione && App.StagioneModel.ProssimePartiteIsVisible) 
            { 
                App.StagioneModel.AggiornaDatiCommand.Execute("");
                return; 
            }

            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "ProssimePartite";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                App.StagioneModel.Inizializza(StagioneModel.TipoStagioneEnum.Completa);
                App.StagioneModel.SquadraDaVisualizzare = Global.SquadraPreferita;
                App.StagioneModel.SerieSelezionata = App.ImpostaSerie(Global.SquadraPreferita.Serie);
                Global.PaginaAttuale = Global.PagineAppEnum.Stagione;
                ChangeDetail(App.StagionePage);
                App.StagioneModel.AggiornaDatiCommand.Execute("prossimepartite");
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region StoricoStagioni
        public RelayCommand<string> StoricoStagioniCommand { get; private set; }

        /// <summary>
        /// Opens the season history for the favourite team.
        /// </summary>
        public async void StoricoStagioni(string arg)
        {
            App.ConsentiNavigationBack = false;
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            await StoricoStagioni_Task(arg, true);
        }

        /// <summary>
        /// ChangeDetail is not awaited and starts with a delay, so PaginaAttuale is already
        /// StoricoStagioni when ChangeDetail reads it.
        /// </summary>
        private async Task StoricoStagioni_Task(string arg, bool propriaSquadra)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.StoricoStagioni) { return; }
            
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "StoricoStagioni";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                ChangeDetail(App.HistoricalPage);
                Global.PaginaAttuale = Global.PagineAppEnum.StoricoStagioni;
                App.HistoricalModel.Inizializza(HistoricalModel.TipoStagioneEnum.Completa);
                App.HistoricalModel.SerieSelezionata = App.ImpostaSerie(Global.SquadraPreferita.Serie);
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region CalendarioAltreSquadre
        public RelayCommand<SquadraEnt> CalendarioAltraSquadraCommand { get; private set; }

        public async void CalendarioAltraSquadra(SquadraEnt arg)
        {
            App.ConsentiNavigationBack = true;
            Global.SquadraSelezionata = arg;
            Global.SerieSelezionata = App.ImpostaSerie(arg.Serie);
            await Calendario_Task("", false);
        }
        #endregion

        #region Calendario
        public RelayCommand<string> CalendarioCommand { get; private set; }

        /// <summary>
        /// Favourite-team calendar; arg chooses the tab or, with "calendariomenu", only toggles the
        /// submenu.
        /// </summary>
        public async void Calendario(string arg)
        {
            App.ConsentiNavigationBack = false;
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            await Calendario_Task(arg, true);
        }

        /// <summary>
        /// "calendariomenu" only toggles the submenu. Any other arg shows the calendar and then
        /// picks the tab: "ritorno", "statistiche" and "coppe" have their own tabs, and anything
        /// else, including "", opens the first-leg tab. If the calendar is already current, the
        /// data is reloaded and only the tab changes.
        /// </summary>
        private async Task Calendario_Task(string arg, bool propriaSquadra)
        {
            if (arg == "calendariomenu")
            {
                CalendarioMenuIsVisible = !CalendarioMenuIsVisible;
            }
            else
            {
                App.PaginaCambiata = true;
                this.IsMasterVisible = false;
                if (Global.PaginaAttuale == Global.PagineAppEnum.Calendario)
                {
                    await App.CalendarioModel.VisualizzaStagioneSquadraCommand.Execute("");
                    switch (arg)
                    {
                        case "ritorno": App.CalendarioModel.AbilitaCalendarioRitorno(); break;
                        case "statistiche": App.CalendarioModel.AbilitaStatistiche(); break;
                        case "coppe": App.CalendarioModel.AbilitaCalendarioCoppe(); break;
                        default: App.CalendarioModel.AbilitaCalendarioAndata(); break;
                    }
                    return;
                }

                Global.ModuloAttuale = "MainModel";
                Global.RoutineAttuale = "Calendario";
                await Global.AttendiInizizializzazione();
                if (await Global.InternetIsAvailable())
                {
                    Global.PaginaAttuale = Global.PagineAppEnum.Calendario;
                    // The favourite team reuses the shared CalendarioPage; another team gets a new
                    // CalendarioPage on each call.
                    if (propriaSquadra)
                    { ChangeDetail(App.CalendarioPage); }
                    else
                    {
                        CalendarioPage calendarioPage = new CalendarioPage();
                        ChangeDetail(calendarioPage);
                    }
                    App.CalendarioModel.SquadraDaVisualizzare = Global.SquadraPreferita;
                    await App.CalendarioModel.VisualizzaStagioneSquadraCommand.Execute("");
                    switch (arg)
                    {
                        case "ritorno": App.CalendarioModel.AbilitaCalendarioRitorno(); break;
                        case "statistiche": App.CalendarioModel.AbilitaStatistiche(); break;
                        case "coppe": App.CalendarioModel.AbilitaCalendarioCoppe(); break;
                        default: App.CalendarioModel.AbilitaCalendarioAndata(); break;
                    }
                }
                else { StatusBarText = Resx.AppResources.internetnonrilevato; }
            }
        }

        private bool _calendarioMenuIsVisible;
        public bool CalendarioMenuIsVisible
        {
            get { return _calendarioMenuIsVisible; }
            set
            {
                _calendarioMenuIsVisible = value;
                RaisePropertyChanged("CalendarioMenuIsVisible");
            }
        }
        #endregion

        #region NotizieSquadre
        public RelayCommand<SquadraEnt> NotizieAltraSquadraCommand { get; private set; }

        /// <summary>
        /// Other-team news, shown on the separate other-teams news page with back navigation
        /// allowed.
        /// </summary>
        public async void NotizieAltraSquadra(SquadraEnt arg)
        {
            App.ConsentiNavigationBack = true;
            Global.SquadraSelezionata = arg;
            Global.SerieSelezionata = App.ImpostaSerie(arg.Serie);
            await Notizie("", false);
        }
        #endregion

        #region NotizieSquadra
        public RelayCommand<string> NotizieSquadraCommand { get; private set; }

        /// <summary>
        /// Favourite-team news; arg is passed through to the news command.
        /// </summary>
        public async void NotizieSquadra(string arg)
        {
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            await NotizieSquadra_task(arg, true);
        }

        /// <summary>
        /// Turns back navigation off and opens news on the own-team page.
        /// </summary>
        private async Task NotizieSquadra_task(string arg, bool propriaSquadra)
        {
            App.ConsentiNavigationBack = false;
            await Notizie(arg, true);
        }

        /// <summary>
        /// If web news is already current, the news command runs again with arg and nothing else
        /// changes. Otherwise it switches to web-news mode, picks the own-team or other-team page,
        /// waits delayMillisecond, and loads news for Global.SquadraSelezionata.
        /// </summary>
        private async Task Notizie(string arg, bool propriaSquadra)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.Notizie && App.NotizieModel.ModalitaNotizie == NotizieModel.ModalitaNotizieEnum.NotizieWeb) 
            {
                App.NotizieModel.VisualizzaNotizieCommand.Execute(arg); 
                return; 
            }

            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "NotizieSquadra";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                Global.PaginaAttuale = Global.PagineAppEnum.Notizie;
                App.NotizieModel.ModalitaNotizie = NotizieModel.ModalitaNotizieEnum.NotizieWeb;
                App.NotizieModel.NotiziePropriaSquadra = propriaSquadra;
                if (propriaSquadra)
                { 
                    ChangeDetail(App.NotiziePage);
                }
                else
                { ChangeDetail(App.NotizieAltreSquadrePage); }
                await Task.Delay(delayMillisecond);
                App.NotizieModel.SquadraDaVisualizzare = Global.SquadraSelezionata;
                App.NotizieModel.VisualizzaNotizieCommand.Execute(arg);
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region NotizieTwitterSquadra
        public RelayCommand<string> NotizieTwitterSquadraCommand { get; private set; }

        /// <summary>
        /// Opens the social-feed news mode for the favourite team.
        /// </summary>
        public async void NotizieTwitterSquadra(string arg)
        {
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            await NotizieTwitterSquadra_task(arg, true);
        }

        private async Task NotizieTwitterSquadra_task(string arg, bool propriaSquadra)
        {
            App.ConsentiNavigationBack = false;
            await NotizieTwitter(arg, true);
        }

        /// <summary>
        /// Same flow as Notizie but in NotizieTwitter mode. When that mode is already current it
        /// returns without reloading, and it loads without the extra wait.
        /// </summary>
        private async Task NotizieTwitter(string arg, bool propriaSquadra)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.Notizie && App.NotizieModel.ModalitaNotizie == NotizieModel.ModalitaNotizieEnum.NotizieTwitter) { return; }

            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "NotizieTwitterSquadra";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                Global.PaginaAttuale = Global.PagineAppEnum.Notizie;
                App.NotizieModel.ModalitaNotizie = NotizieModel.ModalitaNotizieEnum.NotizieTwitter;
                App.NotizieModel.NotiziePropriaSquadra = propriaSquadra;
                if (propriaSquadra)
                { ChangeDetail(App.NotiziePage); }
                else
                { ChangeDetail(App.NotizieAltreSquadrePage); }
                App.NotizieModel.SquadraDaVisualizzare = Global.SquadraSelezionata;
                App.NotizieModel.VisualizzaNotizieCommand.Execute(arg);
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region PostAltreSquadre
        public RelayCommand<SquadraEnt> PostAltraSquadraCommand { get; private set; }

        /// <summary>
        /// Other-team posts, with back navigation allowed.
        /// </summary>
        public async void PostAltraSquadra(SquadraEnt arg)
        {
            App.ConsentiNavigationBack = true;
            Global.SquadraSelezionata = arg;
            Global.SerieSelezionata = App.ImpostaSerie(arg.Serie);
            await Post_task("");
        }
        #endregion

        #region Post
        public RelayCommand<string> PostCommand { get; private set; }

        /// <summary>
        /// Favourite-team posts; arg may name a single post to open.
        /// </summary>
        public async void Post(string arg)
        {
            App.ConsentiNavigationBack = false;
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            await Post_task(arg);
        }

        /// <summary>
        /// When posts are current, the list is reloaded. Otherwise the list is shown, and with an
        /// arg the detail page follows. The key is arg lowercased with "postid" and the brackets
        /// removed, so "PostId[X9]" becomes "x9".
        /// </summary>
        private async Task Post_task(string arg)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.Post) 
            {
                await App.PostViewModel.ShowList(false);
                return; 
            }

            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "Post";
            await Global.AttendiInizizializzazione();
            string key = "";
            if (await Global.InternetIsAvailable())
            {
                
                Global.PaginaAttuale = Global.PagineAppEnum.Post;
                await ChangeDetail(App.PostListPage);
                await App.PostViewModel.ShowList(false);
                if (arg != null && arg != "")
                {
                    Global.PaginaAttuale = Global.PagineAppEnum.DettaglioPost;
                    ChangeDetail(App.DettaglioPostPage);
                    key = arg.ToLower().Replace("postid","").Replace("[","").Replace("]","");
                    await App.PostViewModel.ElencoSingoloPost(key);
                }
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }

        /// <summary>
        /// Shows the post list without the already-current check that Post_task has.
        /// </summary>
        private async Task SinglePost_task(string arg)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;

            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "SinglePost";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                Global.PaginaAttuale = Global.PagineAppEnum.Post;
                ChangeDetail(App.PostListPage);
                await App.PostViewModel.ShowList(false);
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region RosaAltreSquadre
        public RelayCommand<SquadraEnt> RosaAltraSquadraCommand { get; private set; }

        /// <summary>
        /// Other-team squad, shown on the other-teams squad page with back navigation allowed.
        /// </summary>
        public async void RosaAltraSquadra(SquadraEnt arg)
        {
            App.ConsentiNavigationBack = true;
            Global.SquadraSelezionata = arg;
            Global.SerieSelezionata = App.ImpostaSerie(arg.Serie);
            await RosaSquadra_Task("", false);
        }
        #endregion

        #region RosaSquadra
        public RelayCommand<string> RosaSquadraCommand { get; private set; }

        public async void RosaSquadra(string arg)
        {
            App.ConsentiNavigationBack = false;
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            await RosaSquadra_Task(arg, true);
        }

        /// <summary>
        /// When the squad page is current, the squad is reloaded. Otherwise the same load command
        /// runs and then either the own-team or the other-team squad page is pushed.
        /// </summary>
        private async Task RosaSquadra_Task(string arg, bool propriaSquadra)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.RosaSquadra) 
            {
                App.RosaSquadraModel.VisualizzaRosaSquadraCommand.Execute(false);
                return; 
            }

            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "RosaSquadra";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                Global.PaginaAttuale = Global.PagineAppEnum.RosaSquadra;
                if (propriaSquadra) 
                { 
                    App.RosaSquadraModel.VisualizzaRosaSquadraCommand.Execute(false);
                    ChangeDetail(App.RosaSquadraPage); 
                }
                else
                {
                    App.RosaSquadraModel.VisualizzaRosaSquadraCommand.Execute(false);
                    ChangeDetail(App.RosaAltreSquadrePage);  
                }
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region VideoAltraSquadra
        public RelayCommand<SquadraEnt> MostraVideoAltraSquadraCommand { get; private set; }

        /// <summary>
        /// Other-team videos, with back navigation allowed; the video command below is still given
        /// the favourite team.
        /// </summary>
        public async void MostraVideoAltraSquadra(SquadraEnt arg)
        {
            App.ConsentiNavigationBack = true;
            Global.SquadraSelezionata = arg;
            Global.SerieSelezionata = App.ImpostaSerie(arg.Serie);
            await MostraVideo_Task("");
        }
        #endregion

        #region Video
        public RelayCommand<string> MostraVideoCommand { get; private set; }

        public async void MostraVideo(string arg)
        {
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            App.ConsentiNavigationBack = false;
            await MostraVideo_Task(arg);
        }

        /// <summary>
        /// When the video page is current, the favourite team's videos are reloaded. Otherwise the
        /// video model is initialised, loaded and then shown.
        /// </summary>
        private async Task MostraVideo_Task(string arg)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.Video) { 
                await App.StoricoVideoModel.VideoSquadraCommand.Execute(Global.SquadraPreferita); return; }
            
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "MostraVideo";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                Global.PaginaAttuale = Global.PagineAppEnum.Video;
                App.StoricoVideoModel.Inizializza();
                App.StoricoVideoModel.VideoSquadraCommand.Execute(Global.SquadraPreferita);
                ChangeDetail(App.StoricoVideoPage);
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region Coppe
        /// <summary>
        /// The cups entry appears when any cup is enabled; WorldCupIsVisible is always false, so it
        /// depends on the other two.
        /// </summary>
        public bool CoppeIsVisible { get { return WorldCupIsVisible || ChampionsLeagueIsVisible || EuropeLeagueIsVisible; } }

        public bool CoppeMenuIsVisible
        {
            get { return _coppeMenuIsVisible; }
            set
            {
                _coppeMenuIsVisible = value;
                RaisePropertyChanged("CoppeMenuIsVisible");
            }
        }

        public bool WorldCupIsVisible
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up "championsleague" in Global.SerieList. A missing key yields the default pair
        /// with a null Value, so the result stays false, as it does for a null or empty list.
        /// </summary>
        public bool ChampionsLeagueIsVisible
        {
            get
            {
                bool val = false;
                if (Global.SerieList != null && Global.SerieList.Count() > 0)
                {
                    var serie = Global.SerieList.Where(s => s.Key == "championsleague").FirstOrDefault();
                    if (serie.Value != null)
                    {
                        val = serie.Value.Abilitato;
                    }
                }
                return val;
            }
        }

        /// <summary>
        /// Same lookup for "europeleague".
        /// </summary>
        public bool EuropeLeagueIsVisible
        {
            get
            {
                bool val = false;
                if (Global.SerieList != null && Global.SerieList.Count() > 0)
                {
                    var serie = Global.SerieList.Where(s => s.Key == "europeleague").FirstOrDefault();
                    if (serie.Value != null)
                    {
                        val = serie.Value.Abilitato;
                    }
                }
                return val;
            }
        }
        #endregion
        #region MostraCoppe
        private bool _coppeMenuIsVisible;
        public RelayCommand<string> MostraCoppeCommand { get; private set; }

        /// <summary>
        /// Opens a cup's season page, or toggles the cups submenu when arg is "coppemenu".
        /// </summary>
        public async void MostraCoppe(string arg)
        {
            await MostraCoppe_Task(arg);
        }

        /// <summary>
        /// Arg is the series key. "championsleague" and "europeleague" map to their season types,
        /// and any other value maps to WorldCup. The call returns early when the season page
        /// already shows that type, and otherwise opens it with the "prossimepartite" view.
        /// </summary>
        private async Task MostraCoppe_Task(string arg)
        {
            if (arg == "coppemenu")
            {
                CoppeMenuIsVisible = !CoppeMenuIsVisible;
            }
            else
            {
                App.PaginaCambiata = true;
                this.IsMasterVisible = false;
                if (Global.PaginaAttuale == Global.PagineAppEnum.Stagione)
                {
                    switch (arg)
                    {
                        case "championsleague": if (App.StagioneModel.TipoStagione == StagioneModel.TipoStagioneEnum.ChampionsLeague) { return; } break;
                        case "europeleague": if (App.StagioneModel.TipoStagione == StagioneModel.TipoStagioneEnum.EuropeLeague) { return; } break;
                        default: if (App.StagioneModel.TipoStagione == StagioneModel.TipoStagioneEnum.WorldCup) { return; } break;
                    }
                }

                Global.ModuloAttuale = "MainModel";
                Global.RoutineAttuale = "MostraCoppe";
                await Global.AttendiInizizializzazione();
                if (await Global.InternetIsAvailable())
                {
                    App.StagioneModel.SquadraDaVisualizzare = Global.SquadraPreferita;
                    App.StagioneModel.SerieSelezionata = App.ImpostaSerie(arg);
                    Global.PaginaAttuale = Global.PagineAppEnum.Stagione;
                    ChangeDetail(App.StagionePage);
                    switch (arg)
                    {
                        case "championsleague": App.StagioneModel.Inizializza(StagioneModel.TipoStagioneEnum.ChampionsLeague); break;
                        case "europeleague": App.StagioneModel.Inizializza(StagioneModel.TipoStagioneEnum.EuropeLeague); break;
                        default: App.StagioneModel.Inizializza(StagioneModel.TipoStagioneEnum.WorldCup); break;
                    }
                    App.StagioneModel.AggiornaDatiCommand.Execute("prossimepartite");
                }
                else { StatusBarText = Resx.AppResources.internetnonrilevato; }
            }
        }
        #endregion

        #region Impostazioni
        public RelayCommand<string> ImpostazioniCommand { get; private set; }

        /// <summary>
        /// Opens settings. It returns while settings are already current, and without a connection
        /// it sets only the status bar message.
        /// </summary>
        public async void Impostazioni(string arg)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.Impostazioni) { return; }
            App.ConsentiNavigationBack = false;
            
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "Impostazioni";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                Global.PaginaAttuale = Global.PagineAppEnum.Impostazioni;
                ChangeDetail(App.ImpostazioniPage);
                App.ImpostazioniModel.VisualizzaImpostazioniCommand.Execute("");
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region ImpostaUser
        /// <summary>
        /// True only for user names that start with "guest_" ignoring case, for example "Guest_42";
        /// a null name gives false.
        /// </summary>
        public bool ImpostaUserIsVisible
        {
            get 
            {
                if (ElneRen.Entities.Impostazioni.UserName != null && ElneRen.Entities.Impostazioni.UserName.ToLower().StartsWith("guest_"))
                { return true; } else { return false; }
            }
        }

        public RelayCommand<string> ImpostaUserCommand { get; private set; }

        /// <summary>
        /// Opens settings on the user section. It shares the Impostazioni page value, so it does
        /// nothing while settings are already open.
        /// </summary>
        public async void ImpostaUser(string arg)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.Impostazioni) { return; }
            App.ConsentiNavigationBack = false;
            
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "ImpostazioniUser";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                Global.PaginaAttuale = Global.PagineAppEnum.Impostazioni;
                App.ImpostazioniModel.VisualizzaImpostazioniCommand.Execute("");
                App.ImpostazioniModel.VisualizzaImpostazioniUtenteCommand.Execute("");
                ChangeDetail(App.ImpostazioniPage);
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region AltreSquadre
        public RelayCommand<string> AltreSquadreCommand { get; private set; }

        /// <summary>
        /// Opens the list of other teams and loads it.
        /// </summary>
        public async void AltreSquadre(string arg)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.AltreSquadre) { return; }
            App.ConsentiNavigationBack = false;
            
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "AltreSquadre";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                Global.PaginaAttuale = Global.PagineAppEnum.AltreSquadre;
                ChangeDetail(App.ListOfTeamPage);
                App.ListOfTeamModel.ElencoSquadreCommand.Execute("");
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }

        private IList<SquadraEnt> _altreSquadreList;
        /// <summary>
        /// Built lazily from Global.SquadreList: teams in the favourite series that are not
        /// multi-team entries. It is rebuilt while empty, and once it holds teams the cached list
        /// is returned as is, even after Global.SeriePreferita changes.
        /// </summary>
        public IList<SquadraEnt> AltreSquadreList
        {
            get
            {
                if (_altreSquadreList == null || _altreSquadreList.Count == 0) 
                {
                    if (Global.SquadreList != null )
                    {
                        _altreSquadreList = Global.SquadreList.Values.Where(s => s.Serie == Global.SeriePreferita.Key && s.MultiTeam == false).ToList();
                    }
                    else
                    { _altreSquadreList = new List<SquadraEnt>(); }
                }
                return _altreSquadreList;
            }
        }

        private bool _altreSquadreMenuIsVisible;
        public bool AltreSquadreMenuIsVisible
        {
            get { return _altreSquadreMenuIsVisible; }
            set
            {
                _altreSquadreMenuIsVisible = value;
                RaisePropertyChanged("AltreSquadreMenuIsVisible");
            }
        }

        #endregion

        #region SitoUfficiale
        public RelayCommand<string> SitoUfficialeCommand { get; private set; }

        /// <summary>
        /// Official site, without waiting for initialisation. When the option allows the internal
        /// page, it is shown in the app. Otherwise the favourite team's HomePageUrl, which must be
        /// absolute, opens outside the app.
        /// </summary>
        public async void SitoUfficiale(string arg)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.SitoUfficiale) { return; }
            App.ConsentiNavigationBack = false;
            
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "SitoUfficiale";
            if (await Global.InternetIsAvailable())
            {
                if (Global.OtherOptionsEnt.PaginaEsternoPerSitoUfficiale == false)
                {
                    Global.PaginaAttuale = Global.PagineAppEnum.SitoUfficiale;
                    ChangeDetail(App.SitoUfficialePage);
                    App.SitoUfficialeModel.VisualizzaSitoUfficialeCommand.Execute("");
                }
                else
                { Device.OpenUri(new Uri(Global.SquadraPreferita.HomePageUrl, UriKind.Absolute)); }
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region About
        public RelayCommand<string> AboutCommand { get; private set; }

        /// <summary>
        /// About needs no connection check; it waits only for initialisation.
        /// </summary>
        public async void About(string arg)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.About) { return; }
            
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "About";
            await Global.AttendiInizizializzazione();
            Global.PaginaAttuale = Global.PagineAppEnum.About;
            App.AboutModel.VisualizzaAboutCommand.Execute("");
            ChangeDetail(App.AboutPage);
        }
        #endregion

        #region CloseApp
        public RelayCommand<string> CloseAppCommand { get; private set; }
        /// <summary>
        /// Closes the app only after the user confirms.
        /// </summary>
        public async void CloseApp(string arg)
        {
            this.IsMasterVisible = false;
            bool risultato = await View.DisplayAlert(Resx.AppResources.appname.Replace("<team>",App.SquadraApp), Resx.AppResources.confermauscitaapp, Resx.AppResources.si, "No");
            if (risultato)
            {
                await App.CreateService.AndroidServices().CloseApp();
            }
        }
        #endregion

        #region InitialPage
        public RelayCommand<string> InitialPageCommand { get; private set; }

        /// <summary>
        /// Back to the initial page: PaginaAttuale becomes Unknown, so any menu command navigates
        /// again, and the page is pushed unless the last change was already an initial-page change.
        /// </summary>
        public async void InitialPage(string arg)
        {
            App.PaginaCambiata = false;
            Global.PaginaAttuale = Global.PagineAppEnum.Unknown;
            if (_isInitialPage == false)
            { ChangeDetail(App.InitialPage, true); }
        }
        #endregion

        #region ProfiloUser
        public RelayCommand<ProfiloEnt> ProfiloUserCommand { get; private set; }

        /// <summary>
        /// A null profile means the current user's own profile, built from the local settings, with
        /// back navigation off. A given profile is someone else's and allows going back.
        /// </summary>
        public async void ProfiloUser(ProfiloEnt profiloEnt)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.ProfiloUser) { return; }
            App.ConsentiNavigationBack = profiloEnt != null;
            
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "ProfiloUser";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                Global.PaginaAttuale = Global.PagineAppEnum.ProfiloUser;
                
                App.ProfileModel.Inizializza(ElneRen.Entities.Impostazioni.InstallationId);
                if (profiloEnt == null)
                {
                    profiloEnt = new ProfiloEnt();
                    profiloEnt.InstallationId = ElneRen.Entities.Impostazioni.InstallationId;
                    profiloEnt.UserName = ElneRen.Entities.Impostazioni.UserName;
                    profiloEnt.DeviceId = ElneRen.Entities.Impostazioni.DeviceId;
                    profiloEnt.Avatar = ElneRen.Entities.Impostazioni.AvatarLink;
                }
                App.ProfileModel.VisualizzaProfiloCommand.Execute(profiloEnt);
                ChangeDetail(App.ProfiloUserPage);
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region Sondaggi
        public RelayCommand<string> SondaggiCommand { get; private set; }

        /// <summary>
        /// Polls for the favourite team; arg may be a poll id.
        /// </summary>
        public async void Sondaggi(string arg)
        {
            App.ConsentiNavigationBack = false;
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            await Sondaggi_Task(arg);
        }

        /// <summary>
        /// Shows the poll list, and with a non-empty arg then opens that poll for participation. It
        /// returns while polls are already current.
        /// </summary>
        private async Task Sondaggi_Task(string arg)
        {
            App.PaginaCambiata = true;
            this.IsMasterVisible = false;
            if (Global.PaginaAttuale == Global.PagineAppEnum.Sondaggi) { return; }
            App.ConsentiNavigationBack = false;
            
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "Sondaggi";
            await Global.AttendiInizizializzazione();
            if (await Global.InternetIsAvailable())
            {
                Global.PaginaAttuale = Global.PagineAppEnum.Sondaggi;
                App.SondaggiModel.Inizializza();
                await ChangeDetail(App.SondaggiPage);
                await App.SondaggiModel.VisualizzaSondaggiCommand.Execute("");
                if (arg != null && arg != "")
                {
                    await App.SondaggiModel.ParticipaSondaggio(arg);
                }
            }
            else { StatusBarText = Resx.AppResources.internetnonrilevato; }
        }
        #endregion

        #region ChangeDetail
        /// <summary>
        /// Standard page change: refreshes the bound FunzioneAttuale and delegates with
        /// isInitialPage false.
        /// </summary>
        public async Task ChangeDetail(Page page)
        {
            RaisePropertyChanged("FunzioneAttuale");
            await ChangeDetail(page, false);
        }

        /// <summary>
        /// Starts with a delay, so callers that do not await it have already updated
        /// Global.PaginaAttuale when it is read below. There are three routes. In home-page mode,
        /// when the current page is not the home page, the page is pushed on the home page's stack.
        /// When back navigation is allowed, it is pushed on the Detail stack with
        /// ForzaNavigationBack set. Otherwise it goes on the Detail stack as a plain push.
        /// </summary>
        public async Task ChangeDetail(Page page, bool isInitialPage)
        {
            await Task.Delay(delayMillisecond);
            App.ForzaNavigationBack = false; 
            this._isInitialPage = isInitialPage;
            if (Global.OtherOptionsEnt.HomePage && ElneRen.Entities.Impostazioni.VisualizzaNotizieAvvio == false
                && Global.PaginaAttuale != Global.PagineAppEnum.HomePage)
            { await App.HomePageModel.View.Navigation.PushAsync(page); }
            else if (App.ConsentiNavigationBack)
            {
                App.ForzaNavigationBack = true; await ((Xamarin.Forms.FlyoutPage)View).Detail.Navigation.PushAsync(page);
            }
            else
            {
                Page detail = ((Xamarin.Forms.FlyoutPage)View).Detail;
                // A null page pushes nothing. If the push throws, it is tried once more, and a
                // second exception propagates to the caller.
                if (page != null)
                { 
                    try { await ((Xamarin.Forms.FlyoutPage)View).Detail.Navigation.PushAsync(page); }
                    catch (Exception ex)
                    {
                        ex.Message.ToString();
                        await ((Xamarin.Forms.FlyoutPage)View).Detail.Navigation.PushAsync(page);
                    }
                }
            }
        }
        #endregion

        #region AggiungiUtilizzoApp
        /// <summary>
        /// Appends a usage record. The list is loaded from local storage on first use, when it is
        /// null or empty, and then saved back whole after each addition.
        /// </summary>
        public async void AggiungiUtilizzoApp(string funzione, string sottoFunzione, string note)
        {
            ICloudService parseService = App.CreateService.CloudService();
            if (Global.UtilizzoAppList == null || Global.UtilizzoAppList.Count == 0)
            {
                Global.UtilizzoAppList = await parseService.LeggiDatiDaLocale<UtilizzoAppList>("utilizzoapp", Global.UtilizzoAppList);
            }

            UtilizzoAppEnt utilizzoApp = new UtilizzoAppEnt() { DT = DateTime.Now, Fun = funzione, SF = sottoFunzione, Note = note };
            Global.UtilizzoAppList.Add(utilizzoApp);
            parseService.SalvaDatiInLocale<UtilizzoAppList>("utilizzoapp", Global.UtilizzoAppList);
        }
        #endregion

        /// <summary>
        /// False when no favourite team is set.
        /// </summary>
        public bool PostAbilitati
        {
            get { return Global.SquadraPreferita != null && Global.SquadraPreferita.PostAbilitati == true; }
        }



        private bool _isMasterVisible;
        /// <summary>
        /// Every change re-raises the menu-related properties, so the flyout re-reads them each
        /// time it opens or closes. Closing also collapses the season, calendar and cups submenus,
        /// which each navigation task relies on by setting this to false.
        /// </summary>
        public bool IsMasterVisible
        {
            get { return _isMasterVisible; }
            set
            {
                _isMasterVisible = value;
                RaisePropertyChanged("IsMasterVisible");
                RaisePropertyChanged("LiveMatchIsVisible");
                RaisePropertyChanged("CoppeIsVisible");
                RaisePropertyChanged("ChampionsLeagueIsVisible");
                RaisePropertyChanged("EuropeLeagueIsVisible");
                RaisePropertyChanged("WorldCupIsVisible");
                RaisePropertyChanged("VideoMatchIsEnabled");
                RaisePropertyChanged("SondaggiIsEnabled");
                RaisePropertyChanged("NewsIsVisible");
                RaisePropertyChanged("NewsIsNotVisible");
                RaisePropertyChanged("CalendarioIsEnabled");
                RaisePropertyChanged("HomePageMenuIsVisible");
                RaisePropertyChanged("NotizieTwitterIsEnabled");
                RaisePropertyChanged("SquadraPreferita");
                RaisePropertyChanged("SquadraPreferitaEnabled");
                RaisePropertyChanged("SquadraPreferitaDisabled");
                RaisePropertyChanged("IsMultiTeam");
                RaisePropertyChanged("PostAbilitati");
                if (_isMasterVisible == false) 
                { 
                    StagioneMenuIsVisible = false; 
                    CalendarioMenuIsVisible = false; 
                    CoppeMenuIsVisible = false; 
                }
            }
        }

        #region UserName Save & Change
        public string UserName
        {
            get { return ElneRen.Entities.Impostazioni.UserName; }
        }

        private ImageSource _avatar;
        /// <summary>
        /// Falls back to the bundled "avatar.png" when no avatar link is saved; the string converts
        /// implicitly to an ImageSource.
        /// </summary>
        public ImageSource Avatar
        {
            get
            {
                if (ElneRen.Entities.Impostazioni.AvatarLink == null)
                { return "avatar.png"; }
                else
                { return ElneRen.Entities.Impostazioni.AvatarLink; }
            }
        }

        /// <summary>
        /// Re-raises the header properties after a login or profile change, including
        /// ImpostaUserIsVisible, since the guest state may have changed.
        /// </summary>
        public void AggiornaAvatar()
        {
            RaisePropertyChanged("UserName");
            RaisePropertyChanged("Avatar");
            RaisePropertyChanged("ImpostaUserIsVisible");
        }
        #endregion
    }
}
