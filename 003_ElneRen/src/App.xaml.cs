/*
 * Acts as the application object: it holds app-wide static settings, lazily built view models and
 * page accessors, and drives startup, sleep and resume. On start or resume it reads local
 * settings, picks the first detail page, normalizes the installed version number and, when online,
 * runs ImpostazioniIniziali. That method loads series, teams and sounds through cloud services
 * into Global, then derives the favourite team and series from those lists. A repeating timer
 * started afterwards watches connectivity and retries initialization while no favourite team is
 * set; InizializzazioneAmbiente keeps the timer from starting a second run. CreateService must be
 * assigned through SetCreateService before OnStart, which calls it directly.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using ElneRen.Services;
using ElneRen.Entities;
using ElneRen.Common;
using Xamarin.Forms;
using ElneRen.ViewModel;
using ElneRen.Views;
using System.Collections.Generic;
using System.Xml.Serialization;
using ElneRen.Resx;
using System.Timers;
using System.Globalization;
using Plugin.Settings;

namespace ElneRen
{
	public sealed partial class App : Application
	{

		/// <summary>
		/// Selects the ad provider; TipoBanner starts as AdMob and no code shown here assigns it.
		/// </summary>
		public enum TipoBannerEnum { AdMob, HMS }

        #region Proprietà Globali Applicazione
        /// <summary>
        /// Fixed team name; AggiornaSquadraSelezionata copies it into SquadraPreferita when
        /// MultiTeam is false, and uses it as the settings default when MultiTeam is true.
        /// </summary>
        public static string SquadraApp = "Sassuolo";
        public const string SquadraAppConArticolo = "del Sassuolo";
		public const string FonteDefault_Url = "http://www.gazzetta.it/rss/Squadre/";
        public const string FonteDefault = "News Gazzetta";
        /// <summary>
        /// Overwritten by AggiornaSquadraSelezionata on each initialization, so this initializer
        /// only matters until the first load completes.
        /// </summary>
        public static string SquadraPreferita = "Sassuolo";
        /// <summary>
        /// Replaced with the favourite team's XmlSoccerTeamID at the end of
        /// AggiornaSquadraSelezionata.
        /// </summary>
        public static string SquadraId = "115";
        public static string Paese = "italy";
        public const string Channel = "team-115";
        public const string AuthAppName = "Passion for Sassuolo";
		public static string PolicyUrl = "http://privacy.example/privacy?dev=Sample%20Developer&app=Sassuolo%20Passion&mail=MAIL_PLACEHOLDER&lng=En";
        public static string StoreName = "https://play.google.com/store/apps/details?id=com.example.passionesassuolo";
        public static string SilhouetteColor = "red";
        public static string FullVersion_Name = "";
        public static bool MultiTeam = false;
		public static bool MultiLeagues = false;
        public static string ParseAppId_My = "";
        public static string ParseNetKey_My = "";
        public static string App42Key_My = "";
        public static string App42Secret_My = "";
		public const string AndroidClientId = "YOUR_ANDROID_CLIENT_ID.apps.googleusercontent.com";
        public const string AndroidSchemaInterceptor = "com.googleusercontent.apps.YOUR_ANDROID_CLIENT_ID";
        public const string AndroidRedirectUrl = "com.googleusercontent.apps.YOUR_ANDROID_CLIENT_ID:/oauth2redirect";
        public static string MainDbName = "PassioneSassuolo";
        public static string AdMobSpace = "YOUR_ADMOB_AD_UNIT_ID";
        public static string OneSignalKey_AppId = "YOUR_ONESIGNAL_APP_ID";
        public static string OneSignalKey_ApiKey = "YOUR_ONESIGNAL_API_KEY";
        public static string AndroidCloudProject = "YOUR_SENDER_ID";
        public static string GCMToken = "YOUR_SENDER_ID";
        public static System.Drawing.Color FirstBackContentColor = System.Drawing.Color.FromArgb(255, 255, 255);
        public static System.Drawing.Color SecondBackContentColor = System.Drawing.Color.FromArgb(0, 186, 33);

		//Versione app installata
		public static int CurrentAppVersion = 400356;
        //ultima versione
        public static bool UltimaVersioneApp = true;
        /// <summary>
        /// Static flag that any code may read; nothing shown here changes it from true.
        /// </summary>
        public static bool IsPlayServiceAvailable = true;

		#region Visualizzazione banner
        public static bool IsHuaweyDevice = false;
		public static bool IsHuaweyStore = false;
		public static TipoBannerEnum TipoBanner = TipoBannerEnum.AdMob;
		
		/// <summary>
		/// Combines the per-user rule with a stored flag: users for whom Global.IsNoBannerUser()
		/// holds always get false, so assigning true has no visible effect for them.
		/// </summary>
		public static bool ShowBanner
        {
            get
            {
                if (Global.IsNoBannerUser()) { return false; }
				return showBanner;
			}
			set
			{
				showBanner = value;
			}
		}

		/// <summary>
		/// Initial banner visibility depends on the culture at type initialization: "it-IT" gives
		/// true, "en-US" gives false.
		/// </summary>
		private static bool showBanner = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "it";

		public static bool HideBannerForToday = false;
		public static bool HideFakeBanner = false;
		#endregion

		//app multiple debug + release
		public static int MinAppVersion = 1;
        public static int MinAppVersion2 = 1;

        //true visualizza popup avviso nuovi sondaggi
        public static bool AvvisoSondaggi = false;
        //true elimina installation
        public static bool RemoveParseInstallation = true;

        /// <summary>
        /// Collapses every non-Italian culture to "en", so "de-DE" and "fr-FR" both give "en" and
        /// "it-IT" gives "it".
        /// </summary>
        public static string TwoLetterLanguage = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "it" ? "it" : "en";
        /// <summary>
        /// Currency decimal separator of the culture at type initialization, for example "," under
        /// an Italian culture and "." under "en-US".
        /// </summary>
        public static string SeparatatoreDigitale = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
		/// <summary>
		/// The field keeps the TimeZoneInfo instance read when the type was initialized.
		/// </summary>
		public static TimeZoneInfo TimeZone = TimeZoneInfo.Local;

		//variabile per ricordare se sto inizializzando l'applicazione
		public static bool InizializzazioneAmbiente = false;
        //user per attivare le funzionalità android hall test
        public static string UserForLiveTesting = "livetestingok";

		//Dati di debug
		public static bool IsLiveTest = false;

		//variabile per evitare di connettersi alla wifi in caso di problemi di rete
		public static bool IsDebug = false;

        public static bool InSubmission = false;
        public static string SubmissionVersion = "0";
        public static bool ShowPhotoPlayer = true;
        public static int SubmissionMinExecution = 0;
        public static string InSubmissionTag = "";
        public static bool SondaggiAbilitati = false;

        /// <summary>
        /// Static sample document in the match-feed XML shape, holding two Match elements with
        /// goals, lineups, substitutions and formations.
        /// </summary>
        public static string TestSeasonMatch = "<?xml version='1.0' encoding='utf-8'?><XMLSOCCER.COM><Match><Id>78590</Id><FixtureMatch_Id>340431</FixtureMatch_Id><Date>2015-11-30T18:30:00+01:00</Date><League>Serie A</League><Round>30</Round><Spectators/><Hometeam>Juventus</Hometeam><HomeTeam_Id>87</HomeTeam_Id><Awayteam>Genoa</Awayteam><AwayTeam_Id>75</AwayTeam_Id><Time>Finished</Time><HomeGoals>4</HomeGoals><AwayGoals>1</AwayGoals><HomeGoalDetails>16': Giacomo Bonavventura; 38': penalty Mbaye Niang; 49': Mbaye Niang; 79': Luiz Adriano;</HomeGoalDetails><AwayGoalDetails>87': penalty Eder</AwayGoalDetails><HomeLineupGoalkeeper> Christian Puggioni</HomeLineupGoalkeeper><AwayLineupGoalkeeper> Christian Abbiati</AwayLineupGoalkeeper><HomeLineupDefense> Francesco Acerbi; Dario Dainelli; Marco Andreolli; Nicholas Sebastian Frey; Boukari Dramé;</HomeLineupDefense><AwayLineupDefense> Ignazio Abate; Phillippe Mexes; Daniele Bonera; Kevin Constant;</AwayLineupDefense><HomeLineupMidfield> Isaac Cofie; Luca Rigoni; Roberto Guana;</HomeLineupMidfield><AwayLineupMidfield> Sulley Ali Muntari; Riccardo Montolivo; Mathieu Flamini;</AwayLineupMidfield><HomeLineupForward> Cyril Théréau; Alberto Paloschi;</HomeLineupForward><AwayLineupForward> Mbaye Niang; Mario Balotelli; Stephan El Shaarawy;</AwayLineupForward><HomeSubDetails></HomeSubDetails><AwaySubDetails>72': in Cerci; 72': out Zapata</AwaySubDetails><HomeTeamFormation>5-3-2</HomeTeamFormation><AwayTeamFormation>4-3-3</AwayTeamFormation><Location>Stadio Marc'Antonio Bentegodi</Location><Stadium>Stadio Marc'Antonio Bentegodi</Stadium><HomeTeamYellowCardDetails/><AwayTeamYellowCardDetails/><HomeTeamRedCardDetails/><AwayTeamRedCardDetails/></Match><Match><Id>78591</Id><Date>2013-03-30T18:30:00+01:00</Date><League>Serie A</League><Round>30</Round><Spectators/><Hometeam>Palermo</Hometeam><HomeTeam_Id>71</HomeTeam_Id><Awayteam>Cesena</Awayteam><AwayTeam_Id>25</AwayTeam_Id><Time>5</Time><HomeGoals>1</HomeGoals><AwayGoals>2</AwayGoals><HomeGoalDetails/><AwayGoalDetails/><HomeLineupGoalkeeper> Christian Puggioni</HomeLineupGoalkeeper><AwayLineupGoalkeeper> Christian Abbiati</AwayLineupGoalkeeper><HomeLineupDefense> Francesco Acerbi; Dario Dainelli; Marco Andreolli; Nicholas Sebastian Frey; Boukari Dramé;</HomeLineupDefense><AwayLineupDefense> Ignazio Abate; Phillippe Mexes; Daniele Bonera; Kevin Constant;</AwayLineupDefense><HomeLineupMidfield> Isaac Cofie; Luca Rigoni; Roberto Guana;</HomeLineupMidfield><AwayLineupMidfield> Sulley Ali Muntari; Riccardo Montolivo; Mathieu Flamini;</AwayLineupMidfield><HomeLineupForward> Cyril Théréau; Alberto Paloschi;</HomeLineupForward><AwayLineupForward> Mbaye Niang; Mario Balotelli; Stephan El Shaarawy;</AwayLineupForward><HomeSubDetails/><AwaySubDetails/><HomeTeamFormation>5-3-2</HomeTeamFormation><AwayTeamFormation>4-3-3</AwayTeamFormation><Location>Stadio Marc'Antonio Bentegodi</Location><Stadium>Stadio Marc'Antonio Bentegodi</Stadium><HomeTeamYellowCardDetails/><AwayTeamYellowCardDetails/><HomeTeamRedCardDetails/><AwayTeamRedCardDetails/></Match></XMLSOCCER.COM>";

        //funzione per andare in popup html da post
        public static bool PaginaCambiata = false;
        public static bool ForzaNavigationBack = false;
        /// <summary>
        /// Auto-property with no initializer, so it starts false until some caller sets it.
        /// </summary>
        public static bool ConsentiNavigationBack { get; set; }
        //contenitore pregenerato nel master page
        public static ContentPage ActualPage = null;
		public static AdMonetizeEnt HomeAd = null;
		#endregion


		#region Huawey Push Notification
			 static int OnStartIndex = 0;
			 static int OnResumeIndex = 0;

            public static string HMSToken1 = "";
            public static string HMSToken2 = "";
            public static bool ResumeFromBanner;
            public static bool ResumeFromInterstitial;
        #endregion Huawey Push Notification

        #region Proprietà di servizi
        public static InfoDeviceEnt InfoDeviceEnt;
        public static FunzioniApp funzionalitaApp;
        public static DbApps dbApps;
        public static FunzioneApp funzSettings;
        public static IMediaService MediaService;
        public static ParseServices ParseServiceApp42;
        public static ParseServices ParseServiceParse;
        /// <summary>
        /// Factory for the cloud, timer, vibrator and platform services used by OnStart, OnSleep,
        /// OnResume and initialization; it stays null until SetCreateService runs.
        /// </summary>
        public static ICreateServices CreateService;
        public static IAlarmServices AlarmService;
		public static INavigation MyNavigation;
        public static IMonetizeService RevMobService;
        public static IMonetizeService AdMobIntService;
        public static IMonetizeService AdMobRewardService;
        public static MasterDetailPage mp;
		/// <summary>
		/// Created on the first OnStart or OnResume and reused afterwards; OnSleep stops it without
		/// discarding it.
		/// </summary>
		private static ITimerService startTimer;

        #endregion

        #region Proprietà Pagine
        /// <summary>
        /// With both flags true, as initialized, every page getter below builds a new page on each
        /// read, and the backing field only keeps the most recent instance.
        /// </summary>
        private static bool creaSempreNuovaPagina = true;
        private static bool creaSempreNuovaPaginaPerDettaglio = true;
        public static string initialParameter;

        public static ElneRen.ViewModel.ModelBase actualModel;
        /// <summary>
        /// Re-entry guard for startTimer_Tick; it is true only while a tick's body is running.
        /// </summary>
        private bool startTimerRun;

        #region ModelBase
        private ModelBase activeModel;
        private static MainModel _mainModel;
        private static HomePageModel _homePageModel;
        private static WelcomePageModel _welcomePageModel;
        private static CalendarioModel _calendarioModel;
        private static StagioneModel _stagioneModel;
        private static HistoricalModel _historicalModel;
        private static NotizieModel _notizieModel;
        private static InfoNotiziaModel _infoNotiziaModel;
        private static NotizieTwitterModel _notizieTwitterModel;
        private static SceltaNotizieModel _sceltaNotizieModel;
        private static RosaSquadraModel _rosaSquadraModel;
        private static LiveScoreModel _liveScoreModel;
        private static LiveScoreDetailModel _liveScoreDetailModel;
        private static LiveScoreListModel _liveScoreListModel;
        private static DettaglioPartitaModel _dettaglioPartitaModel;
        private static ImpostazioniModel _impostazioniModel;
        private static SitoUfficialeModel _sitoUfficialeModel;
        private static PostViewModel _postViewModel;
        private static CommentiViewModel _ommentiViewModel;
        private static AboutModel _aboutModel;
        private static DettaglioVideoModel _dettaglioVideoModel;
        private static StoricoVideoModel _storicoVideoModel;
        private static DettaglioSquadraModel _dettaglioSquadraModel;
        private static ListOfTeamModel _listOfTeamModel;
        private static SquadraPreferitaModel _squadraPreferitaModel;
        private static ProfileModel _profileModel;
        private static IntroPageModel _introPageModel;
        private static FlyoutModel _flyoutModel;
        private static SondaggiModel _sondaggiModel;
        private static NotificheModel _notificheModel;
        private static DettaglioSondaggioModel _dettaglioSondaggiModel;

		/// <summary>
		/// Nulls the cached page fields so the next getter call builds fresh pages; historicalPage,
		/// liveScoreListPage, squadraPreferitaPage and homePage are not cleared here, and
		/// StartMasterPage clears homePage through its setter.
		/// </summary>
		public static void ResetPagine()
		{
			calendarioPage = null;
			calendarioAltreSquadrePage = null;
			stagionePage = null;
			notiziePage = null;
			notizieAltreSquadrePage = null;
			rosaSquadraPage = null;
			rosaAltreSquadrePage = null;
			aboutPage = null;
			impostazioniPage = null;
			sitoUfficialePage = null;
			liveScorePage = null;
			liveScoreDetailPage = null;
			postListPage = null;
			storicoVideoPage = null;
			listOfTeamPage = null;
			profiloUserPage = null;
			sondaggiPage = null;
			initialPage = null;
			welcomePage = null;
			commentiPage = null;
			dettaglioSondaggioPage = null;
			dettaglioNotiziaPage = null;
			infoNotiziaPage = null;
			dettaglioVideoPage = null;
			dettaglioPostPage = null;
		}

		/// <summary>
		/// Lazy singleton: the model is created on first read and then reused. Every model property
		/// in this region works the same way, and ResetPagine does not touch these fields, so model
		/// state survives when pages are recreated.
		/// </summary>
		public static ElneRen.ViewModel.MainModel MainModel
		{
			get
			{
				if (_mainModel == null)
				{
					_mainModel = new ElneRen.ViewModel.MainModel();
				}
				return _mainModel;
			}
		}

		public static ElneRen.ViewModel.HomePageModel HomePageModel
		{
			get
			{
				if (_homePageModel == null)
				{
					_homePageModel = new ElneRen.ViewModel.HomePageModel();
				}
				return _homePageModel;
			}
		}

		public static ElneRen.ViewModel.WelcomePageModel WelcomePageModel
		{
			get
			{
				if (_welcomePageModel == null)
				{
					_welcomePageModel = new ElneRen.ViewModel.WelcomePageModel();
				}
				return _welcomePageModel;
			}
		}

		public static ElneRen.ViewModel.CalendarioModel CalendarioModel
		{
			get
			{
				if (_calendarioModel == null)
				{
					_calendarioModel = new ElneRen.ViewModel.CalendarioModel();
				}
				return _calendarioModel;
			}
		}

		public static ElneRen.ViewModel.StagioneModel StagioneModel
		{
			get
			{
				if (_stagioneModel == null)
				{
					_stagioneModel = new ElneRen.ViewModel.StagioneModel();
				}
				return _stagioneModel;
			}
		}

		public static ElneRen.ViewModel.HistoricalModel HistoricalModel
		{
			get
			{
				if (_historicalModel == null)
				{
					_historicalModel = new ElneRen.ViewModel.HistoricalModel();
				}
				return _historicalModel;
			}
		}

		public static ElneRen.ViewModel.NotizieModel NotizieModel
		{
			get
			{
				if (_notizieModel == null)
				{
					_notizieModel = new ElneRen.ViewModel.NotizieModel();
				}
				return _notizieModel;
			}
		}

		public static ElneRen.ViewModel.InfoNotiziaModel InfoNotiziaModel
		{
			get
			{
				if (_infoNotiziaModel == null)
				{
					_infoNotiziaModel = new ElneRen.ViewModel.InfoNotiziaModel();
				}
				return _infoNotiziaModel;
			}
		}

		public static ElneRen.ViewModel.NotizieTwitterModel NotizieTwitterModel
		{
			get
			{
				if (_notizieTwitterModel == null)
				{
					_notizieTwitterModel = new ElneRen.ViewModel.NotizieTwitterModel();
				}
				return _notizieTwitterModel;
			}
		}

		public static ElneRen.ViewModel.SceltaNotizieModel SceltaNotizieModel
		{
			get
			{
				if (_sceltaNotizieModel == null)
				{
					_sceltaNotizieModel = new ElneRen.ViewModel.SceltaNotizieModel();
				}
				return _sceltaNotizieModel;
			}
		}

		public static ElneRen.ViewModel.RosaSquadraModel RosaSquadraModel
		{
			get
			{
				if (_rosaSquadraModel == null)
				{
					_rosaSquadraModel = new ElneRen.ViewModel.RosaSquadraModel();
				}
				return _rosaSquadraModel;
			}
		}

		public static ElneRen.ViewModel.LiveScoreModel LiveScoreModel
		{
			get
			{
				if (_liveScoreModel == null)
				{
					_liveScoreModel = new ElneRen.ViewModel.LiveScoreModel();
				}
				return _liveScoreModel;
			}
		}

		public static ElneRen.ViewModel.LiveScoreDetailModel LiveScoreDetailModel
		{
			get
			{
				if (_liveScoreDetailModel == null)
				{
					_liveScoreDetailModel = new ElneRen.ViewModel.LiveScoreDetailModel();
				}
				return _liveScoreDetailModel;
			}
		}

		public static ElneRen.ViewModel.LiveScoreListModel LiveScoreListModel
		{
			get
			{
				if (_liveScoreListModel == null)
				{
					_liveScoreListModel = new ElneRen.ViewModel.LiveScoreListModel();
				}
				return _liveScoreListModel;
			}
		}

		public static ElneRen.ViewModel.DettaglioPartitaModel DettaglioPartitaModel
		{
			get
			{
				if (_dettaglioPartitaModel == null)
				{
					_dettaglioPartitaModel = new ElneRen.ViewModel.DettaglioPartitaModel();
				}
				return _dettaglioPartitaModel;
			}
		}

		public static ElneRen.ViewModel.ImpostazioniModel ImpostazioniModel
		{
			get
			{
				if (_impostazioniModel == null)
				{
					_impostazioniModel = new ElneRen.ViewModel.ImpostazioniModel();
				}
				return _impostazioniModel;
			}
		}

		public static ElneRen.ViewModel.SitoUfficialeModel SitoUfficialeModel
		{
			get
			{
				if (_sitoUfficialeModel == null)
				{
					_sitoUfficialeModel = new ElneRen.ViewModel.SitoUfficialeModel();
				}
				return _sitoUfficialeModel;
			}
		}

		public static ElneRen.ViewModel.PostViewModel PostViewModel
		{
			get
			{
				if (_postViewModel == null)
				{
					_postViewModel = new ElneRen.ViewModel.PostViewModel();
				}
				return _postViewModel;
			}
		}

		/// <summary>
		/// Backed by _ommentiViewModel; the same lazy create-once pattern as the other models
		/// applies.
		/// </summary>
		public static ElneRen.ViewModel.CommentiViewModel CommentiViewModel
		{
			get
			{
				if (_ommentiViewModel == null)
				{
					_ommentiViewModel = new ElneRen.ViewModel.CommentiViewModel();
				}
				return _ommentiViewModel;
			}
		}

		public static ElneRen.ViewModel.AboutModel AboutModel
		{
			get
			{
				if (_aboutModel == null)
				{
					_aboutModel = new ElneRen.ViewModel.AboutModel();
				}
				return _aboutModel;
			}
		}

		public static ElneRen.ViewModel.DettaglioVideoModel DettaglioVideoModel
		{
			get
			{
				if (_dettaglioVideoModel == null)
				{
					_dettaglioVideoModel = new ElneRen.ViewModel.DettaglioVideoModel();
				}
				return _dettaglioVideoModel;
			}
		}

		public static ElneRen.ViewModel.StoricoVideoModel StoricoVideoModel
		{
			get
			{
				if (_storicoVideoModel == null)
				{
					_storicoVideoModel = new ElneRen.ViewModel.StoricoVideoModel();
				}
				return _storicoVideoModel;
			}
		}

		public static ElneRen.ViewModel.DettaglioSquadraModel DettaglioSquadraModel
		{
			get
			{
				if (_dettaglioSquadraModel == null)
				{
					_dettaglioSquadraModel = new ElneRen.ViewModel.DettaglioSquadraModel();
				}
				return _dettaglioSquadraModel;
			}
		}

		public static ElneRen.ViewModel.ListOfTeamModel ListOfTeamModel
		{
			get
			{
				if (_listOfTeamModel == null)
				{
					_listOfTeamModel = new ElneRen.ViewModel.ListOfTeamModel();
				}
				return _listOfTeamModel;
			}
		}

		public static ElneRen.ViewModel.SquadraPreferitaModel SquadraPreferitaModel
		{
			get
			{
				if (_squadraPreferitaModel == null)
				{
					_squadraPreferitaModel = new ElneRen.ViewModel.SquadraPreferitaModel();
				}
				return _squadraPreferitaModel;
			}
		}

		public static ElneRen.ViewModel.ProfileModel ProfileModel
		{
			get
			{
				if (_profileModel == null)
				{
					_profileModel = new ElneRen.ViewModel.ProfileModel();
				}
				return _profileModel;
			}
		}

		public static ElneRen.ViewModel.IntroPageModel IntroPageModel
		{
			get
			{
				if (_introPageModel == null)
				{
					_introPageModel = new ElneRen.ViewModel.IntroPageModel();
				}
				return _introPageModel;
			}
		}

		public static ElneRen.ViewModel.FlyoutModel FlyoutModel
		{
			get
			{
				if (_flyoutModel == null)
				{
					_flyoutModel = new ElneRen.ViewModel.FlyoutModel();
				}
				return _flyoutModel;
			}
		}

		public static ElneRen.ViewModel.SondaggiModel SondaggiModel
		{
			get
			{
				if (_sondaggiModel == null)
				{
					_sondaggiModel = new ElneRen.ViewModel.SondaggiModel();
				}
				return _sondaggiModel;
			}
		}

		public static ElneRen.ViewModel.NotificheModel NotificheModel
		{
			get
			{
				if (_notificheModel == null)
				{
					_notificheModel = new ElneRen.ViewModel.NotificheModel();
				}
				return _notificheModel;
			}
		}

		/// <summary>
		/// Property name and backing field differ in spelling from the DettaglioSondaggioModel type
		/// they hold; callers must use this exact name.
		/// </summary>
		public static ElneRen.ViewModel.DettaglioSondaggioModel DettaglioSondaggiModel
		{
			get
			{
				if (_dettaglioSondaggiModel == null)
				{
					_dettaglioSondaggiModel = new ElneRen.ViewModel.DettaglioSondaggioModel();
				}
				return _dettaglioSondaggiModel;
			}
		}

		#endregion

		#region Pagine + sottoModel
		#region Homepage
		private static Page homePage;
		/// <summary>
		/// Chooses between MainPage and MainPageNoScroll from
		/// Global.OtherOptionsEnt.HomePageConScroll at the moment of creation. OnStart loads that
		/// option from the "HomePageConScroll" setting, with true as the default.
		/// </summary>
		public static Page HomePage
		{
			get
			{
				if (homePage == null || creaSempreNuovaPagina)
				{
                    if (Global.OtherOptionsEnt.HomePageConScroll)
                    {
                        homePage = new MainPage();
                    }
                    else
                    {
                        homePage = new MainPageNoScroll();
                    }                    
				}
				return homePage;
			}
			// Setter used by StartMasterPage to drop the cached home page, so the next read
			// rebuilds it with the current scroll option.
			set { homePage = value; }
		}
		#endregion
		#region Calendario
		private static Page calendarioPage;
		public static Page CalendarioPage
		{
			get
			{
				if (calendarioPage == null || creaSempreNuovaPagina)
				{
					calendarioPage = new CalendarioPage();
				}
				return calendarioPage;
			}
		}
		#endregion

		#region Calendario Altre Squadre
		private static Page calendarioAltreSquadrePage;
		/// <summary>
		/// Builds the same CalendarioPage type as CalendarioPage; only the cached field differs, so
		/// the two can hold separate instances.
		/// </summary>
		public static Page CalendarioAltreSquadrePage
		{
			get
			{
				if (calendarioAltreSquadrePage == null || creaSempreNuovaPagina)
				{
					calendarioAltreSquadrePage = new CalendarioPage();
				}
				return calendarioAltreSquadrePage;
			}
		}
		#endregion

		#region Stagione
		private static Page stagionePage;
        public static Page StagionePage
        {
            get
            {
				if (stagionePage == null || creaSempreNuovaPagina)
                {
                    stagionePage = new StagionePage();
                }
				return stagionePage;
            }
        }
		#endregion

		#region NotiziePage
		private static Page notiziePage;
		public static Page NotiziePage
		{
			get
			{
				// Checks both flags, so this page is rebuilt when either creaSempreNuovaPagina or
				// creaSempreNuovaPaginaPerDettaglio is true.
				if (notiziePage == null || creaSempreNuovaPagina || creaSempreNuovaPaginaPerDettaglio)
				{
					notiziePage = new NotiziePage();
				}
				return notiziePage;
			}
		}
		#endregion

		#region Notizie Altre Squadre
		private static Page notizieAltreSquadrePage;
		public static Page NotizieAltreSquadrePage
		{
			get
			{
				if (notizieAltreSquadrePage == null || creaSempreNuovaPagina)
				{
					// Same NotiziePage type as NotiziePage, kept in its own field.
					notizieAltreSquadrePage = new NotiziePage();
				}
				return notizieAltreSquadrePage;
			}
		}
		#endregion

		#region Rosa Squadra
		private static Page rosaSquadraPage;
		public static Page RosaSquadraPage
		{
			get
			{
				if (rosaSquadraPage == null || creaSempreNuovaPagina)
				{
					rosaSquadraPage = new RosaSquadraPage();
				}
				return rosaSquadraPage;
			}
		}
		#endregion

		#region Rosa Squadra Altre Squadre
		private static Page rosaAltreSquadrePage;
		public static Page RosaAltreSquadrePage
		{
			get
			{
				if (rosaAltreSquadrePage == null || creaSempreNuovaPagina)
				{
					// Same RosaSquadraPage type as RosaSquadraPage, kept in its own field.
					rosaAltreSquadrePage = new RosaSquadraPage();
				}
				return rosaAltreSquadrePage;
			}
		}
		#endregion

		#region AboutPage
		private static Page aboutPage;
		public static Page AboutPage
		{
			get
			{
				if (aboutPage == null || creaSempreNuovaPagina)
				{
					aboutPage = new AboutPage();
				}
				return aboutPage;
			}
		}
		#endregion

		#region HistoricalPage
		private static Page historicalPage;
		public static Page HistoricalPage
		{
			get
			{
				if (historicalPage == null || creaSempreNuovaPagina)
				{
					historicalPage = new HistoricalPage();
				}
				return historicalPage;
			}
		}
		#endregion

		#region ImpostazioniPage
		private static Page impostazioniPage;
		public static Page ImpostazioniPage
		{
			get
			{
				if (impostazioniPage == null || creaSempreNuovaPagina)
				{
					impostazioniPage = new ImpostazioniPage();
				}
				return impostazioniPage;
			}
		}
		#endregion

		#region SitoUfficialePage
		private static Page sitoUfficialePage;
		public static Page SitoUfficialePage
		{
			get
			{
				if (sitoUfficialePage == null || creaSempreNuovaPagina)
				{
					sitoUfficialePage = new SitoUfficialePage();
				}
				return sitoUfficialePage;
			}
		}
		#endregion

		#region Live Score
		private static Page liveScorePage;
		public static Page LiveScorePage
		{
			get
			{
				// The live-score, match-list, post-list and post-detail pages depend only on
				// creaSempreNuovaPaginaPerDettaglio, not on creaSempreNuovaPagina.
				if (liveScorePage == null || creaSempreNuovaPaginaPerDettaglio)
				{
					liveScorePage = new LiveScorePage();
				}
				return liveScorePage;
			}
		}
		#endregion

		#region Dettaglio Partita
		private static Page liveScoreDetailPage;
		public static Page LiveScoreDetailPage
		{
			get
			{
				if (liveScoreDetailPage == null || creaSempreNuovaPaginaPerDettaglio)
				{
					liveScoreDetailPage = new LiveScoreDetailPage();
				}
				return liveScoreDetailPage;
			}
		}
		#endregion

		#region Lista Partite
		private static Page liveScoreListPage;
		public static Page LiveScoreListPage
		{
			get
			{
				if (liveScoreListPage == null || creaSempreNuovaPaginaPerDettaglio)
				{
					liveScoreListPage = new LiveScoreListPage();
				}
				return liveScoreListPage;
			}
		}
		#endregion

		#region Post Lista
		private static Page postListPage;
		public static Page PostListPage
		{
			get
			{
				if (postListPage == null || creaSempreNuovaPaginaPerDettaglio)
				{
					postListPage = new ListOfPostPage();
				}
				return postListPage;
			}
		}
		#endregion

		#region Storico Video
		private static Page storicoVideoPage;
		public static Page StoricoVideoPage
		{
			get
			{
				if (storicoVideoPage == null || creaSempreNuovaPagina)
				{
					storicoVideoPage = new StoricoVideoPage();
				}
				return storicoVideoPage;
			}
		}
		#endregion

		#region Elenco Squadre
		private static Page listOfTeamPage;
		public static Page ListOfTeamPage
		{
			get
			{
				if (listOfTeamPage == null || creaSempreNuovaPagina)
				{
					listOfTeamPage = new ListOfTeamPage();
				}
				return listOfTeamPage;
			}
		}
		#endregion

		#region Squadra Preferita
		private static Page squadraPreferitaPage;
		public static Page SquadraPreferitaPage
		{
			get
			{
				if (squadraPreferitaPage == null || creaSempreNuovaPagina)
				{
					squadraPreferitaPage = new SquadraPreferitaPage();
				}
				return squadraPreferitaPage;
			}
		}
		#endregion

		#region Profilo Utente
		private static Page profiloUserPage;
		public static Page ProfiloUserPage
		{
			get
			{
				if (profiloUserPage == null || creaSempreNuovaPagina)
				{
					profiloUserPage = new ProfilePage();
				}
				return profiloUserPage;
			}
		}
		#endregion

		#region Sondaggi
		private static Page sondaggiPage;
		public static Page SondaggiPage
		{
			get
			{
				if (sondaggiPage == null || creaSempreNuovaPagina)
				{
					sondaggiPage = new SondaggiPage();
				}
				return sondaggiPage;
			}
		}
		#endregion



		#region Initial
		private static Page initialPage;
		public static Page InitialPage
		{
			get
			{
				if (initialPage == null || creaSempreNuovaPagina)
				{
					initialPage = new InitialPage();
				}
				return initialPage;
			}
		}
		#endregion

		#region Welcome
		private static Page welcomePage;
		public static Page WelcomePage
		{
			get
			{
				if (welcomePage == null || creaSempreNuovaPagina)
				{
					welcomePage = new WelcomePage();
				}
				return welcomePage;
			}
		}
		#endregion

		#region Dettaglio Notizia
		private static Page dettaglioNotiziaPage;
		public static Page DettaglioNotiziaPage
		{
			get
			{
				if (dettaglioNotiziaPage == null || creaSempreNuovaPagina)
				{
					dettaglioNotiziaPage = new DettaglioNotiziaPage();
				}
				return dettaglioNotiziaPage;
			}
		}
		#endregion

		#region Info Notizia
		private static Page infoNotiziaPage;
		public static Page InfoNotiziaPage
		{
			get
			{
				if (infoNotiziaPage == null || creaSempreNuovaPagina)
				{
					infoNotiziaPage = new InfoNotiziaPage();
				}
				return infoNotiziaPage;
			}
		}
		#endregion

		#region Dettaglio Video
		private static Page dettaglioVideoPage;
		public static Page DettaglioVideoPage
		{
			get
			{
				if (dettaglioVideoPage == null || creaSempreNuovaPagina)
				{
					dettaglioVideoPage = new DettaglioVideoPage();
				}
				return dettaglioVideoPage;
			}
		}
		#endregion

		#region Dettaglio Post
		private static Page dettaglioPostPage;
		public static Page DettaglioPostPage
		{
			get
			{
				if (dettaglioPostPage == null || creaSempreNuovaPaginaPerDettaglio)
				{
					dettaglioPostPage = new DetailOfPostPage();
				}
				return dettaglioPostPage;
			}
		}
		#endregion

		#region Dettaglio Sondaggio
		private static Page dettaglioSondaggioPage;
		public static Page DettaglioSondaggioPage
		{
			get
			{
				if (dettaglioSondaggioPage == null || creaSempreNuovaPagina)
				{
					dettaglioSondaggioPage = new DettaglioSondaggioPage();
				}
				return dettaglioSondaggioPage;
			}
		}
		#endregion

        #region Commenti
        private static Page commentiPage;
        public static Page CommentiPage
        {
            get
            {
				if (commentiPage == null || creaSempreNuovaPagina)
				{
					commentiPage = new CommentiPage();
                }
				return commentiPage;
            }
        }
        #endregion
        #endregion
        #endregion

        #region App Sets/Gets
        /// <summary>
        /// Returns an empty string in every case; the favourite team itself lives in
        /// SquadraPreferita and Global.SquadraPreferita.
        /// </summary>
        public string SquadraPreferitaGet()
        {
            return "";
        }

        /// <summary>
        /// Matches case-insensitively, so "SerieA" and "seriea" both select the "seriea" entry; any
        /// other value leaves Global.SerieSelezionata unchanged.
        /// </summary>
        public void ImpostaSerieIniziale(string serie)
        {
            // A null serie throws here, because ToLower is called before the switch.
            switch (serie.ToLower())
            {
                case "seriea":
                    Global.SerieSelezionata = ImpostaSerie("seriea");
                    break;
                case "serieb":
                    Global.SerieSelezionata = ImpostaSerie("serieb");
                    break;
            }
        }

        /// <summary>
        /// Compares keys case-insensitively. When no key matches, FirstOrDefault yields the default
        /// KeyValuePair, so the result is the default value of SerieAbilitate rather than an
        /// exception.
        /// </summary>
        public static SerieAbilitate ImpostaSerie(string serieDaImpostare)
        {
            return Global.SerieList.Where(s => s.Key.ToLower() == serieDaImpostare.ToLower()).FirstOrDefault().Value;
        }

        /// <summary>
        /// Same lookup as ImpostaSerie but over Global.SquadreList; an unknown name yields the
        /// default value of SquadraEnt.
        /// </summary>
        public static SquadraEnt ImpostaSquadra(string squadraDaImpostare)
        {
            return Global.SquadreList.Where(s => s.Key.ToLower() == squadraDaImpostare.ToLower()).FirstOrDefault().Value;
        }

        /// <summary>
        /// These setters only store the given service in the matching static field; OnStart and the
        /// initialization methods read CreateService from it.
        /// </summary>
        public static void SetParseServicesParse(ParseServices parseService)
        {
            App.ParseServiceParse = parseService;
        }

        public static void SetParseServicesApp42(ParseServices parseService)
        {
            App.ParseServiceApp42 = parseService;
        }

        public static void SetAlarmServices(IAlarmServices alarmService)
        {
            App.AlarmService = alarmService;
        }

        public static void SetCreateService(ICreateServices createService)
        {
            App.CreateService = createService;
        }

        /// <summary>
        /// Matches on the series' Nome value instead of the dictionary key, again
        /// case-insensitively, with the same default result when nothing matches.
        /// </summary>
        public static SerieAbilitate ImpostaSerieDaNome(string serieDaImpostare)
        {
            return Global.SerieList.Where(s => s.Value.Nome.ToLower() == serieDaImpostare.ToLower()).FirstOrDefault().Value;
        }
        #endregion

        #region Indicators
		/// <summary>
		/// Sets IsBusy on the given page, which Xamarin.Forms uses to show the page's activity
		/// indicator; a null page throws.
		/// </summary>
		public static void VisualizzaIndicator(bool value, ContentPage page)
        {
            page.IsBusy = value;
        }
        #endregion

        #region Inizializzazione Applicazione
        /// <summary>
        /// InitializeComponent loads the XAML resources first; the locale is then set, and the
        /// resource culture comes from the platform ILocale service, so that service must be
        /// registered with DependencyService before the app object is built.
        /// </summary>
        public App()
        {
            InitializeComponent();
            L10n.SetLocale();
            AppResources.Culture = new CultureInfo(DependencyService.Get<ILocale>().GetCurrent());
            // Enables the experimental Shapes feature; Xamarin.Forms requires this flag before any
            // shape control is used.
            Xamarin.Forms.Device.SetFlags(new string[] { "Shapes_Experimental" });
        }

        /// <summary>
        /// Replaces the root page with a new MasterPage, then clears the home page and cached pages
        /// so later reads rebuild them under the new root. Any exception is swallowed, which leaves
        /// the previous MainPage in place if the constructor throws.
        /// </summary>
        public void StartMasterPage()
        {
            try
            {
                mp = new MasterPage();
                MainPage = mp;
                HomePage = null;
                ResetPagine();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns a new MasterPage on each call; the method contains no await, so the task is
        /// already complete when it returns.
        /// </summary>
        public static async Task<Page> GetMainPage()
        {
            return new MasterPage();
        }

        /// <summary>
        /// Cold-start sequence: reads the settings that pick the first page, shows that page,
        /// normalizes the version number, prepares the data helpers, initializes when online and
        /// finally starts the connectivity timer.
        /// </summary>
        protected override async void OnStart()
		{
			Global.AppIsRunning = true;

			Impostazioni.VisualizzaNotizieAvvio = CrossSettings.Current.GetValueOrDefault<bool>("VisualizzaNotizieAvvio", true);
			Global.OtherOptionsEnt.HomePageConScroll = CrossSettings.Current.GetValueOrDefault<bool>("HomePageConScroll", true);
			// Resets the stored current-page markers on every cold start.
			CrossSettings.Current.AddOrUpdateValue("PaginaAttuale", 0);
			CrossSettings.Current.AddOrUpdateValue("PaginaAttuale_funzione", "");

			try
			{
				// Shows InitialPage when the home-page option is off or news-at-start is on;
				// otherwise it uses the HomePage getter. MainModel.View must be a FlyoutPage for
				// the cast to succeed.
				if (Global.OtherOptionsEnt.HomePage == false || Impostazioni.VisualizzaNotizieAvvio)
				{
					ContentPage iniziale = new InitialPage();
					((Xamarin.Forms.FlyoutPage)MainModel.View).Detail = new NavigationPage(iniziale);
					// ActualPage is set only in this branch, and startTimer_Tick does nothing
					// while ActualPage is null.
					ActualPage = iniziale;
				}
				else
				{
					((Xamarin.Forms.FlyoutPage)MainModel.View).Detail = new NavigationPage(HomePage);
				}
			}
			catch (Exception e)
			{
				// A failure to build the first page is logged, but startup continues with the
				// version check and initialization.
				Common.Global.WriteDebugInformation("#On Start# - Error Creating Ini Page: " + e.ToString());
			}


			PaginaCambiata = false;
			// A result of 0 keeps the compiled-in CurrentAppVersion; any other value replaces it
			// and is then normalized below.
			int numeroVersioneInstallata = CreateService.AndroidServices().GetAppVersion();

			var location = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();


			if (numeroVersioneInstallata != 0)
			{
				CurrentAppVersion = numeroVersioneInstallata;
				// Values above 2000000 are shifted by 2000000 when they lie between 2000000 and
				// 4000000, so 2500000 becomes 4500000. Smaller values are shifted by 200000 when
				// they lie between 200000 and 400000, so 250000 becomes 450000, while 150000 stays
				// unchanged.
				if (numeroVersioneInstallata > 2000000)
				{
					if (CurrentAppVersion > 2000000 && CurrentAppVersion < 4000000)
					{
						CurrentAppVersion += 2000000;
					}
				}
				else
				{
					if (CurrentAppVersion > 200000 && CurrentAppVersion < 400000)
					{
						CurrentAppVersion += 200000;
					}
				}
			}

			// Tests the decimal text of the normalized version: 400356 gives true, while 450000
			// and 4500000 give false.
			IsHuaweyStore = CurrentAppVersion.ToString().StartsWith("400");

			// The loading message stays visible until initialization succeeds or the offline
			// message replaces it.
			MainModel.StatusBarText = AppResources.caricamentoiniziale;
			MainModel.StatusBarVisible = true;

			var tipoDb = CrossSettings.Current.GetValueOrDefault("TipoDb", DateTime.Now.CompareTo(new DateTime(2019, 5, 27)) < 0 ? "back4app" : "sashido");
			Global.DbMigrationEnt = new DbMigrationEnt();
			Global.DbMigrationEnt.TipoDb = "sashido";
			// Both data helpers are built with the TipoDb just stored in Global.DbMigrationEnt.
			dbApps = new DbApps(Global.DbMigrationEnt.TipoDb);
			funzionalitaApp = new FunzioniApp(Global.DbMigrationEnt.TipoDb);

			//controllo se c'è internet
			if (await Global.InternetIsAvailable() == true)
			{
				// Passing true forces a full reload even when the Global lists are already filled.
				await ImpostazioniIniziali(true);
				MainModel.StatusBarText = "";
				MainModel.StatusBarVisible = false;
			}
			else
			{
				MainModel.StatusBarText = AppResources.internetnonrilevato;
				MainModel.StatusBarVisible = true;
			}
            
			// Connectivity is checked again here, and AppStart runs only when initialization
			// produced a favourite team.
			if (await Global.InternetIsAvailable() && Global.SquadraPreferita != null)
			{
				MainModel.AppStart(true);
			}

			// The handler is attached only when the timer is created, so repeated OnStart or
			// OnResume calls do not subscribe it twice.
			if (startTimer == null)
			{
				startTimer = CreateService.TimerService("starttimer");
				startTimer.Tick += startTimer_Tick;
			}
			startTimer.Start(500, 1500);
		}

        /// <summary>
        /// Connectivity watchdog: it shows or clears the offline message on the active page's model
        /// and retries initialization while no favourite team is known.
        /// </summary>
        private async void startTimer_Tick(object sender, EventArgs e)
        {
            // Because the handler is async void, a later tick can fire while an earlier one is
            // awaiting; the flag makes such ticks return immediately.
            if (startTimerRun) { return; }
			if (ActualPage == null) { return; }
			startTimerRun = true;
			// Assumes the current page's BindingContext is a ModelBase; any other type makes the
			// cast throw.
			ModelBase modelActiveWithBanner = (ModelBase)ActualPage.BindingContext;

			if (await Global.InternetIsAvailable() == false)
			{
				modelActiveWithBanner.StatusBarVisible = true;
				modelActiveWithBanner.StatusBarText = AppResources.internetnonrilevato;
				// The flag is cleared before the early return; otherwise every later tick would
				// exit at the guard.
				startTimerRun = false;
				return;
			}
			else
			{
				if (Global.SquadraPreferita == null)
				{
					// InizializzazioneAmbiente stays true while ImpostazioniIniziali runs, so this
					// retry never overlaps an initialization started elsewhere.
					if (await Global.InternetIsAvailable() && InizializzazioneAmbiente == false)
					{
						await ImpostazioniIniziali(true);
						if (Impostazioni.VisualizzaNotizieAvvio)
						{
							// AppStart is marshalled to the main thread, since this code resumes
							// after awaits that may not return there.
							Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
							{
								MainModel.AppStart(true);

							});
						}
						else
						{
							HomePageModel.StatusBarVisible = false;
							HomePageModel.StatusBarText = "";
							// When news-at-start is off, the home page model is initialized
							// directly instead of running AppStart.
							await HomePageModel.Inizializza();
						}
					}
				}
				else if (modelActiveWithBanner.StatusBarText == AppResources.internetnonrilevato)
				{
					// Clears the status bar only when it still shows exactly the offline text, so
					// other status messages are left alone.
					modelActiveWithBanner.StatusBarVisible = false;
					modelActiveWithBanner.StatusBarText = "";
				}
			}
			// Cleared on every completed path, so the next tick may run its body.
			startTimerRun = false;

		}

        /// <summary>
        /// Wraps the real work in flags for the busy indicator, the first-access panel and
        /// InizializzazioneAmbiente. Exceptions from the task are swallowed and the flags are reset
        /// afterwards; the outer catch only guards the flag handling.
        /// </summary>
        public static async Task ImpostazioniIniziali(bool forzaLettura)
        {
			try
			{
				InizializzazioneAmbiente = true;
				int numeroUtilizzi = CrossSettings.Current.GetValueOrDefault<int>("NumeroEsecuzioni", 0);
				// The first-access panel shows only when the stored run count is still 0;
				// ImpostazioniInizialiTask increments that count afterwards.
				MainModel.PrimoAccessoIsVisible = numeroUtilizzi == 0;
				MainModel.BusyRunning = true;
				try
				{ await ImpostazioniInizialiTask(forzaLettura); }
				catch (Exception)
				{
				}

				MainModel.BusyRunning = false;
				MainModel.PrimoAccessoIsVisible = false;
				InizializzazioneAmbiente = false;
			}
			catch
			{
			}
		}

        /// <summary>
        /// Loads series, teams and sounds into Global, picks the favourite team and registers the
        /// user. It does nothing when offline or when forzaLettura is false and every required
        /// global is already filled.
        /// </summary>
        public static async Task ImpostazioniInizialiTask(bool forzaLettura)
		{
			// Passed to LetturaSquadrePaese on every read in this method.
			string tipoLetturaSquadre = "*all";

			// Returns before touching any list, so data already in Global stays as it was.
			if (await Global.InternetIsAvailable() == false)
			{
				MainModel.StatusBarVisible = true;
				MainModel.StatusBarText = AppResources.internetnonrilevato;
				return;
			}

			// Any one of these conditions triggers a load, so a resume after the lists were
			// cleared still reloads even with forzaLettura false.
			if (forzaLettura == true || Global.SquadraPreferita == null ||
				Global.SquadraSelezionata == null || Global.SeriePreferita == null ||
				Global.SerieSelezionata == null || Global.SerieList == null ||
				Global.SerieList.Count == 0 || Global.SquadreList == null ||
				Global.SquadreList.Count == 0 || Global.SoundSettingEnt == null)
			{
				// Counts initialization runs: a stored 4 becomes 5 and is written back at once, so
				// the count survives a crash later in this method.
				Global.NumeroEsecuzioni = CrossSettings.Current.GetValueOrDefault<int>("NumeroEsecuzioni", 0);
				Global.NumeroEsecuzioni++;

				CrossSettings.Current.AddOrUpdateValue("NumeroEsecuzioni", Global.NumeroEsecuzioni);

				MainModel.StatusBarVisible = true;
				MainModel.StatusBarText = AppResources.caricamentoiniziale;

				//carica settings
				await ImpostazioniModel.CaricaImpostazioni();

				// The lists are replaced with empty dictionaries before reading, so a read that
				// throws below leaves them empty, not stale.
				Global.SerieList = new Dictionary<string, SerieAbilitate>();
				Global.SquadreList = new Dictionary<string, SquadraEnt>();
				// Separate service instances are used for settings, sounds and user registration;
				// only the settings instance has the progress handler attached.
				ICloudService ParseServiceGeneric = CreateService.CloudService();
				ICloudService ParseServiceSettings = CreateService.CloudService();
				ICloudService ParseServiceSuoni = CreateService.CloudService();
				Global.VibrationService = CreateService.VibratorServices();
				MainModel.DownloadProgressVisible = true;
				// Four progress phases are announced for the background path below; the foreground
				// path resets this to three.
				MainModel.NumeroFasiProgress = 4;

				// The read with argument true runs first, and its result decides which path
				// follows.
				bool letturaTableSettings = await ParseServiceSettings.LetturaTableSettings(true);
				if (letturaTableSettings)
				{
					try
					{
						Global.SerieList = await ParseServiceSettings.LetturaSerie(true);
						Global.SquadreList = await ParseServiceSettings.LetturaSquadrePaese(tipoLetturaSquadre, true);
						Global.SoundList = await ParseServiceSettings.GetListLiveSound(true);
					}
					catch (System.Exception ex)
					{
						// Read failures are caught here, so the check below decides whether the
						// foreground path runs.
						ex.ToString();
					}
				}

				// Foreground path: settings, series and teams are awaited in three progress
				// phases, and the sound list is fetched by a separate task that is not awaited.
				if (letturaTableSettings == false || Global.SerieList == null || Global.SquadreList == null)
				{
					MainModel.DownloadProgress = 0;
					MainModel.FaseProgress = 1;
					MainModel.NumeroFasiProgress = 3;
					MainModel.DownloadProgressVisible = true;
					ParseServiceSettings.DownloadProgress += MainModel.InizializzazioneAmbiente_DownloadProgress;
					await ParseServiceSettings.LetturaTableSettings(false);

					MainModel.FaseProgress += 1;
					Global.SerieList = await ParseServiceSettings.LetturaSerie(false);

					MainModel.FaseProgress += 1;
					Global.SquadreList = await ParseServiceSettings.LetturaSquadrePaese(tipoLetturaSquadre, false);

					_ = Task.Run(async() => { Global.SoundList = await ParseServiceSuoni.GetListLiveSound(false); });

					// The handler is detached so later reads on this instance no longer drive the
					// main progress bar.
					ParseServiceSettings.DownloadProgress -= MainModel.InizializzazioneAmbiente_DownloadProgress;



				}
				else
				{
					// Background path, taken when the first reads succeeded: the lists already in
					// Global are used at once, while this task re-reads all four sources in four
					// phases, refreshes the ad entries and reselects the team from the new lists.
					_ = Task.Run(async () =>
					{
						MainModel.DownloadProgress = 0;
						MainModel.FaseProgress = 1;
						MainModel.NumeroFasiProgress = 4;
						MainModel.DownloadProgressVisible = true;
						ParseServiceSettings.DownloadProgress += MainModel.InizializzazioneAmbiente_DownloadProgress;
						await ParseServiceSettings.LetturaTableSettings(false);

						MainModel.FaseProgress += 1;
						Global.SerieList = await ParseServiceSettings.LetturaSerie(false);

						MainModel.FaseProgress += 1;
						Global.SquadreList = await ParseServiceSettings.LetturaSquadrePaese(tipoLetturaSquadre, false);

						MainModel.FaseProgress += 1;
						Global.SoundList = await ParseServiceSuoni.GetListLiveSound(false);

						ParseServiceSettings.DownloadProgress -= MainModel.InizializzazioneAmbiente_DownloadProgress;
						MainModel.DownloadProgressVisible = false;

						if (Global.AdMonetize != null)
						{
							Global.AdMonetizeBanner = Global.AdMonetize.Where(m => m.Key.ToLower() == "admob_banner").FirstOrDefault();
							Global.AdMonetizeBannerMedium = Global.AdMonetize.Where(m => m.Key.ToLower() == "admob_interstitial").FirstOrDefault();
						}
						// Runs again after the refresh, so the favourite team and series point at
						// entries of the newly loaded dictionaries.
						AggiornaSquadraSelezionata();
					});

				}
				// Pending logs are sent before the team is selected, so they are delivered even if
				// the selection below throws.
				await ControllaEventualeErrore();
				// Needs the favourite team to be present in SquadreList, because its Serie and
				// XmlSoccerTeamID are read from the lookup result directly.
				AggiornaSquadraSelezionata();

				// Registers the user and device with the cloud service using the stored user name
				// and device id.
				await ParseServiceGeneric.InizializzaUser(Impostazioni.UserName, Impostazioni.DeviceId);
				MainModel.DownloadProgressVisible = false;
			}
		}
	
        /// <summary>
        /// Derives the favourite and selected team and series from the loaded lists, refreshes the
        /// ad entries, and updates SquadraId from the chosen team.
        /// </summary>
        private static void AggiornaSquadraSelezionata()
        {
			if (MultiTeam)
			{
				// In multi-team mode the stored choice wins, falling back to SquadraApp when no
				// choice has been saved.
				SquadraPreferita = CrossSettings.Current.GetValueOrDefault<string>("SquadraPreferita", SquadraApp);
			}
			else
			{
				SquadraPreferita = SquadraApp;
			}

			Global.SquadraPreferita = ImpostaSquadra(SquadraPreferita);
			// The series is looked up by the team's Serie value as a key, so the team's Serie must
			// match a key of SerieList.
			Global.SeriePreferita = ImpostaSerie(Global.SquadraPreferita.Serie);
			Global.SquadraSelezionata = Global.SquadraPreferita;
			Global.SerieSelezionata = Global.SeriePreferita;

			if (Global.AdMonetize != null)
			{
				// Entries are found by lowercased key, and FirstOrDefault yields a default pair
				// when a key is absent.
				Global.AdMonetizeBanner = Global.AdMonetize.Where(m => m.Key.ToLower() == "admob_banner").FirstOrDefault();
				Global.AdMonetizeBannerMedium = Global.AdMonetize.Where(m => m.Key.ToLower() == "admob_interstitial").FirstOrDefault();
			}

			SquadraId = Global.SquadraPreferita.XmlSoccerTeamID;
		}
	
        /// <summary>
        /// Sends logs left over from earlier runs: the saved debug text, and any stored
        /// unhandled-exception message together with the last background source.
        /// </summary>
        private static async Task ControllaEventualeErrore()
		{
			string debugOldInformation = Global.ReadOldDebugInformation();
			// Only non-null, non-empty debug text is uploaded.
			if (debugOldInformation != null && debugOldInformation != "")
			{
				await CreateService.CloudService().InserisciLog(new Log()
				{
					AppVersion = CurrentAppVersion.ToString(),
					DataEvento = DateTime.Now,
					TipoLog = "DebugLogFile",
					NoteLog = (debugOldInformation)
				});
			}

			#region Errori non gestiti
			// Both settings default to empty strings, so with nothing stored no log is sent.
			string errore = CrossSettings.Current.GetValueOrDefault("LogError", "");
			string fonte = CrossSettings.Current.GetValueOrDefault("UltimaFonteBackground", "");
			if (errore != "")
			{
				//elimino da settings l'errore altrimenti me lo inserisce continuamente anche se lo vedo già nel database esterno
				CrossSettings.Current.Remove("LogError");
				Log log = new Log()
				{
					AppVersion = CurrentAppVersion.ToString(),
					DataEvento = DateTime.Now,
					TipoLog = "UnhandledException",
					NoteLog = (errore + " - Ultima fonte background: " + fonte)
				};

				CreateService.CloudService().InserisciLog(log);
			}
			#endregion
		}

		#endregion

		/// <summary>
		/// Stops the connectivity timer, reports the device offline unless cloud requests are set
		/// to "low", and marks the app as not running.
		/// </summary>
		protected override async void OnSleep()
        {
            startTimer?.Stop();

            ICloudService ParseService = CreateService.CloudService();
            // A NumRichiesteCloud value of "low" skips the offline status upload entirely.
            if (Global.OtherOptionsEnt.NumRichiesteCloud != "low")
            {
                await ParseService.SalvaDeviceAsync(Impostazioni.UserName, Impostazioni.UserName, "offline");
            }

            // Set only after the upload has been awaited, so code reading AppIsRunning meanwhile
            // still sees true.
            Global.AppIsRunning = false;
            // Handle when your app sleeps
            PaginaCambiata = false;
		}

        /// <summary>
        /// Mirrors OnStart without rebuilding the first page or checking the version, and
        /// initializes with forzaLettura false.
        /// </summary>
        protected override async void OnResume()
        {
			Global.AppIsRunning = true;

			// Handle when your app resumes

			PaginaCambiata = false;

			MainModel.StatusBarText = AppResources.caricamentoiniziale;
			MainModel.StatusBarVisible = true;
			//controllo se c'è internet
			if (await Global.InternetIsAvailable() == true)
			{
				// With false, the data is reloaded only when one of the Global lists or selections
				// is missing.
				await ImpostazioniIniziali(false);
				MainModel.StatusBarText = "";
				MainModel.StatusBarVisible = false;

			}
			else
			{
				MainModel.StatusBarText = AppResources.internetnonrilevato;
				MainModel.StatusBarVisible = true;
			}		

			if (await Global.InternetIsAvailable() && Global.SquadraPreferita != null)
			{
				// AppStart gets false here, while OnStart passes true.
				MainModel.AppStart(false);
			}


			// The timer stopped by OnSleep is restarted; it is created only if no earlier OnStart
			// made one.
			if (startTimer == null)
			{
				startTimer = CreateService.TimerService("starttimer");
				startTimer.Tick += startTimer_Tick;
		}
			startTimer.Start(500, 1500);
		}
	}
}
