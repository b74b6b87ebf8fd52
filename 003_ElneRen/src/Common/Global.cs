/*
 * Holds app-wide state as static fields used across pages and services: feature flags and limits,
 * selected and favourite team and series, ad unit selection, push tag dictionaries and service
 * instances. Helpers cover a DataContractSerializer round trip between objects and XML strings and
 * a startup wait that polls until teams and series are loaded. They also include two connectivity
 * checks that share one retry counter, and a log service created lazily on first use by the debug
 * helpers. Username checks decide which users may read debug logs.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using ElneRen.Entities;
using ElneRen.Resx;
using ElneRen.Services;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.IO;
using System.Runtime.Serialization;

namespace ElneRen.Common
{
    public static class Global
    {
        #region Variabili Globali

        public static bool AppIsRunning = false;
        public static bool DebugMode = false;

        //Chiave Installation Id
        public static string InstallationId = "DeviceIdHHMMSS";
        //Chiave Parse Id
        public static string ParseInstallationId = "";

        //Stagione corrente
        public static string StagioneCorrente = "1516";

        public static string ModuloAttuale = "<none>";
        public static string RoutineAttuale = "<none>";
        public static string NoteRoutineAttuale = "<none>";

        public static string OS = "droid";
        public static bool IsWin10 = false;

        public static IList<SoundEnt> SoundList;

        public static DbMigrationEnt DbMigrationEnt;

        //Inizializzazione lingua stringhe sorgenti POT
        public static string TwoLetterLanguage = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "it" ? "it" : "en";

        //Email Publisher
        public static string PublisherMail = "info@publisher.example";

        // Admob.
        public static string AdMobSpacex = "<ADMOB_AD_UNIT_ID>";
        public static string AdTestDevice = "<ADMOB_TEST_AD_UNIT_ID>";

        public static SerieAbilitate SerieSelezionata;
        public static Dictionary<string, SquadraEnt> SquadreList;
        public static Dictionary<string, SerieAbilitate> SerieList;

        //Fonti News in cloud per inserimento post
        public static List<NewsEnt> FontiNewsCloud;

        public static IVibratorServices VibrationService;
        public static ILogService LogService;

        /// <summary>
        /// Backing value for AdMobSpace; it is returned as is when AdMonetizeBanner is null, and it
        /// keeps the last id found otherwise.
        /// </summary>
        private static string adSpace = "<ADMOB_TEST_AD_UNIT_ID>";
        public static string AdMobSpace
        {
            get
            {
                // The AdMob banner type reads UnitId and any other type reads UnitHMSId; a null id
                // leaves adSpace unchanged, so the earlier id is returned again.
                if (AdMonetizeBanner != null)
                {
                    if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                    {
                        if (AdMonetizeBanner.UnitId != null)
                            adSpace = AdMonetizeBanner.UnitId;
                    }
                    else
                    {
                        if (AdMonetizeBanner.UnitHMSId != null)
                            adSpace = AdMonetizeBanner.UnitHMSId;
                    }
                }
                return adSpace;
            }
        }

        //Oggetti Globali
        public static FullVersionIds FullVersionIds = new FullVersionIds();
        public static Products Products = new Products();
        public static ProductsDetails ProductsDetails = new ProductsDetails();
        public static MediaEvents MediaEvents = new MediaEvents();
        public static MediaEvent GoalEvent = new MediaEvent();
        public static MediaEvent SquadraEvent = new MediaEvent();
        public static Twitter Twitter = new Twitter();
        public static bool SeparaCommentiPerSquadra = true; //Oggetto CommentiEnt

        /// <summary>
        /// Shared by InternetIsAvailable and InternetAvailable; only InternetAvailable resets it,
        /// and only after a successful check, so a high count left by one method changes how the
        /// other behaves.
        /// </summary>
        private static int numControlliInternet = 0;

        //Modulo Commenti
        public static bool CommentiAbilitati = true;
        public static bool PostAbilitati = true;
        public static bool RichiediRispostaAiCommenti = false;
        public static bool PushRispostaCommenti = true;
        public static int NumeroEsecuzioni = 0;
        public static int NumeroEsecuzioniSubmission = 5;
        public static int NumeroAdMobIntClick = 0;
        public static bool VisualizzaIntroBlog = false;
        public static bool VisualizzaIntroCommenti = false;
        public static bool PrimoAccesso=false;

        //Modulo Live Score
        public static bool LivePerPaese = true;
        public static int MaxNewsPost = 3;
        public static int MaxFontiNewsPush = 3;
        public static int NumMaxImmaginiPost = 6;
        public static bool GestioneOdds = true;
        public static bool VideoOfMatch = true;
        public static int TimeoutCloud = 10000;
        public static SquadraEnt SquadraSelezionata = null;
        public static SquadraEnt SquadraPreferita = null;
        public static SerieAbilitate SeriePreferita = null;
        public static SerieAbilitate SerieImpostata = null;
        public static List<string> LockDb = new List<string>();
        public static Dictionary<string, Object> ResponseDb = new Dictionary<string, Object>();

        //Modulo Notizie
        public static PagineAppEnum paginaAttuale = PagineAppEnum.Unknown;

        public static PagineAppEnum paginaDiPartenza = PagineAppEnum.Notizie;

        public static string paginaAttuale_funz = "";

        public static string FunzioneImmagine = "";

        public static int OreSolariAggiunte = 0;

        //Modulo Advertisement (Banner Med Min)
        public static int BannerSmallHeight = 40;
        public static int BannerSmallHeight_Normal = 80;
        public static int BannerMediumHeightGSM = 250;
        public static int BannerMediumHeightHMS = 150;

        //Modulo Alert Notizie	
        public static bool AlertNotizie = true;
        /// <summary>
        /// TimeSpan(hours, minutes, seconds): this is one minute, and NextAlertTime below is one
        /// hour.
        /// </summary>
        public static TimeSpan StartAlertTime = new TimeSpan(0, 1, 0);
        public static TimeSpan NextAlertTime = new TimeSpan(1, 0, 0);

        //Modulo Post
        public static int MaxPushAltrePartite = 9999;
        public static int MaxPushPost = 20;
        public static int MaxAvatarSize = 256;
        public static Dictionary<string, string> PushAltrePartite = new Dictionary<string, string>();
        public static Dictionary<string, string> PushCommenti = new Dictionary<string, string>();
        public static Dictionary<string, string> PushPost = new Dictionary<string, string>();
        public static bool PushTagsRicevuti = false;

        //Modulo Impostazioni
        public static double SfondoOpacita = 0.5;

        //Modulo Database
        public static int DbVersion = 1;

        //Modulo Login
        public static bool LoginApp42 = false;
        public static bool LoginOneSignal = true;

        public static double OpacityValue = 0.5;
        public static int ProgressBarMaxWidth = 340;

        //Oggetti Caricamento dati della App
        public static string Scope = "https://www.googleapis.com/auth/userinfo.profile";
        /// <summary>
        /// Read from the settings store on every access, so a stored value replaces the default
        /// endpoint without a restart.
        /// </summary>
        public static string AuthorizeUrl => CrossSettings.Current.GetValueOrDefault("GoogleAuthorizeUrl", "https://accounts.google.com/o/oauth2/auth");
        public static string AccessTokenUrl => CrossSettings.Current.GetValueOrDefault("GoogleAccessTokenUrl", "https://www.googleapis.com/oauth2/v4/token");
        public static string UserInfoUrl => CrossSettings.Current.GetValueOrDefault("GoogleUserInfoUrl", "https://www.googleapis.com/oauth2/v2/userinfo");
        public static UtilizzoAppList UtilizzoAppList = new UtilizzoAppList();

        public static OtherOptions OtherOptionsEnt = new OtherOptions();

        /// <summary>
        /// The back button is shown when forced, or when OtherOptionsEnt.HomePage is set and news
        /// is not shown at startup. The result is also stored in App.ConsentiNavigationBack for
        /// other code to read.
        /// </summary>
        public static void ControllaNavigationBack(Page page)
        {
            App.ConsentiNavigationBack = App.ForzaNavigationBack || (OtherOptionsEnt.HomePage && !Entities.Impostazioni.VisualizzaNotizieAvvio);
            NavigationPage.SetHasBackButton(page, App.ConsentiNavigationBack);
        }

        //Modulo Versione Modifica
        public static string xInitialMainParameter { get; set; }
        public static string xInitialSecondParameter { get; set; }

        /// <summary>
        /// Builds an Italian "of the" form from the first letter, matched case-insensitively while
        /// the name keeps its case. Vowels give "dell'", f and s give "della", and j, l and r give
        /// "della" only when the name ends in "a", otherwise "del". Every other letter gives "del".
        /// For example "Inter" becomes "dell'Inter", "Roma" becomes "della Roma" and "Lazio"
        /// becomes "del Lazio". The name must be non-null and non-empty, since Substring(0, 1)
        /// needs one character.
        /// </summary>
        public static string xNomeSquadraConArticolo(string nomeSquadra)
        {
            switch (nomeSquadra.ToLower().Substring(0, 1))
            {
                case "a":
                    return "dell'" + nomeSquadra;
                case "e":
                    return "dell'" + nomeSquadra;
                case "i":
                    return "dell'" + nomeSquadra;
                case "o":
                    return "dell'" + nomeSquadra;
                case "u":
                    return "dell'" + nomeSquadra;

                case "f":
                    return "della " + nomeSquadra;

                case "j":
                    if (nomeSquadra.ToLower().EndsWith("a"))
                    {
                        return "della " + nomeSquadra;
                    }
                    else
                    { 
                        return "del " + nomeSquadra;
                    }

                case "l":
                    if (nomeSquadra.ToLower().EndsWith("a"))
                    {
                        return "della " + nomeSquadra;
                    }
                    else
                    {
                        return "del " + nomeSquadra;
                    }

                case "r":
                    if (nomeSquadra.ToLower().EndsWith("a"))
                    {
                        return "della " + nomeSquadra;
                    }
                    else
                    {
                        return "del " + nomeSquadra;
                    }
                case "s":
                    return "della " + nomeSquadra;

                default:
                    return "del " + nomeSquadra;
            }
        }
        #endregion

        #region Serializzatore Xml
        /// <summary>
        /// Serializes with the object's runtime type into memory and reads the bytes back as text;
        /// obj must not be null because GetType is called on it.
        /// </summary>
        public static string Serialize(object obj)
        {
            using (var memoryStream = new MemoryStream())
            using (var reader = new StreamReader(memoryStream))
            {
                var serializer = new DataContractSerializer(obj.GetType());
                serializer.WriteObject(memoryStream, obj);
                // Rewinding is required because WriteObject leaves the position at the end, where
                // ReadToEnd would return an empty string.
                memoryStream.Position = 0;
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Encodes the XML as UTF-8 into a memory stream and deserializes it as toType; the result
        /// is returned as object, so callers cast it.
        /// </summary>
        public static object Deserialize(string xml, Type toType)
        {
            using (Stream stream = new MemoryStream())
            {
                byte[] data = System.Text.Encoding.UTF8.GetBytes(xml);
                stream.Write(data, 0, data.Length);
                // Without rewinding, ReadObject would start after the written bytes and find no
                // document.
                stream.Position = 0;
                var deserializer = new DataContractSerializer(toType);
                return deserializer.ReadObject(stream);
            }
        }
        #endregion

        #region Pagine Utilizzo App
        /// <summary>
        /// Tipo enumerato contenente i codici delle pagine della App
        /// </summary>
        public enum PagineAppEnum
        {
            Unknown = 0,
            Stagione,
            Calendario,
            Notizie,
            LiveScore,
            RosaSquadra,
            Post,
            SitoUfficiale,
            Impostazioni,
            About,
            Video,
            AltreSquadre,
            ProfiloUser,
            HomePage,
            Sondaggi,
            DettaglioSondaggi,
            WelcomePage,
            SceltaNotizie,
            Initial,
            DettaglioVideo,
            DettaglioSquadra,
            DettaglioPartita,
            DettaglioNotizia,
            DettaglioGiocatore,
            DettaglioPost,
            StoricoStagioni,
            SquadraPreferita,
            Commenti,
            InfoNotizia
        }

        public enum UserLoginEnum
        {
            None = 0,
            Win,
            Droid,
            All
        }

        /// <summary>
        /// The setter also persists the page as its int value under "PaginaAttuale" in the settings
        /// store; assigning the lowercase field directly skips that.
        /// </summary>
        public static PagineAppEnum PaginaAttuale
        {
            get {return paginaAttuale; }
            set 
            { 
                paginaAttuale = value;
                CrossSettings.Current.AddOrUpdateValue("PaginaAttuale", (int)paginaAttuale);
            }
        }

        /// <summary>
        /// Returns at once when App.InizializzazioneAmbiente is false. Otherwise it polls every 50
        /// ms until the favourite and selected team are set and both lists are non-empty, then
        /// clears the flag. After a timeout it asks the user to close or retry: accepting calls
        /// CloseApp, and retrying loops back while the flag is still set.
        /// </summary>
        public async static Task AttendiInizizializzazione()
        {
            // Ciclo di attesa inizializzazione dati ambiente
            // Nel caso di app senza dati storici tale attesa potrebbe pervenire fino a 30 secondi
            int numGiriAttesaImpostazioni = 0;
            bool timeout = false;
            do
            {
                if (App.InizializzazioneAmbiente)
                {
                    do
                    {
                        numGiriAttesaImpostazioni++;
                        await Task.Delay(50);
                        if (Global.SquadraPreferita != null 
                            && Global.SquadraSelezionata != null 
                            && Global.SerieList != null 
                            && Global.SerieList.Count != 0
                            && Global.SquadreList != null 
                            && Global.SquadreList.Count != 0)
                        {
                            App.InizializzazioneAmbiente = false;
                        };
                        // The first prompt comes on the 401st poll, after at least about 401 × 50
                        // ms ≈ 20 s, since each Delay waits at least its interval.
                        if (numGiriAttesaImpostazioni > 400)
                            timeout = true;

                    } while (App.InizializzazioneAmbiente && (!timeout));

                    if (timeout)
                    {
                        if (await App.MainModel.View.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), AppResources.timeoutImpostazioniIniziali, AppResources.chiudiapp, AppResources.riprova))
                        {
                            App.CreateService.AndroidServices().CloseApp();
                        }
                    }
                }

            } while (App.InizializzazioneAmbiente);

        }

        /// <summary>
        /// Checks up to four times, 200 ms apart, while the shared counter stays below 5. From 0
        /// the counter goes to 1, and each check adds one, so the fourth check brings it to 5 and
        /// the loop ends. The counter is never reset here, so repeated calls eventually make a
        /// single check with no retries.
        /// </summary>
        public static async Task<bool> InternetIsAvailable()
        {
            var ret = false;
            numControlliInternet++;
            bool first = true;
            do
            {
                if (first)
                    first = false;
                else
                    await Task.Delay(200);

                ret = (Connectivity.NetworkAccess == NetworkAccess.Internet); //Non usa il controllo ping
                numControlliInternet++;

            } while ((!ret) && numControlliInternet < 5);

            return ret;
        }
        /// <summary>
        /// A success resets the shared counter to 0. The first failure after a reset still returns
        /// true, and only a second failure in a row returns false. For example, from 0 offline, the
        /// counter becomes 1 and the result is true; the next offline call makes it 2 and returns
        /// false.
        /// </summary>
        public static bool InternetAvailable 
        {
            get
            {
                numControlliInternet++;
                var ret = (Connectivity.NetworkAccess == NetworkAccess.Internet); //Non usa il controllo ping

                if (ret)
                    numControlliInternet = 0;

                if ((!ret) && numControlliInternet > 1)
                    return false;

                return true;
            }
        }
        #endregion

        /// <summary>
        /// A null input gives an empty string and an empty input is returned unchanged. Only the
        /// first character is upper-cased with the current culture: "roma" becomes "Roma", and the
        /// rest is left as is.
        /// </summary>
        public static string ToFirstUpper(string data)
        {
            if (data == null)
                return "";
            if (data.Length == 0)
                return data;
            return data.Substring(0, 1).ToUpper() + data.Substring(1);
        }

        public static string GetResource(string resource)
        {
            return L10n.Localize(resource, resource);
        }

        /// <summary>
        /// Creazione file txt contenente i dati di debug
        /// </summary>
        public static void CreateDebugInformation()
        {
            // Every debug helper creates the log service on first use. Errors from CreateFile are
            // swallowed here, while AppendFile and the read methods let exceptions propagate.
            if (LogService == null) LogService = App.CreateService.LogService();
            //1-Crea file
            try
            {
                LogService.CreateFile();
            }
            catch { }
        }
        /// <summary>
        /// Scrittura dati di debug nel file txt
        /// </summary>
        public static void WriteDebugInformation(string noteLog)
        {
            if (LogService == null) LogService = App.CreateService.LogService();
            LogService.AppendFile(noteLog);
        }
        /// <summary>
        /// Lettura dati di debug precedenti dal file txt
        /// </summary>
        public static string ReadOldDebugInformation()
        {
            if (LogService == null) LogService = App.CreateService.LogService();
            // Only test users get previous log contents; everyone else gets an empty string, and
            // ReadCurrentDebugInformation likewise returns an empty list.
            if (IsTestUser())
                return LogService.ReadOldFile();
            return "";
        }
        /// <summary>
        /// Lettura dati di debug attuali dal file txt
        /// </summary>
        public static IList<string> ReadCurrentDebugInformation()
        {
            if (LogService == null) LogService = App.CreateService.LogService();
            if (IsTestUser())
                return LogService.ReadCurrentFile();
            return new List<string>();
        }

        #region Utenti
        /// <summary>
        /// The username is compared case-insensitively, and a null username means a normal user.
        /// </summary>
        public static bool IsNoBannerUser()
        {
            if (Impostazioni.UserName != null)
            {
                if (Impostazioni.UserName.ToLower() == "nobanneruser")
                    return true;
            }
            return false;
        }
        /// <summary>
        /// "livepushuser" matches first through short-circuit ||, so App.UserForLiveTesting is only
        /// lowered, and must then be non-null, for other usernames. Any push-live test user is
        /// therefore also a test user.
        /// </summary>
        public static bool IsTestUser()
        {
            if (Impostazioni.UserName != null)
            {
                if (Impostazioni.UserName.ToLower() == "livepushuser" || Impostazioni.UserName.ToLower() == App.UserForLiveTesting.ToLower())
                    return true;
            }
            return false;
        }
        public static bool IsPushLiveTestUser()
        {
            if (Impostazioni.UserName != null)
            {
                if (Impostazioni.UserName.ToLower() == "livepushuser")
                    return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Sums the UTF-8 byte values of the lower-cased text, so letter order is ignored: "ab" and
        /// "BA" both give 97 + 98 = 195. The text must be non-null.
        /// </summary>
        public static int TransformTextToNumber(string text)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            int retVal = 0;
            text = text.ToLower();
            foreach (byte b in encoding.GetBytes(text))
            {
                retVal += b;
            }
            return retVal;
        }

        #region Annunci Pubblicitari
        public static AdMonetize AdMonetize = new AdMonetize();
        /// <summary>
        /// AdMobSpace reads this entity on each access, so replacing it or changing its ids changes
        /// the unit id returned next.
        /// </summary>
        public static AdMonetizeEnt AdMonetizeBanner = new AdMonetizeEnt();
        public static AdMonetizeEnt AdMonetizeBannerMedium = new AdMonetizeEnt();
        #endregion

        public static SoundSettingEnt SoundSettingEnt = new SoundSettingEnt();

        public static AppUpdate AppUpdate = new AppUpdate();

        public static OnlineUserCount OnlineUserCount = new OnlineUserCount();

        public static ParoleBloccate ParoleBloccate = new ParoleBloccate();

        public static SourceFeedsInfo SourceFeedsInfo = new SourceFeedsInfo();
    }


}
