/*
 * Drives the live score screen: it fetches a live-scores XML string from a cloud service, turns
 * each Match element into a DetailMatchEnt, filters and ranks them for the list, and for one
 * chosen match builds a timeline of goals, cards, substitutions and phase markers. Loads run
 * through UpdateLiveScore or the timer entry, then GetLiveScore, then UpdateLiveScore_Aggiorna.
 * The rebuild stops early when the payload equals oldDatiMatch, and a fetch is skipped while
 * updateLiveInCorso or BusyRunningDownload is set. The tab index in _dettaglioPivotIndex decides
 * how far the rebuild goes and what it loads afterwards: comments, text commentary, player rosters
 * and goal video searches. The class also posts comments and replies, stores per-match push
 * toggles under the "partitepush" setting, and downloads, plays and sends live sounds.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using GalaSoft.MvvmLight.Command;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Services;
using ElneRen.Views;
using ElneRen.Resx;

using Xamarin.Forms;

using System.IO;
using HtmlAgilityPack;

using Plugin.Settings;

namespace ElneRen.ViewModel
{
    public class LiveScoreModel : ModelBase
    {
        /// <summary>
        /// Holds the parsed live payload. UpdateLiveScore_Aggiorna replaces it with an empty
        /// document at the start of every call, before any early return, and loads it only when the
        /// text has changed.
        /// </summary>
        XDocument xmlLiveScore;

        
        int _partitaIndex;

        int _numGoalHome;
        int _numGoalAway;
        bool _swInizioPartita;
        bool _swFinePrimoTempo;
        bool _swInizioSecondoTempo;
        bool _swFinePartita;
        /// <summary>
        /// These phase switches persist across refreshes. A reading of that phase sets each one,
        /// and the toast for the following phase clears it, so each toast is queued at most once
        /// per transition.
        /// </summary>
        bool _swPartitaInCorso;
        bool _swPrepartita;
        bool _swIntervallo;
        /// <summary>
        /// Reset to false at the start of each detail rebuild and set only by the three finished
        /// states, so it reflects the current reading alone.
        /// </summary>
        bool _swPartitaFinita;
        bool swNonRileggereLiveScore;

        /// <summary>
        /// Wires each command to its handler and gives each cloud concern its own service instance.
        /// With no favourite team the detail pivot starts on index 4, the index AbilitaFormazioni
        /// uses; it is set through the property setter, so the command bar hides.
        /// </summary>
        public LiveScoreModel()
        {
            VisualizzaDettaglioLiveScoreCommand = new AsyncCommand(VisualizzaDettaglioLiveScore, CanVisualizzaDettaglioLiveScore);
            UpdateLiveScoreTimerCommand = new AsyncCommand(UpdateLiveScoreTimer, CanUpdateLiveScoreTimer);
            UpdateLiveScoreCommand = new AsyncCommand(UpdateLiveScore, CanUpdateLiveScore);
            UpdateLiveScoreTimerCommand = new AsyncCommand(UpdateLiveScoreTimer, CanUpdateLiveScoreTimer);
            DettaglioAltrePartiteCommand = new RelayCommand(DettaglioAltrePartite, CanDettaglioAltrePartite);
            AggiungiCommentoCommand = new RelayCommand(AggiungiCommento, CanAggiungiCommento);
            ConfermaCommentoCommand = new RelayCommand(ConfermaCommento, CanConfermaCommento);
            AnnullaCommentoCommand = new RelayCommand(AnnullaCommento, CanAnnullaCommento);
            AggiungiReplicaCommand = new RelayCommand<int>(AggiungiReplica, CanAggiungiReplica);
            AbilitaAllLivesCommand = new RelayCommand(AbilitaAllLives);
            AbilitaLiveMatchCommand = new RelayCommand(AbilitaLiveMatch);
            AbilitaCommentiCommand = new AsyncCommand(AbilitaCommenti);
            AbilitaFormazioniCommand = new RelayCommand(AbilitaFormazioni);
            AbilitaSintesiPartitaCommand = new AsyncCommand(AbilitaSintesiPartita);
            AbilitaCronacaPartitaCommand = new AsyncCommand(AbilitaCronacaPartita);
            ApriDettaglioAvatarCommand = new RelayCommand<object>(ApriDettaglioAvatar);
            ChiudiDettaglioAvatarCommand = new RelayCommand<object>(ChiudiDettaglioAvatar);

            MostraVideoPartitaCommand = new RelayCommand<DetailMatchEnt>(MostraVideoPartita, CanMostraVideoPartita);

            MostraVideoEventoPartitaCommand = new RelayCommand<Evento>(MostraVideoEventoPartita, CanMostraVideoEventoPartita);

            ShowSoundCommand = new AsyncCommand(ShowSound);
            PlaySoundCommand = new AsyncCommand(PlaySound);
            SendSoundCommand = new AsyncCommand(SendSound);
            AnnullaSendSoundCommand = new AsyncCommand(AnnullaSendSound);
            AnnullaDownloadSoundCommand = new RelayCommand(AnnullaDownloadSound);


            ParseServiceLive = App.CreateService.CloudService();
            ParseServiceCommenti = App.CreateService.CloudService();
            ParseServicePush = App.CreateService.CloudService();
            ParseServiceCommentary = App.CreateService.CloudService();
            ParseRosaSquadra = App.CreateService.CloudService();

            // mediaService is first taken from App.MediaService in its field initializer, so a
            // platform service is created here only when the app had none yet. SendSound
            // separately fills App.MediaService itself.
            if (mediaService == null)
            {
                mediaService = App.CreateService.MediaService();
            }

            if (Global.SquadraPreferita == null)
            {
                DettaglioPivotIndex = 4;
            }
        }

        LiveScorePage _view;
        /// <summary>
        /// UpdateLiveScore_Aggiorna and the comment and sound handlers call View directly, so it
        /// must be set before a load reaches them; the calls to _view for the banner check for null
        /// first.
        /// </summary>
        public LiveScorePage View
        {
            get { return _view; }
            set
            {
                _view = value;
                RaisePropertyChanged("View");
            }
        }

           /// <summary>
           /// PushAltraPartita sets this false while it saves a toggle and reloads the list, and
           /// back to true afterwards.
           /// </summary>
           bool _elencoLiveIsEnabled = true;
        public bool ElencoLiveIsEnabled
        {
            get { return _elencoLiveIsEnabled; }
            set { 
                _elencoLiveIsEnabled = value;    
                RaisePropertyChanged("ElencoLiveIsEnabled");
            }
        }

        /// <summary>
        /// Resets the refresh and save guards and the cached payloads, then clears the selected
        /// match id. Clearing the id goes through the setter, so the stored setting is cleared too.
        /// Finally it opens the all-matches tab, whose handler starts a full load. Emptying
        /// oldDatiMatch makes the next payload count as new even when the server text is unchanged.
        /// </summary>
        public void Inizializza()
        { 
            BusyRunning = false;
            
            oldDatiMatch = "";
            seasonMatch = "";
            UpdateLiveInCorso = false;
            BusyRunningDownload = false;
            eventiGoalOld = "";
            _saving = false;

            PartitaLiveId = "";

            AbilitaAllLives();

        }

        string _partitaLiveId = "";
        /// <summary>
        /// The setter also writes the value to the persisted "PartitaLiveId" setting.
        /// UpdateLiveScore_Aggiorna reads that setting, not this field, to choose the detail match,
        /// so the choice is kept in the device settings.
        /// </summary>
        public string PartitaLiveId
        {
            get { return _partitaLiveId; }
            set {
                _partitaLiveId = value;
                RaisePropertyChanged("PartitaId");
                CrossSettings.Current.AddOrUpdateValue("PartitaLiveId", value);
            }
        }



        public AsyncCommand VisualizzaDettaglioLiveScoreCommand { get; private set; }
        private bool CanVisualizzaDettaglioLiveScore()
        {
            return true;
        }
        /// <summary>
        /// Opens the single-match view. It clears the save and push-change flags and closes the
        /// comment box. AbilitaLiveMatch is async void and not awaited, and it starts its own
        /// UpdateLiveScore. The awaited call that follows returns at once when that first fetch
        /// already holds updateLiveInCorso.
        /// </summary>
        private async Task VisualizzaDettaglioLiveScore()
        {
            _saving = false;
            _pushModificati = false;
            InserisciCommentoVisible = false;

            AbilitaLiveMatch();
            await UpdateLiveScore();
        }

        public AsyncCommand UpdateLiveScoreTimerCommand { get; private set; }
        private bool CanUpdateLiveScoreTimer()
        {
            return true;
        }
        /// <summary>
        /// Timer entry: it waits for global start-up but raises no BusyRunning.
        /// UpdateLiveScore_Task is started without await, so this task completes when the pipeline
        /// reaches its first pending await, and exceptions from the pipeline are not observed here.
        /// </summary>
        public async Task UpdateLiveScoreTimer()
        {
            if (updateLiveInCorso)
                return;
            await Global.AttendiInizizializzazione();
            UpdateLiveScore_Task();
        }

        public AsyncCommand UpdateLiveScoreCommand { get; private set; }
        private bool CanUpdateLiveScore()
        {
            return true;
        }
        /// <summary>
        /// Returns without loading while another fetch holds updateLiveInCorso. Otherwise it waits
        /// for global start-up and runs the full pipeline with BusyRunning raised around it.
        /// </summary>
        public async Task UpdateLiveScore()
        {
            if (updateLiveInCorso)
                return;
            await Global.AttendiInizizializzazione();
            BusyRunning = true;
            // The page's own loads (first open, tab switch, refresh) rebuild even unchanged data;
            // the timer's refresh keeps the rule below.
            oldDatiMatch = "";
            await UpdateLiveScore_Task();
            BusyRunning = false;
        }
        /// <summary>
        /// Shared pipeline: fetch into seasonMatch, rebuild from it, then report reception as
        /// working with ProblemaRicezioneDati(false). This second updateLiveInCorso check covers
        /// callers that passed an earlier check before a concurrent fetch started. GetLiveScore
        /// swallows service errors and leaves seasonMatch unchanged when it skips or fails, so the
        /// rebuild then works on the previous text.
        /// </summary>
        private async Task UpdateLiveScore_Task()
        {
            _saving = false;
            Global.ModuloAttuale = "LiveScoreModel";
            Global.RoutineAttuale = "UpdateLiveScore";

            if (updateLiveInCorso)
                return;

            await GetLiveScore();
            await UpdateLiveScore_Aggiorna();
            ProblemaRicezioneDati(false);
        }


        bool isRefreshing;
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                RaisePropertyChanged("IsRefreshing");
            }
        }

        
        

        /// <summary>
        /// Fetches the raw live-scores text into seasonMatch unless a fetch is already running or a
        /// sound download holds BusyRunningDownload. The guard flag is set before the await and
        /// cleared after it. A failing call is swallowed, and seasonMatch keeps the previous text.
        /// </summary>
        public async Task GetLiveScore()
        {

            if (!updateLiveInCorso && !_busyRunningDownload)
            {
                updateLiveInCorso = true;

                try
                {
                    seasonMatch = await ParseServiceLive.GetLiveScore();
                }
                catch (Exception)
                {
                }

                updateLiveInCorso = false;
            }
        }
        /// <summary>
        /// Variant that skips the updateLiveInCorso and download checks. It fetches, then rebuilds
        /// only if the text parses as XML. A malformed payload, or any error thrown by the rebuild,
        /// ends the method silently. The fetch itself sits outside the try, so a service error
        /// reaches the caller.
        /// </summary>
        public async Task GetCurrentTeamLiveScore()
        {

            seasonMatch = await ParseServiceLive.GetLiveScore();

            try
            {
                XDocument.Parse(seasonMatch);
                await UpdateLiveScore_Aggiorna();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Scales a download progress report to the range 0 to 340 on the main thread. Multiplying
        /// before dividing keeps integer precision: 50 of 200 gives 50*340/200 = 85.
        /// </summary>
        private void ParseServiceLive_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            Task.Run(async () =>
            {
                Device.BeginInvokeOnMainThread(
                () =>
                {
                    DownloadProgress = e.Progr * Convert.ToInt32(340) / e.Totale;
                }
            );

            });


        }


        /// <summary>
        /// Turns seasonMatch into ElencoLiveScoreList and, on the detail tabs, into
        /// DettaglioPartitaLive and EventiPartita. It first rejects empty or unusable text, then
        /// normalises it and compares it with oldDatiMatch, parses it, projects every Match
        /// element, and filters and ranks the list; on tab 0 it stops there. Otherwise it picks the
        /// detail match, derives the match phase and builds timeline events. It then starts video,
        /// roster, comment and commentary loads as the visible tab requires.
        /// </summary>
        public async Task UpdateLiveScore_Aggiorna()
        {

            // squadraPreferita stays empty when no favourite team is set, and the favourite-team
            // comparisons below then compare team names against the empty string.
            string squadraPreferita = "";
            if (Global.SquadraPreferita != null && Global.SquadraPreferita.Nome != "")
            {
                squadraPreferita = Global.SquadraPreferita.Nome;
            }

            TextReader reader = null;
            // xmlLiveScore is emptied before any early return, so after a skipped or failed load
            // it no longer holds the previous document.
            xmlLiveScore = new XDocument();

            // A "<wait>" reply leaves the list, the detail and the page exactly as they were.
            if (seasonMatch != null && seasonMatch == "<wait>")
                return;

            // Empty text, text containing "to avoid", or text with no "match" anywhere
            // (case-insensitive) counts as no live data. In that case pending comment pushes are
            // cleaned, the list is emptied and View.CreaListaPartite runs, and both no-match flags
            // go up. The stored push selection and the comments are dropped, video events are
            // saved through SalvaEventi(true), and _view.AggiungiBanner is called.
            if (seasonMatch == null || seasonMatch == "" ||
                seasonMatch.ToLower().IndexOf("to avoid") > -1 ||
                seasonMatch.ToLower().IndexOf("match") == -1)
            {
                // PulisciPushCommenti is async void, so this cleanup runs on without being
                // awaited.
                PulisciPushCommenti();

                ElencoLiveScoreList = new List<DetailMatchEnt>();
                View.CreaListaPartite();
                NessunaPartitaInCorso = true;
                NessunaPartitaTuaSquadra = true;

                CrossSettings.Current.Remove("partitepush");
                CommentiList = new List<Commento>();

                await eventiVideoService.SalvaEventi(true);

                if (_view != null)
                {
                    _view.AggiungiBanner();
                }

                return;
            }

            if (_view != null)
            {
                _view.NascondiBanner();
            }

            // Removes "&amp;nbsp;" and fixes the casing of the team element names.
            // XElement.Element matches names case-sensitively, and the query below asks for
            // "HomeTeam" and "AwayTeam".
            seasonMatch = PulisciHtml(seasonMatch);
            seasonMatch = seasonMatch.Replace("Hometeam", "HomeTeam");
            seasonMatch = seasonMatch.Replace("Awayteam", "AwayTeam");
            
            // The comparison uses the normalised text, and oldDatiMatch is updated before parsing.
            // A malformed payload is therefore tried once and then skipped until the server text
            // changes or a page load clears oldDatiMatch.
            if (oldDatiMatch == seasonMatch)
                return;

            oldDatiMatch = seasonMatch;
            
            reader = new StringReader(seasonMatch);

            try
            {
                // A parse failure ends the rebuild with the previous list and detail still bound.
                xmlLiveScore = XDocument.Load(reader);
            }
            catch (Exception)
            {
                return ;
            }

            // Deferred LINQ query: nothing is projected until the foreach below.
            // Global.SquadreList and Global.MaxPushAltrePartite are therefore read at that point,
            // and an error in any element throws from that loop; a Match without HomeTeam or with
            // a non-numeric Priority is one such case. Rows are ordered by the Priority, League
            // and Date texts, all descending and compared as strings. The later sort by Priorita
            // is stable and keeps this order among equal ranks.
            IEnumerable<DetailMatchEnt> match =
          from a in xmlLiveScore.Descendants("Match")

          orderby a.Element("Priority").Value descending, a.Element("League").Value descending, a.Element("Date").Value descending
          select new DetailMatchEnt
          {
              // Missing elements fall back to these values: Id "0", FixtureId taken from Id,
              // Priorita 10, empty strings, and goal counts of 0. Each Details element is a
              // ';'-separated list of "minute:name" items: "12':Name A;67':Name B" gives two
              // entries, the first with Minuto "12'" and name "Name A", and items without ':' keep
              // empty fields. Video items split at the first '*' into Base and Url, and coach and
              // referee keep the first ';' item. Lineup lines become lists, or null when missing
              // or empty. Crests come from the first Global.SquadreList team whose name matches
              // case-insensitively.
              Id = a.Element("Id") != null ? a.Element("Id").Value : "0",
              FixtureId = a.Element("FixtureMatch_Id") != null ? a.Element("FixtureMatch_Id").Value : a.Element("Id").Value,

              DataCompleta = a.Element("Date") != null ? (DateTime)a.Element("Date") : DateTime.Now,
              Data = a.Element("Date") != null ? ((DateTime)a.Element("Date")).ToString("d") : "",
              Ora = a.Element("Date") != null ? ((DateTime)a.Element("Date")).ToString("t") : "",

              Incontro = a.Element("HomeTeam").Value + " - " + a.Element("AwayTeam").Value,
              Serie = a.Element("League") != null ? a.Element("League").Value : "",
              SerieDettaglio = a.Element("DetailLeague") != null ? a.Element("DetailLeague").Value : a.Element("League") != null ? a.Element("League").Value : "",

              Priorita = a.Element("Priority") != null ?  int.Parse(a.Element("Priority").Value) : 10,
              
              Minuto = a.Element("Time") != null ? a.Element("Time").Value : "",
              Stadio = a.Element("Stadium") != null ? a.Element("Stadium").Value : "",
              SquadraHome = a.Element("HomeTeam") != null ? a.Element("HomeTeam").Value : "",
              SquadraAway = a.Element("AwayTeam") != null ? a.Element("AwayTeam").Value : "",
              SquadraHome_Id = a.Element("HomeTeam_Id") != null ? a.Element("HomeTeam_Id").Value : "",
              SquadraAway_Id = a.Element("AwayTeam_Id") != null ? a.Element("AwayTeam_Id").Value : "",
              Risultato = a.Element("HomeTeam").Value + ": " + a.Element("HomeGoals").Value + " " + a.Element("AwayTeam").Value + ": " + a.Element("AwayGoals").Value,
              GoalHome = a.Element("HomeGoals") == null || a.Element("HomeGoals").Value == "" ?
                                    0 : (int)a.Element("HomeGoals"),
              GoalAway = a.Element("AwayGoals") == null || a.Element("AwayGoals").Value == "" ?
                                    0 : (int)a.Element("AwayGoals"),
              Commentary = (a.Element("Commentary") != null && a.Element("Commentary").Value.ToLower() == "yes"),


              HomeStemma = Global.SquadreList.Where(squadra => squadra.Value.Nome.ToLower() == a.Element("HomeTeam").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault(),
              AwayStemma = Global.SquadreList.Where(squadra => squadra.Value.Nome.ToLower() == a.Element("AwayTeam").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault(),

              DettaglioGoalHome = a.Element("HomeGoalDetails") != null && a.Element("HomeGoalDetails").Value != "" ?
                                        (a.Element("HomeGoalDetails").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                                                OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g).
                                                                Select(g => new Goal
                                                                { 
                                                                    Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                    Marcatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                }).ToList() : new List<Goal>() { },

              
              DettaglioGoalAway = a.Element("AwayGoalDetails") != null && a.Element("AwayGoalDetails").Value != "" ?
                                        (a.Element("AwayGoalDetails").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                                                OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g).
                                                                Select(g => new Goal
                                                                {
                                                                    Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                    Marcatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                }).ToList() : new List<Goal>() { },

              DettaglioVideoGoalHome = a.Element("VideoHomeGoalDetails") != null && a.Element("VideoHomeGoalDetails").Value != "" ?
                                        (a.Element("VideoHomeGoalDetails").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                                                Select(g => g).ToList() : new List<string>() { },

              DettaglioVideoGoalAway = a.Element("VideoAwayGoalDetails") != null && a.Element("VideoAwayGoalDetails").Value != "" ?
                                        (a.Element("VideoAwayGoalDetails").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                                                Select(g => g).ToList() : new List<string>() { },


              DettaglioCartelliniGialliHome = a.Element("HomeTeamYellowCardDetails") != null && a.Element("HomeTeamYellowCardDetails").Value != "" ?
                                        (a.Element("HomeTeamYellowCardDetails").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                                                OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g).
                                                                Select(g => new Evento
                                                                {
                                                                    Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                    Giocatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                }).ToList() : new List<Evento>() { },
              DettaglioCartelliniGialliAway = a.Element("AwayTeamYellowCardDetails") != null && a.Element("AwayTeamYellowCardDetails").Value != "" ?
                                        (a.Element("AwayTeamYellowCardDetails").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                                                OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g).
                                                                Select(g => new Evento
                                                                {
                                                                    Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                    Giocatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                }).ToList() : new List<Evento>() { },


              
              DettaglioCartelliniRossiHome = a.Element("HomeTeamRedCardDetails") != null && a.Element("HomeTeamRedCardDetails").Value != "" ?
                                        (a.Element("HomeTeamRedCardDetails").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                                                OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g).
                                                                Select(g => new Evento
                                                                {
                                                                    Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                    Giocatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                }).ToList() : new List<Evento>() { },
              
              DettaglioCartelliniRossiAway = a.Element("AwayTeamRedCardDetails") != null && a.Element("AwayTeamRedCardDetails").Value != "" ?
                                        (a.Element("AwayTeamRedCardDetails").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                                                OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g).
                                                                Select(g => new Evento
                                                                {
                                                                    Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                    Giocatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                }).ToList() : new List<Evento>() { },
              
              DettaglioSostitutiHome = a.Element("HomeSubDetails") != null && a.Element("HomeSubDetails").Value != "" ?
                                        (a.Element("HomeSubDetails").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                                                OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g).
                                                                Select(g => new Evento
                                                                {
                                                                    Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                    Giocatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                }).ToList() : new List<Evento>() { },
              DettaglioSostitutiAway = a.Element("AwaySubDetails") != null && a.Element("AwaySubDetails").Value != "" ?
                                        (a.Element("AwaySubDetails").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                                                OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g).
                                                                Select(g => new Evento
                                                                {
                                                                    Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                    Giocatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                }).ToList() : new List<Evento>() { },


                Videos = a.Element ("Videos") != null && a.Element("Videos").Value != "" ?
                                        (a.Element("Videos").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                                                Select(g => new Video
                                                                {
                                                                    Base = g.IndexOf("*") > -1 ? g.Substring(0, g.IndexOf("*")) : "",
                                                                    Url = g.IndexOf("*") > -1 ? g.Substring(g.IndexOf("*") + 1) : ""
                                                                }).ToList(): new List<Video>() { },


              AllenatoreHome = a.Element("HomeLineUpCoach") != null && a.Element("HomeLineUpCoach").Value != "" ?
                                                    (a.Element("HomeLineUpCoach").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList().ElementAt(0) : "",
              
              AllenatoreAway = a.Element("AwayLineUpCoach") != null && a.Element("AwayLineUpCoach").Value != "" ?
                                                    (a.Element("AwayLineUpCoach").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList().ElementAt(0) : "",
              
              Arbitro = a.Element("Referee") != null && a.Element("Referee").Value != "" ?
                                                    (a.Element("Referee").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList().ElementAt(0) : "",
              
              FormazionePortiereHome = a.Element("HomeLineupGoalkeeper") == null || a.Element("HomeLineupGoalkeeper").Value == "" ?
                                        null : (a.Element("HomeLineupGoalkeeper").Value).Split(new Char[]{';'},StringSplitOptions.RemoveEmptyEntries).
                                            ToList(),
              FormazioneDifesaHome = a.Element("HomeLineupDefense") == null || a.Element("HomeLineupDefense").Value == "" ?
                                        null : (a.Element("HomeLineupDefense").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                            ToList(),
              FormazioneCentrocampoHome = a.Element("HomeLineupMidfield") == null || a.Element("HomeLineupMidfield").Value == "" ?
                                        null : (a.Element("HomeLineupMidfield").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                            ToList(),
              FormazioneAttaccoHome = a.Element("HomeLineupForward") == null || a.Element("HomeLineupForward").Value == "" ?
                                        null : (a.Element("HomeLineupForward").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                            ToList(),
              
              FormazionePortiereAway = a.Element("AwayLineupGoalkeeper") == null || a.Element("AwayLineupGoalkeeper").Value == "" ?
                                        null : (a.Element("AwayLineupGoalkeeper").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                            ToList(),
              FormazioneDifesaAway = a.Element("AwayLineupDefense") == null || a.Element("AwayLineupDefense").Value == "" ?
                                        null : (a.Element("AwayLineupDefense").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                            ToList(),
              FormazioneCentrocampoAway = a.Element("AwayLineupMidfield") == null || a.Element("AwayLineupMidfield").Value == "" ?
                                        null : (a.Element("AwayLineupMidfield").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                            ToList(),
              FormazioneAttaccoAway = a.Element("AwayLineupForward") == null || a.Element("AwayLineupForward").Value == "" ?
                                        null : (a.Element("AwayLineupForward").Value).Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).
                                            ToList(),

              GlobalPushEnabled = Global.MaxPushAltrePartite == 0 ? false : true,



          };

            // Rebuilds Global.PushAltrePartite from the stored "partitepush" setting on every
            // rebuild: "101;205" gives the keys "id-match-101" and "id-match-205". Dictionary.Add
            // throws on a repeated id; PushAltraPartita writes the setting from the dictionary's
            // own keys, so each id appears there once.
            string partitePush = "";
            Global.PushAltrePartite = new Dictionary<string, string>();
            partitePush = CrossSettings.Current.GetValueOrDefault("partitepush", "");
            if (partitePush.Length > 0)
            {
                foreach (string p in partitePush.Split(";".ToCharArray()[0]))
                {
                    Global.PushAltrePartite.Add("id-match-" + p, "id-match-" + p);
                }
            }

 
            _elencoLiveScoreList = new List<DetailMatchEnt>();

            // Enumerating the query here creates the DetailMatchEnt objects. The list keeps these
            // same instances, so later edits to the detail match, such as its localised Minuto or
            // its Videos, also show in the list.
            foreach (DetailMatchEnt score in match)
            {
                // Videos are kept only for matches whose Minuto contains "finished" in any case.
                if (score.Minuto.ToLower().IndexOf("finished") == -1)
                {
                    score.Videos = null;
                }

                
                // A favourite-team match always has push on and its toggle disabled. Any other
                // match can be toggled and shows push on only if its id is in
                // Global.PushAltrePartite.
                if (score.SquadraHome.ToLower() == squadraPreferita.ToLower() || score.SquadraAway.ToLower() == squadraPreferita.ToLower())
                {
                    score.NotifichePush = true;
                    score.IsEnabled = false;
                }
                else
                {
                    score.IsEnabled = true;
                    if (Global.PushAltrePartite.ContainsKey("id-match-" + score.Id))
                    {
                        score.NotifichePush = true;
                    }
                    else
                    {
                        score.NotifichePush = false;
                    }
                }

                // Overwrites the parsed Priority with rank 30. Matches kept below get 90 when they
                // involve App.SquadraApp, which also sets PropriaSquadra to -1, or 80 when push is
                // on.
                score.Priorita = 30;

                // Keeps only matches whose series, looked up by lower-cased name, belongs to the
                // selected series' country or to "All". The other matches get their flags set but
                // are not listed.
                if (App.ImpostaSerieDaNome(score.Serie.ToLower()).Paese == Global.SerieSelezionata.Paese ||
                    App.ImpostaSerieDaNome(score.Serie.ToLower()).Paese == "All")
                {
                    _elencoLiveScoreList.Add(score);

                    if (score.SquadraHome.ToLower() == App.SquadraApp.ToLower() || score.SquadraAway.ToLower() == App.SquadraApp.ToLower())
                    {
                        score.Priorita = 90;
                        score.PropriaSquadra = -1;
                    }
                    else
                        if ((score.NotifichePush))
                        {
                            score.Priorita = 80;
                        }

                }
            }

            // OrderByDescending is a stable sort, so within each rank the query's XML order
            // survives. Ranks 30, 90, 30, 80 become 90, 80, then the two 30s in their original
            // order.
            _elencoLiveScoreList = _elencoLiveScoreList.OrderByDescending(e => e.Priorita).ToList();
 

            // A series header shows only on the first row of each run of equal SerieDettaglio
            // values: A, A, B, A gives true, false, true, true.
            string precedenteSerie = "";
            foreach (DetailMatchEnt d in _elencoLiveScoreList)
            {
                
                d.NomeSerieIsVisible = (
                                        precedenteSerie == "" || 
                                         precedenteSerie != d.SerieDettaglio
                                        );

                precedenteSerie = d.SerieDettaglio;
            }


            // On the all-matches tab (index 0) the list is all that is needed:
            // View.CreaListaPartite runs, and the detail, events, comments and commentary are left
            // untouched.
            if (_dettaglioPivotIndex == 0)
            {
                View.CreaListaPartite();
                return;
            }

            // Reads the persisted selection straight into the field, bypassing the setter, so
            // nothing is written back.
            _partitaLiveId= CrossSettings.Current.GetValueOrDefault("PartitaLiveId", "");

            // Without a stored id, the detail match is the first listed match involving the
            // favourite team. With a stored id, the match with that Id is taken. If that match
            // involves the favourite team, the local id is cleared; the stored setting is not
            // changed.
            if (_partitaLiveId == null || _partitaLiveId == "")
            {
                _dettaglioPartitaLive = _elencoLiveScoreList.
                                            Where(m => m.SquadraHome.ToLower() == squadraPreferita.ToLower() || m.SquadraAway.ToLower() == squadraPreferita.ToLower()).FirstOrDefault();
            }
            else
            {
                _dettaglioPartitaLive = _elencoLiveScoreList.
                                                        Where(l => l.Id == _partitaLiveId).FirstOrDefault();

                if (_dettaglioPartitaLive != null && (_dettaglioPartitaLive.SquadraAway.Trim().ToLower() == squadraPreferita.Trim().ToLower() ||
                            _dettaglioPartitaLive.SquadraHome.Trim().ToLower() == squadraPreferita.Trim().ToLower()))
                {
                    _partitaLiveId = "";
                }
            }

            // The rest of the rebuild runs only while a stored id remains. That is the case when
            // the id names a match that does not involve the favourite team, or a match missing
            // from the list, where the detail is null and the else branch below resets the phase
            // state. In every other case the method returns here, with _dettaglioPartitaLive
            // assigned but no change raised and no events built.
            if (_partitaLiveId == "")
                return;


            // Keeps a serialised snapshot of the detail in dettaglioPartitaStringOld. A
            // serialisation error is ignored and leaves the previous snapshot in place.
            string dettaglioPartitaString = "";
            try
            {
                dettaglioPartitaString = Global.Serialize(_dettaglioPartitaLive);
                dettaglioPartitaStringOld = dettaglioPartitaString;
            }
            catch (Exception)
            {
            }

            List<Evento> eventi = new List<Evento>();

            // timingPartita stays -1 unless Minuto is a plain number. _enumTimingPartita starts at
            // None and is set by the reading below.
            int timingPartita = -1;
            string descrMin = "";
            EnumTimingPartita _enumTimingPartita = EnumTimingPartita.None;
            _swPartitaFinita = false;

            if (_dettaglioPartitaLive != null)
            {
                NessunaPartitaInCorso = false;
                SintesiCronacaIsVisible = _dettaglioPartitaLive.Commentary;

                // Minuto is lower-cased with apostrophes removed. "67'" parses to 67 and gives
                // SecondoTempo, since 46 and above count as the second half, while "12'" gives
                // PrimoTempo. Any numeric reading sets _swPartitaInCorso, which the half-time
                // toast needs.
                descrMin = _dettaglioPartitaLive.Minuto.ToLower().Replace("\'", "");
                if (int.TryParse(descrMin, out timingPartita))
                {
                    if (timingPartita < 46)
                    {
                        _enumTimingPartita = EnumTimingPartita.PrimoTempo;
                    }
                    else
                    {
                        _enumTimingPartita = EnumTimingPartita.SecondoTempo;
                    }

                    _swPartitaInCorso = true;
                }
                else
                {
                    // Text states map to a phase and replace Minuto with a localised label. The
                    // three finished states set _swPartitaFinita, while "halftime" and "not
                    // started" set the switches that gate the next toast. Any other text leaves
                    // the phase at None and Minuto unchanged.
                    switch (descrMin)
                    {
                        case "waiting for extra time":
                            _swPartitaFinita = false;
                            _enumTimingPartita = EnumTimingPartita.PrimoTempoSupplementare;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_attesaextratime;
                            break;

                        case "extra time - 1st half":
                            _swPartitaFinita = false;
                            _enumTimingPartita = EnumTimingPartita.PrimoTempoSupplementare;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_primotemposupplementare;
                            break;

                        case "extra time - 2nd half":
                            _swPartitaFinita = false;
                            _enumTimingPartita = EnumTimingPartita.SecondoTempoSupplementare;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_secondotemposupplementare;
                            break;

                        case "waiting for penalty":
                            _swPartitaFinita = false;
                            _enumTimingPartita = EnumTimingPartita.PartitaFinita;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_waitingforpenalty;
                            break;
                        
                        case "finished ap":
                            _swPartitaFinita = true;
                            _enumTimingPartita = EnumTimingPartita.PartitaFinita;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_finitaap;
                            break; 

                        case "finished aet":
                            _swPartitaFinita = true;
                            _enumTimingPartita = EnumTimingPartita.PartitaFinita;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_finitaaet;
                            break;

                        case "finished":
                            _swPartitaFinita = true;
                            _enumTimingPartita = EnumTimingPartita.PartitaFinita;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_finita;
                            break;

                        case "halftime":
                            _swIntervallo = true;
                            _enumTimingPartita = EnumTimingPartita.Intervallo;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_intervallo;
                            break;

                        case "not started":
                            _swPrepartita = true;
                            _enumTimingPartita = EnumTimingPartita.Prepartita;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_noniniziata;
                            break;
                    }
                }

                // Match videos are kept only when this reading says the match is finished.
                if (!_swPartitaFinita)
                {
                   _dettaglioPartitaLive.Videos = null;
                }

                // Home goals become timeline events with Tipo 0, side "A" and the ball icon. The
                // minute text loses apostrophes and any "0+" or "5+": "90+3'" becomes "93", which
                // is 46 or more and so second half. An empty minute gives TimingPartita None.
                if (_dettaglioPartitaLive.DettaglioGoalHome != null && _dettaglioPartitaLive.DettaglioGoalHome.Count > 0)
                {
                    eventi.AddRange(
                        from a in _dettaglioPartitaLive.DettaglioGoalHome
                        select new Evento()
                        {
                            // Goals and red cards get a Guid. CercaEventiVideo uses it to attach
                            // search results to the event.
                            Guid = System.Guid.NewGuid().ToString(),

                            
                            TimingPartita = (a.Minuto != null && a.Minuto != "") ? 
                                            (int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")) < 46 ?
                                            EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) :
                                            EnumTimingPartita.None,
                            Minuto = a.Minuto,
                            MinutoInt = int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")),
                            Giocatore = a.Marcatore,
                            Tipo = 0,
                            Descrizione = "",
                            LinkImage = "/Assets/pallone.png",
                            AwayHome = "A"
                        }); 
                }

                // Away goals mirror the home block with side "B", so the timeline sort can place
                // home events before away events at the same minute.
                if (_dettaglioPartitaLive.DettaglioGoalAway != null && _dettaglioPartitaLive.DettaglioGoalAway.Count > 0)
                {

                    eventi.AddRange(
                        from a in _dettaglioPartitaLive.DettaglioGoalAway
                        select new Evento()
                        {
                            Guid = System.Guid.NewGuid().ToString(),

                            TimingPartita = (a.Minuto != null && a.Minuto != "") ? 
                                            (int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")) < 46 ?
                                            EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.None,
                            Minuto = a.Minuto,
                            MinutoInt = int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")),
                            Giocatore = a.Marcatore,
                            Tipo = 0,
                            Descrizione = "",
                            LinkImage = "/Assets/pallone.png",
                            AwayHome = "B"
                        });
                }

                // Server-supplied video ids are used only when goal events are enabled and the
                // client does not run its own search. The n-th ';' item of VideoHomeGoalDetails
                // goes to the n-th home goal in the order of DettaglioGoalHome, split on ',':
                // "v1,v2;v3" gives the first goal [v1, v2] and the second [v3]. Goals beyond the
                // last item get no ids.
                if (!Global.GoalEvent.UseClient && Global.GoalEvent.IsEnabled)
                {

                    if (_dettaglioPartitaLive.DettaglioVideoGoalHome != null && _dettaglioPartitaLive.DettaglioVideoGoalHome.Count > 0)
                    {
                        int indice = 0;

                        foreach(Evento e in eventi.Where(e => e.Tipo == 0 && e.AwayHome == "A"))
                        {
                            if (_dettaglioPartitaLive.DettaglioVideoGoalHome.Count() > indice)
                            {
                                e.VideoIds = _dettaglioPartitaLive.DettaglioVideoGoalHome.ElementAt(indice).
                                                
                                                        Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).ToList();
                                indice += 1;
                            }
                        }
                    }

                    // The same positional pairing applies to away goals with VideoAwayGoalDetails.
                    if (_dettaglioPartitaLive.DettaglioVideoGoalAway != null && _dettaglioPartitaLive.DettaglioVideoGoalAway.Count > 0)
                    {
                        int indice = 0;
                        foreach (Evento e in eventi.Where(e => e.Tipo == 0 && e.AwayHome == "B"))
                        {
                            if (_dettaglioPartitaLive.DettaglioVideoGoalAway.Count() > indice)
                            {
                                e.VideoIds = _dettaglioPartitaLive.DettaglioVideoGoalAway.ElementAt(indice).
                                                        Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries).ToList();
                                indice += 1;
                            }
                        }
                    }
                }


                // Yellow cards are Tipo 1 and get no Guid; CercaEventiVideo only searches Tipo 0
                // and Tipo 2 events.
                if (_dettaglioPartitaLive.DettaglioCartelliniGialliHome != null && _dettaglioPartitaLive.DettaglioCartelliniGialliHome.Count > 0)
                {

                    eventi.AddRange(
                        from a in _dettaglioPartitaLive.DettaglioCartelliniGialliHome
                        select new Evento()
                        {
                            TimingPartita = (a.Minuto != null && a.Minuto != "") ? 
                                            (int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")) < 46 ?
                                            EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.None,
                            Minuto = a.Minuto,
                            MinutoInt = int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")),
                            Giocatore = a.Giocatore,
                            Tipo = 1,
                            Descrizione = "",
                            LinkImage = "/Assets/cartellinogiallo.png",
                            AwayHome = "A"
                        });
                }


                if (_dettaglioPartitaLive.DettaglioCartelliniGialliAway != null && _dettaglioPartitaLive.DettaglioCartelliniGialliAway.Count > 0)
                {

                    eventi.AddRange(
                        from a in _dettaglioPartitaLive.DettaglioCartelliniGialliAway
                        select new Evento()
                        {
                            TimingPartita = (a.Minuto != null && a.Minuto != "") ? 
                                            (int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")) < 46 ?
                                            EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.None,
                            Minuto = a.Minuto,
                            MinutoInt = int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")),
                            Giocatore = a.Giocatore,
                            Tipo = 1,
                            Descrizione = "",
                            LinkImage = "/Assets/cartellinogiallo.png",
                            AwayHome = "B"
                        });
                }

                // Red cards are Tipo 2 with the red-card icon, one event per ';' item, in the
                // order of DettaglioCartelliniRossiHome.
                if (_dettaglioPartitaLive.DettaglioCartelliniRossiHome != null && _dettaglioPartitaLive.DettaglioCartelliniRossiHome.Count > 0)
                {

                    eventi.AddRange(
                        from a in _dettaglioPartitaLive.DettaglioCartelliniRossiHome
                        select new Evento()
                        {
                            Guid = System.Guid.NewGuid().ToString(),
                            TimingPartita = (a.Minuto != null && a.Minuto != "") ? 
                                            (int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")) < 46 ?
                                            EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.None,
                            Minuto = a.Minuto,
                            MinutoInt = int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")),
                            Giocatore = a.Giocatore,
                            Tipo = 2,
                            Descrizione = "",
                            LinkImage = "/Assets/cartellinorosso.png",
                            AwayHome = "A"
                        });

                }

                if (_dettaglioPartitaLive.DettaglioCartelliniRossiAway != null && _dettaglioPartitaLive.DettaglioCartelliniRossiAway.Count > 0)
                {

                    eventi.AddRange(
                        from a in _dettaglioPartitaLive.DettaglioCartelliniRossiAway
                        select new Evento()
                        {
                            Guid = System.Guid.NewGuid().ToString(),
                            TimingPartita = (a.Minuto != null && a.Minuto != "") ? 
                                            (int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")) < 46 ?
                                            EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.None,
                            Minuto = a.Minuto,
                            MinutoInt = int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")),
                            Tipo = 2,
                            Giocatore = a.Giocatore,
                            Descrizione = "",
                            LinkImage = "/Assets/cartellinorosso.png",
                            AwayHome = "B"
                        });

                }

                // Substitutions are Tipo 3 with the entry icon when the trimmed player text starts
                // with "in ", and Tipo 4 with the exit icon otherwise. "in Name C" gives 3 and
                // "out Name D" gives 4.
                if (_dettaglioPartitaLive.DettaglioSostitutiHome != null && _dettaglioPartitaLive.DettaglioSostitutiHome.Count > 0)
                {

                    eventi.AddRange(
                        from a in _dettaglioPartitaLive.DettaglioSostitutiHome
                        select new Evento()
                        {
                            TimingPartita = (a.Minuto != null && a.Minuto != "") ? 
                                            (int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")) < 46 ?
                                            EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.None,
                            Minuto = a.Minuto,
                            MinutoInt = int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")),
                            Giocatore = a.Giocatore,
                            Tipo = a.Giocatore.Trim().StartsWith("in ") ? 3 : 4,
                            LinkImage = a.Giocatore.Trim().StartsWith("in ") ? "/Assets/entrata.png" : "/Assets/uscita.png",
                            AwayHome = "A"
                        });
                }

                if (_dettaglioPartitaLive.DettaglioSostitutiAway != null && _dettaglioPartitaLive.DettaglioSostitutiAway.Count > 0)
                {

                    eventi.AddRange(
                        from a in _dettaglioPartitaLive.DettaglioSostitutiAway
                        select new Evento()
                        {
                            TimingPartita = (a.Minuto != null) ? 
                                            (int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")) < 46 ?
                                            EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.None,
                            Minuto = a.Minuto,
                            MinutoInt = int.Parse(a.Minuto.Replace("\'", "").Replace("0+", "").Replace("5+", "")),
                            Giocatore = a.Giocatore,
                            Tipo = a.Giocatore.Trim().StartsWith("in ") ? 3 : 4,
                            Descrizione = "",
                            LinkImage = a.Giocatore.Trim().StartsWith("in ") ? "/Assets/entrata.png" : "/Assets/uscita.png",
                            AwayHome = "B"
                        });
                }


                string precedenteMessaggio;
                string successivoMessaggio;

                precedenteMessaggio = "";
                successivoMessaggio = "";

                // Phase-change toasts are collected here as pairs of message and score text.
                List<CodiceDescr> toastDaVisualizzare = new List<CodiceDescr>();

                // When the detail match involves the favourite team, AttendereInizioMatch is true
                // while the phase is None or has numeric value 0, and the live-sound button is
                // offered. For other matches the button is hidden. The ShowLiveSoundIsVisible
                // setter can still override a true value.
                if (_dettaglioPartitaLive.SquadraHome.ToLower() == squadraPreferita.ToLower() ||
                    _dettaglioPartitaLive.SquadraAway.ToLower() == squadraPreferita.ToLower())
                {
                    NessunaPartitaTuaSquadra = false;

                    if (_enumTimingPartita == EnumTimingPartita.None || (int)_enumTimingPartita == 0)
                    {
                        AttendereInizioMatch = true;
                    }
                    else
                    {
                        AttendereInizioMatch = false;
                    }


                    ShowLiveSoundIsVisible = true;
                }
                else
                {
                    ShowLiveSoundIsVisible = false;
                }

                // The VideoPartitaList setter raises a change only for a new reference; the
                // explicit raise that follows also covers the case where the value is the same.
                VideoPartitaList = _dettaglioPartitaLive.Videos;
                RaisePropertyChanged("VideoPartitaList");



                // Phase markers are Tipo 99 events with MinutoInt -1, added by the phase's numeric
                // value. Value 0 adds the Prepartita marker, above 0 the InizioPrimoTempo marker,
                // above 2 the Intervallo marker, and above 3 the InizioSecondoTempo marker. A
                // finished reading adds the PartitaFinita marker. Several apply at once, so a
                // later phase also carries all earlier markers.
                if ((int)_enumTimingPartita == 0)
                {
                    Evento _metaPartita = new Evento()
                    {
                        TimingPartita = EnumTimingPartita.Prepartita,
                        Minuto = "", MinutoInt = -1, Giocatore = "", Tipo = 99,
                        Descrizione = AppResources.live_descr_noniniziata,
                        LinkImage = "/Assets/wait.png",
                        AwayHome = "A"
                    };
                    eventi.Add(_metaPartita);

                }


             
                if ((int)_enumTimingPartita > 0) // Inizio primo tempo
                {
                    Evento _metaPartita = new Evento()
                    {
                        TimingPartita = EnumTimingPartita.InizioPrimoTempo,
                        Minuto = "", MinutoInt = -1, Giocatore = "", Tipo = 99,
                        Descrizione = AppResources.live_descr_iniziata,
                        LinkImage = "/Assets/fischietto.png",
                        AwayHome = "A"
                    };
                    eventi.Add(_metaPartita);
                }

                // The kick-off toast is queued only on a reading of exactly minute 0 that follows
                // a "not started" reading, which had set _swPrepartita. Any first-half reading
                // clears that switch, whether or not the toast was queued.
                if (_enumTimingPartita == EnumTimingPartita.PrimoTempo && _swPrepartita)
                {
                    _swPrepartita = false;

                    if (timingPartita == 0)
                    {
                        precedenteMessaggio = AppResources.live_toast_iniziata;
                        successivoMessaggio = _dettaglioPartitaLive.Risultato;
                        toastDaVisualizzare.Add(new CodiceDescr(precedenteMessaggio, successivoMessaggio));
                    }
                }





                if ((int)_enumTimingPartita >2) // Fine primo tempo
                {
                    Evento _metaPartita = new Evento()
                    {
                        TimingPartita = EnumTimingPartita.Intervallo,
                        Minuto = "", MinutoInt = -1, Giocatore = "", Tipo = 99,
                        Descrizione = AppResources.live_descr_finept,
                        LinkImage = "/Assets/fischietto.png",
                        AwayHome = "A"
                    };
                    eventi.Add(_metaPartita);
                }

                // The half-time toast needs an earlier numeric reading, recorded in
                // _swPartitaInCorso. It clears that switch, so it is queued once per half-time.
                if (_enumTimingPartita == EnumTimingPartita.Intervallo && _swPartitaInCorso)
                {
                    _swPartitaInCorso = false;

                    precedenteMessaggio = AppResources.live_toast_finept;
                    successivoMessaggio = _dettaglioPartitaLive.Risultato;

                    toastDaVisualizzare.Add(new CodiceDescr(precedenteMessaggio, successivoMessaggio));
                }




                if ((int)_enumTimingPartita > 3) // Inizio secondo tempo
                {
                    Evento _metaPartita = new Evento()
                    {
                        TimingPartita = EnumTimingPartita.InizioSecondoTempo,
                        Minuto = "", MinutoInt = -1, Giocatore = "", Tipo = 99, 
                        Descrizione = AppResources.live_descr_iniziost,
                        LinkImage = "/Assets/fischietto.png",
                        AwayHome = "A"
                    };
                    eventi.Add(_metaPartita);
                }

                // The second-half toast is queued only when the first second-half reading after
                // half-time is exactly 46; any second-half reading clears _swIntervallo.
                if (_enumTimingPartita == EnumTimingPartita.SecondoTempo && _swIntervallo)
                {
                    _swIntervallo = false;

                    if (timingPartita == 46)
                    {
                        precedenteMessaggio = AppResources.live_toast_iniziost;
                        successivoMessaggio = _dettaglioPartitaLive.Risultato;

                        toastDaVisualizzare.Add(new CodiceDescr(precedenteMessaggio, successivoMessaggio));


                    }
                }


 



                if (_swPartitaFinita) // Fine secondo tempo
                {
                    Evento _metaPartita = new Evento()
                    {
                        TimingPartita = EnumTimingPartita.PartitaFinita,
                        Minuto = "", MinutoInt = -1, Giocatore = "", Tipo = 99,
                        Descrizione = AppResources.live_descr_finita,
                        LinkImage = "/Assets/fischietto.png",
                        AwayHome = "A"
                    };
                    eventi.Add(_metaPartita);
                }






            }
            else
            {
                // With no detail match, the phase switches and goal counters reset and both
                // no-match flags go up.
                _swFinePrimoTempo = false;
                _swFinePrimoTempo = false;
                _swInizioPartita = false;
                _swInizioSecondoTempo = false;
                _numGoalHome = 0;
                _numGoalAway = 0;
                NessunaPartitaInCorso = true;
                NessunaPartitaTuaSquadra = true;
            }

            // True only when the other-matches list exists and is empty; a null list gives false.
            NoAltrePartiteInCorso = (_altrePartiteList != null && _altrePartiteList.Count == 0);

            // CanAggiungiCommento depends on the detail match and its Id, so the command's enabled
            // state is re-evaluated after each rebuild.
            AggiungiCommentoCommand.RaiseCanExecuteChanged();

            // A quick client-side video pass that asks only the cache (soloEventiCache true). It
            // runs when App.InSubmission is false, Global.NumeroEsecuzioni is above 1, and goal
            // events are enabled for client search. It fills VideoIds and thumbnails on the same
            // Evento objects before the list is published.
            if (!App.InSubmission && Global.NumeroEsecuzioni > 1 && Global.GoalEvent.IsEnabled && Global.GoalEvent.UseClient)
            {
                await CercaEventiVideo(eventi.OrderBy(a => a.MinutoInt).ToList(), true);
                RaisePropertyChanged("EventiPartita");
            }


            // Timeline order: phase descending, then minute descending, then side "A" before "B",
            // then Tipo ascending. Within the second half, a 70th-minute goal comes before a
            // 50th-minute card. At the same minute and side, a goal (Tipo 0) precedes a yellow
            // card (Tipo 1).
            EventiPartita = eventi.OrderByDescending(a => a.TimingPartita).
                                ThenByDescending(a => a.MinutoInt).ThenBy(a => a.AwayHome).
                                    ThenBy(a => a.Tipo).ToList();

                


            RaisePropertyChanged("EventiPartita");
            RaisePropertyChanged("DettaglioPartitaLive");
            RaisePropertyChanged("ElencoLiveScoreList");

            // Background pass, not awaited, that runs only on the single-match index 1 when client
            // search is on. It reads _dettaglioPartitaLive when it starts and works off the UI
            // thread. It loads both rosters, searches videos beyond the cache, and then refreshes
            // the event list.
            Task.Run(async () =>
            {
                if (Global.GoalEvent.IsEnabled && Global.GoalEvent.UseClient && _dettaglioPivotIndex == 1)
                {
                    // GetGiocatori is called with true first; when that returns null or an empty
                    // roster, it is called again with false for the same team id.
                    IList<GiocatoreEnt> rosaSquadraHome  = await ParseRosaSquadra.GetGiocatori(_dettaglioPartitaLive.SquadraHome_Id, true);
                    if (rosaSquadraHome == null || rosaSquadraHome.Count() == 0)
                    {
                        rosaSquadraHome = await ParseRosaSquadra.GetGiocatori(_dettaglioPartitaLive.SquadraHome_Id, false);
                    }

                    IList<GiocatoreEnt> rosaSquadraAway = await ParseRosaSquadra.GetGiocatori(_dettaglioPartitaLive.SquadraAway_Id, true);
                    if (rosaSquadraAway == null || rosaSquadraAway.Count() == 0)
                    {
                        rosaSquadraAway = await ParseRosaSquadra.GetGiocatori(_dettaglioPartitaLive.SquadraAway_Id, false );
                    }

                    // rosaSquadra is replaced only when both lookups returned a list, so a failed
                    // lookup leaves the previous roster in place for the search below.
                    if (rosaSquadraHome != null && rosaSquadraAway != null)
                    {
                        rosaSquadra = rosaSquadraHome.Concat(rosaSquadraAway).ToList();
                    }


                    await CercaEventiVideo(eventi.OrderBy(a => a.MinutoInt).ToList(), false);
                    // Assigning a copy of the list raises EventiPartita, so the page picks up the
                    // VideoIds and thumbnails set on the shared Evento objects.
                    EventiPartita = EventiPartita.ToList();
                }

                return;
            });

            // When the detail match has an Id, comments reload while the comments view is visible.
            // The text commentary reloads while the match view shows its commentary sub-tab, and
            // errors from that reload are swallowed here.
            if (_dettaglioPartitaLive != null && _dettaglioPartitaLive.Id != "")
            {
                if (CommentiIsVisible)
                {
                    CommentiList = (await GetListaCommenti(_dettaglioPartitaLive.Id.ToString()));
                    RaisePropertyChanged("CommentiList");
                }

                try
                {
                    if (LiveMatchIsVisible && CronacaPartitaIsVisible)
                    {
                        await AggiornaCommentary();
                    }
                
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// async void, so callers cannot await it. It calls the service only when
        /// Global.PushCommenti holds entries.
        /// </summary>
        private async void PulisciPushCommenti() 
        {
            if (Global.PushCommenti.Count > 0)
                await ParseServiceCommenti.PulisciPushCommenti();
        }
        
        /// <summary>
        /// _commentary keeps the last raw commentary text. dettaglioPartitaStringOld is the
        /// serialised snapshot written by UpdateLiveScore_Aggiorna and emptied by the tab handlers.
        /// </summary>
        string _commentary = "";
        private DetailMatchEnt _dettaglioPartitaLive;
        public string dettaglioPartitaStringOld = "";


        bool _nessunaPartitaInCorso;
        public bool NessunaPartitaInCorso
        {
            get { return _nessunaPartitaInCorso; }
            set
            {
                _nessunaPartitaInCorso = value;
                RaisePropertyChanged("NessunaPartitaInCorso");
            }
        }

        bool _nessunaPartitaTuaSquadra;
        public bool NessunaPartitaTuaSquadra
        {
            get { return _nessunaPartitaTuaSquadra; }
            set
            {
                _nessunaPartitaTuaSquadra = value;
                RaisePropertyChanged("NessunaPartitaTuaSquadra");
            }
        }

        bool _sintesiCronacaIsVisible;
        public bool SintesiCronacaIsVisible
        {
            get { return _sintesiCronacaIsVisible; }
            set
            {
                _sintesiCronacaIsVisible = value;
                RaisePropertyChanged("SintesiCronacaIsVisible");

                // Turning the commentary option off switches the match view back to the summary
                // sub-tab through AbilitaSintesiPartita, which is not awaited.
                if (!value)
                    AbilitaSintesiPartita();
            }
        }

        bool _attendereInizioMatch;
        public bool AttendereInizioMatch
        {
            get { return _attendereInizioMatch; }
            set
            {
                _attendereInizioMatch = value;
                RaisePropertyChanged("AttendereInizioMatch");
            }
        }

        bool _noAltrePartiteInCorso;
        public bool NoAltrePartiteInCorso {
            get { return _noAltrePartiteInCorso;  }
            set {
                _noAltrePartiteInCorso = value;
                RaisePropertyChanged("NoAltrePartiteInCorso");
            }
        }
        
        public IEnumerable<DetailMatchEnt> match { get; set; }

        List<DetailMatchEnt> _elencoLiveScoreList;
        public List<DetailMatchEnt> ElencoLiveScoreList
        {
            get { return _elencoLiveScoreList; }
            set
            {
                _elencoLiveScoreList = value;
                RaisePropertyChanged("ElencoLiveScoreList");
            }
        }


        public DetailMatchEnt DettaglioPartitaLive
        {
            get { return _dettaglioPartitaLive; }
            set
            {
                _dettaglioPartitaLive = value;
                RaisePropertyChanged("DettaglioPartitaLive");
            }
        }

        /// <summary>
        /// Both teams' rosters combined, filled by the background pass in UpdateLiveScore_Aggiorna
        /// and read by CercaEventiVideo and CercaGiocatoreEnt. It keeps the previous match's
        /// players until both new rosters arrive.
        /// </summary>
        private List<GiocatoreEnt> rosaSquadra { get; set; }

        List<Evento> _eventiPartita;
        public List<Evento> EventiPartita
        {
            get { return _eventiPartita; }
            set
            {
                _eventiPartita = value;
                RaisePropertyChanged("EventiPartita");
            }
        }



        List<Video> _videoPartitaList;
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

        List<DetailMatchEnt> _dettaglioPartiteList;
        public List<DetailMatchEnt> DettaglioPartiteList
        {
            get { return _dettaglioPartiteList; }
            set
            {
                _dettaglioPartiteList = value;
                RaisePropertyChanged("DettaglioPartiteList");
            }
        }


        /// <summary>
        /// The pivot index that DettaglioPivotIndex treats as the comments page; AggiungiCommento
        /// moves the pivot to it.
        /// </summary>
        int _commentiPivotIndex = 1;

        int _dettaglioPivotIndex;
        /// <summary>
        /// Index 0 and the comments index show the command bar, and any other index hides it.
        /// Leaving the comments index also closes the comment box and the avatar panel. The tab
        /// handlers write _dettaglioPivotIndex directly and skip this logic.
        /// </summary>
        public int DettaglioPivotIndex
        {
            get { return _dettaglioPivotIndex; }
            set {
                _dettaglioPivotIndex = value;
                RaisePropertyChanged("DettaglioPivotIndex");

                if (value == 0 || value == _commentiPivotIndex)
                {
                    CommandBarVisible = true;
                }
                else
                {
                    CommandBarVisible = false;
                }

                if (value != _commentiPivotIndex)
                {
                    InserisciCommentoVisible = false;
                    DettaglioAvatarIsVisible = false;
                }
            }
        }


        bool _commandBarVisible = true;
        public bool CommandBarVisible
        {
            get { return _commandBarVisible; }
            set
            {
                _commandBarVisible = value;
                RaisePropertyChanged("CommandBarVisible");
            }
        }


        /// <summary>
        /// Only the encoded "&amp;amp;nbsp;" sequence is removed; other entities stay in the text.
        /// </summary>
        string PulisciHtml(string paragrafo)
        {
            return paragrafo.Replace("&amp;nbsp;", "");
        }


        public RelayCommand DettaglioAltrePartiteCommand { get; private set; }
        private bool CanDettaglioAltrePartite()
        {
            return true;
        }
        /// <summary>
        /// Clears the snapshot, moves to index 0 through the setter so the command bar shows, and
        /// runs the reload command with BusyRunning and swNonRileggereLiveScore raised around the
        /// Execute call.
        /// </summary>
        private void DettaglioAltrePartite()
        {
            dettaglioPartitaStringOld = "";
            DettaglioPivotIndex = 0;
            BusyRunning = true;
            swNonRileggereLiveScore = true;
            UpdateLiveScoreCommand.Execute("");
            swNonRileggereLiveScore = false;
            BusyRunning = false;
            
        }

        List<DetailMatchEnt> _altrePartiteList;
        public List<DetailMatchEnt> AltrePartiteList
        {
            get { return _altrePartiteList; }
            set
            {
                _altrePartiteList = value;
                RaisePropertyChanged("AltrePartiteList");
            }
        }

        bool _pushModificati = false;
        DetailMatchEnt _pushMatch = null;
        public DetailMatchEnt PushMatch
        {
            get { return _pushMatch; }
            set
            {
                _pushMatch = value;
                RaisePropertyChanged("PushMatch");
            }
        }

        /// <summary>
        /// Toggles push notifications for one listed match. Turning one on is refused without a
        /// message once Global.PushAltrePartite already holds Global.MaxPushAltrePartite entries;
        /// with a maximum of 0, nothing can be turned on. The new set is stored as ';'-joined ids
        /// and sent to the server. The list is then reloaded while ElencoLiveIsEnabled is off.
        /// </summary>
        public async void PushAltraPartita(string matchId)
        {
            // Finds the match by Id in the current list. The id must be present, since _pushMatch
            // is dereferenced right after.
            PushMatch = _elencoLiveScoreList.
                                       Select(score => score).ToList().
                                       Where(score => score.Id == matchId).FirstOrDefault();

            string squadraPrefModi = "";

            if (Global.SquadraPreferita != null && Global.SquadraPreferita.Nome != "")
            {
                squadraPrefModi = Global.SquadraPreferita.Nome;
            }

            BusyRunning = true;

            if (_pushMatch.NotifichePush)
            {
                _pushMatch.NotifichePush = false;
                if (Global.PushAltrePartite.ContainsKey("id-match-"+_pushMatch.Id))
                {
                    Global.PushAltrePartite.Remove("id-match-" + _pushMatch.Id);
                }
            }
            else
            {
                // The refusal path clears BusyRunning itself and leaves the match, the dictionary
                // and the stored setting unchanged.
                if (Global.PushAltrePartite.Count >= Global.MaxPushAltrePartite) { BusyRunning = false; return; }
                _pushMatch.NotifichePush = true;
                if (!Global.PushAltrePartite.ContainsKey("id-match-" + _pushMatch.Id))
                {
                    Global.PushAltrePartite.Add("id-match-" + _pushMatch.Id, "id-match-" + _pushMatch.Id);
                }
            }

            string partitePush = "";

            string _id = "";


            // Writes the keys back without their prefix: {"id-match-101", "id-match-205"} gives
            // "101;205", the format UpdateLiveScore_Aggiorna parses on the next rebuild.
            foreach (KeyValuePair<string, string> push in Global.PushAltrePartite)
            {
                _id = push.Key.Replace("id-match-", "");

                if (partitePush == "")
                {
                    partitePush = _id;
                }
                else
                {
                    partitePush += ";" + _id;
                }
            }
            CrossSettings.Current.AddOrUpdateValue("partitepush", partitePush);

            _pushModificati = true;

            ElencoLiveIsEnabled = false;

            // The server result is not checked here; SalvaPushAltrePartite returns false on any
            // error, and the local setting stays updated either way.
            await SalvaPushAltrePartite(_pushMatch.Id, PushMatch.SquadraHome, PushMatch.SquadraAway, _pushMatch.NotifichePush);

            swNonRileggereLiveScore = true;
            
            UpdateLiveScoreCommand.Execute("");

            swNonRileggereLiveScore = false;
            ElencoLiveIsEnabled = true;
        }

        /// <summary>
        /// Returns the service result, or false when the call throws.
        /// </summary>
        public async Task<bool> SalvaPushAltrePartite(string matchId, string teamHome, string teamAway, bool attiva)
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

        /// <summary>
        /// Fills "%1" in the localised help text with Global.MaxPushAltrePartite.
        /// </summary>
        public string HelpPushAltrePartite
        {
            get { return AppResources.helpaltrepartite.Replace("%1", Global.MaxPushAltrePartite.ToString()); }
        }

        bool _notifichePushIsEnabled;
        /// <summary>
        /// Push toggles are offered unless Global.MaxPushAltrePartite is zero.
        /// </summary>
        public bool NotifichePushIsEnabled
        {
            get
            {
                if (Global.MaxPushAltrePartite == 0)
                {
                    return false;
                }
                return true;
            }
        }

        public bool ImopstaSquadraPreferitaVisible
        {
            get
            {
                if (Global.SquadraPreferita == null)
                {
                    return true;
                }
                return false;
            }
        }

        List<Commento> _commentiList; 
        public List<Commento> CommentiList
        {
            get { return _commentiList;  }
            set
            {
                _commentiList = value;
                RaisePropertyChanged("CommentiList");
            }
        }


        Commento _replicaAlCommento;
        public Commento ReplicaAlCommento
        {
            get { return _replicaAlCommento;  }
            set { 
                _replicaAlCommento = value;
                RaisePropertyChanged("ReplicaAlCommento");
            }
        }

        public RelayCommand<int> AggiungiReplicaCommand { get; private set; }
        private bool CanAggiungiReplica(int commentoId)
        {
            return true;
        }
        /// <summary>
        /// Prepares a reply to the comment with the given Id. The stub copies the target's Id,
        /// author and installation and is marked IsReply. ConfermaCommento reads it to fill the
        /// reply fields and to notify only that author. This needs a favourite team, and the Id
        /// must be present in CommentiList.
        /// </summary>
        private void AggiungiReplica(int commentoId)
        {
            if (Global.SquadraPreferita == null)
            {
                return;
            }

            var commento =
                from c in CommentiList.Cast<Commento>()
                where c.Id == commentoId
                select c;

            Commento comm = commento.FirstOrDefault();

            _replicaAlCommento = new Commento()
            {
                Id_Reply = comm.Id.ToString(),
                Id = comm.Id,
                User = comm.User,
                InstallationId = comm.InstallationId,
                IsReply = true,
                

            };

            // The backing field was set directly, so the change is raised by hand. Avatar is
            // raised as well because its setter never raises.
            RaisePropertyChanged("ReplicaAlCommento");
            InserisciCommentoVisible = true;
            RaisePropertyChanged("Avatar");
            _view.SetFocusCommento();

        }


        public RelayCommand AggiungiCommentoCommand { get; private set; }
        private bool CanAggiungiCommento()
        {

            // Commenting needs a detail match with a non-empty Id.
            if (_dettaglioPartitaLive == null || _dettaglioPartitaLive.Id == "")
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Opens the comment box for a new comment. It needs a favourite team. It runs
        /// AbilitaCommentiCommand, which switches views and reloads, loads the user name when
        /// missing, clears the text, and moves the pivot to the comments index through the setter,
        /// which shows the command bar.
        /// </summary>
        private void AggiungiCommento()
        {
            if (Global.SquadraPreferita == null)
            {
                return;
            }

            AbilitaCommentiCommand.Execute("");

            if (Impostazioni.UserName == null || Impostazioni.UserName == "")
                App.ImpostazioniModel.CaricaUserName();

            TestoCommento = "";
            DettaglioPivotIndex = _commentiPivotIndex;
            InserisciCommentoVisible = true;
            RaisePropertyChanged("Avatar");
            _view.SetFocusCommento();

        }



        public string AvatarLink
        {
            get
            {
                
                return Impostazioni.AvatarLink;
            }
        }

      

        string _testoCommento;
        public string TestoCommento
        {
            get { return _testoCommento; }
            set { _testoCommento = value; RaisePropertyChanged("TestoCommento"); }
        }

        bool _replicaAlCommentoVisible;
        public bool ReplicaAlCommentoVisible
        {
            get { return _replicaAlCommentoVisible; }
            set
            {
                _replicaAlCommentoVisible = value;
                RaisePropertyChanged("ReplicaAlCommentoVisible");
            }
        }


        bool _inserisciCommentoVisible;
        /// <summary>
        /// Showing the box calls _view.NascontiBanner and closes the avatar panel; hiding it calls
        /// _view.VisualizzaBanner. The page calls are skipped while no page is attached.
        /// </summary>
        public bool InserisciCommentoVisible
        {
            get { return _inserisciCommentoVisible; }
            set
            {
                _inserisciCommentoVisible = value;
                RaisePropertyChanged("InserisciCommentoVisible");

                if (_view != null)
                {
                    if (_inserisciCommentoVisible)
                    {
                        _view.NascontiBanner();
                    }
                    else
                    {
                        _view.VisualizzaBanner();
                    }
                }

                if (value)
                {
                    DettaglioAvatarIsVisible = false;
                }
            }
        }

        public RelayCommand ConfermaCommentoCommand { get; private set; }
        private bool CanConfermaCommento()
        {
            return true;
        }
        /// <summary>
        /// Posts the typed comment or reply. _saving blocks a second tap while a save runs. The
        /// text must be non-blank and pass the blocked-words check; an invalid text leaves the box
        /// closed with the text kept. After the insert, the comment joins the local list,
        /// notifications go out, the list is re-sorted, and the pending reply is cleared.
        /// </summary>
        private async void ConfermaCommento()
        {
            if (_saving)
                return;

            _saving = true;
            
            BusyRunning = true;

           InserisciCommentoVisible = false;

           _view.UpdateSourceBinding();

            bool testoValido = ((_testoCommento != null) && _testoCommento.Trim() != "");

            if (testoValido)
            {
                testoValido = await ControlloCommento();
            }


            if (testoValido)
            {
                // A new comment gets a stub with IsReply false, so the reply fields below fall
                // back to "0" and empty strings.
                if (_replicaAlCommento == null)
                {
                    _replicaAlCommento = new Commento() { IsReply = false };
                }


                Commento commento = new Commento()
                {
                    TipoCommento = "match",
                    DataOra = DateTime.Now,
                    MatchId = _dettaglioPartitaLive.Id.ToString(),
                    FixtureId = _dettaglioPartitaLive.FixtureId.ToString(),
                    Match = _dettaglioPartitaLive.SquadraHome + " - " + _dettaglioPartitaLive.SquadraAway,
                    TestoCommento = _testoCommento,
                    User = Impostazioni.UserName,
                    DeviceId = Impostazioni.DeviceId,
                    InstallationId = Impostazioni.InstallationId,
                    VotiDown = 0,
                    VotiUp = 0,
                    Id_Reply = !_replicaAlCommento.IsReply ? "0" : _replicaAlCommento.Id.ToString(),
                    User_Reply = !_replicaAlCommento.IsReply ? "" : _replicaAlCommento.User,
                    User_InstallationIdReply = !_replicaAlCommento.IsReply ? "" : _replicaAlCommento.InstallationId,
                    DataOraShort = DateTime.Now.ToString("t"),
                    Visible = true,
                    IsReply = false,
                    Avatar = Avatar.AvatarLink
                };

                
                int risultato;
                // An insert failure drops the comment without a message and releases both
                // BusyRunning and _saving.
                try
                {
                    risultato = await InserisciCommento(commento);
                }
                catch (Exception)
                {
                    BusyRunning = false;
                    _saving = false;
                    return;
                }

                
                // A reply takes its parent's Id, so the Id sort below keeps it with the parent. A
                // new comment takes the Id returned by the insert and an empty Id_Reply.
                if (_replicaAlCommento != null && _replicaAlCommento.IsReply)
                {
                    commento.Id = _replicaAlCommento.Id;
                    commento.IsReply = true;
                }
                else
                {
                    commento.Id = risultato;
                    commento.IsReply = false;
                    commento.Id_Reply = "";
                }

                if (CommentiList.Count == 0)
                {
                    CommentiList.Add(commento);
                }
                else
                {
                    CommentiList.Insert(0, commento);
                }

                // For a new comment, one notification goes to each distinct installation among the
                // listed comments other than this device's: comments from installations X, X and Y
                // notify X and Y once each. Each notified comment is first rewritten in place as a
                // top-level match comment. For a reply, only the replied-to author is notified,
                // unless that author is this device. AggiungiNotifica is not awaited and swallows
                // its errors.
                Dictionary<string, string> installationIdUsers = new Dictionary<string, string>();

                if (!commento.IsReply)
                {
                    foreach (Commento c in CommentiList.ToList())
                    {
                        if (!installationIdUsers.ContainsKey(c.InstallationId) && 
                                                                c.InstallationId != Impostazioni.InstallationId)
                        {
                            installationIdUsers.Add(c.InstallationId, c.InstallationId);
                            c.TipoCommento = "match";
                            c.Match = commento.Match;
                            c.IsReply = false;

                            AggiungiNotifica(c, Avatar.AvatarLink); 
                        }
                    }
                }
                else
                {
                    if (_replicaAlCommento.InstallationId != Impostazioni.InstallationId)
                    {
                        _replicaAlCommento.Match = commento.Match;
                        _replicaAlCommento.MatchId = commento.MatchId;
                        _replicaAlCommento.TipoCommento = "match";
                        _replicaAlCommento.Avatar = Avatar.AvatarLink;
                        _replicaAlCommento.DataOra = commento.DataOra;
                        AggiungiNotifica(_replicaAlCommento, Avatar.AvatarLink);
                    }
                }

                // Sorts by Id descending, then Id_Reply and DataOra ascending, so entries sharing
                // an Id stay together. A new list is assigned, so the page gets a change
                // notification.
                CommentiList = CommentiList.
                                                  Cast<Commento>().
                                                  OrderByDescending(c => c.Id).
                                                  ThenBy(c => c.Id_Reply).
                                                  ThenBy(c => c.DataOra).ToList();
                // Only a new comment scrolls the page to the first entry; a reply leaves the
                // scroll position alone.
                if (!_replicaAlCommento.IsReply)
                {
                    View.ScrollToPrimoCommento(CommentiList.First());
                }

                _replicaAlCommento = null;

                TestoCommento = "";

            }
            BusyRunning = false;
            _saving = false;
        }

        public RelayCommand AnnullaCommentoCommand { get; private set; }
        private bool CanAnnullaCommento()
        {
            return true;
        }
        private void AnnullaCommento()
        {
            InserisciCommentoVisible = false;
            TestoCommento = "";
        }


        /// <summary>
        /// Returns false after an alert when Global.ParoleBloccate rejects the text. The alert
        /// title is the app name with "&lt;team&gt;" replaced by App.SquadraApp.
        /// </summary>
        private async Task<bool> ControlloCommento()
        {
            if (!Global.ParoleBloccate.ParolaCorretta(_testoCommento))
            {
                string messaggioErrore = AppResources.testobloccato;

                await View.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), messaggioErrore, "Ok");
                return false;
            }

            return true;
        }

        bool _cambioNomeUtenteVisible;
        /// <summary>
        /// True when the stored user name contains "guest" in any case.
        /// </summary>
        public bool CambioNomeUtenteVisible
        {
            get
            {
                if (Impostazioni.UserName != null && Impostazioni.UserName.ToLower().Trim().IndexOf("guest") > -1)
                {
                    return true;
                }

                return false;
            }

        }

        public RelayCommand AbilitaAllLivesCommand { get; private set; }
        /// <summary>
        /// The tab handlers share one pattern. Each shows one panel, sets its button to full
        /// opacity and the others to Global.OpacityValue, and writes _dettaglioPivotIndex directly:
        /// 0 list, 1 match, 2 comments, 4 lineups. It then clears the detail snapshot, reloads with
        /// UpdateLiveScore and logs the tab through AggiungiUtilizzoApp. Being async void, its
        /// callers continue before the load ends.
        /// </summary>
        private async void AbilitaAllLives()
        {

            AllLivesIsVisible = true;
            LiveMatchIsVisible = false;
            CommentiIsVisible = false;
            FormazioniIsVisible = false;

            AllLivesButtonOpacity = 1;
            LiveMatchButtonOpacity = Global.OpacityValue;
            CommentiButtonOpacity = Global.OpacityValue;
            FormazioniButtonOpacity = Global.OpacityValue;

            _dettaglioPivotIndex = 0;
            dettaglioPartitaStringOld = "";
            await UpdateLiveScore();

            App.MainModel.AggiungiUtilizzoApp("live", "list", "");
        }

        public RelayCommand AbilitaLiveMatchCommand { get; private set; }
        /// <summary>
        /// Also closes the sound panel and status message before loading. Assigning
        /// LiveMatchIsVisible resets the match view to its summary sub-tab.
        /// </summary>
        private async void AbilitaLiveMatch()
        {
            AllLivesIsVisible = false;
            LiveMatchIsVisible = true;
            CommentiIsVisible = false;
            FormazioniIsVisible = false;
            
            AllLivesButtonOpacity = Global.OpacityValue;
            LiveMatchButtonOpacity = 1;
            CommentiButtonOpacity = Global.OpacityValue;
            FormazioniButtonOpacity = Global.OpacityValue;

            AnnullaSendSoundCommand.Execute("");

            _dettaglioPivotIndex = 1;
            dettaglioPartitaStringOld = "";
            await UpdateLiveScore();

            App.MainModel.AggiungiUtilizzoApp("live", "match", "");
        }

        public AsyncCommand AbilitaCommentiCommand { get; private set; }
        /// <summary>
        /// Also rebuilds Avatar from the stored user name and avatar link and raises it, since the
        /// Avatar setter does not.
        /// </summary>
        private async Task AbilitaCommenti()
        {
            
            AllLivesIsVisible = false;
            LiveMatchIsVisible = false;
            CommentiIsVisible = true;
            FormazioniIsVisible = false;

            AllLivesButtonOpacity = Global.OpacityValue;
            LiveMatchButtonOpacity = Global.OpacityValue;
            CommentiButtonOpacity = 1;
            FormazioniButtonOpacity = Global.OpacityValue;

            _dettaglioPivotIndex = 2;
            dettaglioPartitaStringOld = "";

            Avatar = new DettaglioAvatarUser()
            {
                UserName = Impostazioni.UserName,
                AvatarLink = Impostazioni.AvatarLink
            };
            RaisePropertyChanged("Avatar");

            await UpdateLiveScore();

            App.MainModel.AggiungiUtilizzoApp("live", "commenti", "");
        }

        public RelayCommand AbilitaFormazioniCommand { get; private set; }
        /// <summary>
        /// Index 4 is also the starting index the constructor sets when no favourite team exists.
        /// </summary>
        private async void AbilitaFormazioni()
        {
            AllLivesIsVisible = false;
            LiveMatchIsVisible = false;
            CommentiIsVisible = false;
            FormazioniIsVisible = true;

            AllLivesButtonOpacity = Global.OpacityValue;
            LiveMatchButtonOpacity = Global.OpacityValue;
            CommentiButtonOpacity = Global.OpacityValue;
            FormazioniButtonOpacity = 1;

            _dettaglioPivotIndex = 4;
            dettaglioPartitaStringOld = "";
            await UpdateLiveScore();
            App.MainModel.AggiungiUtilizzoApp("live", "lineup", "");
        }


        double _allLiveButtonOpacity;
        public double AllLivesButtonOpacity
        {
            get { return _allLiveButtonOpacity; }
            set
            {
                _allLiveButtonOpacity = value;
                RaisePropertyChanged("AllLivesButtonOpacity");
            }
        }

        double _liveMatchButtonOpacity;
        public double LiveMatchButtonOpacity
        {
            get { return _liveMatchButtonOpacity; }
            set
            {
                _liveMatchButtonOpacity = value;
                RaisePropertyChanged("LiveMatchButtonOpacity");
            }
        }
        double _commentiButtonOpacity;
        public double CommentiButtonOpacity
        {
            get { return _commentiButtonOpacity; }
            set
            {
                _commentiButtonOpacity = value;
                RaisePropertyChanged("CommentiButtonOpacity");
            }
        }

        double _formazioniButtonOpacity;
        public double FormazioniButtonOpacity
        {
            get { return _formazioniButtonOpacity; }
            set
            {
                _formazioniButtonOpacity = value;
                RaisePropertyChanged("FormazioniButtonOpacity");
            }
        }




        bool _allLivesIsVisible;
        public bool AllLivesIsVisible
        {
            get { return _allLivesIsVisible; }
            set
            {
                _allLivesIsVisible = value;
                RaisePropertyChanged("AllLivesIsVisible");
            }
        }

        bool _liveMatchIsVisible;
        public bool LiveMatchIsVisible
        {
            get { return _liveMatchIsVisible; }
            set
            {
                _liveMatchIsVisible = value;
                RaisePropertyChanged("LiveMatchIsVisible");
                // Every assignment, true or false, resets the match view to the summary sub-tab.
                SintesiPartitaIsVisible = true;
                AbilitaSintesiPartita();
            }
        }

        bool _commentiVisible;
        public bool CommentiIsVisible
        {
            get { return _commentiVisible; }
            set
            {
                _commentiVisible = value;
                RaisePropertyChanged("CommentiIsVisible");
            }
        }

        bool _formazioniVisible;
        public bool FormazioniIsVisible
        {
            get { return _formazioniVisible; }
            set
            {
                _formazioniVisible = value;
                RaisePropertyChanged("FormazioniIsVisible");
            }
        }


        public AsyncCommand AbilitaSintesiPartitaCommand { get; private set; }
        /// <summary>
        /// Summary and commentary are exclusive: one is visible with its button at full opacity,
        /// the other hidden and dimmed.
        /// </summary>
        private async Task AbilitaSintesiPartita()
        {
            SintesiPartitaIsVisible = true;
            CronacaPartitaIsVisible = false;

            SintesiPartitaButtonOpacity = 1;
            CronacaPartitaButtonOpacity = Global.OpacityValue;
        }

        public AsyncCommand AbilitaCronacaPartitaCommand { get; private set; }
        /// <summary>
        /// Reloads the commentary each time this sub-tab opens. Service errors here reach the
        /// command, unlike on the refresh path, which catches them.
        /// </summary>
        private async Task AbilitaCronacaPartita()
        {
            SintesiPartitaIsVisible = false;
            CronacaPartitaIsVisible = true;

            SintesiPartitaButtonOpacity = Global.OpacityValue;
            CronacaPartitaButtonOpacity = 1;

            await AggiornaCommentary();
            
        }

        bool _cronacaPartitaIsVisible;
        public bool CronacaPartitaIsVisible
        {
            get { return _cronacaPartitaIsVisible; }
            set
            {
                _cronacaPartitaIsVisible = value;
                RaisePropertyChanged("CronacaPartitaIsVisible");
            }
        }

        bool _sintesiPartitaIsVisible;
        public bool SintesiPartitaIsVisible
        {
            get { return _sintesiPartitaIsVisible; }
            set
            {
                _sintesiPartitaIsVisible = value;
                RaisePropertyChanged("SintesiPartitaIsVisible");
            }
        }
        double _sintesiPartitaButtonOpacity;
        public double SintesiPartitaButtonOpacity
        {
            get { return _sintesiPartitaButtonOpacity; }
            set
            {
                _sintesiPartitaButtonOpacity = value;
                RaisePropertyChanged("SintesiPartitaButtonOpacity");
            }
        }

        double _cronacaPartitaButtonOpacity;
        public double CronacaPartitaButtonOpacity
        {
            get { return _cronacaPartitaButtonOpacity; }
            set
            {
                _cronacaPartitaButtonOpacity = value;
                RaisePropertyChanged("CronacaPartitaButtonOpacity");
            }
        }


        bool _dettaglioAvatarIsVisible;
        public bool DettaglioAvatarIsVisible
        {
            get { return _dettaglioAvatarIsVisible; }
            set
            {
                _dettaglioAvatarIsVisible = value;
                RaisePropertyChanged("DettaglioAvatarIsVisible");
            }
        }

        
        /// <summary>
        /// Asks whether the user wants reply notifications. Yes enables and saves the choice. No
        /// disables and saves only if Global.RichiediRispostaAiCommenti was still set. The request
        /// flag ends false in both branches.
        /// </summary>
        private async Task RichiestaRispostaAiCommenti()
        {
            bool risposta = await new AboutPage().DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp),
                                          AppResources.richiestarispostaaicommenti,
                                          "Ok", "No");
            if (risposta)
            {
                Impostazioni.RisposteAiCommenti = true;
                Global.RichiediRispostaAiCommenti = false;
                App.ImpostazioniModel.SalvaReplicheAiCommenti();
            }
            else
            {
                if (Global.RichiediRispostaAiCommenti)
                {
                    Impostazioni.RisposteAiCommenti = false;
                    Global.RichiediRispostaAiCommenti = false;
                    App.ImpostazioniModel.SalvaReplicheAiCommenti();
                }
            }
        }






        public RelayCommand<object> ApriDettaglioAvatarCommand { get; private set; }
        /// <summary>
        /// The argument must be a Commento, since the cast throws otherwise. The panel then shows
        /// the current Avatar.
        /// </summary>
        public void ApriDettaglioAvatar(object arg)
        {
            Commento c = (Commento)arg;
            RaisePropertyChanged("Avatar");
            DettaglioAvatarIsVisible = true;
        }

        public RelayCommand<object> ChiudiDettaglioAvatarCommand { get; private set; }
        public void ChiudiDettaglioAvatar(object arg)
        {
            DettaglioAvatarIsVisible = false;
        }


        DettaglioAvatarUser _avatar = null;
        /// <summary>
        /// The setter raises no change notification; code that replaces Avatar raises "Avatar"
        /// itself.
        /// </summary>
        public DettaglioAvatarUser Avatar
        {
            get { return _avatar; }
            set
            {
                _avatar = value;
            }
        }


        




        XDocument xmlDocCalendario;
        IList<CommentaryEnt> _commentaryList;
        public IList<CommentaryEnt> CommentaryList
        {
            get { return _commentaryList; }
            set
            {
                _commentaryList = value;
                RaisePropertyChanged("CommentaryList");

            }
        }

        /// <summary>
        /// Requests commentary by App.Paese and the detail match's Id, so _dettaglioPartitaLive
        /// must be set.
        /// </summary>
        private async Task<string> GetCommentary()
        {
            return await ParseServiceCommentary.GetCommentary(App.Paese, _dettaglioPartitaLive.Id.ToString());
        }

        /// <summary>
        /// Rebuilds CommentaryList from the commentary service. The Match element with the detail
        /// match's Id supplies a "Cronaca" text. Its rows are split by "[TR]", and each row splits
        /// at the first "[TD]" into minute and text: "12'[TD]Corner" gives Minuto "12'" and
        /// Commento "Corner", while a row without "[TD]" keeps both empty. Rows are shown in
        /// reverse order of appearance. When no Match element has that Id, the list becomes empty.
        /// </summary>
        private async Task AggiornaCommentary()
        {
            BusyRunning = true;

            string effective = await GetCommentary();

            _commentary = effective;
            
            int progr = 0;

            XNamespace xmlNameSpace = "http://xmlsoccer.com";
            // An empty or malformed commentary payload keeps the current list and ends the method.
            try
            {
                TextReader reader = new StringReader(_commentary);
                xmlDocCalendario = XDocument.Load(reader);
            }
            catch (Exception)
            {
                BusyRunning = false;
                return;
            }


            // The query is deferred and runs twice, once for Count and once for ElementAt. progr
            // therefore keeps counting across both runs; only the relative order of Progr inside
            // one list matters.
            IEnumerable<MatchCommentary> calendar =
            from a in xmlDocCalendario.Descendants("Match").Where(a => a.Element ("Id").Value == _dettaglioPartitaLive.Id.ToString())
            select new MatchCommentary
            {
                League = a.Element("League") == null || a.Element("League").Value == "" ? "" : a.Element("League").Value,
                MatchId = a.Element("Id") == null || a.Element("Id").Value == "" ? "" : a.Element("Id").Value,
                CommentaryList = a.Element("Cronaca") != null && a.Element("Cronaca").Value != "" ? 
                                        (a.Element("Cronaca").Value).Split(new string[] {"[TR]"}, StringSplitOptions.RemoveEmptyEntries).
                                                                Select(g => new CommentaryEnt
                                                                {
                                                                    Progr = progr++,
                                                                    Minuto = g.IndexOf("[TD]") > -1 ? g.Substring(0, g.IndexOf("[TD]")) : "",
                                                                    Commento = g.IndexOf("[TD]") > -1 ? g.Substring(g.IndexOf("[TD]") + 4) : ""
                                                                }).ToList() : new List<CommentaryEnt>() { }

            };

            
            if (calendar != null && calendar.Count() > 0)
            {
                CommentaryList = calendar.
                                        ElementAt(0).CommentaryList.
                                        OrderByDescending(c => c.Progr).
                                        ToList();

                // Rows whose minute is "[1T]" or "[2T]" become section rows with a short label and
                // the localised half title.
                foreach (CommentaryEnt c in CommentaryList.Where(c => c.Minuto == "[1T]" || c.Minuto == "[2T]"))
                {
                    switch (c.Minuto)
                    {
                        case "[1T]":
                            c.Minuto = "1T";
                            c.Commento = AppResources.primotempo;
                            break;
                        case "[2T]":
                            c.Minuto = "2T";
                            c.Commento = AppResources.secondotempo;
                            break;
                        case "[1TS]":
                            c.Minuto = "1TS";
                            c.Commento = AppResources.primotemposuppl;
                            break;
                        case "[2TS]":
                            c.Minuto = "2TS";
                            c.Commento = AppResources.secondotemposuppl;
                            break;
                        case "[RIG]":
                            c.Minuto = "Rig.";
                            c.Commento = AppResources.rigori;
                            break;
                    }
                }
                
            }
            else
            {
                CommentaryList = new List<CommentaryEnt>();
            }
            BusyRunning = false;
        }



        

        DettaglioVideoPage _dettaglioVideoPage;
        public RelayCommand<DetailMatchEnt> MostraVideoPartitaCommand { get; private set; }
        private bool CanMostraVideoPartita(DetailMatchEnt match)
        {
            return true;
        }

        /// <summary>
        /// Opens the video page on the match's first video, with the full list to choose from.
        /// match.Videos must hold at least one item; UpdateLiveScore_Aggiorna keeps Videos only for
        /// finished matches.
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




        public RelayCommand<Evento> MostraVideoEventoPartitaCommand { get; private set; }
        private bool CanMostraVideoEventoPartita(Evento evento)
        {
            return true;
        }
        /// <summary>
        /// Opens the video page for an event. With one id, the page gets an empty list and only
        /// that URL. With several ids, it gets entries "Video #1", "Video #2" and so on, each set
        /// to Global.GoalEvent.VideoBaseUrl plus the id. The first id opens in both cases.
        /// </summary>
        public async void MostraVideoEventoPartita(Evento evento)
        {
            
            if (evento != null && evento.VideoIds != null && evento.VideoIds.Count() > 0)
            {
                if (evento.VideoIds.Count == 1)
                {
                    App.DettaglioVideoModel.VideoList = new List<Video>();
                }
                else
                {
                    int i = 0;
                    App.DettaglioVideoModel.VideoList = new List<Video>();
                    foreach (string k in evento.VideoIds)
                    {
                        i += 1;
                        App.DettaglioVideoModel.VideoList.Add (new Video () { Base = "Video #" + i.ToString (), 
                            Url = Global.GoalEvent.VideoBaseUrl + k });
                    }
                }

                App.DettaglioVideoModel.VideoUrl = Global.GoalEvent.VideoBaseUrl + evento.VideoIds.ElementAt(0);
                _dettaglioVideoPage = new DettaglioVideoPage();
                await View.Navigation.PushAsync(_dettaglioVideoPage);
            }
        }



        /// <summary>
        /// Returns false without asking when sound settings are missing or there is no single
        /// favourite team. Otherwise it asks once, recorded by the "LiveSoundRequest" setting, when
        /// at least NumMinEsecuzioni runs have passed, sounds are available and LiveSoundIsEnabled
        /// is set. It then returns true.
        /// </summary>
        public async Task<bool> RichiesteLiveSound()
        { 
            if (Global.SoundSettingEnt == null)
               return false;

            if (Global.SquadraPreferita == null || Global.SquadraPreferita.MultiTeam)
                return false;

            if ((Global.SoundSettingEnt.NumMinEsecuzioni <= Global.NumeroEsecuzioni) &&
                Global.SoundList != null && Global.SoundList.Count() > 0)
            {

                bool richiesta = CrossSettings.Current.GetValueOrDefault("LiveSoundRequest", false);

                if (Global.SoundSettingEnt.LiveSoundIsEnabled && !richiesta)
                    await ControlloAttivazioneLiveSound();
            }

            return true;
        }


        /// <summary>
        /// Starts a background download of all sounds, without awaiting it, when live sound is
        /// enabled in the settings and switched on by the user. Always returns true.
        /// Global.SoundSettingEnt must be set.
        /// </summary>
        public async Task<bool> AggiornaLiveSoundBackground()
        {
            if (Global.SoundSettingEnt.LiveSoundIsEnabled && Impostazioni.ShowLiveSound)
            {
                Task.Run(async () =>
                {
                    await DownloadSoundBackground();
                    return;
                });
            }

            return true;
        }

        /// <summary>
        /// Prompts for live sound, filling "&lt;num&gt;" with the wait in seconds, "&lt;mb&gt;"
        /// with the download size and "&lt;team&gt;" with a fixed text. The question is recorded as
        /// asked before the answer is handled. Yes downloads every sound. No turns live sound off
        /// in the settings, locally and on the server. Returns true in both cases.
        /// </summary>
        private async Task<bool> ControlloAttivazioneLiveSound()
        {
            bool result = false;
            result = true;

            bool risposta = await View.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp),
                                                AppResources.abilitaresound.Replace("<num>", Global.SoundSettingEnt.NumberSecondsToWait.ToString()).
                                                    Replace("<team>", "del Galteria").
                                                    Replace("<mb>", Global.SoundSettingEnt.DimensioneDownloadSound.ToString()),
                                                AppResources.si,
                                                "No");

            // Recording the question here, before the answer, means a dismissed prompt is not
            // shown again by RichiesteLiveSound or the ShowLiveSoundIsVisible setter.
            CrossSettings.Current.AddOrUpdateValue("LiveSoundRequest", true);

            if (risposta)
            {
                await DownloadSound();
                result = true;
            }
            else
            {
                CrossSettings.Current.AddOrUpdateValue("SendLiveSound", false);
                Impostazioni.ShowLiveSound = false;
                App.CreateService.CloudService().SalvaPushLiveSound(false);
            }

            return result;
        }

        /// <summary>
        /// Downloads the sounds with one request per file and updates a percentage text.
        /// BusyRunningDownload stays raised for the whole run, which makes GetLiveScore skip
        /// fetches. A stop from AnnullaDownloadSound is checked before each file and after the
        /// loop; it returns without touching the flags, which that handler has already cleared. On
        /// completion the method logs the install, turns live sound on locally and on the server,
        /// and clears the flags.
        /// </summary>
        private async Task DownloadSound()
        {
            _fermaDownloadSound = false;
            ICloudService ParseServiceSound = App.CreateService.CloudService();

            int laps = 0;
            int soundIndex = 0;
            BusyRunningDownload = true;
            DownloadSoundIsVisible = true;
            DownloadSoundText = AppResources.downloadsoudstatus.Replace("<perc>", "0");

            foreach (SoundEnt sound in Global.SoundList)
            {
                if (_fermaDownloadSound)
                    return;
                try
                {
                    await ParseServiceSound.DownloadLiveSound(new List<SoundEnt> { sound });
                }
                catch (Exception)
                {
                    // A file that fails ends the download as a stop does: the busy flags clear,
                    // so GetLiveScore fetches again, and live sound stays off.
                    BusyRunningDownload = false;
                    DownloadSoundIsVisible = false;
                    return;
                }
                soundIndex += 1;

                // The percentage uses integer division after multiplying: after 3 of 8 files it is
                // 3*100/8 = 37.
                laps = (soundIndex * 100) / Global.SoundList.Count;

                DownloadSoundText = AppResources.downloadsoudstatus.Replace("<perc>", laps.ToString());

            }

            if (_fermaDownloadSound)
                return;

            Log log = new Log()
            {
                 NoteLog = "Installazione suoni completata da richiesta Live", TipoLog = "Install audio"
         
            };

            await ParseServiceSound.InserisciLogAudio(log);

            Impostazioni.ShowLiveSound = true;
            CrossSettings.Current.AddOrUpdateValue("SendLiveSound", true);
            ParseServiceSound.SalvaPushLiveSound(true);

            BusyRunningDownload = false;
            DownloadSoundIsVisible = false;
        }

        /// <summary>
        /// Background variant with no progress, no stop check and no error handling. Files download
        /// in list order, and a failure ends the loop.
        /// </summary>
        private async Task DownloadSoundBackground()
        {
            ICloudService ParseServiceSound = App.CreateService.CloudService();

            foreach (SoundEnt sound in Global.SoundList)
            {
                await ParseServiceSound.DownloadLiveSound(new List<SoundEnt> { sound });
            }
        }

        
        public RelayCommand AnnullaDownloadSoundCommand { get; private set; }
        /// <summary>
        /// After the user confirms, sets the stop flag that DownloadSound checks and hides the
        /// progress at once; a file already being downloaded completes its request first.
        /// </summary>
        public async void AnnullaDownloadSound()
        {
            if (await View.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp),
                                                            AppResources.richiestafermadownloadsound,
                                                            AppResources.si,
                                                            AppResources.no))
            {
                _fermaDownloadSound = true;
                BusyRunningDownload = false;
                DownloadSoundIsVisible = false;
            }
        }

        bool _fermaDownloadSound;

        bool _downloadSoundIsVisible;
        public bool DownloadSoundIsVisible
        {
            get { return _downloadSoundIsVisible; }
            set
            {
                _downloadSoundIsVisible = value;
                RaisePropertyChanged("DownloadSoundIsVisible");
            }
        }

        string _downloadSundText = "";
        public string DownloadSoundText
        {
            get { return _downloadSundText; }
            set
            {
                _downloadSundText = value;
                RaisePropertyChanged("DownloadSoundText");
            }
        }

        bool _busyRunningDownload = false;
        public bool BusyRunningDownload
        {
            get { return _busyRunningDownload; }
            set
            {
                _busyRunningDownload = value;
                RaisePropertyChanged("BusyRunningDownload");
            }
        }
        
        public AsyncCommand ShowSoundCommand { get; private set; }
        private bool CanShowSoundCommand()
        {
            return true;
        }
        /// <summary>
        /// With live sound off, runs the activation prompt; otherwise opens the sound list.
        /// </summary>
        public async Task ShowSound()
        {
            if (!Impostazioni.ShowLiveSound)
            {
                await ControlloAttivazioneLiveSound();
            }
            else
            {
                SoundListIsVisible = true;
            }
        }

        bool showLiveSoundIsVisible = false;
        /// <summary>
        /// The requested value is kept only when live sound is enabled in Global.SoundSettingEnt.
        /// Otherwise the button stays hidden. In that case, once enough runs have passed with
        /// sounds available and no earlier question, the setter records the question as asked and
        /// starts the prompt without awaiting it.
        /// </summary>
        public bool ShowLiveSoundIsVisible
        {
            get { return showLiveSoundIsVisible; }
            set
            {
                
                if (Global.SoundSettingEnt != null && Global.SoundSettingEnt.LiveSoundIsEnabled)
                {
                    showLiveSoundIsVisible = value;
                }
                else
                {
                    if (Global.SoundSettingEnt == null)
                    {
                        showLiveSoundIsVisible = false;
                    }
                    else if (Global.SoundSettingEnt.NumMinEsecuzioni <= Global.NumeroEsecuzioni &&
                        Global.SoundList != null && Global.SoundList.Count() > 0 && !CrossSettings.Current.GetValueOrDefault("LiveSoundRequest", false))
                    {
                        showLiveSoundIsVisible = false;
                        CrossSettings.Current.AddOrUpdateValue("LiveSoundRequest", true);
                        ControlloAttivazioneLiveSound();
                    }
                    else
                    {
                        showLiveSoundIsVisible = false;
                    }

                }

                RaisePropertyChanged("ShowLiveSoundIsVisible");
            }
        }

        SoundEnt currentSound;
        /// <summary>
        /// Write-only selection set from the page. PlaySound and SendSound read it, so it must be
        /// set before either runs.
        /// </summary>
        public SoundEnt CurrentSound
        { 
            set { currentSound = value; }
        }

        /// <summary>
        /// Each read renumbers the enabled sounds 0, 1, 2 and so on in list order and returns a new
        /// list of them. Flags true, false, true give Ids 0 and 1 to the first and third sounds.
        /// </summary>
        public IList<SoundEnt> SoundList
        {
            get
            { 
                if (Global.SoundList != null)
                {
                    int contatore = 0;
                    foreach (SoundEnt s in Global.SoundList.Where(s => s.IsEnabled).ToList())
                    {
                        s.Id = contatore;
                        contatore += 1;
                    }

                    return Global.SoundList.Where(s => s.IsEnabled).ToList();
                }
                return null;
            }
        }


        bool soundListIsVisible = false;
        public bool SoundListIsVisible
        {
            get { return soundListIsVisible; }
            set
            {
                soundListIsVisible = value;
                RaisePropertyChanged("SoundListIsVisible");
            }
        }

        public AsyncCommand PlaySoundCommand { get; private set; }
        private bool CanPlaySound()
        {
            return true;
        }

        /// <summary>
        /// Builds the resource name "Categoria_NomeSuono_Progr.wav", for example "cori_gol_2.wav",
        /// and plays it only when no music is active. Any error, including a missing selection,
        /// puts the error text in the status bar.
        /// </summary>
        public async Task PlaySound()
        {
            try
            {
                string nomefile = currentSound.Categoria + "_" + currentSound.NomeSuono + "_" + currentSound.Progr.ToString() + ".wav";

                if (!mediaService.MusicIsActive)
                {
                    mediaService.CreateAudioFromResource(nomefile);
                    mediaService.PlayAudio();
                }
            }
            catch (Exception)
            {
                StatusBarText = AppResources.errorplaysound;
                StatusBarVisible = true;
            }
        }

        public AsyncCommand SendSoundCommand { get; private set; }
        private bool CanSendSoundCommand()
        {
            return true;
        }

        /// <summary>
        /// Sends the selected sound to the match at most once per NumberSecondsToWait. The last
        /// send time is kept in "UltimoInvioLiveSound". With a 30-second wait and a send 10 seconds
        /// ago, the next allowed time is 20 seconds away and the alert shows 20. Once allowed, the
        /// send time is stored, the sound plays locally, the sender and match fields are filled,
        /// and the sound goes to the server.
        /// </summary>
        public async Task SendSound()
        {
            DateTime now = (DateTime.Now).ToUniversalTime();
            DateTime lastDate = CrossSettings.Current.GetValueOrDefault("UltimoInvioLiveSound", DateTime.MinValue).ToUniversalTime();

            if (lastDate.AddSeconds(Global.SoundSettingEnt.NumberSecondsToWait).CompareTo(now) > 0)
            {
                lastDate = lastDate.AddSeconds(Global.SoundSettingEnt.NumberSecondsToWait);

                TimeSpan diff = lastDate.Subtract(now);
                if (diff.Seconds != 0)
                {
                    await View.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp),
                        AppResources.attendereinviosuono.Replace("<num>", diff.Seconds.ToString()), "Ok");
                    return;
                }
            }
            // The send time is stored before the music check, so a send skipped because music is
            // playing still starts a new wait.
            CrossSettings.Current.AddOrUpdateValue("UltimoInvioLiveSound", now.ToUniversalTime());

            if (App.MediaService == null)
            {
                App.MediaService = App.CreateService.MediaService();
            }

            if (App.MediaService.MusicIsActive)
                return;

            await PlaySound();

            currentSound.UserName = Impostazioni.UserName;
            currentSound.HomeTeam = _dettaglioPartitaLive.SquadraHome;
            currentSound.AwayTeam = _dettaglioPartitaLive.SquadraAway;
            currentSound.DeviceId = Impostazioni.DeviceId;
            // Orario is the UTC hour and minute joined by a dot without padding: 14:05 gives
            // "14.5".
            currentSound.Orario = (DateTime.Now).ToUniversalTime().Hour + "." + (DateTime.Now).ToUniversalTime().Minute;

            await ParseServiceLive.SendLiveSound(currentSound);

            SoundListIsVisible = false;
            // The confirmation text is shown on a background task for three seconds and then
            // emptied.
            Task.Run(async () =>
            {
                StatusBarText = AppResources.suonoinviato;
                StatusBarVisible = true;
                await Task.Delay(3000);
                StatusBarVisible = true;
                StatusBarText = "";
            });



        }

        public AsyncCommand AnnullaSendSoundCommand { get; private set; }
        private bool CanAnnullaSendSound()
        {
            return true;
        }

        /// <summary>
        /// Closes the sound list and clears the status bar.
        /// </summary>
        public async Task AnnullaSendSound()
        {
            StatusBarText = "";
            StatusBarVisible = false;
            SoundListIsVisible = false;

        }

        bool menuBarIsVisible = true;
        /// <summary>
        /// True only when both this local flag and the inherited MenuBarIsVisible are true.
        /// </summary>
        public bool MenuBarIsVisible2 {
            get { 
                if (!menuBarIsVisible)
                    return false;
                return MenuBarIsVisible;
            }
            set
            {
                menuBarIsVisible = value;
                RaisePropertyChanged("MenuBarIsVisible2");
            }

        }


        /// <summary>
        /// Video search and event-storage service, created with the model; UpdateLiveScore_Aggiorna
        /// also calls its SalvaEventi when no live data arrives.
        /// </summary>
        IYouTubeServices eventiVideoService = App.CreateService.YouTubeServices();

        IList<DettaglioEventiYouTube> videoList;

        IMediaService mediaService = App.MediaService;

        /// <summary>
        /// seasonMatch holds the last fetched raw text, which UpdateLiveScore_Aggiorna normalises
        /// in place. oldDatiMatch holds the last text accepted for parsing. eventiGoalOld holds the
        /// joined query strings of the last search sent.
        /// </summary>
        string seasonMatch = "";
        
        public string oldDatiMatch = "";

        string eventiGoalOld = "";

        /// <summary>
        /// Searches videos for goals (Tipo 0) and red cards (Tipo 2) and attaches the results by
        /// Guid to the same Evento objects. It first sets player thumbnails from rosaSquadra, then
        /// builds one request per event with a time window measured from kick-off, and finally
        /// sends all requests in one call. soloEventiCache limits the service to cached results.
        /// Nothing happens while VideoMatchIsEnabled is false.
        /// </summary>
        public async Task CercaEventiVideo(List<Evento> eventi, bool soloEventiCache)
        {


            if (!VideoMatchIsEnabled)
                return;

     		IList<RicercaEventiYouTube> parametriRicerca = new List<RicercaEventiYouTube>();

            string eventiGoal = "";

            int progrGoalHome = 0;
            int progrGoalAway = 0;

            int offsetTime = Global.GoalEvent.SearchTimeOffset;


            try
            {
                // Thumbnails come from roster photos. Any error in this pass, such as a missing
                // favourite team, is ignored, and the search still runs.
                if (rosaSquadra != null && rosaSquadra.Count() > 0)
                {
                    foreach (Evento evento in eventi)
                    {
                        if (evento.Giocatore != "")
                        {
                            GiocatoreEnt player = null;
                            
                            // The favourite team's id is passed for every event, so the
                            // partial-name fallback in CercaGiocatoreEnt only covers that team's
                            // players.
                            player = CercaGiocatoreEnt(Global.SquadraPreferita.XmlSoccerTeamID, evento.Giocatore);


                            if (player != null  && player.Foto != null && player.Foto != "")
                            {
                                evento.ThumbnailPlayer = player.FotoSmall;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            foreach (Evento evento in eventi.Where (e => e.Tipo == 0))
            {
                // The minute becomes an offset from DataCompleta: above 45 adds 20, and above 90
                // adds 10 more. So 30 stays 30, 60 becomes 80 and 95 becomes 125. Events at minute
                // 121 get no search.
                int minutoIntero = evento.MinutoInt;

                if (evento.MinutoInt > 45)
                {
                    minutoIntero += 20;
                }

                if (evento.MinutoInt > 90)
                {
                    minutoIntero += 10;
                }


                if (evento.MinutoInt != 121)
                {
                    DateTime dataDa = _dettaglioPartitaLive.DataCompleta.AddMinutes(minutoIntero);

                    // A window start before kick-off, as for a negative minute, is moved to
                    // kick-off. The window then spans SearchTimeOffset minutes from its start.
                    if (dataDa.CompareTo(_dettaglioPartitaLive.DataCompleta) < 0)
                        dataDa = _dettaglioPartitaLive.DataCompleta;

                    DateTime dataA = dataDa.AddMinutes(Global.GoalEvent.SearchTimeOffset);

                    string playerName = evento.Giocatore;

                    // Removes the markers "(11m)", "(OG)", "(Own goal)" and "(Penalty)". A name
                    // shorter than 3 characters after trimming gets no search and does not advance
                    // the counters.
                    playerName = playerName.Replace("(11m)", "");
                    playerName = playerName.Replace("(OG)", "");
                    playerName = playerName.Replace("(Own goal)", "");
                    playerName = playerName.Replace("(Penalty)", "");

                    playerName = playerName.Trim();

                    if (playerName != "" && playerName.Length >= 3)
                    {

                        

                        // For multi-word names that contain "junior" in any case, only the exact
                        // spelling "Junior" is removed.
                        if (playerName.IndexOf(" ") > -1 && playerName.ToLower().Contains ("junior"))
                        {
                            playerName = playerName.Replace("Junior", "");
                        }

                        playerName = playerName.Trim();

                        string date = DateTime.Parse(_dettaglioPartitaLive.Data.ToString()).ToString("yyyy/MM/dd");


                        string guid = evento.Guid;

                        // Per-side counters of searched goals give the score at each goal for
                        // queries using "goalhome" and "goalaway". Events arrive in minute order,
                        // so a home goal followed by an away goal gives 1-0, then 1-1.
                        if (evento.AwayHome == "A")
                        {
                            progrGoalHome += 1;
                        }
                        else
                        {
                            progrGoalAway += 1;
                        }

                        RicercaEventiYouTube ricercaEventi = new RicercaEventiYouTube()
                        {
                            TpoEvento = TipoEventoEnum.Goal,
                            UtilizzaSoloCache = soloEventiCache,
                            EventoGuid = evento.Guid,
                            DataDa = dataDa,
                            DataA = dataA,
                            MaxResults = Global.GoalEvent.MaxVideo,
                            OffsetTime = offsetTime,
                            OrderBy = Global.GoalEvent.SearchOrderBy,
                            VideoLenght = Global.GoalEvent.VideoLenght
                            
                        };

                        
                        ricercaEventi.Ricerca = AggiungiParametriRicercaGoal(Global.GoalEvent.SearchForGoal, playerName, progrGoalHome, progrGoalAway);

                        parametriRicerca.Add(ricercaEventi);

                        eventiGoal += ricercaEventi.Ricerca;

                    }

                }
            }



            // Red cards use the same window rules, and their counters continue from the goals.
            // Their query is fixed: both team names, "espulsione" when Global.TwoLetterLanguage is
            // "it" or "red card" otherwise, then the player.
            foreach (Evento evento in eventi.Where(e => e.Tipo == 2))
            {
                int minutoIntero = evento.MinutoInt;

                if (evento.MinutoInt > 45)
                {
                    minutoIntero += 20;
                }

                if (evento.MinutoInt > 90)
                {
                    minutoIntero += 10;
                }


                if (evento.MinutoInt != 121)
                {
                    DateTime dataDa = _dettaglioPartitaLive.DataCompleta.AddMinutes(minutoIntero);
                    if (dataDa.CompareTo(_dettaglioPartitaLive.DataCompleta) < 0)
                        dataDa = _dettaglioPartitaLive.DataCompleta;

                    DateTime dataA = dataDa.AddMinutes(Global.GoalEvent.SearchTimeOffset);

                    string playerName = evento.Giocatore;

                    playerName = playerName.Trim();

                    if (playerName != "" && playerName.Length >= 3)
                    {

                        if (playerName.IndexOf(" ") > -1 && playerName.ToLower().Contains("junior"))
                        {
                            playerName = playerName.Replace("Junior", "");
                        }

                        playerName = playerName.Trim();

                        string date = DateTime.Parse(_dettaglioPartitaLive.Data.ToString()).ToString("yyyy/MM/dd");


                        string guid = evento.Guid;

                        if (evento.AwayHome == "A")
                        {
                            progrGoalHome += 1;
                        }
                        else
                        {
                            progrGoalAway += 1;
                        }

                        string espulsione = "espulsione";
                        if (Global.TwoLetterLanguage != "it")
                        {
                            espulsione = "red card";
                        }
                            

                        RicercaEventiYouTube ricercaEventi = new RicercaEventiYouTube()
                        {
                            TpoEvento = TipoEventoEnum.Goal,
                            UtilizzaSoloCache = soloEventiCache,
                            EventoGuid = evento.Guid,
                            DataDa = dataDa,
                            DataA = dataA,
                            MaxResults = Global.GoalEvent.MaxVideo,
                            OffsetTime = offsetTime,
                            OrderBy = Global.GoalEvent.SearchOrderBy,
                            VideoLenght = Global.GoalEvent.VideoLenght,
                            Ricerca = _dettaglioPartitaLive.SquadraHome + " "
                                       + _dettaglioPartitaLive.SquadraAway + " " + espulsione + " " + playerName

                        };

                        parametriRicerca.Add(ricercaEventi);

                        eventiGoal += ricercaEventi.Ricerca;

                    }

                }
            }

            // Results are matched to events by EventoGuid. Each event collects at most
            // Global.GoalEvent.MaxVideo ids, counting any already present, so the cache pass and
            // the full pass of one rebuild together stay within it. The thumbnail follows
            // ThumbnailsType: "standard" and "small" both use the small image, and an unknown type
            // leaves it unchanged.
            if (parametriRicerca != null && parametriRicerca.Count() > 0)
            {
                videoList = await eventiVideoService.CercaEventi(parametriRicerca);
                eventiGoalOld = eventiGoal;

                if (videoList != null && videoList.Count() > 0)
                {
                    foreach (DettaglioEventiYouTube dettaglioVideo in videoList)
                    {
                        Evento evento = eventi.Where(e => e.Guid == dettaglioVideo.EventoGuid).FirstOrDefault();
                        if (evento != null)
                        {
                            if (evento.VideoIds == null)
                            {
                                evento.VideoIds = new List<string>();
                            }

                            if (evento.VideoIds.Count() < Global.GoalEvent.MaxVideo)
                            {
                                evento.VideoIds.Add(dettaglioVideo.VideoId);
                                switch (Global.GoalEvent.ThumbnailsType)
                                {
                                    case "standard":
                                    case "small":
                                        evento.ThumbnailGoal = dettaglioVideo.ThumbnailSmall;
                                        break;
                                    case "medium":
                                        evento.ThumbnailGoal = dettaglioVideo.ThumbnailMedium;
                                        break;
                                    case "high":
                                        evento.ThumbnailGoal = dettaglioVideo.ThumbnailHigh;
                                        break;
                                }

                            }
                        }
                    }
                }

            }
        }


        /// <summary>
        /// Builds a query from the ';'-separated tokens in searchType, in their order; unknown
        /// tokens add nothing. With "teamhome;teamaway;goal;goalhome;goalaway", teams "Alfa" and
        /// "Beta", and counters 2 and 1, the result is "Alfa Beta Goal 2-1". The dash appears only
        /// when goalhome came earlier in the list.
        /// </summary>
        string AggiungiParametriRicercaGoal(string searchType, string playerName, int progrGoalHome, int progrGoalAway)
        {
            string ricerca = "";

            bool swGoalHome = false;
            foreach (string tipo in searchType.Split(";".ToCharArray()))
            { 
                switch (tipo)
                {
                   
                    case "teamhome":
                        ricerca +=  _dettaglioPartitaLive.SquadraHome + " ";
                        break;
                    case "teamaway":
                        ricerca += _dettaglioPartitaLive.SquadraAway + " ";
                        break;
                    case "goal":
                        ricerca += "Goal ";
                        break;
                case "gol":
                        ricerca += "Gol ";
                        break;
                    case "playername":
                        ricerca += playerName + " ";
                        break;
                    case "goalhome": 
                        swGoalHome = true;
                        ricerca += progrGoalHome.ToString(); 
                        break;
                    case "goalaway":
                        if (swGoalHome)
                        {
                            ricerca += "-" + progrGoalAway.ToString();
                        }
                        else
                        {
                            ricerca += progrGoalAway.ToString();
                        }
                        break;
                }

            }
               
            return ricerca;
        }


        public double ThumbnailSizeWidth
        {
            get 
            { 
               return Global.GoalEvent.ThumbnailSizeWidth;   
            }
        }

        public double ThumbnailSizeHeight
        {
            get
            {
                 return Global.GoalEvent.ThumbnailSizeHeight;      
            }
        }

        /// <summary>
        /// Finds a roster entry for an event's player text. The text "in " and "out " is removed
        /// wherever it occurs, then an exact case-insensitive match is tried across the whole
        /// roster. Failing that, entries with IdXmlSoccer equal to teamId and a name longer than 5
        /// characters are tested for containing the first five letters of the player text, so
        /// "zorvalo" becomes "zorva". A fallback result is returned only when exactly one entry
        /// matches.
        /// </summary>
        private GiocatoreEnt CercaGiocatoreEnt(string teamId, string nomePlayer)
        {

            GiocatoreEnt giocatore = null;

            nomePlayer = nomePlayer.ToLower();
            nomePlayer = nomePlayer.Replace ("in ", "").Replace ("out ", "").Trim();


            giocatore = rosaSquadra.Where(r => r.Nome.ToLower() == nomePlayer).FirstOrDefault();
            if (giocatore != null)
            {
                return giocatore;
            }



            // trovati counts the partial matches. Two or more hits are treated as ambiguous, and
            // the method then returns null rather than the last one found.
            int trovati = 0;
            foreach (GiocatoreEnt rosaGiocatore in rosaSquadra.Where(r => r.IdXmlSoccer == teamId))
            {

                string rosaGiocatoreName = rosaGiocatore.Nome.ToLower();
                if (rosaGiocatoreName.Length > 5)
                {
                    nomePlayer = nomePlayer.Substring(0, 5);
                    if (rosaGiocatoreName.Contains (nomePlayer))
                    {
                        trovati += 1;
                        giocatore = rosaGiocatore;
                    }

                }

            }

            if (trovati == 1)
            {
                return giocatore;
            }


            return null;
        }

        /// <summary>
        /// Guard flag for fetches: GetLiveScore holds it during the service call, and every update
        /// entry point returns early while it is set.
        /// </summary>
        public bool updateLiveInCorso;
        public bool UpdateLiveInCorso
        {
            get { return updateLiveInCorso; }
            set { updateLiveInCorso = value; }
        }

        /// <summary>
        /// Lets outside code read or clear the cached payload; clearing it makes the next rebuild
        /// run even on unchanged text.
        /// </summary>
        public string OldDatiMatch
        {
            get { return oldDatiMatch; }
            set
            {
                oldDatiMatch = value;
            }
        }



        /// <summary>
        /// Loads the comments for a match id with the comment type "match".
        /// </summary>
        async private Task<List<Commento>> GetListaCommenti(string matchId)
        {
            return await ParseServiceCommenti.GetListaCommenti(matchId, "match", "", null);
        }

        private async Task<int> InserisciCommento(Commento commento)
        {
            return await ParseServiceCommenti.InserisciCommento(commento);

        }

        /// <summary>
        /// Sends a comment or reply notification and returns false when the call throws.
        /// </summary>
        public async Task<bool> AggiungiNotifica(Commento commento ,string avatarLink)
        {
            bool ret = false;

            try
            {
                ret = await ParseServiceCommenti.AddCommentNotify(commento, avatarLink);
            }
            catch (Exception)
            {
            }

            return ret;

        }
        /// <summary>
        /// _saving stops ConfermaCommento from starting a second save, and several entry points
        /// reset it. Each cloud concern keeps the service instance created in the constructor.
        /// </summary>
        bool _saving = false;
        ICloudService ParseServiceLive;
        ICloudService ParseServiceCommenti;
        ICloudService ParseServicePush;
        ICloudService ParseServiceCommentary;
        ICloudService ParseRosaSquadra;
    }
}
