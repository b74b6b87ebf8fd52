/*
 * Holds the data shapes the app uses for standings, fixtures, match details, scorers, videos,
 * comments and news choices, plus process-wide settings and two configuration bags. There are
 * almost no methods: the logic is in property setters and one computed property. Classes that
 * derive from NotifyPropertyChanged back some properties with private fields, and those setters
 * call RaisePropertyChanged with the property's own name so bound views refresh. Their plain
 * auto-properties raise nothing. Impostazioni is static, so every reader and writer in the process
 * shares one copy of its values. DatiSerieEnt and DatiSquadrAppEnt are field-only records whose
 * string fields start empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using ElneRen.ViewModel;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Plugin.DeviceOrientation.Abstractions;

namespace ElneRen.Entities
{

    /// <summary>
    /// A code and description pair, optionally carrying team, url and web-version data. Only
    /// Opacity raises a change notification, so a view bound to the other properties shows them as
    /// they were when it first read them.
    /// </summary>
    public class CodiceDescr : NotifyPropertyChanged
    {
        /// <summary>
        /// Public field with a default of 0.85. Writing it directly skips the "Opacity"
        /// notification that the Opacity setter raises, so bound views keep the old value.
        /// </summary>
        public double _opacity = 0.85;

        /// <summary>
        /// Leaves every string null and both bools false, with Opacity at 0.85.
        /// </summary>
        public CodiceDescr() { }

        /// <summary>
        /// Sets only Codice and Descrizione; Squadra and Url stay null and VersioneWeb stays false.
        /// </summary>
        public CodiceDescr(string codice, string descrizione)
        {
            Codice = codice;
            Descrizione = descrizione;
        }

        /// <summary>
        /// None of the constructors sets NewsGenerica, so it is false until assigned.
        /// </summary>
        public CodiceDescr(string squadra,string codice, string descrizione, string url, bool versioneWeb)
        {
            Squadra = squadra;
            Codice = codice;
            Descrizione = descrizione;
            Url = url;
            VersioneWeb = versioneWeb;
        }

        public string Squadra { get; set; }
        public string Codice { get; set; }
        public string Descrizione { get; set; }
        public string Url { get; set; }
        public bool VersioneWeb { get; set; }
        public bool NewsGenerica { get; set; }

        public double Opacity
        {
            get
            {
                return _opacity;
            }

            // Raises "Opacity" on every assignment, including one that repeats the current value.
            set
            {
                _opacity = value;
                RaisePropertyChanged("Opacity");
            }
        }

        /// <summary>
        /// Event helper nested in CodiceDescr. Outside code has to reach it as
        /// CodiceDescr.NotifyPropertyChanged.
        /// </summary>
        public class NotifyPropertyChanged : INotifyPropertyChanged
        {
            /// <summary>
            /// Invokes PropertyChanged with the given name only when there are subscribers. Any
            /// exception a handler throws is caught and dropped, so the setter that called this
            /// still completes. Handlers later in the multicast list than the one that threw are
            /// not invoked for that change.
            /// </summary>
            public void RaisePropertyChanged(string propertyname)
            {
                // The event is null when nobody has subscribed, and invoking a null delegate would
                // throw NullReferenceException.
                if (PropertyChanged != null)
                {
                    try
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }
    }

    /// <summary>
    /// Static settings shared by all code in the process. The values live only in memory here: they
    /// revert to these defaults whenever the process starts, and changing one notifies no one.
    /// </summary>
    public static class Impostazioni
    {
        public static String DeviceId { get; set; }
        public static String OneSignalId { get; set; }
        public static int RefreshTime { get; set; }
        public static bool PushNotification { get; set; }
        public static bool SoloEventiPrincipali { get; set; }
        /// <summary>
        /// Backing field; the flag reads false until it is set.
        /// </summary>
        private static bool visualizzaNotizieAvvio = false;

        /// <summary>
        /// A plain pass-through to visualizzaNotizieAvvio with no validation. It is separate from
        /// VisualizzaNotizieAvvio_New, and nothing here keeps the two in step.
        /// </summary>
        public static bool VisualizzaNotizieAvvio
        {
            get
            {
                return visualizzaNotizieAvvio;
            }
            set
            {
                visualizzaNotizieAvvio = value;
            }
        } 

        public static bool VisualizzaNotizieAvvio_New { get; set; }
        public static bool NotificaNuoveNotizie { get; set; }
        public static bool NoNotificheNotizieDiNotte { get; set; }
        public static String UserName { get; set; }
        public static bool GoogleLogin { get; set; }

        public static String UserId { get; set; }
        public static bool LiveTile { get; set; }
        public static bool RisposteAiCommenti { get; set; }
        /// <summary>
        /// Null until assigned, so readers must handle a missing VibrationEnt.
        /// </summary>
        public static VibrationEnt VibrazionePulsanti { get; set; }
        public static String InstallationId { get; set; }
        public static String UserNameDeviceX { get; set; }
        public static String OneSignalPlayerId { get; set; }
        public static String PushToken { get; set; }
        /// <summary>
        /// A Xamarin.Forms ImageSource, null until set. AvatarLink is a separate string that this
        /// class does not keep in step with it.
        /// </summary>
        public static ImageSource Avatar { get; set; }
        public static String AvatarLink { get; set; }
        public static bool AdFreeVersion { get; set; }
        public static bool ShowLiveSound { get; set; }
        /// <summary>
        /// A public static field rather than a property; it starts false.
        /// </summary>
        public static bool ScritteBianche;
        public static int TipoBackground { get; set; }
        public static bool SfondoPersonalizzato { get; set; }
        /// <summary>
        /// Explicitly null, so code that reads it before assignment gets null, not an empty string.
        /// </summary>
        public static String SfondoImmagineString = null;
        /// <summary>
        /// Default background opacity of 0.75 when nothing has been assigned.
        /// </summary>
        private static double _sfondoOpacita = 0.75;
        public static bool ImmersiveView { get; set; }
        /// <summary>
        /// Accepts any double without clamping, so values outside 0–1 are stored as given.
        /// </summary>
        public static double SfondoOpacita
        {
            get
            {
                return _sfondoOpacita;
            }

            set
            {
                _sfondoOpacita = value;
            }
        }
        public static int TemaSfondo { get; set; }
    }

    /// <summary>
    /// Profile record made entirely of strings; Avatar here is a string, unlike the ImageSource in
    /// Impostazioni.
    /// </summary>
    public class ProfiloEnt
    {
        public string UserName { get; set; }
        public string InstallationId { get; set; }
        public string DeviceId { get; set; }
        public string Avatar { get; set; }
    }

    /// <summary>
    /// Device record. If DataCreazione is never set it keeps DateTime.MinValue, the default for a
    /// DateTime.
    /// </summary>
    public class InfoDeviceEnt
    {
        public string UserName { get; set; }
        public string InstallationId { get; set; }
        public string DeviceId { get; set; }
        public bool IsFullVersion { get; set; }
        public DateTime DataCreazione { get; set; }
    }

    /// <summary>
    /// A selectable news-source entry. Each of its eight properties raises a change with its own
    /// name on every set, so two-way bindings such as a toggle on Selezionato update both ways.
    /// </summary>
    public class SceltaNotiziaEnt : NotifyPropertyChanged
    {
        /// <summary>
        /// String fields start as empty strings, so bound views and readers see "" rather than null
        /// until something assigns null explicitly.
        /// </summary>
        private string _descrizione = "";
        private string _url = "";
        /// <summary>
        /// A new entry starts unselected and with IsEnabled false.
        /// </summary>
        private bool _selezionato;
        private bool _isEnabled;
        /// <summary>
        /// Priority defaults to 1, not 0.
        /// </summary>
        private int _priorita = 1;
        private string _encoding = "";
        private string _margin = "";
        private string _blogReadMode = "";

        public string Descrizione
        {
            get
            {
                return _descrizione;
            }

            set
            {
                _descrizione = value;
                RaisePropertyChanged("Descrizione");
            }
        }

        public string Url
        {
            get
            {
                return _url;
            }

            set
            {
                _url = value;
                RaisePropertyChanged("Url");
            }
        }

        public bool Selezionato
        {
            get
            {
                return _selezionato;
            }

            set
            {
                // Raises even when the value is unchanged, so handlers may run on a value they
                // already have.
                _selezionato = value;
                RaisePropertyChanged("Selezionato");
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public int Priorita
        {
            get
            {
                return _priorita;
            }

            set
            {
                _priorita = value;
                RaisePropertyChanged("Priorita");
            }
        }

        public string Encoding
        {
            get
            {
                return _encoding;
            }

            set
            {
                _encoding = value;
                RaisePropertyChanged("Encoding");
            }
        }


        public string Margin
        {
            get
            {
                return _margin;
            }

            set
            {
                _margin = value;
                RaisePropertyChanged("Margin");
            }
        }



        public string BlogReadMode
        {
            get
            {
                return _blogReadMode;
            }

            set
            {
                _blogReadMode = value;
                RaisePropertyChanged("BlogReadMode");
            }
        }

    }

    /// <summary>
    /// Configuration record made only of public fields, with no properties and no change
    /// notification. A deserializer that fills only the members present in its input leaves the
    /// rest at these defaults.
    /// </summary>
    public class DatiSerieEnt
    {
        public int Ordine;
        /// <summary>
        /// GestioneOdds, like VideoOfMatch below, starts true while the other bools start false.
        /// </summary>
        public bool GestioneOdds = true;
        public String Other_Options = "";
        public String Cloud_Function = "";
        public String Cloud_Db = "";
        public String Settings = "";
        public String RemoveParseInstallation = "";
        public String UserForLivetesting = "";
        public String DateTimeFormat = "";
        public String DateTimeFormat_Droid = "";
        public String SoloSquadrePaese = "";
        public String SoloSquadrePaese_Droid = "";
        public String LoginOneSignal = "";
        public String LoginApp42 = "";
        /// <summary>
        /// Limit-style ints such as this one and MaxPushPost start at Int32.MaxValue, the largest
        /// int, not at 0.
        /// </summary>
        public int TimeoutCloud_Droid = Int32.MaxValue;
        public String AttivaCacheCloud = "";
        public String BatchBode = "";
        public String SoccerApiKey = "";
        public int MaxTimeouSserver = Int32.MaxValue;
        public int MaxPushPost = Int32.MaxValue;
        public int MaxAvatarSize = Int32.MaxValue;
        public String AlertNotizie = "";
        public String LivePerPaese = "";
        public String Blocked = "";
        public String Data = "";
        public String ParoleBloccate = "";
        public String Db_Settings = "";
        public String Db_Version = "";
        public String Update = "";
        public String OnlineUserCount = "";
        public String Audio = "";
        public String Subst_Name = "";
        public String Key = "";
        public String Nome = "";
        public String Descrizione = "";
        public String Paese = "";
        /// <summary>
        /// Unlike the other limits, these two have small concrete defaults: 3 here and 10 for
        /// MaxImmaginiPost.
        /// </summary>
        public int MaxFontiNewsPush = 3;
        public String XmlSoccer = "";
        public int MaxImmaginiPost = 10;
        public String Campionato = "";
        public String Abilitato = "";
        public String Players_Detail = "";
        public String FonteGiocatori = "";
        /// <summary>
        /// Computed from the local clock each time an instance is constructed, so it takes the
        /// current calendar year at creation time.
        /// </summary>
        public int CurrentSeason = DateTime.Now.Year;
        /// <summary>
        /// Starts false.
        /// </summary>
        public bool UtilizzaGiornate;
        public bool VideoOfMatch = true;
        public String Products = "";
        public String FullVersion = "";
        public String SourceFeedsInfo = "";
    }

    /// <summary>
    /// Per-app configuration record with the same field-only shape. Submission_MinExecution starts
    /// at 0, Sondaggi at false, and every string at "".
    /// </summary>
    public class DatiSquadrAppEnt
    {
        public int Submission_MinExecution;
        public bool Sondaggi;
        public String Cloud_Functions = "";
        public String IsTesting = "";
        public String App42Key_My = "";
        public String App42Secret_My = "";
        public String OneSignalKey_ApiKey = "";
        public String OneSignalKey_AppId = "";
        public String PolicyUrl = "";
        public String MinAppVersion_Droid = "";
        public String MinAppVersion_Droid2 = "";
        public String Secure_Language_Stemma = "";
        public String Secure_Language_Photoplayer = "";
        public String Submission_Zone = "";
        public String Submission_Version = "";
        public String AppStore_Version = "";
        public String AdMobspace = "";
        public String AdMonetize = "";
        public String PostAbilitati = "";
        public String CommentiAbilitati = "";
        public String FullVersionName = "";
        public String ProductsDetail = "";
        public String MediaEvents = "";
        public String Twitter = "";
        public String NextMatches = "";
    }

    /// <summary>
    /// Standings row in which every count, position and points value is a string. Ordinal text
    /// sorting puts "10" before "9", so numeric ordering needs a parse first.
    /// </summary>
    public class ClassificaEnt
    {
        public string Serie { get; set; }
        public string NomeSquadra { get; set; }
        public string TeamId { get; set; }
        public string Posizione { get; set; }
        public string Giocate { get; set; }
        public string GiocateHome { get; set; }
        public string GiocateAway { get; set; }
        public string Vinte { get; set; }
        public string Pareggiate { get; set; }
        public string Perse { get; set; }
        public string GoalFatti { get; set; }
        public string GoalSubiti { get; set; }
        public string DiffReti { get; set; }
        public string Punti { get; set; }
        public string NumeroTiri { get; set; }
        public string CartelliniGialli { get; set; }
        public string CartelliniRossi { get; set; }
        public bool SquadraDaFiltrare { get; set; }
        public string Stemma { get; set; }
        public string Gruppo { get; set; }
        public string GruppoId { get; set; }
    }

    /// <summary>
    /// Fixture row. DataCompleta is a typed DateTime alongside the separate Data and Ora strings,
    /// and nothing here keeps them consistent.
    /// </summary>
    public class CalendarioEnt
    {
        public string Id { get; set; }
        public string FixtureId { get; set; }
        public string Time { get; set; }
        public string Torneo { get; set; }
        public DateTime DataCompleta { get; set; }
        public string Data { get; set; }
        public string Ora { get; set; }
        public string AndataRitorno { get; set; }
        public string Giornata { get; set; }
        public string SquadraHome { get; set; }
        public string SquadraAway { get; set; }
        /// <summary>
        /// Goals default to 0, so a fixture whose score was never assigned reads 0–0 here.
        /// Risultato is a separate string.
        /// </summary>
        public int GoalHome { get; set; }
        public int GoalAway { get; set; }
        public String Risultato { get; set; }
        public string HomeStemma { get; set; }
        public string AwayStemma { get; set; }
        /// <summary>
        /// Null until assigned; add to it only after a list has been set.
        /// </summary>
        public List<Video> Videos { get; set; }
        public int Ordine { get; set; }
    }

    /// <summary>
    /// Top-scorer row. All field-backed properties raise their own name on set; only Stemma does
    /// not notify.
    /// </summary>
    public class TopScoresEnt : NotifyPropertyChanged
    {
        private int _rank;
        private string _name;
        private string _teamName;
        private string _nationality;
        private int _teamId;
        private int _goals;
        private int _firstGoal;
        private int _penaltiesOk;
        private int _penaltiesKo;
        /// <summary>
        /// Because it notifies, toggling this property updates bound views immediately, for example
        /// to expand or collapse a row.
        /// </summary>
        private bool _dettagliVisibili;
        private string _foto;

        public int Rank
        {
            get
            {
                return _rank;
            }

            set
            {
                _rank = value;
                RaisePropertyChanged("Rank");
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string TeamName
        {
            get
            {
                return _teamName;
            }

            set
            {
                _teamName = value;
                RaisePropertyChanged("TeamName");
            }
        }

        public string Nationality
        {
            get
            {
                return _nationality;
            }

            set
            {
                _nationality = value;
                RaisePropertyChanged("Nationality");
            }
        }

        public int TeamId
        {
            get
            {
                return _teamId;
            }

            set
            {
                _teamId = value;
                RaisePropertyChanged("TeamId");
            }
        }

        public int Goals
        {
            get
            {
                return _goals;
            }

            set
            {
                _goals = value;
                RaisePropertyChanged("Goals");
            }
        }

        public int FirstGoal
        {
            get
            {
                return _firstGoal;
            }

            set
            {
                _firstGoal = value;
                RaisePropertyChanged("FirstGoal");
            }
        }

        public int PenaltiesOk
        {
            get
            {
                return _penaltiesOk;
            }

            set
            {
                _penaltiesOk = value;
                RaisePropertyChanged("PenaltiesOk");
            }
        }

        public int PenaltiesKo
        {
            get
            {
                return _penaltiesKo;
            }

            set
            {
                _penaltiesKo = value;
                RaisePropertyChanged("PenaltiesKo");
            }
        }

        public bool DettagliVisibili
        {
            get
            {
                return _dettagliVisibili;
            }

            set
            {
                _dettagliVisibili = value;
                RaisePropertyChanged("DettagliVisibili");
            }
        }

        public string Foto
        {
            get
            {
                return _foto;
            }

            set
            {
                _foto = value;
                RaisePropertyChanged("Foto");
            }
        }
        /// <summary>
        /// An auto-property with no notification: a bound view only picks up a new value when it
        /// reads the property again.
        /// </summary>
        public string Stemma { get; set; }
    }

    /// <summary>
    /// Upcoming-match row with notifying properties, including header-row and odds data.
    /// GiornataEnt reuses it unchanged.
    /// </summary>
    public class NextMatchEnt : NotifyPropertyChanged
    {
        private int _matchId;
        /// <summary>
        /// Data and Ora are both DateTime values set independently; nothing combines them or checks
        /// that they agree.
        /// </summary>
        private DateTime _data;
        private DateTime _ora;
        private string _dettaglioMatch;
        private string _league;
        private string _round;
        private string _homeTeam;
        private string _homeTeamId;
        private string _awayTeam;
        private string _awayTeamId;
        private int _homeGoals;
        private int _awayGoals;
        private string _location;
        private string _time;
        /// <summary>
        /// Header flag; the two RigaIntestazione lines below are separate notifying properties that
        /// this class does not tie to it.
        /// </summary>
        private bool _intestazione;
        private string _rigaIntestazione1;
        private string _rigaIntestazione2;
        private string _bookmaker;
        private string _type;
        /// <summary>
        /// Odds are kept as strings, so any arithmetic on them needs a parse first.
        /// </summary>
        private string _homeOdds;
        private string _awayOdds;
        private string _drawOdds;

        public int MatchId
        {
            get
            {
                return _matchId;
            }

            set
            {
                _matchId = value;
                RaisePropertyChanged("MatchId");
            }
        }

        public DateTime Data
        {
            get
            {
                return _data;
            }

            set
            {
                _data = value;
                RaisePropertyChanged("Data");
            }
        }

        public DateTime Ora
        {
            get
            {
                return _ora;
            }

            set
            {
                _ora = value;
                RaisePropertyChanged("Ora");
            }
        }

        public string DettaglioMatch
        {
            get
            {
                return _dettaglioMatch;
            }

            set
            {
                _dettaglioMatch = value;
                RaisePropertyChanged("DettaglioMatch");
            }
        }

        public string League
        {
            get
            {
                return _league;
            }

            set
            {
                _league = value;
                RaisePropertyChanged("League");
            }
        }

        public string Round
        {
            get
            {
                return _round;
            }

            set
            {
                _round = value;
                RaisePropertyChanged("Round");
            }
        }

        public string HomeTeam
        {
            get
            {
                return _homeTeam;
            }

            set
            {
                _homeTeam = value;
                RaisePropertyChanged("HomeTeam");
            }
        }

        public string HomeTeamId
        {
            get
            {
                return _homeTeamId;
            }

            set
            {
                _homeTeamId = value;
                RaisePropertyChanged("HomeTeamId");
            }
        }

        public string AwayTeam
        {
            get
            {
                return _awayTeam;
            }

            set
            {
                _awayTeam = value;
                RaisePropertyChanged("AwayTeam");
            }
        }

        public string AwayTeamId
        {
            get
            {
                return _awayTeamId;
            }

            set
            {
                _awayTeamId = value;
                RaisePropertyChanged("AwayTeamId");
            }
        }

        public int HomeGoals
        {
            get
            {
                return _homeGoals;
            }

            set
            {
                _homeGoals = value;
                RaisePropertyChanged("HomeGoals");
            }
        }

        public int AwayGoals
        {
            get
            {
                return _awayGoals;
            }

            set
            {
                _awayGoals = value;
                RaisePropertyChanged("AwayGoals");
            }
        }

        public string Location
        {
            get
            {
                return _location;
            }

            set
            {
                _location = value;
                RaisePropertyChanged("Location");
            }
        }

        public string Time
        {
            get
            {
                return _time;
            }

            set
            {
                _time = value;
                RaisePropertyChanged("Time");
            }
        }

        public bool Intestazione
        {
            get
            {
                return _intestazione;
            }

            set
            {
                _intestazione = value;
                RaisePropertyChanged("Intestazione");
            }
        }

        public string RigaIntestazione1
        {
            get
            {
                return _rigaIntestazione1;
            }

            set
            {
                _rigaIntestazione1 = value;
                RaisePropertyChanged("RigaIntestazione1");
            }
        }

        public string RigaIntestazione2
        {
            get
            {
                return _rigaIntestazione2;
            }

            set
            {
                _rigaIntestazione2 = value;
                RaisePropertyChanged("RigaIntestazione2");
            }
        }

        /// <summary>
        /// These two badge properties do not notify, unlike the rest of the class.
        /// </summary>
        public string HomeStemma { get; set; }
        public string AwayStemma { get; set; }

        public string Bookmaker
        {
            get
            {
                return _bookmaker;
            }

            set
            {
                _bookmaker = value;
                RaisePropertyChanged("Bookmaker");
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value;
                RaisePropertyChanged("Type");
            }
        }

        public string HomeOdds
        {
            get
            {
                return _homeOdds;
            }

            set
            {
                _homeOdds = value;
                RaisePropertyChanged("HomeOdds");
            }
        }

        public string AwayOdds
        {
            get
            {
                return _awayOdds;
            }

            set
            {
                _awayOdds = value;
                RaisePropertyChanged("AwayOdds");
            }
        }

        public string DrawOdds
        {
            get
            {
                return _drawOdds;
            }

            set
            {
                _drawOdds = value;
                RaisePropertyChanged("DrawOdds");
            }
        }
    }

    /// <summary>
    /// Adds no members and inherits every property and notification of NextMatchEnt.
    /// </summary>
    public class GiornataEnt : NextMatchEnt
    {
    }

    /// <summary>
    /// Matchday summary with plain, non-notifying properties.
    /// </summary>
    public class GiornataInfoEnt
    {
        public String Giornata { get; set; }
        public String Data { get; set; }
        public Boolean UltimaGiornata { get; set; }
    }

    /// <summary>
    /// Flat, non-notifying match record with numeric goals and string ids.
    /// </summary>
    public class MatchEnt
    {
        
        public int Progr { get; set; }
        public string Id { get; set; }
        public string FixtureId { get; set; }
        public string Data { get; set; }
        public string Ora { get; set; }
        public string Incontro { get; set; }
        public string SquadraHome { get; set; }
        public string SquadraAway { get; set; }
        public string SquadraHomeId { get; set; }
        public string SquadraAwayId { get; set; }
        public String Risultato { get; set; }
        public int GoalHome { get; set; }
        public int GoalAway { get; set; }
        public string HomeStemma { get; set; }
        public string AwayStemma { get; set; }
    }

    /// <summary>
    /// Full match detail. Only GlobalPushEnabled, NotifichePush, IsEnabled, Commentary and
    /// NomeSerieIsVisible notify; everything else is a plain property that a view reads once.
    /// </summary>
    public class DetailMatchEnt : NotifyPropertyChanged
    {
        private bool _globalPushEnabled;
        private bool _notifichePush;
        private bool _commentary;
        /// <summary>
        /// IsEnabled and NomeSerieIsVisible start true, while the other three notifying flags start
        /// false.
        /// </summary>
        private bool _isEnabled = true;
        private bool _nomeSerieIsVisible = true;

        public string Id { get; set; }
        public string FixtureId { get; set; }
        public int PropriaSquadra { get; set; }
        public DateTime DataCompleta { get; set; }
        public string Data { get; set; }
        public string Ora { get; set; }
        public string Serie { get; set; }
        public string SerieDettaglio { get; set; }
        public string SeriePriorita { get; set; }
        public string Incontro { get; set; }
        public string Stadio { get; set; }
        public string SquadraHome { get; set; }
        public string SquadraAway { get; set; }
        public string SquadraHome_Id { get; set; }
        public string SquadraAway_Id { get; set; }
        public String Risultato { get; set; }
        public string Minuto { get; set; }
        /// <summary>
        /// A computed, get-only value with no setter and no notification, so a view bound to it
        /// will not refresh when Minuto changes.
        /// </summary>
        public string MinutoTradotto {
            get {
                // Minuto must be non-null when this is read, since ToLower is called on it.
                // Matching ignores case: "Finished AET" lowercases to "finished aet" and returns
                // ProprietaStatiche.FinitaExtraTimeString.
                switch (Minuto.ToLower())
                {
                    case "halftime":
                        return ProprietaStatiche.IntervalString;
                    case "finished":
                        return ProprietaStatiche.FinitaString;
                    case "finished aet":
                        return ProprietaStatiche.FinitaExtraTimeString;
                    case "finished ap":
                        return ProprietaStatiche.FinitaDopoRigoriString;
                    case "not started":
                        return ProprietaStatiche.NonIniziataString;
                    case "extra time - 1st half":
                        return ProprietaStatiche.PrimoTempoSuppl;
                    case "extra time - 2nd half":
                        return ProprietaStatiche.SecondoTempoSuppl;
                    case "waiting for extra time":
                        return ProprietaStatiche.AttesaTempiSuppl;
                    case "waiting for penalty":
                        return ProprietaStatiche.AttesaRigori;
                    // Any status not listed, such as a minute like "67'", is returned exactly as
                    // stored, with its original casing.
                    default:
                        return Minuto;
                }
            }
        }
        public int GoalHome { get; set; }
        public int GoalAway { get; set; }
        public int CalciDAngoloHome { get; set; }
        public int CalciDAngoloAway { get; set; }
        public int TiriTotaleHome { get; set; }
        public int TiriTotaleAway { get; set; }
        public int TiriInPortaHome { get; set; }
        public int TiriInPortaAway { get; set; }
        public int YellowCardHome { get; set; }
        public int YellowCardAway { get; set; }
        public int RedCardHome { get; set; }
        public int RedCardAway { get; set; }
        public int Giornata { get; set; }
        public int Spettatori { get; set; }
        public string Torneo { get; set; }
        public int GoalPTHome { get; set; }
        public int GoalPTAway { get; set; }
        /// <summary>
        /// Every list property here starts null and must be assigned before items are added or it
        /// is enumerated.
        /// </summary>
        public List<Goal> DettaglioGoal { get; set; }
        public List<Goal> DettaglioGoalHome { get; set; }
        public List<Goal> DettaglioGoalAway { get; set; }
        public List<string> DettaglioVideoGoalHome { get; set; }
        public List<string> DettaglioVideoGoalAway { get; set; }
        public int FalliHome { get; set; }
        public int FalliAway { get; set; }
        public int CartelliniGialliHome { get; set; }
        public int CartelliniGialliAway { get; set; }
        public List<Evento> DettaglioCartelliniGialliHome { get; set; }
        public List<Evento> DettaglioCartelliniGialliAway { get; set; }
        public int CartelliniRossiHome { get; set; }
        public int CartelliniRossiAway { get; set; }
        public List<Evento> DettaglioCartelliniRossiHome { get; set; }
        public List<Evento> DettaglioCartelliniRossiAway { get; set; }
        public List<string> FormazionePortiereHome { get; set; }
        public List<string> FormazioneDifesaHome { get; set; }
        public List<string> FormazioneCentrocampoHome { get; set; }
        public List<string> FormazioneAttaccoHome { get; set; }
        public List<string> SostitutiHome { get; set; }
        public List<Evento> DettaglioSostitutiHome { get; set; }
        public string AllenatoreHome { get; set; }
        public string TatticaHome { get; set; }
        public List<string> FormazionePortiereAway { get; set; }
        public List<string> FormazioneDifesaAway { get; set; }
        public List<string> FormazioneCentrocampoAway { get; set; }
        public List<string> FormazioneAttaccoAway { get; set; }
        public List<string> SostitutiAway { get; set; }
        public string AllenatoreAway { get; set; }
        public string TatticaAway { get; set; }
        public string Arbitro { get; set; }
        public List<Evento> DettaglioSostitutiAway { get; set; }
        public List<Video> Videos { get; set; }

        public bool GlobalPushEnabled
        {
            get
            {
                return _globalPushEnabled;
            }

            set
            {
                _globalPushEnabled = value;
                RaisePropertyChanged("GlobalPushEnabled");
            }
        }

        public bool NotifichePush
        {
            get
            {
                return _notifichePush;
            }

            set
            {
                _notifichePush = value;
                RaisePropertyChanged("NotifichePush");
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public string HomeStemma { get; set; }
        public string AwayStemma { get; set; }
        public string Referee { get; set; }
        public string HomeLineUpCoach { get; set; }
        public string AwayLineUpCoach { get; set; }
        public bool Commentary
        {
            get
            {
                return _commentary;
            }

            set
            {
                _commentary = value;
                RaisePropertyChanged("Commentary");
            }
        }

        /// <summary>
        /// An int priority here, separate from the SeriePriorita string above.
        /// </summary>
        public int Priorita { get; set; }

        public bool NomeSerieIsVisible
        {
            get
            {
                return _nomeSerieIsVisible;
            }

            set
            {
                _nomeSerieIsVisible = value;
                RaisePropertyChanged("NomeSerieIsVisible");
            }
        }
    }

    /// <summary>
    /// A goal entry in which the minute and the home/away side are plain strings.
    /// </summary>
    public class Goal
    {
        public string Minuto { get; set; }
        public string Marcatore { get; set; }
        public string AwayHome { get; set; }
    }

    /// <summary>
    /// Timeline event. Minuto and MinutoInt are set separately and nothing here keeps the text and
    /// the number in step.
    /// </summary>
    public class Evento
    {
        public string Guid { get; set; }
        public EnumTimingPartita TimingPartita { get; set; }
        public string Minuto { get; set; }
        public int MinutoInt { get; set; }
        public string Giocatore { get; set; }
        public string AwayHome { get; set; }
        /// <summary>
        /// Stored as an int rather than TipoEvento, so comparing it with the enum needs a cast such
        /// as (int)TipoEvento.Goal.
        /// </summary>
        public int Tipo { get; set; }
        public string Descrizione { get; set; }
        public string LinkImage { get; set; }
        public string ThumbnailPlayer { get; set; }
        public string ThumbnailGoal { get; set; }
        public List<string> VideoIds { get; set; }
    }

    /// <summary>
    /// Values are explicit: 0 through 4 in sequence, then NPres at 99.
    /// </summary>
    public enum TipoEvento { Goal = 0, CartelliniGiallo = 1, CartelliniRosso = 2, SostitutoEntra = 3, SostitutoEscie = 4, NPres = 99 }

    /// <summary>
    /// Video record. BaseUrl, Url and Base are independent strings, and the two banner flags start
    /// false.
    /// </summary>
    public class Video
    {
        public string Type { get; set; }
        public string MatchId { get; set; }
        public string BaseUrl { get; set; }
        public string Url { get; set; }
        public string Base { get; set; }
        public string HomeTeam { get; set; }
        public string HomeTeamId { get; set; }
        public string AwayTeam { get; set; }
        public string AwayTeamId { get; set; }
        public int HomeGoal { get; set; }
        public int AwayGoal { get; set; }
        public int NumeroDiVideo { get; set; }
        public string Serie { get; set; }
        public string DataMatch { get; set; }
        /// <summary>
        /// A typed DateTime alongside the DataMatch string; nothing here derives one from the
        /// other.
        /// </summary>
        public DateTime DataOra { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Thumbnail { get; set; }
        public bool BannerGMSIsVisible { get; set; }
        public bool BannerHMSIsVisible { get; set; }
    }

    /// <summary>
    /// Comment record. Reply data lives in User_Reply, User_InstallationIdReply and Id_Reply, but
    /// IsReply is a separate flag that nothing here derives from them.
    /// </summary>
    public class Commento
    {
        public string TipoCommento { get; set; }
        public string InstallationId { get; set; }
        public string DeviceId { get; set; }
        public string MatchId { get; set; }
        public string FixtureId { get; set; }
        public string DataId { get; set; }
        public string FonteId { get; set; }
        public string TitleText { get; set; }
        /// <summary>
        /// Three distinct identifiers: Id and Progr are ints, ObjectId is a string.
        /// </summary>
        public int Id { get; set; }
        public String Match { get; set; }
        public String User { get; set; }
        public String TestoCommento { get; set; }
        public DateTime DataOra { get; set; }
        public string DataOraShort { get; set; }
        public string User_Reply { get; set; }
        public string User_InstallationIdReply { get; set; }
        public string Id_Reply { get; set; }
        public bool IsReply { get; set; }
        public int VotiUp { get; set; }
        public int VotiDown { get; set; }
        public bool Visible { get; set; }
        public string Avatar { get; set; }
        public string ObjectId { get; set; }
        public int Progr { get; set; }
        /// <summary>
        /// Null until assigned, so readers must handle a missing profile.
        /// </summary>
        public ProfiloEnt ProfiloEnt { get; set; }
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// Commentary for one match; CommentaryList is an IList that stays null until assigned.
    /// </summary>
    public class MatchCommentary
    {
        public string MatchId { get; set; }
        public string League { get; set; }
        public IList<CommentaryEnt> CommentaryList { get; set; }
    }

    /// <summary>
    /// One commentary line, with its position in Progr and the minute as a string.
    /// </summary>
    public class CommentaryEnt
    {
        public int Progr { get; set; }
        public string Minuto { get; set; }
        public string Commento { get; set; }
    }
}
