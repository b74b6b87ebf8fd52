/*
 * Downloads a live-score payload as text from a cloud service, turns its Match elements into
 * DetailMatchEnt objects and publishes a filtered, prioritized list that LiveScoreListPage draws
 * through CreaListaPartite. A refresh runs GetLiveScore, which stores the raw text in seasonMatch,
 * and then UpdateLiveScore_Aggiorna, which parses it. The two share the updateLiveInCorso flag,
 * which drops refreshes while a download is in flight, and oldDatiMatch, which skips unchanged
 * payloads. Push choices for other matches live in Global.PushAltrePartite and are mirrored to the
 * "partitepush" setting as a semicolon-separated id list; PushAltraPartita edits that list, sends
 * it to the server and forces a rebuild. The remaining commands open the detail page and the video
 * page.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using Xamarin.Forms;
using ElneRen.Entities;
using ElneRen.Views;
using ElneRen.Services;
using System.Linq;
using System.Xml.Linq;
using System.ServiceModel.Syndication;
using System.IO;
using Xamarin.Auth;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using ElneRen.Common;
using ElneRen.Resx;

namespace ElneRen.ViewModel
{
    /// <summary>
    /// View model for the live-score list. View must be set before any refresh, push toggle or
    /// navigation, because those paths call View.CreaListaPartite or View.Navigation directly.
    /// </summary>
    public class LiveScoreListModel : ModelBase
    {
        private XDocument xmlLiveScore;
        int _partitaIndex;
        int _numGoalHome;
        int _numGoalAway;
        bool _swInizioPartita;
        bool _swFinePrimoTempo;
        bool _swInizioSecondoTempo;
        bool _swFinePartita;
        bool _swPartitaInCorso;
        bool _swPrepartita;
        bool _swIntervallo;
        bool _swPartitaFinita;
        /// <summary>
        /// Raw text of the last downloaded payload. UpdateLiveScore_Aggiorna treats "&lt;wait&gt;",
        /// empty text and text without "match" as special cases, and overwrites this field with the
        /// cleaned text.
        /// </summary>
        String seasonMatch = "";
        private bool _saving = false;
        private IMediaService mediaService = App.MediaService;
        private IYouTubeServices eventiVideoService = App.CreateService.YouTubeServices();

        private bool _elencoLiveIsEnabled = true;

        private String _partitaId = "";
        private String _partitaIdDaPush = "";

        /// <summary>
        /// Two separate cloud-service instances: ParseServiceLive downloads scores and
        /// ParseServicePush saves push choices.
        /// </summary>
        private ICloudService ParseServiceLive;
        private ICloudService ParseServicePush;
     
        string eventiGoalOld = "";
        public string dettaglioPartitaStringOld = "";

        private int _commentiPivotIndex = 1;
        private int _votazionePivotIndex = 2;

        private LiveScoreListPage _view;


        private bool isRefreshing;
        private IList<DettaglioEventiYouTube> videoList;


        private bool _nessunaPartitaInCorso;
        private bool _nessunaPartitaTuaSquadra;
        private bool _attendereInizioMatch;
        private bool _noAltrePartiteInCorso;

        private bool _commandBarVisible = true;
              
        IEnumerable<DetailMatchEnt> _match;

        List<DetailMatchEnt> _elencoLiveScoreList;
        DetailMatchEnt _dettaglioPartitaLive;
        List<Video> _videoPartitaList;
        List<DetailMatchEnt> _altrePartiteList;
        bool _pushModificati;
        DetailMatchEnt _pushMatch;
        bool _notifichePushIsEnabled;


        private DettaglioVideoPage _dettaglioVideoPage;

        bool menuBarIsVisible = true;


        /// <summary>
        /// Set while GetLiveScore is downloading. Every refresh entry point returns at once while
        /// it is true, so a refresh requested during a download is dropped, not queued.
        /// </summary>
        public bool updateLiveInCorso = false;

        /// <summary>
        /// Cleaned payload from the last rebuild. An identical payload on a later pass is skipped
        /// unless forzaRefresh is true; clearing it, as Inizializza does, makes the next pass
        /// rebuild.
        /// </summary>
        public string oldDatiMatch = "";

        /// <summary>
        /// Wires each command to its handler and its guard. Every guard here returns true, so the
        /// commands are never disabled by their CanExecute. Each of the two cloud services gets its
        /// own instance.
        /// </summary>
        public LiveScoreListModel()
        {
            VisualizzaDettaglioLiveScoreCommand = new AsyncCommand(VisualizzaDettaglioLiveScore, CanVisualizzaDettaglioLiveScore);
            UpdateLiveScoreCommand = new AsyncCommand(UpdateLiveScore, CanUpdateLiveScore);
            UpdateLiveScoreTimerCommand = new AsyncCommand(UpdateLiveScoreTimer, CanUpdateLiveScoreTimer);
            DettaglioAltrePartiteCommand = new RelayCommand(new Action(DettaglioAltrePartite), new Func<bool>(this.CanDettaglioAltrePartite));
            MostraVideoPartitaCommand = new RelayCommand<Entities.DetailMatchEnt>(new Action<Entities.DetailMatchEnt>(MostraVideoPartita), new Func<DetailMatchEnt, bool>(CanMostraVideoPartita));
            MostraVideoEventoPartitaCommand = new RelayCommand<Entities.Evento>(new Action<Entities.Evento>(MostraVideoEventoPartita), new Func<Evento, bool>(CanMostraVideoEventoPartita));
            ParseServiceLive = App.CreateService.CloudService();
            ParseServicePush = App.CreateService.CloudService();
        }
        /// <summary>
        /// The page this model drives. Refreshes call its CreaListaPartite, and navigation uses its
        /// Navigation stack.
        /// </summary>
        public LiveScoreListPage View
        {
            get { return _view; }
            set { _view = value; RaisePropertyChanged("View"); }
        }

        /// <summary>
        /// Turned off by PushAltraPartita while a push change is saved and the list rebuilt, and
        /// turned back on afterwards.
        /// </summary>
        public bool ElencoLiveIsEnabled
        {
            get { return _elencoLiveIsEnabled; }
            set { _elencoLiveIsEnabled = value; RaisePropertyChanged("ElencoLiveIsEnabled"); }
        }

        /// <summary>
        /// Clears the busy state, the in-progress flag and both cached payloads, so the next
        /// refresh downloads and rebuilds even if the server returns the same text as before.
        /// </summary>
        public void Inizializza()
        {
            BusyRunning = false;
            oldDatiMatch = "";
            seasonMatch = "";
            UpdateLiveInCorso = false;
        }
        public String PartitaId
        {
            get { return _partitaId; }
            set { _partitaId = value; RaisePropertyChanged("PartitaId"); }
        }
        public String PartitaIdDaPush
        {
            get { return _partitaIdDaPush; }
            set { _partitaIdDaPush = value; RaisePropertyChanged("PartitaIdDaPush"); }
        }

        public AsyncCommand VisualizzaDettaglioLiveScoreCommand { get; private set; }

        private bool CanVisualizzaDettaglioLiveScore()
        {
            return true;
        }

        /// <summary>
        /// Hands the current PartitaId to the shared LiveScoreDetailModel after resetting it, then
        /// pushes the shared LiveScoreDetailPage instance.
        /// </summary>
        async Task VisualizzaDettaglioLiveScore()
        {
            App.LiveScoreDetailModel.Inizializza();
            App.LiveScoreDetailModel.PartitaId = _partitaId;
            BusyRunning = true;
            // Awaiting the 50 ms delay yields after BusyRunning is raised and before navigation
            // begins.
            await Task.Delay(50);
            await View.Navigation.PushAsync(App.LiveScoreDetailPage);
            BusyRunning = false;
        }

        public AsyncCommand UpdateLiveScoreTimerCommand { get; private set; }
        private bool CanUpdateLiveScoreTimer()
        {
            return true;
        }

        /// <summary>
        /// Entry point for the timer. Unlike UpdateLiveScore it leaves BusyRunning alone and starts
        /// UpdateLiveScore_Task without awaiting it, so this task finishes once the refresh has
        /// started and later exceptions are not observed here.
        /// </summary>
        public async Task UpdateLiveScoreTimer()
        {

            // A tick that arrives while a download is still running is skipped.
            if (updateLiveInCorso) return;
            await Global.AttendiInizizializzazione();
            UpdateLiveScore_Task();
        }

        public AsyncCommand UpdateLiveScoreCommand { get; private set; }

        private bool CanUpdateLiveScore()
        {
            return true;
        }

        /// <summary>
        /// Manual refresh: BusyRunning stays true for the whole download and rebuild. There is no
        /// try/finally, so if the refresh throws, BusyRunning is not set back to false.
        /// </summary>
        public async Task UpdateLiveScore()
        {
            if (updateLiveInCorso) return;
            await Global.AttendiInizizializzazione();
            BusyRunning = true;
            await Task.Delay(50);
            await UpdateLiveScore_Task();
            BusyRunning = false;
        }
        /// <summary>
        /// Shared body of both refresh commands. GetLiveScore fills seasonMatch, then
        /// UpdateLiveScore_Aggiorna rebuilds without forcing, so an unchanged payload leaves the
        /// list as it is.
        /// </summary>
        private async Task UpdateLiveScore_Task()
        {
            _saving = false;
            Global.ModuloAttuale = "LiveScoreModel";
			Global.RoutineAttuale = "UpdateLiveScore";
            // GetLiveScore sets and clears the flag itself. This check only stops the refresh when
            // another download is in flight at this moment.
            if (updateLiveInCorso) return;            
            await GetLiveScore();
            await UpdateLiveScore_Aggiorna(false);
            updateLiveInCorso = false;
			ProblemaRicezioneDati(false);
        }
        

        public bool IsRefreshing
        {
            get { return this.isRefreshing; }
            set { this.isRefreshing = value; RaisePropertyChanged("IsRefreshing"); }
        }

        /// <summary>
        /// Downloads into seasonMatch behind the in-progress flag. An exception is swallowed and
        /// seasonMatch keeps the previous payload; the next rebuild then sees the old text and,
        /// unless forced, returns at the oldDatiMatch check.
        /// </summary>
        public async Task GetLiveScore()
        {            
            if (!updateLiveInCorso)
            {
                updateLiveInCorso = true;
                try
                {
                    seasonMatch = await ParseServiceLive.GetLiveScore();
                }
                catch (Exception ex)
                {
				}
				updateLiveInCorso = false;
			}
        }

        /// <summary>
        /// Downloads without the in-progress guard and rebuilds only if the text parses as XML; a
        /// parse failure is skipped silently. The download call sits outside the try, so its
        /// exceptions reach the caller.
        /// </summary>
        public async Task GetCurrentTeamLiveScore()
        {
            seasonMatch = await ParseServiceLive.GetLiveScore();
            try
            {                
                // Parsed only to check the text; the result is thrown away and
                // UpdateLiveScore_Aggiorna parses the text again.
                XDocument.Parse(seasonMatch);
                await UpdateLiveScore_Aggiorna(false);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Scales download progress to a 0–340 range and sets it on the main thread. For example,
        /// Progr 50 of Totale 200 gives (50 * 340) / 200 = 85, and a finished download gives 340.
        /// </summary>
        private void ParseServiceLive_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            Task.Run(async () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DownloadProgress = (e.Progr * 340) / e.Totale;
                });
            });
        }


        /// <summary>
        /// Rebuilds ElencoLiveScoreList from seasonMatch. forzaRefresh true skips the
        /// unchanged-payload check; PushAltraPartita relies on that to redraw new push flags when
        /// the server text has not changed.
        /// </summary>
        public async Task UpdateLiveScore_Aggiorna(Boolean forzaRefresh)
        {
            String squadraPreferita = "";
            // When no favorite team is set, squadraPreferita stays empty, and the favorite-team
            // branch below then matches only teams whose name is empty.
            if (Global.SquadraPreferita != null && Global.SquadraPreferita.Nome != "") squadraPreferita = Global.SquadraPreferita.Nome;

            TextReader xmlData = null;
            xmlLiveScore = new XDocument();

            // "<wait>" leaves the current list, the flags and oldDatiMatch exactly as they were.
            if (seasonMatch != null && seasonMatch == "<wait>")
            {
                return;
            }
            // Null or empty text, text containing "to avoid", or text without "match"
            // (case-insensitive) counts as no matches. The list is emptied and redrawn, all three
            // no-match flags are raised, the stored push ids are removed from settings, and
            // SalvaEventi is called with true and an empty string.
            if (seasonMatch == null || seasonMatch == "" || seasonMatch.ToLower().IndexOf("to avoid") > -1 || seasonMatch.ToLower().IndexOf("match") == -1)
            {
                ElencoLiveScoreList = new List<DetailMatchEnt>();
                View.CreaListaPartite();
                NessunaPartitaInCorso = true;
                NessunaPartitaTuaSquadra = true;
                NoAltrePartiteInCorso = true;
                Plugin.Settings.CrossSettings.Current.Remove("partitepush");
                await eventiVideoService.SalvaEventi(true, "");
                return;
            }

            NessunaPartitaInCorso = false;
            NessunaPartitaTuaSquadra = false;
            NoAltrePartiteInCorso = false;

            // The cleaned text replaces seasonMatch, so the comparison and the parse below both
            // use it.
            seasonMatch = PulisciHtml(seasonMatch);

            if (oldDatiMatch == seasonMatch && !forzaRefresh) return;
            // oldDatiMatch is updated before parsing. A payload that fails to parse is still
            // remembered, so the same text on the next pass returns at the check above unless
            // forced.
            oldDatiMatch = seasonMatch;

            xmlData = new StringReader(seasonMatch);

            // If parsing fails, the method returns without touching the list or the view.
            try { xmlLiveScore = XDocument.Load(xmlData); } catch (Exception ex) { return; }

            // Orders Match elements by the text of Priority, then League, then Date, all
            // descending. These are string comparisons, so "9" sorts above "10". A Match without
            // any of those three elements makes this line throw. The later sort is stable, so this
            // order only survives among matches that end up with the same Priorita.
            var livescoreList = (from livescore in xmlLiveScore.Descendants("Match").OrderByDescending(a => a.Element("Priority").Value).ThenByDescending(a => a.Element("League").Value).ThenByDescending(a => a.Element("Date").Value)
                                 select new DetailMatchEnt
                                 {
                                     // Id falls back to "0" and FixtureId to the Id element.
                                     // HomeTeam and AwayTeam are read without null checks for
                                     // Incontro, Risultato and the crest lookups, so every Match
                                     // needs both elements. Priorita is read from "Priorita", not
                                     // "Priority", defaults to 10, and is overwritten in the loop
                                     // below.
                                     Id = livescore.Element("Id") == null ? "0" : livescore.Element("Id").Value,
                                     FixtureId = (livescore.Element("FixtureMatch_Id") == null ? livescore.Element("Id").Value : livescore.Element("FixtureMatch_Id").Value),
                                     DataCompleta = (livescore.Element("Date") == null ? DateTime.Now : (DateTime)livescore.Element("Date")),
                                     Data = livescore.Element("Date") == null ? "" : ((DateTime)livescore.Element("Date")).ToString("d"),
                                     Ora = livescore.Element("Date") == null ? "" : ((DateTime)livescore.Element("Date")).ToString("t"),
                                     Incontro = livescore.Element("HomeTeam").Value + " - " + livescore.Element("AwayTeam").Value,
                                     Serie = livescore.Element("League") == null ? "" : livescore.Element("League").Value,
                                     SerieDettaglio = livescore.Element("DetailLeague") == null ? (livescore.Element("League") == null ? "" : livescore.Element("League").Value) : livescore.Element("DetailLeague").Value,
                                     Priorita = livescore.Element("Priorita") == null ? 10 : int.Parse(livescore.Element("Priorita").Value),
                                     Minuto = livescore.Element("Time") == null ? "" : livescore.Element("Time").Value,
                                     Stadio = livescore.Element("Stadium") == null ? "" : livescore.Element("Stadium").Value,
                                     SquadraHome = livescore.Element("HomeTeam") == null ? "": livescore.Element("HomeTeam").Value,
                                     SquadraAway = livescore.Element("AwayTeam") == null ? "": livescore.Element("AwayTeam").Value,
                                     SquadraHome_Id = livescore.Element("HomeTeam_Id") == null ? "" : livescore.Element("HomeTeam_Id").Value,
                                     SquadraAway_Id = livescore.Element("AwayTeam_Id") == null ? "" : livescore.Element("AwayTeam_Id").Value,
                                     Risultato = livescore.Element("HomeTeam").Value + ": " + livescore.Element("HomeGoals").Value + " " + livescore.Element("AwayTeam").Value + ": " + livescore.Element("AwayGoals").Value,                                     
                                     GoalHome = (livescore.Element("HomeGoals") == null || livescore.Element("HomeGoals").Value == "" ? 0 : (int)livescore.Element("HomeGoals")),
                                     GoalAway = (livescore.Element("AwayGoals") == null || livescore.Element("AwayGoals").Value == "" ? 0 : (int)livescore.Element("AwayGoals")),
                                     Commentary = (livescore.Element("Commentary") == null ? false : (livescore.Element("Commentary").Value.ToLower() == "yes" ? true : false)),                                    
                                     HomeStemma = (from squadra in Global.SquadreList where squadra.Value.Nome.ToLower() == (livescore.Element("HomeTeam").Value).ToLower() select squadra.Value.Stemma).FirstOrDefault(),
                                     AwayStemma = (from squadra in Global.SquadreList where squadra.Value.Nome.ToLower() == (livescore.Element("AwayTeam").Value).ToLower() select squadra.Value.Stemma).FirstOrDefault(),
                                     DettaglioGoalHome = (livescore.Element("HomeGoalDetails") != null && livescore.Element("HomeGoalDetails").Value != "" ? ((from evento in livescore.Element("HomeGoalDetails").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) orderby (evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : evento) select new Goal
                                     {
                                         // Goal details are ';'-separated "minute:scorer" entries,
                                         // split at the first colon and sorted by the text before
                                         // it as strings. For example, "12:X;5:Y" gives "12"
                                         // before "5". An entry with no colon sorts by its whole
                                         // text and gets an empty Minuto and an empty Marcatore.
                                         Minuto = ( evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : ""),
                                         Marcatore = ( evento.IndexOf(":") > -1 ? evento.Substring(evento.IndexOf(":") + 1) : "")
                                     }).ToList()) : new List<Goal>()),
                                     DettaglioGoalAway = (livescore.Element("AwayGoalDetails") != null && livescore.Element("AwayGoalDetails").Value != "" ? ((from evento in livescore.Element("AwayGoalDetails").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) orderby (evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : evento) select new Goal
                                     {
                                         // Away goals follow the same rule. Below, the coach and
                                         // referee fields keep only the first ';' entry. Lineup
                                         // lists are null, not empty, when their element is
                                         // missing or blank, unlike the goal, card and
                                         // substitution lists, which become empty lists.
                                         Minuto = (evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : ""),
                                         Marcatore = (evento.IndexOf(":") > -1 ? evento.Substring(evento.IndexOf(":") + 1) : "")
                                     }).ToList()) : new List<Goal>()),
                                     DettaglioVideoGoalHome = (livescore.Element("VideoHomeGoalDetails") != null && livescore.Element("VideoHomeGoalDetails").Value != "" ? ((from evento in livescore.Element("VideoHomeGoalDetails").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) 
                                     select (evento)).ToList()) : new List<String>()),
                                     DettaglioVideoGoalAway = (livescore.Element("VideoAwayGoalDetails") != null && livescore.Element("VideoAwayGoalDetails").Value != "" ? ((from evento in livescore.Element("VideoAwayGoalDetails").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                               select (evento)).ToList()) : new List<String>()),
                                     DettaglioCartelliniGialliHome = (livescore.Element("HomeTeamYellowCardDetails") != null && livescore.Element("HomeTeamYellowCardDetails").Value != "" ? ((from evento in livescore.Element("HomeTeamYellowCardDetails").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) orderby (evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : evento) select new Evento
                                     {
                                         // Yellow cards, red cards and substitutions use the same
                                         // "minute:player" format and sort as goals, but fill
                                         // Evento.Giocatore.
                                         Minuto = (evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : ""),
                                         Giocatore = (evento.IndexOf(":") > -1 ? evento.Substring(evento.IndexOf(":") + 1) : ""),                                         
                                     }).ToList()) : new List<Evento>()),
                                     DettaglioCartelliniGialliAway = (livescore.Element("AwayTeamYellowCardDetails") != null && livescore.Element("AwayTeamYellowCardDetails").Value != "" ? ((from evento in livescore.Element("AwayTeamYellowCardDetails").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) orderby (evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : evento) select new Evento
                                     {
                                         Minuto =( evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : ""),
                                         Giocatore = (evento.IndexOf(":") > -1 ? evento.Substring(evento.IndexOf(":") + 1) : ""),                                         
                                     }).ToList()) : new List<Evento>()),
                                     DettaglioCartelliniRossiHome = (livescore.Element("HomeTeamRedCardDetails") != null && livescore.Element("HomeTeamRedCardDetails").Value != "" ? ((from evento in livescore.Element("HomeTeamRedCardDetails").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) orderby (evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : evento) select new Evento
                                     {
                                         Minuto = ( evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : ""),
                                         Giocatore = ( evento.IndexOf(":") > -1 ? evento.Substring(evento.IndexOf(":") + 1) : ""),                                         
                                     }).ToList()) : new List<Evento>()),
                                     DettaglioCartelliniRossiAway = (livescore.Element("AwayTeamRedCardDetails") != null && livescore.Element("AwayTeamRedCardDetails").Value != "" ? ((from evento in livescore.Element("AwayTeamRedCardDetails").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) orderby (evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : evento) select new Evento
                                     {
                                         Minuto = (evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : ""),
                                         Giocatore = (evento.IndexOf(":") > -1 ? evento.Substring(evento.IndexOf(":") + 1) : ""),                                         
                                     }).ToList()) : new List<Evento>()),
                                     DettaglioSostitutiHome = (livescore.Element("HomeSubDetails") != null && livescore.Element("HomeSubDetails").Value != "" ? ((from evento in livescore.Element("HomeSubDetails").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) orderby (evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : evento) select new Evento
                                     {
                                         Minuto = ( evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : ""),
                                         Giocatore = (evento.IndexOf(":") > -1 ? evento.Substring(evento.IndexOf(":") + 1) : ""),                                         
                                     }).ToList()) : new List<Evento>()),
                                     DettaglioSostitutiAway = (livescore.Element("AwaySubDetails") != null && livescore.Element("AwaySubDetails").Value != "" ? ((from evento in livescore.Element("AwaySubDetails").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) orderby (evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : evento) select new Evento
                                     {
                                         Minuto = ( evento.IndexOf(":") > -1 ? evento.Substring(0, evento.IndexOf(":")) : ""),
                                         Giocatore = (evento.IndexOf(":") > -1 ? evento.Substring(evento.IndexOf(":") + 1) : ""),                                         
                                     }).ToList()) : new List<Evento>()),
                                     Videos = (livescore.Element("Videos") != null && livescore.Element("Videos").Value != "" ? ((from video in livescore.Element("Videos").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                     select new Video()
                                     {
                                         // Video entries are "label*url", split at the first '*';
                                         // an entry without '*' gets an empty Base and an empty
                                         // Url. The loop below sets Videos to null for any match
                                         // that has not finished.
                                         Base = (video.IndexOf("*") > -1 ? video.Substring(0, video.IndexOf("*")) : ""),
                                         Url = (video.IndexOf("*") > -1 ? video.Substring(video.IndexOf("*") + 1) : "")
                                     }).ToList()) : new List<Video>()),
                                     AllenatoreHome = (livescore.Element("HomeLineUpCoach") != null && livescore.Element("HomeLineUpCoach").Value != "" ? ((from allen in livescore.Element("HomeLineUpCoach").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) select allen).ToList().ElementAt(0)) : ""),
                                     AllenatoreAway = (livescore.Element("AwayLineUpCoach") != null && livescore.Element("AwayLineUpCoach").Value != "" ? ((from allen in livescore.Element("AwayLineUpCoach").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) select allen).ToList().ElementAt(0)) : ""),
                                     Arbitro = (livescore.Element("Referee") != null && livescore.Element("Referee").Value != "" ? ((from arbitro in livescore.Element("Referee").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) select arbitro).ToList().ElementAt(0)) : ""),
                                     FormazionePortiereHome = (livescore.Element("HomeLineupGoalkeeper") != null && livescore.Element("HomeLineupGoalkeeper").Value != "" ? ((from evento in livescore.Element("HomeLineupGoalkeeper").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) select (evento)).ToList()) : null),
                                     FormazioneDifesaHome = (livescore.Element("HomeLineupDefense") != null && livescore.Element("HomeLineupDefense").Value != "" ? ((from evento in livescore.Element("HomeLineupDefense").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) select (evento)).ToList()) : null),
                                     FormazioneCentrocampoHome = (livescore.Element("HomeLineupMidfield") != null && livescore.Element("HomeLineupMidfield").Value != "" ? ((from evento in livescore.Element("HomeLineupMidfield").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) select (evento)).ToList()) : null),
                                     FormazioneAttaccoHome = (livescore.Element("HomeLineupForward") != null && livescore.Element("HomeLineupForward").Value != "" ? ((from evento in livescore.Element("HomeLineupForward").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) select (evento)).ToList()) : null),
                                     FormazionePortiereAway = (livescore.Element("AwayLineupGoalkeeper") != null && livescore.Element("AwayLineupGoalkeeper").Value != "" ? ((from evento in livescore.Element("AwayLineupGoalkeeper").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) select evento).ToList()) : null),
                                     FormazioneDifesaAway = (livescore.Element("AwayLineupDefense") != null && livescore.Element("AwayLineupDefense").Value != "" ? ((from evento in livescore.Element("AwayLineupDefense").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) select  (evento)).ToList()) : null),
                                     FormazioneCentrocampoAway = (livescore.Element("AwayLineupMidfield") != null && livescore.Element("AwayLineupMidfield").Value != "" ? ((from evento in livescore.Element("AwayLineupMidfield").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) select (evento)).ToList()) : null),
                                     FormazioneAttaccoAway = (livescore.Element("AwayLineupForward") != null && livescore.Element("AwayLineupForward").Value != "" ? ((from evento in livescore.Element("AwayLineupForward").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries) select evento).ToList()) : null),
                                     GlobalPushEnabled = (Global.MaxPushAltrePartite != 0),
                                 }).ToList();



            // Rebuilds Global.PushAltrePartite from the "partitepush" setting on every pass; for
            // example, "101;205" gives the keys "id-match-101" and "id-match-205". A repeated id
            // makes Dictionary.Add throw ArgumentException. Split keeps empty entries, so "101;"
            // also adds the key "id-match-".
            String pushPartiteConfigurate = "";
			Global.PushAltrePartite = new Dictionary<string, string>();            
			pushPartiteConfigurate = CrossSettings.Current.GetValueOrDefault("partitepush", "");
            if (pushPartiteConfigurate.Length > 0)
            {
                foreach (String match in pushPartiteConfigurate.Split(";".ToCharArray()))
                {
                    Global.PushAltrePartite.Add("id-match-" + match, ("id-match-" + match));
                }
            }


            // Builds into the backing field directly, so a single change notification is raised
            // once the list is complete.
            _elencoLiveScoreList = new List<DetailMatchEnt>();

            foreach (DetailMatchEnt match in livescoreList)
            {

                // Only a match whose Minuto contains "finished" keeps its video links.
                if (match.Minuto.ToLower().IndexOf("finished") == -1)
                {
                    match.Videos = null;
                }

                // Matches of the favorite team are marked for push with IsEnabled false. They are
                // never added to Global.PushAltrePartite, so they do not count against
                // MaxPushAltrePartite.
                if (match.SquadraHome.ToLower() == squadraPreferita.ToLower() || match.SquadraAway.ToLower() == squadraPreferita.ToLower())
                {
                    match.NotifichePush = true;
                    match.IsEnabled = false;
                }
                else
                {                    
                    match.IsEnabled = true;
                    if (Global.PushAltrePartite.ContainsKey("id-match-" + match.Id))
                    {
                        match.NotifichePush = true;
                    }
                    else
                    {
                        match.NotifichePush = false;
                    }
                }

                // Every match starts at Priorita 30, which discards the parsed value. A kept match
                // involving App.SquadraApp becomes 90 with PropriaSquadra -1; otherwise a
                // push-selected match becomes 80. So the list shows app-team matches, then push
                // matches, then the rest.
                match.Priorita = 30;

                // Only matches whose series country from App.ImpostaSerieDaNome equals the
                // selected series country, or is "All", are kept. Push flags are set even on the
                // matches dropped here.
                if ((App.ImpostaSerieDaNome(match.Serie.ToLower()).Paese == Global.SerieSelezionata.Paese) || (App.ImpostaSerieDaNome(match.Serie.ToLower()).Paese == "All"))
                {
                    _elencoLiveScoreList.Add(match);
                    if (match.SquadraHome.ToLower() == App.SquadraApp.ToLower() || match.SquadraAway.ToLower() == App.SquadraApp.ToLower())
                    {
                        match.Priorita = 90;
                        match.PropriaSquadra = -1;
                    }
                    else
                    if (match.NotifichePush)
                    {
                        match.Priorita = 80;
                    }
                }
            }


            // OrderByDescending is stable, so inside each of the 90, 80 and 30 groups the earlier
            // Priority/League/Date order is kept.
            _elencoLiveScoreList = _elencoLiveScoreList.OrderByDescending(e => e.Priorita).ToList();

            // The series name shows only on the first match of each run of equal SerieDettaglio.
            // For example, series A, A, B, A give true, false, true, true.
            String serieLast = "";
            foreach (DetailMatchEnt match in _elencoLiveScoreList)
            {
                match.NomeSerieIsVisible = (serieLast == "" || serieLast != match.SerieDettaglio) ? true : false;
                serieLast = match.SerieDettaglio;
            }


            // Raised by hand because the backing field was assigned directly; the view then
            // rebuilds its list from ElencoLiveScoreList.
            RaisePropertyChanged("ElencoLiveScoreList");

            View.CreaListaPartite();

        }

        public bool NessunaPartitaInCorso
        {
            get { return this._nessunaPartitaInCorso; }
            set { this._nessunaPartitaInCorso = value; RaisePropertyChanged("NessunaPartitaInCorso"); }
        }

        public bool NessunaPartitaTuaSquadra
        {
            get { return this._nessunaPartitaTuaSquadra; }
            set { this._nessunaPartitaTuaSquadra = value; RaisePropertyChanged("NessunaPartitaTuaSquadra"); }
        }
        public bool AttendereInizioMatch
        {
            get { return this._attendereInizioMatch; }
            set { this._attendereInizioMatch = value; RaisePropertyChanged("AttendereInizioMatch"); }
        }
        public bool NoAltrePartiteInCorso
        {
            get { return this._noAltrePartiteInCorso; }
            set { this._noAltrePartiteInCorso = value; RaisePropertyChanged("NoAltrePartiteInCorso"); }
        }
        /// <summary>
        /// Plain storage with no change notification.
        /// </summary>
        public IEnumerable<DetailMatchEnt> match
        {
            get { return this._match; }
            set { this._match = value; }
        }
        public List<DetailMatchEnt> ElencoLiveScoreList
        {
            get { return _elencoLiveScoreList; }
            set { _elencoLiveScoreList = value; RaisePropertyChanged("ElencoLiveScoreList"); }
        }
        public DetailMatchEnt DettaglioPartitaLive
        {
            get { return _dettaglioPartitaLive; }
            set { _dettaglioPartitaLive = value; RaisePropertyChanged("DettaglioPartitaLive"); }
        }
        /// <summary>
        /// Notifies only when a different list reference is assigned; changing the contents of the
        /// same list raises nothing.
        /// </summary>
        public List<Video> VideoPartitaList
        {
            get { return _videoPartitaList; }
            set
            {
                if (_videoPartitaList != value)
                {
                    _videoPartitaList = value;
                    RaisePropertyChanged("VideoPartitaList");
                }
            }
        }


        public bool CommandBarVisible
        {
            get { return _commandBarVisible; }
            set { _commandBarVisible = value; RaisePropertyChanged("CommandBarVisible"); }
        }

        /// <summary>
        /// Removes only the literal escaped sequence "&amp;amp;nbsp;" and leaves other entities
        /// alone. The input is non-null on its one call path, because null text returns earlier.
        /// </summary>
        private String PulisciHtml(String paragrafo)
        {            
            String newParagrafo = paragrafo.Replace("&amp;nbsp;","");
            return newParagrafo;
        }


        public RelayCommand DettaglioAltrePartiteCommand { get; private set; }

        private bool CanDettaglioAltrePartite()
        {
            return true;
        }

        void DettaglioAltrePartite()
        {

        }
        public List<DetailMatchEnt> AltrePartiteList
        {
            get { return _altrePartiteList; }
            set { _altrePartiteList = value; RaisePropertyChanged("AltrePartiteList"); }
        }

        public DetailMatchEnt PushMatch
        {
            get { return _pushMatch; }
            set { _pushMatch = value; RaisePropertyChanged("PushMatch"); }
        }

        /// <summary>
        /// Toggles push for one match, enforces the limit, stores the choice, saves it on the
        /// server and forces a rebuild. matchId must be in the current list, or PushMatch is null
        /// and the next line throws. Because the method is async void, its exceptions do not reach
        /// the caller.
        /// </summary>
        public async void PushAltraPartita(String matchId)
        {

            PushMatch = (from score in _elencoLiveScoreList.ToList() where score.Id == matchId select score).FirstOrDefault();

            BusyRunning = true;


            if (_pushMatch.NotifichePush)
            {
                _pushMatch.NotifichePush = false;
                if (Global.PushAltrePartite.ContainsKey("id-match-" + _pushMatch.Id)) Global.PushAltrePartite.Remove("id-match-" + _pushMatch.Id);
            }
            else
            {
                // The limit counts every stored id, including those loaded from settings. With
                // MaxPushAltrePartite 3 and three ids stored, turning on a fourth returns with
                // nothing changed. With a maximum of 0, the test Count >= 0 is always true, so no
                // match can be turned on.
                if (Global.PushAltrePartite.Count >= Global.MaxPushAltrePartite)
                {
                    BusyRunning = false;
                    return;
                }
                _pushMatch.NotifichePush = true;
                if (!Global.PushAltrePartite.ContainsKey("id-match-" + _pushMatch.Id)) Global.PushAltrePartite.Add("id-match-" + _pushMatch.Id, "id-match-" + _pushMatch.Id);
            }

            String pushAltrePartite = "";
            String matchSel = "";

            // Removes the "id-match-" prefix from each key and joins the ids with ';' (for example
            // "101;205"), the same format UpdateLiveScore_Aggiorna reads back.
            foreach (KeyValuePair<string, string> item in Global.PushAltrePartite)
            {
                matchSel = item.Key.Replace("id-match-", "");
                if (pushAltrePartite == "") pushAltrePartite = matchSel;
                else pushAltrePartite = pushAltrePartite + ";" + matchSel;
            }

            CrossSettings.Current.AddOrUpdateValue("partitepush", pushAltrePartite);


            _pushModificati = true;

            // The list stays disabled while the server save and the forced rebuild run. The
            // rebuild is forced because the payload has not changed and would otherwise stop at
            // the oldDatiMatch check; it reloads the flags from the setting written above.
            ElencoLiveIsEnabled = false;

            // The server result is not checked. The local setting was already updated whether or
            // not the save succeeded.
            await SalvaPushAltrePartite(_pushMatch.Id, PushMatch.SquadraHome, PushMatch.SquadraAway, _pushMatch.NotifichePush);
            await UpdateLiveScore_Aggiorna(true);

            ElencoLiveIsEnabled = true;


            BusyRunning = false;


        }

        /// <summary>
        /// Returns the service's result, or false when the call throws.
        /// </summary>
        public async Task<bool> SalvaPushAltrePartite(String matchId, String teamHome, String teamAway, Boolean attiva)
        {
            bool ret = false;
            try
            {
                ret = await ParseServicePush.SalvaPushAltrePartite(matchId, teamHome, teamAway, attiva);
            }
            catch
            {
            }
            return ret;
        }
        public String HelpPushAltrePartite
        {
            // Puts the current MaxPushAltrePartite value in place of the "%1" marker in the
            // localized help text.
            get { return AppResources.helpaltrepartite.Replace("%1",Global.MaxPushAltrePartite.ToString()); }
        }
        public Boolean NotifichePushIsEnabled
        {
            // Push for other matches is available only when MaxPushAltrePartite is not zero.
            get { return (Global.MaxPushAltrePartite == 0 ? false : true); }
        }

        public RelayCommand<Entities.DetailMatchEnt> MostraVideoPartitaCommand { get; private set; }
        private bool CanMostraVideoPartita(DetailMatchEnt match)
        {
            return true;
        }
        /// <summary>
        /// match.Videos must be non-null and non-empty, because its first entry's Url becomes the
        /// starting video. Unfinished matches have Videos set to null in the rebuild, so passing
        /// one here throws at ElementAt.
        /// </summary>
        public async void MostraVideoPartita(DetailMatchEnt match)
        {
            if (match != null)
            {
                App.DettaglioVideoModel.VideoList = match.Videos;
                App.DettaglioVideoModel.VideoUrl = match.Videos.ElementAt(0).Url;
                _dettaglioVideoPage = new DettaglioVideoPage();
                await View.Navigation.PushAsync(_dettaglioVideoPage);
            }
        }

        public RelayCommand<Entities.Evento> MostraVideoEventoPartitaCommand { get; private set; }
        private bool CanMostraVideoEventoPartita(Evento evento)
        {
            return true;
        }
        /// <summary>
        /// With one id, VideoList is left empty and only VideoUrl is set. With several, each id
        /// becomes a numbered entry; for example, three ids give "Video #1" to "Video #3", each
        /// with the base URL plus the id. In both cases the first id is the starting video.
        /// </summary>
        public async void MostraVideoEventoPartita(Evento evento)
        {
            if (evento != null && evento.VideoIds != null && evento.VideoIds.Count() > 0)
            {
                if(evento.VideoIds.Count == 1)
                {                
                    App.DettaglioVideoModel.VideoList = new List<Video>();
                }
                else
                {
                    int idx = 0;
                    App.DettaglioVideoModel.VideoList = new List<Video>();
                    foreach (String id in evento.VideoIds)
                    {
                        idx++;
                        App.DettaglioVideoModel.VideoList.Add(new Video() { Base = "Video #" + idx.ToString(), Url = Global.GoalEvent.VideoBaseUrl + id });
                    }
                }
                App.DettaglioVideoModel.VideoUrl = Global.GoalEvent.VideoBaseUrl + evento.VideoIds.ElementAt(0);
                _dettaglioVideoPage = new DettaglioVideoPage();
                await View.Navigation.PushAsync(_dettaglioVideoPage);
            }
        }

        /// <summary>
        /// Returns false when the local flag is false and MenuBarIsVisible otherwise. The setter
        /// changes only the local flag.
        /// </summary>
        public Boolean MenuBarIsVisible2
        {
            get { return (menuBarIsVisible == false ? false : MenuBarIsVisible); }
            set
            {
                menuBarIsVisible = value;
                RaisePropertyChanged("MenuBarIsVisible2");
            }
        }

        /// <summary>
        /// Plain accessors with no change notification; Inizializza resets the in-progress flag
        /// through UpdateLiveInCorso.
        /// </summary>
        public bool UpdateLiveInCorso { get => updateLiveInCorso; set => updateLiveInCorso = value; }
        public string OldDatiMatch { get => oldDatiMatch; set => oldDatiMatch = value; }
    }
}
