/*
 * Drives the detail page of one live football match. It downloads the live-score feed through a
 * cloud service, turns each Match element of that XML into a DetailMatchEnt, picks the match to
 * show and builds its timeline of goals, cards, substitutions and phase markers. The raw payload
 * in seasonMatch is shared: GetLiveScore fills it and UpdateLiveScore_Aggiorna parses it, so the
 * two run in that order. The chosen _dettaglioPartitaLive is then read by the comment, commentary,
 * video and sound code. Three tabs (live, comments, lineups) and two live sub-views (summary,
 * commentary) decide what each refresh reloads, and many methods call back into the attached
 * LiveScoreDetailPage, so they expect View to be set.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElneRen.Entities;
using ElneRen.Views;
using ElneRen.Common;
using ElneRen;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using Xamarin.Forms.Xaml;
using Plugin.Settings;
using ElneRen.Resx;
using ElneRen.Services;

namespace ElneRen.ViewModel
{
    /// <summary>
    /// Inherits RaisePropertyChanged and the busy, status-bar, menu-bar, video and
    /// download-progress members used below from ModelBase. A property setter here stores its field
    /// and raises a notification with the property name as a string, so that string must match the
    /// name for bindings to refresh. Avatar, CurrentSound and match are the setters that raise
    /// nothing.
    /// </summary>
    public class LiveScoreDetailModel : ModelBase
    {
        /// <summary>
        /// The pivot index the code treats as the comments tab. DettaglioPivotIndex keeps the
        /// command bar visible for this index and for 0, and AggiungiCommento jumps to it before
        /// opening the comment box.
        /// </summary>
        int _commentiPivotIndex = 1;

        /// <summary>
        /// Raw live-score payload as returned by the cloud service. GetLiveScore writes it and
        /// UpdateLiveScore_Aggiorna reads, cleans and parses it. The value "&lt;wait&gt;" makes a
        /// refresh leave the page untouched, while null, empty or a text without "match" clears the
        /// page.
        /// </summary>
        string      seasonMatch = "";
        /// <summary>
        /// Parsed form of seasonMatch. It is reset to an empty document at the start of each
        /// UpdateLiveScore_Aggiorna call and replaced only if the cleaned payload loads as XML.
        /// </summary>
        XDocument   xmlLiveScore;

        /// <summary>
        /// Starts from the app-wide media service, and the constructor creates a new one when
        /// App.MediaService is still null. PlaySound uses this instance, while SendSound checks
        /// App.MediaService.
        /// </summary>
        ElneRen.Services.IMediaService mediaService = App.MediaService;
        /// <summary>
        /// Video service used for the goal-video searches in CercaEventiVideo. When the feed holds
        /// no matches, SalvaEventi is called on it with empty arguments.
        /// </summary>
        private IYouTubeServices eventiVideoService = App.CreateService.YouTubeServices();

        private int _partitaIndex;
        private bool _elencoLiveIsEnabled = true;
        private int _numGoalHome;
        private int _numGoalAway;
        private string _partitaId = "";
        private bool _swInizioPartita;
        private bool _swFinePrimoTempo;
        private bool _swInizioSecondoTempo;
        private bool _swFinePartita;
        private bool _swPartitaInCorso;
        private bool _swPrepartita;
        private bool _swIntervallo;
        /// <summary>
        /// Holds the joined search texts of the last CercaEventiVideo call that sent any search;
        /// Inizializza resets it to empty.
        /// </summary>
        private string eventiGoalOld = "";
        /// <summary>
        /// Serialized copy of the match shown after the last successful rebuild. Switching to any
        /// tab resets it to empty.
        /// </summary>
        public  string dettaglioPartitaStringOld = "";
        private bool _swPartitaFinita;

        private bool swNonRileggereLiveScore = false;
        /// <summary>
        /// Re-entry guard for ConfermaCommento, raised while a comment is being saved so that a
        /// second tap does nothing. UpdateLiveScore_Task clears it at the start of each refresh.
        /// </summary>
        private bool _saving              = false;

        /// <summary>
        /// Each concern gets its own cloud-service instance, created by the factory when the model
        /// is built: live scores and sending of live sounds, comments, votes, push settings,
        /// commentary, and team squads.
        /// </summary>
        private ICloudService ParseServiceLive = App.CreateService.CloudService();
        private ICloudService ParseServiceCommenti = App.CreateService.CloudService();
        private ICloudService ParseServiceVoti = App.CreateService.CloudService();
        private ICloudService ParseServicePush = App.CreateService.CloudService();
        private ICloudService ParseServiceCommentary = App.CreateService.CloudService();
        private ICloudService ParseRosaSquadra = App.CreateService.CloudService();

        private LiveScoreDetailPage _view;
        /// <summary>
        /// Page that owns this model. The refresh, comment, sound and video code call back into it
        /// to rebuild sections, show alerts, focus the entry, scroll and navigate.
        /// </summary>
        public LiveScoreDetailPage View
        {
            get { return _view; }
            set { _view = value; RaisePropertyChanged("View"); }
        }

        /// <summary>
        /// Wires every command to its handler. Awaitable handlers go through AsyncCommand and
        /// synchronous ones through RelayCommand. Only AggiungiCommentoCommand has a can-execute
        /// check that can return false; the other checks always allow execution.
        /// </summary>
        public LiveScoreDetailModel()
        {
            UpdateLiveScoreCommand = new ElneRen.Common.AsyncCommand(UpdateLiveScore, CanUpdateLiveScore);
            UpdateLiveScoreTimerCommand = new ElneRen.Common.AsyncCommand(UpdateLiveScoreTimer, CanUpdateLiveScoreTimer);
            AggiungiCommentoCommand     = new RelayCommand (AggiungiCommento, CanAggiungiCommento);
            ConfermaCommentoCommand     = new RelayCommand (ConfermaCommento, CanConfermaCommento);
            AnnullaCommentoCommand      = new RelayCommand (AnnullaCommento, CanAnnullaCommento);
            AggiungiReplicaCommand      = new RelayCommand<int>(AggiungiReplica, CanAggiungiReplica);

            AbilitaLiveMatchCommand     = new RelayCommand (AbilitaLiveMatch);
            AbilitaCommentiCommand      = new ElneRen.Common.AsyncCommand(AbilitaCommenti);
            AbilitaFormazioniCommand    = new RelayCommand (AbilitaFormazioni);
            AbilitaSintesiPartitaCommand = new ElneRen.Common.AsyncCommand(AbilitaSintesiPartita);
            AbilitaCronacaPartitaCommand = new ElneRen.Common.AsyncCommand(AbilitaCronacaPartita);

            ApriDettaglioAvatarCommand  = new RelayCommand<object>(ApriDettaglioAvatar);
            ChiudiDettaglioAvatarCommand = new RelayCommand<object>(ChiudiDettaglioAvatar);

            MostraVideoPartitaCommand       = new RelayCommand<DetailMatchEnt>(MostraVideoPartita,  CanMostraVideoPartita);
            MostraVideoEventoPartitaCommand = new RelayCommand<Evento>        (MostraVideoEventoPartita,  CanMostraVideoEventoPartita);

            ShowSoundCommand            = new ElneRen.Common.AsyncCommand(ShowSound);
            PlaySoundCommand            = new ElneRen.Common.AsyncCommand(PlaySound);
            SendSoundCommand            = new ElneRen.Common.AsyncCommand(SendSound);
            AnnullaSendSoundCommand     = new ElneRen.Common.AsyncCommand(AnnullaSendSound);
            AnnullaDownloadSoundCommand = new RelayCommand(AnnullaDownloadSound);

            // App.MediaService may not exist yet when the page model is built, so a new instance
            // is taken from the service factory instead.
            if (mediaService == null)
            {
                mediaService = App.CreateService.MediaService();
            }

            // Without a favourite team the page opens on pivot 4. The DettaglioPivotIndex setter
            // then hides the command bar, because 4 is neither 0 nor the comments index 1, and it
            // closes the comment box and the avatar panel.
            if (ElneRen.Common.Global.SquadraPreferita == null)
            {
                DettaglioPivotIndex = 4;
            }
        }

        /// <summary>
        /// Resets the model before a match page is shown again. It turns the busy indicators off,
        /// clears the memory of the last video search and drops the cached commentary, comments and
        /// live-score lists. AbilitaCommenti and AbilitaCronacaPartita reload their list only when
        /// it is null or empty, so clearing the lists here makes the next tab visit fetch fresh
        /// data.
        /// </summary>
        public void Inizializza()
        {
            BusyRunning = false;
            BusyRunningDownload = false;
            eventiGoalOld = "";

            _commentaryList     = null;
            _commentiList       = null;
            _elencoLiveScoreList = null;
        }

        /// <summary>
        /// Bound to the enabled state of the match list. PushAltraPartita turns it off while a push
        /// choice is saved and a refresh is started.
        /// </summary>
        public bool ElencoLiveIsEnabled
        {
            get { return _elencoLiveIsEnabled; }
            set { _elencoLiveIsEnabled = value; RaisePropertyChanged("ElencoLiveIsEnabled"); }
        }

        /// <summary>
        /// Id of the match the user picked. Besides notifying, the setter stores the id under the
        /// "PartitaId" setting. UpdateLiveScore_Aggiorna reads that setting back to choose the
        /// match to show, and an empty setting makes it fall back to the favourite team's match.
        /// </summary>
        public string PartitaId
        {
            get { return _partitaId; }
            set { _partitaId = value; RaisePropertyChanged("PartitaId"); CrossSettings.Current.AddOrUpdateValue("PartitaId", _partitaId); }
        }

        /// <summary>
        /// Re-entry flag checked by both refresh commands and by UpdateLiveScore_Task. GetLiveScore
        /// raises it only while its download runs, and UpdateLiveScore_Task lowers it when a
        /// refresh ends.
        /// </summary>
        private bool updateLiveInCorso = false;


        public AsyncCommand UpdateLiveScoreTimerCommand { get; private set; }
        private bool CanUpdateLiveScoreTimer()
        {
            return true;
        }
        /// <summary>
        /// Timer-driven refresh, with no busy indicator, that waits for global initialisation
        /// first. UpdateLiveScore_Task is started without await, so this command completes when the
        /// refresh reaches its first pending await, and the refresh then goes on by itself.
        /// </summary>
        public async Task UpdateLiveScoreTimer()
        {
            if (updateLiveInCorso) return;

            await ElneRen.Common.Global.AttendiInizizializzazione();
            UpdateLiveScore_Task();
        }

        public AsyncCommand UpdateLiveScoreCommand { get; private set; }
        private bool CanUpdateLiveScore()
        {
            return true;
        }
        /// <summary>
        /// User-driven refresh. It waits for global initialisation, turns the busy indicator on and
        /// yields for 50 ms so the indicator can be drawn before the work begins. It then awaits
        /// the whole refresh and turns the indicator off.
        /// </summary>
        public async Task UpdateLiveScore()
        {
            if (updateLiveInCorso) return;

            await ElneRen.Common.Global.AttendiInizizializzazione();
            BusyRunning = true;
            await Task.Delay(50);
            await UpdateLiveScore_Task();
            BusyRunning = false;
        }


        /// <summary>
        /// Decides what a refresh reloads from the visible tab. On the live tab with the summary
        /// view it downloads the feed and rebuilds the match and its timeline. On the live tab with
        /// the commentary view it reloads the commentary. On the comments tab it reloads the
        /// comments. When the lineups tab is visible, nothing is fetched.
        /// </summary>
        private async Task UpdateLiveScore_Task()
        {
            _saving = false;
            // Records the current module and routine names in Global before the work starts.
            Global.ModuloAttuale = "LiveScoreModel";
            Global.RoutineAttuale = "UpdateLiveScore";

            if (updateLiveInCorso) return;
            if (LiveMatchIsVisible)
            {
                if (SintesiPartitaIsVisible)
                {
                    await GetLiveScore();
                    await UpdateLiveScore_Aggiorna();
                }
                else
                {
                    await GetCommentary();
                    await UpdateCommentary_Aggiorna();
                }
            }
            else
            {
                if(CommentiIsVisible)
                {
                    await UpdateCommenti_Aggiorna();
                }
            }

            // The flag is lowered here whatever branch ran. ProblemaRicezioneDati is called with
            // false at the end of every refresh that passes the re-entry check and completes.
            updateLiveInCorso = false;
            ProblemaRicezioneDati(false);
        }

        private bool isRefreshing;
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set { isRefreshing = value; RaisePropertyChanged("IsRefreshing"); }
        }

        /// <summary>
        /// Downloads the live-score payload into seasonMatch. A call made while another download
        /// holds the flag returns at once. A failing download is swallowed and leaves seasonMatch
        /// as it was, so the rebuild that follows works on the previous payload.
        /// </summary>
        public async Task GetLiveScore()
        {
            if (!updateLiveInCorso)
            {
                updateLiveInCorso = true;

                try
                {
                    seasonMatch = await ParseServiceLive.GetLiveScore(false);
                }
                catch (Exception)
                {
                }
                updateLiveInCorso = false;
            }
        }

        /// <summary>
        /// Downloads the feed and rebuilds only when the payload parses as XML; the parse result is
        /// discarded and serves only as a check. Exceptions from the parse or from the rebuild
        /// inside the try are swallowed, so the page keeps its last state. The download itself is
        /// outside the try, so its failure reaches the caller.
        /// </summary>
        public async Task GetCurrentTeamLiveScore()
        {


            seasonMatch = await ParseServiceLive.GetLiveScore(false);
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
        /// Maps download progress onto a scale of 0 to 340 for DownloadProgress; for example, Progr
        /// 50 of Totale 100 gives 170. The value is set through the main thread because it drives
        /// the UI.
        /// </summary>
        private void ParseServiceLive_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            Task.Run(async () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DownloadProgress = e.Progr * 340 / e.Totale;
                });
            });
        }




        /// <summary>
        /// Rebuilds the page from seasonMatch. It parses every Match element, keeps the matches of
        /// the selected country, ranks them and picks the one to show. It then derives the match
        /// phase from the minute text, builds the event timeline, attaches goal videos and asks the
        /// view to redraw. Apart from the empty-feed branch, these steps call _view without a null
        /// check, so the view must be attached before this runs.
        /// </summary>
        public async Task UpdateLiveScore_Aggiorna()
        {
            // Holds the favourite team name, or empty when none is set. It is compared
            // case-insensitively against both teams below, so with no favourite only a team with
            // an empty name would match.
            string squadraPreferita = "";

            if (Global.SquadraPreferita != null && Global.SquadraPreferita.Nome != "")
            {
                squadraPreferita = Global.SquadraPreferita.Nome;
            }

            TextReader reader = null;

            xmlLiveScore       = new XDocument();


            // A "<wait>" payload leaves the list, the timeline and the view exactly as they were.
            if(seasonMatch != null && seasonMatch == "<wait>")
            {
                return;
            }


            // No usable feed means null, empty, a text containing "to avoid" in any case, or a
            // text lacking "match". The page is cleared instead of parsed: comment pushes are
            // cleared, the match and comment lists are emptied, the saved extra-match push choices
            // are removed and the video events are reset. The view then redraws empty sections and
            // shows the banner.
            if (seasonMatch == null || seasonMatch == "" || seasonMatch.ToLower().IndexOf("to avoid") > -1 || seasonMatch.ToLower().IndexOf("match") == -1)
            {
                // PulisciPushCommenti is async void, so this line does not wait for the cloud
                // call. The helper calls the cloud only when Global.PushCommenti has entries.
                PulisciPushCommenti();

                ElencoLiveScoreList = new List<DetailMatchEnt>();

                // Removing "partitepush" forgets which extra matches the user followed. The next
                // populated refresh rebuilds Global.PushAltrePartite from the missing setting and
                // finds it empty.
                CrossSettings.Current.Remove("partitepush");

                CommentiList = new List<Commento>();

                await eventiVideoService.SalvaEventi(true, "", null);


                if (_view != null)
                {
                    _view.CreaDettaglioPartite();
                    _view.CreaDettaglioCommentary();
                    _view.AggiungiBanner();
                }

                return;
            }

            // From here on there is data to show, so the banner is hidden.
            if (_view != null)
            {
                _view.NascondiBanner();
            }

            seasonMatch = PulisciHtml(seasonMatch);

            // Unifies the team tag spelling so the query's HomeTeam and AwayTeam lookups find
            // their elements. The replacement also renames related tags; for example,
            // "Hometeam_Id" becomes "HomeTeam_Id", which is the name the query reads.
            seasonMatch = seasonMatch.Replace("Hometeam", "HomeTeam");
            seasonMatch = seasonMatch.Replace("Awayteam", "AwayTeam");

            reader = new StringReader(seasonMatch);
            // If the payload still isn't XML, the method returns and the page keeps the list and
            // timeline of the previous refresh.
            try
            {
                xmlLiveScore = XDocument.Load(reader);
            }
            catch (Exception)
            {
                return;
            }



            // Builds one DetailMatchEnt per Match element, ordered by League text ascending and
            // then by the Date text descending, compared as strings rather than dates. The query
            // is materialised by ToList at its end. A failure in any field expression, such as a
            // non-numeric Priorita, propagates out of this method.
            var match = (from a in xmlLiveScore.Descendants("Match")
                         orderby a.Element("League").Value, a.Element("Date").Value descending
                         select new DetailMatchEnt
                         {
                             // Missing tags take defaults: Id becomes "0", FixtureId falls back to
                             // Id, the full date to the current time, goals to 0, texts to empty,
                             // lineups to null and event lists to empty lists. Data and Ora are
                             // the short date and short time in the current culture. Commentary is
                             // true only for "yes" in any case. Each crest is the Stemma of the
                             // first entry in Global.SquadreList whose name matches
                             // case-insensitively, or null if none does.
                             Id = a.Element("Id") != null ? a.Element("Id").Value : "0",
                             FixtureId = a.Element("FixtureMatch_Id") != null ? a.Element("FixtureMatch_Id").Value : a.Element("Id").Value,
                             DataCompleta = a.Element("Date") != null ? (DateTime)a.Element("Date") : DateTime.Now,
                             Data = a.Element("Date") != null ? ((DateTime)a.Element("Date")).ToString("d") : "",
                             Ora = a.Element("Date") != null ? ((DateTime)a.Element("Date")).ToString("t") : "",
                             Incontro = (string)a.Element("HomeTeam") + " - " + (string)a.Element("AwayTeam"),
                             Serie = a.Element("League") != null ? a.Element("League").Value : "",
                             SerieDettaglio = a.Element("DetailLeague") != null ? a.Element("DetailLeague").Value : a.Element("League") != null ? a.Element("League").Value : "",
                             Priorita = a.Element("Priorita") != null ? Int32.Parse(a.Element("Priorita").Value) : 10,
                             Minuto = a.Element("Time") != null ? a.Element("Time").Value : "",
                             Stadio = a.Element("Stadium") != null ? a.Element("Stadium").Value : "",
                             SquadraHome = a.Element("HomeTeam") != null ? a.Element("HomeTeam").Value : "",
                             SquadraAway = a.Element("AwayTeam") != null ? a.Element("AwayTeam").Value : "",
                             SquadraHome_Id = a.Element("HomeTeam_Id") != null ? a.Element("HomeTeam_Id").Value : "",
                             SquadraAway_Id = a.Element("AwayTeam_Id") != null ? a.Element("AwayTeam_Id").Value : "",
                             Risultato = (string)a.Element("HomeTeam") + ": " + a.Element("HomeGoals").Value + " " + (string)a.Element("AwayTeam") + ": " + a.Element("AwayGoals").Value,
                             GoalHome = (a.Element("HomeGoals") == null || a.Element("HomeGoals").Value == "" ? 0 : (int)a.Element("HomeGoals")),
                             GoalAway = (a.Element("AwayGoals") == null || a.Element("AwayGoals").Value == "" ? 0 : (int)a.Element("AwayGoals")),
                             Commentary = a.Element("Commentary") != null && a.Element("Commentary").Value.ToLower() == "yes" ? true : false,
                             HomeStemma = ElneRen.Common.Global.SquadreList.Where(squadra => squadra.Value.Nome.ToLower() == a.Element("HomeTeam").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault(),
                             AwayStemma = ElneRen.Common.Global.SquadreList.Where(squadra => squadra.Value.Nome.ToLower() == a.Element("AwayTeam").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault(),
                             DettaglioGoalHome = a.Element("HomeGoalDetails") != null && a.Element("HomeGoalDetails").Value != "" ? (from g in a.Element("HomeGoalDetails").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g)
                                                                                                                                    select new Goal
                                                                                                                                    {
                                                                                                                                        // Goal entries arrive as "minute:scorer" and are
                                                                                                                                        // sorted as strings by the text before the colon.
                                                                                                                                        // For "23':Player", Minuto is "23'" and Marcatore is
                                                                                                                                        // "Player"; an entry without a colon gives empty
                                                                                                                                        // strings for both. String ordering puts "45'"
                                                                                                                                        // before "9'", because '4' sorts before '9'.
                                                                                                                                        Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                                                                                        Marcatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                                                                                    }).ToList() : new List<Goal>(),
                             DettaglioGoalAway = a.Element("AwayGoalDetails") != null && a.Element("AwayGoalDetails").Value != "" ? (from g in a.Element("AwayGoalDetails").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g)
                                                                                                                                    select new Goal
                                                                                                                                    {
                                                                                                                                        // Away goals are parsed the same way but kept in a
                                                                                                                                        // separate list, so the timeline can tag them with
                                                                                                                                        // side B.
                                                                                                                                        Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                                                                                        Marcatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                                                                                    }).ToList() : new List<Goal>(),
                             DettaglioVideoGoalHome = a.Element("VideoHomeGoalDetails") != null && a.Element("VideoHomeGoalDetails").Value != "" ? (from g in a.Element("VideoHomeGoalDetails").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                                                                                                                 select g).ToList() : new List<string>(),
                             DettaglioVideoGoalAway = a.Element("VideoAwayGoalDetails") != null && a.Element("VideoAwayGoalDetails").Value != "" ? (from g in a.Element("VideoAwayGoalDetails").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                                                                                                                 select g).ToList() : new List<string>(),
                             DettaglioCartelliniGialliHome = a.Element("HomeTeamYellowCardDetails") != null && a.Element("HomeTeamYellowCardDetails").Value != "" ? (from g in a.Element("HomeTeamYellowCardDetails").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g)
                                                                                                                                                      select new Evento
                                                                                                                                                      {
                                                                                                                                                          // Yellow cards, red cards and substitutions use the
                                                                                                                                                          // same "minute:text" split into Evento, with the
                                                                                                                                                          // text stored in Giocatore instead of Marcatore.
                                                                                                                                                          Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                                                                                                          Giocatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                                                                                                      }).ToList() : new List<Evento>(),
                             DettaglioCartelliniGialliAway = a.Element("AwayTeamYellowCardDetails") != null && a.Element("AwayTeamYellowCardDetails").Value != "" ? (from g in a.Element("AwayTeamYellowCardDetails").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g)
                                                                                                                                                      select new Evento
                                                                                                                                                      {
                                                                                                                                                          Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                                                                                                          Giocatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                                                                                                      }).ToList() : new List<Evento>(),
                             DettaglioCartelliniRossiHome = a.Element("HomeTeamRedCardDetails") != null && a.Element("HomeTeamRedCardDetails").Value != "" ? (from g in a.Element("HomeTeamRedCardDetails").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g)
                                                                                                                                                    select new Evento
                                                                                                                                                    {
                                                                                                                                                        Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                                                                                                        Giocatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                                                                                                    }).ToList() : new List<Evento>(),
                             DettaglioCartelliniRossiAway = a.Element("AwayTeamRedCardDetails") != null && a.Element("AwayTeamRedCardDetails").Value != "" ? (from g in a.Element("AwayTeamRedCardDetails").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g)
                                                                                                                                                    select new Evento
                                                                                                                                                    {
                                                                                                                                                        Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                                                                                                        Giocatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                                                                                                    }).ToList() : new List<Evento>(),
                             DettaglioSostitutiHome = a.Element("HomeSubDetails") != null && a.Element("HomeSubDetails").Value != "" ? (from g in a.Element("HomeSubDetails").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g)
                                                                                                                                        select new Evento
                                                                                                                                        {
                                                                                                                                            // Substitution text keeps its prefix after the
                                                                                                                                            // colon. The timeline later treats an "in " prefix
                                                                                                                                            // as a player coming on and anything else as a
                                                                                                                                            // player going off.
                                                                                                                                            Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                                                                                            Giocatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                                                                                        }).ToList() : new List<Evento>(),
                             DettaglioSostitutiAway = a.Element("AwaySubDetails") != null && a.Element("AwaySubDetails").Value != "" ? (from g in a.Element("AwaySubDetails").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).OrderBy(g => g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : g)
                                                                                                                                        select new Evento
                                                                                                                                        {
                                                                                                                                            Minuto = g.IndexOf(":") > -1 ? g.Substring(0, g.IndexOf(":")) : "",
                                                                                                                                            Giocatore = g.IndexOf(":") > -1 ? g.Substring(g.IndexOf(":") + 1) : ""
                                                                                                                                        }).ToList() : new List<Evento>(),
                             Videos = a.Element("Videos") != null && a.Element("Videos").Value != "" ? (from g in a.Element("Videos").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                                                                        select new Video
                                                                                                        {
                                                                                                            // Video entries have the form "label*address": Base
                                                                                                            // takes the part before the first '*' and Url the
                                                                                                            // rest, and an entry without '*' gives both empty.
                                                                                                            // The refresh loop later drops the videos of matches
                                                                                                            // that are not finished.
                                                                                                            Base = g.IndexOf("*") > -1 ? g.Substring(0, g.IndexOf("*")) : "",
                                                                                                            Url = g.IndexOf("*") > -1 ? g.Substring(g.IndexOf("*") + 1) : ""
                                                                                                        }).ToList() : new List<Video>(),
                             AllenatoreHome = a.Element("HomeLineUpCoach") != null && a.Element("HomeLineUpCoach").Value != "" ? a.Element("HomeLineUpCoach").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList().ElementAt(0) : "",
                             AllenatoreAway = a.Element("AwayLineUpCoach") != null && a.Element("AwayLineUpCoach").Value != "" ? a.Element("AwayLineUpCoach").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList().ElementAt(0) : "",
                             Arbitro = a.Element("Referee") != null && a.Element("Referee").Value != "" ? a.Element("Referee").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList().ElementAt(0) : "",
                             FormazionePortiereHome = a.Element("HomeLineupGoalkeeper") != null && a.Element("HomeLineupGoalkeeper").Value != "" ? (from g in a.Element("HomeLineupGoalkeeper").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                                                                                                                 select g).ToList() : null,
                             FormazioneDifesaHome = a.Element("HomeLineupDefense") != null && a.Element("HomeLineupDefense").Value != "" ? (from g in a.Element("HomeLineupDefense").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                                                                                                                select g).ToList() : null,
                             FormazioneCentrocampoHome = a.Element("HomeLineupMidfield") != null && a.Element("HomeLineupMidfield").Value != "" ? (from g in a.Element("HomeLineupMidfield").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                                                                                                                   select g).ToList() : null,
                             FormazioneAttaccoHome = a.Element("HomeLineupForward") != null && a.Element("HomeLineupForward").Value != "" ? (from g in a.Element("HomeLineupForward").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                                                                                                            select g).ToList() : null,
                             FormazionePortiereAway = a.Element("AwayLineupGoalkeeper") != null && a.Element("AwayLineupGoalkeeper").Value != "" ? (from g in a.Element("AwayLineupGoalkeeper").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                                                                                                                 select g).ToList() : null,
                             FormazioneDifesaAway = a.Element("AwayLineupDefense") != null && a.Element("AwayLineupDefense").Value != "" ? (from g in a.Element("AwayLineupDefense").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                                                                                                                select g).ToList() : null,
                             FormazioneCentrocampoAway = a.Element("AwayLineupMidfield") != null && a.Element("AwayLineupMidfield").Value != "" ? (from g in a.Element("AwayLineupMidfield").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                                                                                                                   select g).ToList() : null,
                             FormazioneAttaccoAway = a.Element("AwayLineupForward") != null && a.Element("AwayLineupForward").Value != "" ? (from g in a.Element("AwayLineupForward").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                                                                                                            select g).ToList() : null,
                             GlobalPushEnabled = ElneRen.Common.Global.MaxPushAltrePartite == 0 ? false : true

                         }).ToList();

            // Restores the extra matches the user follows for push. The "partitepush" setting is a
            // ';' list of match ids, so "12;34" becomes the keys "id-match-12" and "id-match-34".
            // The dictionary is replaced on every refresh. PushAltraPartita writes the setting
            // from these keys, so the ids stay unique; Dictionary.Add would throw on a repeated
            // one.
            string partiteString = "";
            Global.PushAltrePartite = new Dictionary<string, string>();

            partiteString = CrossSettings.Current.GetValueOrDefault("partitepush", "");

            if (partiteString.Length > 0)
            {
                foreach (string p in partiteString.Split(";".ToCharArray()))
                {
                    Global.PushAltrePartite.Add("id-match-" + p, "id-match-" + p);
                }
            }

            // The kept matches are collected in the field directly, bypassing the setter, and are
            // announced once the whole timeline is ready.
            _elencoLiveScoreList = new List<DetailMatchEnt>();

            foreach (DetailMatchEnt m in match)
            {
                // Videos are kept only when the minute text contains "finished"; running and
                // upcoming matches show none.
                if (m.Minuto.ToLower().IndexOf("finished") == -1)
                {

                    m.Videos = null;
                }

                // The favourite team's match always has push on and its toggle disabled. Any other
                // match shows the saved choice and can be toggled.
                if (m.SquadraHome.ToLower() == squadraPreferita.ToLower() || m.SquadraAway.ToLower() == squadraPreferita.ToLower())
                {
                    m.NotifichePush = true;
                    m.IsEnabled = false;
                }
                else
                {
                    m.IsEnabled = true;

                    if (Global.PushAltrePartite.ContainsKey("id-match-" + m.Id))
                    {
                        m.NotifichePush = true;
                    }
                    else
                    {
                        m.NotifichePush = false;
                    }
                }

                // The feed's Priorita is overwritten with 30 by default. A followed match gets 80,
                // and a match of the app's own team gets 90 along with PropriaSquadra -1.
                m.Priorita = 30;

                // Only matches whose series maps to the country of the selected series, or to
                // "All", are shown, and the priority is raised only for those.
                if (App.ImpostaSerieDaNome(m.Serie.ToLower()).Paese == Global.SerieSelezionata.Paese || (App.ImpostaSerieDaNome(m.Serie.ToLower()).Paese == "All"))
                {
                    _elencoLiveScoreList.Add(m);

                    if (m.SquadraHome.ToLower() == App.SquadraApp.ToLower() || m.SquadraAway.ToLower() == App.SquadraApp.ToLower())
                    {
                        m.Priorita = 90;
                        m.PropriaSquadra = -1;
                    }
                    else if (m.NotifichePush)
                    {
                        m.Priorita = 80;
                    }
                }
            }

            // Sorting by priority puts the app's team first, followed matches next and the rest
            // last. OrderByDescending is stable, so within one priority the League and Date order
            // of the query is kept.
            _elencoLiveScoreList = _elencoLiveScoreList.OrderByDescending(e => e.Priorita).ToList();

            String serieSelezionata = "";

            // Shows the series header only on the first match of each run that shares a
            // SerieDettaglio. For series A, A, B, A the flags are true, false, true, true, because
            // the priority sort can split one series into separate runs.
            foreach (DetailMatchEnt m in _elencoLiveScoreList)
            {
                if (serieSelezionata == "" || serieSelezionata != m.SerieDettaglio)
                {
                    m.NomeSerieIsVisible = true;
                }
                else
                {
                    m.NomeSerieIsVisible = false;
                }

                serieSelezionata = m.SerieDettaglio;
            }

            // Reads the match id stored by the PartitaId setter. With no id stored, the favourite
            // team's match is shown; otherwise the match with that id is shown.
            string _partitaId = CrossSettings.Current.GetValueOrDefault("PartitaId", "");

            if (_partitaId == "")
            {
                _dettaglioPartitaLive = _elencoLiveScoreList.Where(m => m.SquadraHome.ToLower() == squadraPreferita.ToLower() || m.SquadraAway.ToLower() == squadraPreferita.ToLower()).ToList().FirstOrDefault();
            }
            else
            {
                _dettaglioPartitaLive = _elencoLiveScoreList.Where(m => m.Id == _partitaId).FirstOrDefault();
            }

            // If the wanted match is not in the filtered list, for example because it left the
            // feed or belongs to another country, the page is popped and nothing else is rebuilt.
            if (_dettaglioPartitaLive == null)
            {

                await _view.Navigation.PopAsync();
                return;
            }


            // Serializes the shown match into dettaglioPartitaStringOld. A serialization failure
            // is ignored and keeps the old snapshot.
            string dpString = "";
            try
            {
                dpString = Global.Serialize(_dettaglioPartitaLive);
                dettaglioPartitaStringOld = dpString;
            }
            catch (Exception)
            {
            }


            List<Evento> eventi = new List<Evento>();

            // progrCommento receives the numeric minute when Minuto parses as an integer, and
            // stays -1 otherwise.
            int progrCommento = -1;
            string minuto = "";
            EnumTimingPartita timingPartita = EnumTimingPartita.None;

            // Cleared on each refresh, and set again only by one of the three finished states.
            _swPartitaFinita = false;

            if (_dettaglioPartitaLive != null)
            {
                SintesiCronacaIsVisible = _dettaglioPartitaLive.Commentary;
                // The minute text is lowercased and stripped of apostrophes: "67'" becomes 67 and
                // maps to the second half, while "45" maps to the first, since anything below 46
                // counts as first half. A numeric minute also marks the match as in progress.
                minuto = _dettaglioPartitaLive.Minuto.ToLower().Replace("'", "");

                if (Int32.TryParse(minuto, out progrCommento))
                {
                    if (progrCommento < 46)
                    {
                        timingPartita = EnumTimingPartita.PrimoTempo;
                    }
                    else
                    {
                        timingPartita = EnumTimingPartita.SecondoTempo;
                    }

                    _swPartitaInCorso = true;
                }
                else
                {
                    // Textual states set the phase and replace Minuto with a localised label.
                    // "waiting for penalty" uses the finished phase without setting the finished
                    // flag. "halftime" and "not started" set the flags that the transition checks
                    // below look for on later refreshes. Any other text leaves the phase at None.
                    switch (minuto)
                    {
                        case "waiting for extra time":
                            _swPartitaFinita = false;
                            timingPartita = EnumTimingPartita.PrimoTempoSupplementare;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_attesaextratime;
                            break;
                        case "extra time - 1st half":
                            _swPartitaFinita = false;
                            timingPartita = EnumTimingPartita.PrimoTempoSupplementare;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_primotemposupplementare;
                            break;
                        case "extra time - 2nd half":
                            _swPartitaFinita = false;
                            timingPartita = EnumTimingPartita.SecondoTempoSupplementare;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_secondotemposupplementare;
                            break;
                        case "waiting for penalty":
                            _swPartitaFinita = false;
                            timingPartita = EnumTimingPartita.PartitaFinita;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_waitingforpenalty;
                            break;
                        case "finished ap":
                            _swPartitaFinita = true;
                            timingPartita = EnumTimingPartita.PartitaFinita;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_finitaap;
                            break;
                        case "finished aet":
                            _swPartitaFinita = true;
                            timingPartita = EnumTimingPartita.PartitaFinita;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_finitaaet;
                            break;
                        case "finished":
                            _swPartitaFinita = true;
                            timingPartita = EnumTimingPartita.PartitaFinita;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_finita;
                            break;
                        case "halftime":
                            _swIntervallo = true;
                            timingPartita = EnumTimingPartita.Intervallo;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_intervallo;
                            break;
                        case "not started":
                            _swPrepartita = true;
                            timingPartita = EnumTimingPartita.Prepartita;
                            _dettaglioPartitaLive.Minuto = AppResources.live_stato_noniniziata;
                            break;
                    }
                }

                // Videos are shown only for a match in one of the finished states.
                if (_swPartitaFinita == false)
                {
                    _dettaglioPartitaLive.Videos = null;
                }

                #region DettaglioEventi


                // Home goals become timeline events on side A and away goals on side B. The minute
                // is parsed after removing "'", "0+" and "5+": "90+3'" gives 93 and the second
                // half, while "45+2'" gives 42 and the first half. Goals get a Guid so video
                // search results can be tied back to them.
                if (_dettaglioPartitaLive.DettaglioGoalHome != null && _dettaglioPartitaLive.DettaglioGoalHome.Count > 0)
                {
                    eventi.AddRange(from a in _dettaglioPartitaLive.DettaglioGoalHome
                                    select new Evento
                                    {
                                        Guid = Guid.NewGuid().ToString(),
                                        TimingPartita = a.Minuto != null && a.Minuto != "" ? (int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.PartitaFinita,
                                        Minuto = a.Minuto,
                                        MinutoInt = Int32.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                                        Giocatore = a.Marcatore,
                                        Tipo = (int)TipoEvento.Goal,
                                        Descrizione = "",
                                        LinkImage = "/Assets/pallone.png",
                                        AwayHome = "A"
                                    });
                }

                // The away side uses the same mapping, tagged B, so the final sort lists home
                // before away within the same phase and minute.
                if (_dettaglioPartitaLive.DettaglioGoalAway != null && _dettaglioPartitaLive.DettaglioGoalAway.Count > 0)
                {
                    eventi.AddRange(from a in _dettaglioPartitaLive.DettaglioGoalAway
                                    select new Evento
                                    {
                                        Guid = Guid.NewGuid().ToString(),
                                        TimingPartita = a.Minuto != null && a.Minuto != "" ? (int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.PartitaFinita,
                                        Minuto = a.Minuto,
                                        MinutoInt = Int32.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                                        Giocatore = a.Marcatore,
                                        Tipo = (int)TipoEvento.Goal,
                                        Descrizione = "",
                                        LinkImage = "/Assets/pallone.png",
                                        AwayHome = "B"
                                    });
                }


                // Video ids supplied by the feed are used only when the goal event feature is on
                // and the client is not set to search by itself. Otherwise the client search
                // further down fills them.
                if (!Global.GoalEvent.UseClient)
                {
                    if (Global.GoalEvent.IsEnabled)
                    {
                        if (_dettaglioPartitaLive.DettaglioVideoGoalHome != null && _dettaglioPartitaLive.DettaglioVideoGoalHome.Count > 0)
                        {
                            int progrEventoVideoHome = 0;
                            // This walks the home goal events in eventi. It hands
                            // out the ';' entries by position, and each entry is split on ',' into
                            // that goal's video ids.
                            foreach (Evento e in eventi.Where(e => e.Tipo == (int)TipoEvento.Goal && e.AwayHome == "A"))
                            {
                                if (_dettaglioPartitaLive.DettaglioVideoGoalHome.Count() > progrEventoVideoHome)
                                {
                                    e.VideoIds = _dettaglioPartitaLive.DettaglioVideoGoalHome.ElementAt(progrEventoVideoHome).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                    progrEventoVideoHome++;
                                }
                            }
                        }

                        if (_dettaglioPartitaLive.DettaglioVideoGoalAway != null && _dettaglioPartitaLive.DettaglioVideoGoalAway.Count > 0)
                        {
                            int progrEventoVideoAway = 0;
                            foreach (Evento e in eventi.Where(e => e.Tipo == (int)TipoEvento.Goal && e.AwayHome == "B"))
                            {
                                if (_dettaglioPartitaLive.DettaglioVideoGoalAway.Count() > progrEventoVideoAway)
                                {
                                    e.VideoIds = _dettaglioPartitaLive.DettaglioVideoGoalAway.ElementAt(progrEventoVideoAway).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                    progrEventoVideoAway++;
                                }
                            }
                        }
                    }
                }


                // Card events reuse the minute parsing of goals. The Tipo value picks the yellow
                // or red card icon and later decides which events the video search looks at.
                if (_dettaglioPartitaLive.DettaglioCartelliniGialliHome != null && _dettaglioPartitaLive.DettaglioCartelliniGialliHome.Count > 0)
                {
                    eventi.AddRange(from a in _dettaglioPartitaLive.DettaglioCartelliniGialliHome
                                    select new Evento
                                    {
                                        TimingPartita = a.Minuto != null && a.Minuto != "" ? (int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.PartitaFinita,
                                        Minuto = a.Minuto,
                                        MinutoInt = Int32.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                                        Giocatore = a.Giocatore,
                                        Tipo = (int)TipoEvento.CartelliniGiallo,
                                        Descrizione = "",
                                        LinkImage = "/Assets/cartellinogiallo.png",
                                        AwayHome = "A"
                                    });
                }
                if (_dettaglioPartitaLive.DettaglioCartelliniGialliAway != null && _dettaglioPartitaLive.DettaglioCartelliniGialliAway.Count > 0)
                {
                    eventi.AddRange(from a in _dettaglioPartitaLive.DettaglioCartelliniGialliAway
                                    select new Evento
                                    {
                                        TimingPartita = a.Minuto != null && a.Minuto != "" ? (int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.PartitaFinita,
                                        Minuto = a.Minuto,
                                        MinutoInt = Int32.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                                        Giocatore = a.Giocatore,
                                        Tipo = (int)TipoEvento.CartelliniGiallo,
                                        Descrizione = "",
                                        LinkImage = "/Assets/cartellinogiallo.png",
                                        AwayHome = "B"
                                    });
                }
                if (_dettaglioPartitaLive.DettaglioCartelliniRossiHome != null && _dettaglioPartitaLive.DettaglioCartelliniRossiHome.Count > 0)
                {
                    eventi.AddRange(from a in _dettaglioPartitaLive.DettaglioCartelliniRossiHome
                                    select new Evento
                                    {
                                        Guid = Guid.NewGuid().ToString(),
                                        TimingPartita = a.Minuto != null && a.Minuto != "" ? (int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.PartitaFinita,
                                        Minuto = a.Minuto,
                                        MinutoInt = Int32.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                                        Giocatore = a.Giocatore,
                                        Tipo = (int)TipoEvento.CartelliniRosso,
                                        Descrizione = "",
                                        LinkImage = "/Assets/cartellinorosso.png",
                                        AwayHome = "A"
                                    });
                }
                if (_dettaglioPartitaLive.DettaglioCartelliniRossiAway != null && _dettaglioPartitaLive.DettaglioCartelliniRossiAway.Count > 0)
                {
                    eventi.AddRange(from a in _dettaglioPartitaLive.DettaglioCartelliniRossiAway
                                    select new Evento
                                    {
                                        Guid = Guid.NewGuid().ToString(),
                                        TimingPartita = a.Minuto != null && a.Minuto != "" ? (int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.PartitaFinita,
                                        Minuto = a.Minuto,
                                        MinutoInt = Int32.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                                        Tipo = (int)TipoEvento.CartelliniRosso,
                                        Giocatore = a.Giocatore,
                                        Descrizione = "",
                                        LinkImage = "/Assets/cartellinorosso.png",
                                        AwayHome = "B"
                                    });
                }


                // For substitutions, a trimmed entry that starts with "in " is a player coming on
                // and gets the entry icon; anything else is a player going off and gets the exit
                // icon.
                if (_dettaglioPartitaLive.DettaglioSostitutiHome != null && _dettaglioPartitaLive.DettaglioSostitutiHome.Count > 0)
                {
                    eventi.AddRange(from a in _dettaglioPartitaLive.DettaglioSostitutiHome
                                    select new Evento
                                    {
                                        TimingPartita = a.Minuto != null && a.Minuto != "" ? (int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.PartitaFinita,
                                        Minuto = a.Minuto,
                                        MinutoInt = Int32.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                                        Giocatore = a.Giocatore,
                                        Tipo = a.Giocatore.Trim().StartsWith("in ") ? (int)TipoEvento.SostitutoEntra : (int)TipoEvento.SostitutoEscie,
                                        LinkImage = a.Giocatore.Trim().StartsWith("in ") ? "/Assets/entrata.png" : "/Assets/uscita.png",
                                        AwayHome = "A"
                                    });
                }
                if (_dettaglioPartitaLive.DettaglioSostitutiAway != null && _dettaglioPartitaLive.DettaglioSostitutiAway.Count > 0)
                {
                    eventi.AddRange(from a in _dettaglioPartitaLive.DettaglioSostitutiAway
                                    select new Evento
                                    {
                                        TimingPartita = a.Minuto != null ? (int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo) : EnumTimingPartita.PartitaFinita,
                                        Minuto = a.Minuto,
                                        MinutoInt = Int32.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                                        Giocatore = a.Giocatore,
                                        Tipo = a.Giocatore.Trim().StartsWith("in ") ? (int)TipoEvento.SostitutoEntra : (int)TipoEvento.SostitutoEscie,
                                        Descrizione = "",
                                        LinkImage = a.Giocatore.Trim().StartsWith("in ") ? "/Assets/entrata.png" : "/Assets/uscita.png",
                                        AwayHome = "B"
                                    });
                }
                #endregion

                string squadra = "";
                string evento = "";
                List<CodiceDescr> lCodiceTesto = new List<CodiceDescr>();

                // For a match of the favourite team, the page shows the waiting state before
                // kick-off (phase None or Prepartita), and the live-sound button is requested,
                // though its setter may still keep it hidden. For other matches the button is
                // hidden.
                if (_dettaglioPartitaLive.SquadraHome.ToLower() == squadraPreferita.ToLower() || _dettaglioPartitaLive.SquadraAway.ToLower() == squadraPreferita.ToLower())
                {
                    if(timingPartita == EnumTimingPartita.None || timingPartita == EnumTimingPartita.Prepartita)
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

                // The VideoPartitaList setter notifies only when the list reference changes, so
                // the extra notification makes the view re-read the list even when it is the same
                // instance.
                VideoPartitaList = _dettaglioPartitaLive.Videos;

                RaisePropertyChanged("VideoPartitaList");


                // Before kick-off the timeline gets a waiting marker. Marker events carry
                // MinutoInt -1, so within their phase they sort after every non-negative minute.
                if (timingPartita == EnumTimingPartita.Prepartita)
                {
                    Evento evt = new Evento
                    {
                        TimingPartita = EnumTimingPartita.Prepartita,
                        Minuto = "",
                        MinutoInt = -1,
                        Giocatore = "",
                        Tipo = (int)TipoEvento.NPres,
                        Descrizione = AppResources.live_descr_noniniziata,
                        LinkImage = "/Assets/wait.png",
                        AwayHome = "A",
                    };

                    eventi.Add(evt);
                }


                // Phase markers rely on the declaration order of EnumTimingPartita. Any phase
                // after Prepartita adds the kick-off marker, any phase after PrimoTempo adds the
                // half-time marker and any phase after Intervallo adds the second-half marker. The
                // finished flag adds the end marker.
                if (timingPartita > EnumTimingPartita.Prepartita)
                {
                    Evento evtInizEvento = new Evento
                    {
                        TimingPartita = EnumTimingPartita.InizioPrimoTempo,
                        Minuto = "",
                        MinutoInt = -1,
                        Giocatore = "",
                        Tipo = (int)TipoEvento.NPres,
                        Descrizione = AppResources.live_descr_iniziata,
                        LinkImage = "/Assets/fischietto.png",
                        AwayHome = "A",
                    };
                    eventi.Add(
                        evtInizEvento
                        );
                }

                // Transition checks combine a flag left by an earlier refresh (not started, in
                // progress, halftime) with the new phase and record a toast title and the score
                // text in lCodiceTesto. Kick-off is recorded only at minute 0, the second-half
                // start only at minute 46, and half-time whenever the phase is Intervallo after a
                // numeric minute. Each flag is cleared at the first refresh in the matching phase,
                // even when the minute does not qualify.
                if (timingPartita == EnumTimingPartita.PrimoTempo && _swPrepartita == true)
                {
                    _swPrepartita = false;

                    if (progrCommento == 0)
                    {
                        squadra = evento = AppResources.live_toast_iniziata;
                        evento = _dettaglioPartitaLive.Risultato;
                        lCodiceTesto.Add(new CodiceDescr(squadra, evento));
                    }
                }

                if (timingPartita > EnumTimingPartita.PrimoTempo)
                {
                    eventi.Add(new Evento { TimingPartita = EnumTimingPartita.Intervallo, Minuto = "", MinutoInt = -1, Giocatore = "", Tipo = (int)TipoEvento.NPres, Descrizione = AppResources.live_descr_finept, LinkImage = "/Assets/fischietto.png", AwayHome = "A" });
                }

                if (timingPartita == EnumTimingPartita.Intervallo && _swPartitaInCorso == true)
                {
                    _swPartitaInCorso = false;

                    squadra = evento = AppResources.live_toast_finept;
                    evento = _dettaglioPartitaLive.Risultato;
                    lCodiceTesto.Add(new CodiceDescr(squadra, evento));
                }




                if (timingPartita > EnumTimingPartita.Intervallo)
                {
                    eventi.Add(new Evento { TimingPartita = EnumTimingPartita.InizioSecondoTempo, Minuto = "", MinutoInt = -1, Giocatore = "", Tipo = (int)TipoEvento.NPres, Descrizione = AppResources.live_descr_iniziost, LinkImage = "/Assets/fischietto.png", AwayHome = "A" });
                }

                if (timingPartita == EnumTimingPartita.SecondoTempo && _swIntervallo == true)
                {
                    _swIntervallo = false;

                    if (progrCommento == 46)
                    {
                        squadra = evento = AppResources.live_toast_iniziost;
                        evento = _dettaglioPartitaLive.Risultato;

                        lCodiceTesto.Add(new CodiceDescr(squadra, evento));
                    }
                }


                if (_swPartitaFinita)
                {
                    eventi.Add(new Evento { TimingPartita = EnumTimingPartita.PartitaFinita, Minuto = "", MinutoInt = -1, Giocatore = "", Tipo = (int)TipoEvento.NPres, Descrizione = AppResources.live_descr_finita, LinkImage = "/Assets/fischietto.png", AwayHome = "A" });
                }
            }
            else
            {
                _swFinePrimoTempo = false;
                _swFinePrimoTempo = false;
                _swInizioPartita = false;
                _swInizioSecondoTempo = false;
                _numGoalHome = 0;
                _numGoalAway = 0;
            }

            // CanAggiungiCommento depends on the match just chosen, so the add-comment command
            // re-evaluates it now.
            AggiungiCommentoCommand.RaiseCanExecuteChanged();


            #region Ricerca eventi video

            // Runs a cache-only video search and waits for it before the timeline is published.
            // This happens only outside submission mode, when Global.NumeroEsecuzioni is above 1,
            // and when the goal feature searches on the client. The events are passed in ascending
            // minute order, so the per-side goal counters follow the score.
            if (!App.InSubmission)
            {
                if (Global.NumeroEsecuzioni > 1)
                {
                    if (Global.GoalEvent.IsEnabled)
                    {
                        if (Global.GoalEvent.UseClient)
                        {
                            await CercaEventiVideo(eventi.OrderBy(a => a.MinutoInt).ToList(), true);
                            RaisePropertyChanged("EventiPartita");
                        }
                    }
                }
            }

            // Newest first: the order is phase descending, then minute descending, then side A
            // before B, then event type.
            EventiPartita = eventi.OrderByDescending(a => a.TimingPartita).ThenByDescending(a => a.MinutoInt).ThenBy(a => a.AwayHome).ThenBy(a => a.Tipo).ToList();
            RaisePropertyChanged("EventiPartita");
            RaisePropertyChanged("DettaglioPartitaLive");
            RaisePropertyChanged("ElencoLiveScoreList");

            #endregion

            // A background step that is not awaited. With client search on and the pivot field at
            // 1, it loads both squads, first with true and, if that returns none, with false. It
            // joins them into rosaSquadra for player photos, runs the full search and reassigns
            // EventiPartita as a new list, so the binding sees a changed reference.
            Task.Run(async () =>
            {
                if (Global.GoalEvent.IsEnabled)
                {
                    if (Global.GoalEvent.UseClient && _dettaglioPivotIndex == 1)
                    {
                        IList<GiocatoreEnt> rosaSquadraHome = await ParseRosaSquadra.GetGiocatori(_dettaglioPartitaLive.SquadraHome_Id, true);
                        if (rosaSquadraHome == null || rosaSquadraHome.Count() == 0)
                        {
                            rosaSquadraHome = await ParseRosaSquadra.GetGiocatori(_dettaglioPartitaLive.SquadraHome_Id, false);
                        }
                        IList<GiocatoreEnt> rosaSquadraAway = await ParseRosaSquadra.GetGiocatori(_dettaglioPartitaLive.SquadraAway_Id, true);
                        if (rosaSquadraAway == null || rosaSquadraAway.Count() == 0)
                        {
                            rosaSquadraAway = await ParseRosaSquadra.GetGiocatori(_dettaglioPartitaLive.SquadraAway_Id, false);
                        }

                        if (rosaSquadraHome != null && rosaSquadraAway != null)
                        {
                            rosaSquadra = rosaSquadraHome.Concat(rosaSquadraAway).ToList();
                        }

                        await CercaEventiVideo(eventi.OrderBy(a => a.MinutoInt).ToList(), false);
                        EventiPartita = EventiPartita.ToList();
                    }

                }
            });


            // Redraws the match section, possibly while the background search is still running.
            _view.CreaDettaglioPartite();
        }

        /// <summary>
        /// Reloads the commentary and then asks the view to redraw that section.
        /// </summary>
        public async Task UpdateCommentary_Aggiorna()
        {
            await AggiornaCommentary();
            _view.CreaDettaglioCommentary();
        }

        /// <summary>
        /// Loads the comments for the match id held in the PartitaId field and replaces the list.
        /// The setter already notifies, so the page receives two change events.
        /// </summary>
        public async Task UpdateCommenti_Aggiorna()
        {
            CommentiList = await GetListaCommenti(_partitaId);
            RaisePropertyChanged("CommentiList");
        }

        /// <summary>
        /// Async void helper: callers cannot await it, and it calls the cloud only when comment
        /// pushes are registered.
        /// </summary>
        private async void PulisciPushCommenti()
        {
            if (Global.PushCommenti.Count > 0)
            {
                await ParseServiceCommenti.PulisciPushCommenti();
            }
        }

        private bool sintesiCronacaIsVisible;
        /// <summary>
        /// Fed from the shown match's Commentary flag on every refresh. When the match has no
        /// commentary, the summary view is forced back on.
        /// </summary>
        public bool SintesiCronacaIsVisible
        {
            get
            {
                return sintesiCronacaIsVisible;
            }
            set
            {
                sintesiCronacaIsVisible = value;
                RaisePropertyChanged("SintesiCronacaIsVisible");

                if (!value)
                {
                    AbilitaSintesiPartita();
                }
            }
        }

        private bool attendereInizioMatch;
        public bool AttendereInizioMatch
        {
            get
            {
                return attendereInizioMatch;
            }
            set
            {
                attendereInizioMatch = value;
                RaisePropertyChanged("AttendereInizioMatch");
            }
        }


        IEnumerable<DetailMatchEnt> _match;
        public IEnumerable<DetailMatchEnt> match
        {
            get { return _match; }
            set { _match = value; }
        }

        List<DetailMatchEnt> _elencoLiveScoreList;
        public List<DetailMatchEnt> ElencoLiveScoreList
        {
            get { return _elencoLiveScoreList; }
            set { _elencoLiveScoreList = value; RaisePropertyChanged("ElencoLiveScoreList"); }
        }

        DetailMatchEnt _dettaglioPartitaLive;
        public DetailMatchEnt DettaglioPartitaLive
        {
            get { return _dettaglioPartitaLive; }
            set { _dettaglioPartitaLive = value; RaisePropertyChanged("DettaglioPartitaLive"); }
        }

        /// <summary>
        /// Holds both squads combined and is filled by the background step of
        /// UpdateLiveScore_Aggiorna. It stays null until then, and CercaEventiVideo skips player
        /// photos while it is null or empty.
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
        /// <summary>
        /// Notifies only when a different list instance is assigned, which is why
        /// UpdateLiveScore_Aggiorna also raises the notification itself.
        /// </summary>
        public List<Video> VideoPartitaList
        {
            get {
                    return _videoPartitaList;
                }
            set
            {
                if (_videoPartitaList != value)
                {
                    _videoPartitaList = value;
                    RaisePropertyChanged("VideoPartitaList");
                }
            }
        }

        /// <summary>
        /// Removes the escaped non-breaking-space entity "&amp;amp;nbsp;" and nothing else.
        /// </summary>
        private string PulisciHtml(string paragrafo)
        {
            return paragrafo.Replace("&amp;nbsp;", "");
        }

        List<DetailMatchEnt> _dettaglioPartiteList;
        public List<DetailMatchEnt> DettaglioPartiteList
        {
            get { return _dettaglioPartiteList; }
            set { _dettaglioPartiteList = value; RaisePropertyChanged("DettaglioPartiteList"); }
        }

        int _dettaglioPivotIndex = 0;
        /// <summary>
        /// Besides storing the index, the setter shows the command bar only on pivot 0 and the
        /// comments index 1. Leaving the comments index closes the comment box and the avatar
        /// panel, so setting 4 hides all three. The tab commands write _dettaglioPivotIndex
        /// directly, so these side effects run only when the property itself is set.
        /// </summary>
        public int DettaglioPivotIndex
        {
            get { return _dettaglioPivotIndex; }
            set
            {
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

        private bool _commandBarVisible = true;
        public bool CommandBarVisible
        {
            get
            {
                return _commandBarVisible;
            }
            set
            {
                _commandBarVisible = value;
                RaisePropertyChanged("CommandBarVisible");
            }
        }

        bool _pushModificati = false;
        bool _notifichePushIsEnabled;
        DetailMatchEnt _pushMatch;
        public DetailMatchEnt PushMatch
        {
            get { return _pushMatch; }
            set { _pushMatch = value; RaisePropertyChanged("PushMatch"); }
        }


        /// <summary>
        /// Toggles push notifications for one extra match. Turning push off removes the id. Turning
        /// it on is refused when Global.PushAltrePartite already holds MaxPushAltrePartite entries,
        /// for example 3 of 3. The remaining keys are written back to "partitepush", the change is
        /// sent to the cloud and a refresh is started. matchId has to be in the current list.
        /// </summary>
        public async void PushAltraPartita(string matchId)
        {
            PushMatch = _elencoLiveScoreList.ToList().Where(score => score.Id == matchId).FirstOrDefault();

            string squadraPreferita = "";

            if (Global.SquadraPreferita != null && Global.SquadraPreferita.Nome != "")
            {
                squadraPreferita = Global.SquadraPreferita.Nome;
            }

            BusyRunning = true;

            if (_pushMatch.NotifichePush)
            {
                _pushMatch.NotifichePush = false;

                if (Global.PushAltrePartite.ContainsKey("id-match-" + _pushMatch.Id))
                {
                    Global.PushAltrePartite.Remove("id-match-" + _pushMatch.Id);
                }
            }
            else
            {
                if (Global.PushAltrePartite.Count >= (int)Global.MaxPushAltrePartite)
                {
                    BusyRunning = false;
                    return;
                }

                _pushMatch.NotifichePush = true;

                if (!Global.PushAltrePartite.ContainsKey("id-match-" + _pushMatch.Id))
                {
                    Global.PushAltrePartite.Add("id-match-" + _pushMatch.Id, "id-match-" + _pushMatch.Id);
                }
            }

            string newPartite = "";
            string partita = "";

            // Rebuilds the setting from the keys: "id-match-12" and "id-match-34" become "12;34",
            // the format the refresh reads back.
            foreach (KeyValuePair<string, string> c in Global.PushAltrePartite)
            {
                partita = c.Key.Replace("id-match-", "");

                if (newPartite == "")
                {
                    newPartite = partita;
                }
                else
                {
                    newPartite += ";" + partita;
                }
            }

            CrossSettings.Current.AddOrUpdateValue("partitepush", newPartite);

            _pushModificati = true;
            ElencoLiveIsEnabled = false;
            // The cloud save is awaited while the match list is disabled. A refresh is then
            // started through UpdateLiveScoreCommand, so the list shows the new push state.
            await SalvaPushAltrePartite(_pushMatch.Id, PushMatch.SquadraHome, PushMatch.SquadraAway, _pushMatch.NotifichePush);
            swNonRileggereLiveScore = true;
            UpdateLiveScoreCommand.Execute("");
            swNonRileggereLiveScore = false;
            ElencoLiveIsEnabled = true;
        }

        /// <summary>
        /// Returns the cloud service's answer, or false when the call throws.
        /// </summary>
        public async Task<bool> SalvaPushAltrePartite(String matchId, string teamHome, string teamAway, bool attiva)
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
        /// Help text with "%1" replaced by the push limit, for example 3.
        /// </summary>
        public String HelpPushAltrePartite
        {
            get
            {
                return AppResources.helpaltrepartite.Replace("%1", Global.MaxPushAltrePartite.ToString());
            }
        }

        public bool NotifichePushIsEnabled
        {
            get
            {
                if (!(Global.MaxPushAltrePartite == 0))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True only while no favourite team is set.
        /// </summary>
        public bool ImopstaSquadraPreferitaVisible
        {
            get
            {
                if (Global.SquadraPreferita != null)
                {
                    return false;
                }

                return true;
            }
        }



        /// <summary>
        /// ConfermaCommento inserts into this list in place and then assigns a sorted copy, and
        /// that assignment is what notifies the view.
        /// </summary>
        private List<Commento> _commentiList;
        public List<Commento> CommentiList
        {
            get
            {
                return _commentiList;
            }
            set
            {
                _commentiList = value;
                RaisePropertyChanged("CommentiList");
            }
        }

        /// <summary>
        /// Reply target of the comment being written. AggiungiReplica fills the field directly and
        /// raises the notification itself, and ConfermaCommento clears the field after a successful
        /// post.
        /// </summary>
        Commento _replicaAlCommento;
        public Commento ReplicaAlCommento
        {
            get
            {
                return _replicaAlCommento;
            }
            set
            {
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
        /// Prepares a reply to an existing comment. The target keeps the parent's Id, user and
        /// installation, and Id_Reply holds the parent Id as text. Without a favourite team nothing
        /// happens. The comment box opens and gets focus, and ConfermaCommento later uses this
        /// target.
        /// </summary>
        private void AggiungiReplica(int commentoId)
        {
            if (Global.SquadraPreferita == null)
            {
                return;
            }

            Commento commentoReplica = CommentiList.Cast<Commento>().Where(c => c.Id == commentoId).FirstOrDefault();

            _replicaAlCommento = new Commento { Id_Reply = commentoReplica.Id.ToString(), Id = commentoReplica.Id, User = commentoReplica.User, InstallationId = commentoReplica.InstallationId, IsReply = true };

            RaisePropertyChanged("ReplicaAlCommento");

            InserisciCommentoVisible = true;
            RaisePropertyChanged("Avatar");

            _view.SetFocusCommento();
        }


        public RelayCommand AggiungiCommentoCommand { get; private set; }
        /// <summary>
        /// Adding a comment needs a shown match with a non-empty Id. UpdateLiveScore_Aggiorna
        /// re-raises this check after choosing the match.
        /// </summary>
        private bool CanAggiungiCommento()
        {
            if (_dettaglioPartitaLive == null || _dettaglioPartitaLive.Id == "")
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Opens the comment box, which requires a favourite team. It switches to the comments tab
        /// through its command, loads the user name if it is missing and clears the text. It then
        /// moves the pivot to the comments index, so the command bar stays visible.
        /// </summary>
        private void AggiungiCommento()
        {
            if (Global.SquadraPreferita == null)
            {
                return;
            }

            AbilitaCommentiCommand.Execute("");

            if (Impostazioni.UserName == null || Impostazioni.UserName == "")
            {
                App.ImpostazioniModel.CaricaUserName();
            }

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

        string _testoCommento = "";
        public string TestoCommento
        {
            get
            {
                return _testoCommento;
            }
            set
            {
                _testoCommento = value;
                RaisePropertyChanged("TestoCommento");
            }
        }

        bool _replicaAlCommentoVisible;
        public bool ReplicaAlCommentoVisible
        {
            get
            {
                return _replicaAlCommentoVisible;
            }
            set
            {
                _replicaAlCommentoVisible = value;
                RaisePropertyChanged("ReplicaAlCommentoVisible");
            }
        }

        /// <summary>
        /// The banner is hidden while the comment box is open and shown again when it closes.
        /// Opening the box also closes the avatar panel.
        /// </summary>
        bool _inserisciCommentoVisible; public bool InserisciCommentoVisible
        {
            get
            {
                return _inserisciCommentoVisible;
            }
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

        /// <summary>
        /// True when the user name contains "guest" in any case, for example "Guest_81".
        /// </summary>
        bool _cambioNomeUtenteVisible;
        public bool CambioNomeUtenteVisible
        {
            get
            {
                if (Impostazioni.UserName != null)
                {
                    if (Impostazioni.UserName.ToLower().Trim().IndexOf("guest") > -1)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public RelayCommand ConfermaCommentoCommand { get; private set; }
        private bool CanConfermaCommento()
        {
            return true;
        }
        /// <summary>
        /// Posts the typed comment, and _saving blocks a second run until this one ends. A blank
        /// text or a blocked word stops the save, and a failing insert ends it with the text kept.
        /// On success the comment joins the list, notifications are sent, the list is re-sorted and
        /// the text is cleared.
        /// </summary>
        private async void ConfermaCommento()
        {

            if (!_saving)
            {

                _saving = true;

                BusyRunning = true;
                InserisciCommentoVisible = false;
                // The comment box is closed before validation, so a rejected or failed comment
                // leaves the box closed and the text in place.
                _view.UpdateSourceBinding();

                // Null, empty or whitespace text is rejected before the word check runs.
                bool commentoOk = _testoCommento != null && _testoCommento.Trim() != "" ? true : false;

                if (commentoOk)
                {
                    commentoOk = await ControlloCommento();
                }

                if (commentoOk)
                {
                    // No reply target means a top-level comment; with IsReply false, the reply
                    // fields below become "0" and empty.
                    if (_replicaAlCommento == null)
                    {
                        _replicaAlCommento = new Commento { IsReply = false };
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
                        Id_Reply = _replicaAlCommento.IsReply ? _replicaAlCommento.Id.ToString() : "0",
                        User_Reply = _replicaAlCommento.IsReply ? _replicaAlCommento.User : "",
                        User_InstallationIdReply = _replicaAlCommento.IsReply ? _replicaAlCommento.InstallationId : "",
                        DataOraShort = DateTime.Now.ToString("t"),
                        Visible = true,
                        IsReply = false,
                        Avatar = Avatar.AvatarLink
                    };

                    int commentoId;
                    try
                    {
                        commentoId = await InserisciCommento(commento);
                    }
                    catch (Exception)
                    {
                        BusyRunning = false;
                        _saving = false;
                        return;
                    }

                    // A reply takes the parent's Id, so it sorts inside the parent's group. A
                    // top-level comment takes the Id returned by the insert and an empty Id_Reply.
                    if (_replicaAlCommento != null && _replicaAlCommento.IsReply)
                    {
                        commento.Id = _replicaAlCommento.Id;
                        commento.IsReply = true;
                    }
                    else
                    {
                        commento.Id = commentoId;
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


                    // For a top-level comment, one notification goes to each other author in the
                    // list, keyed by InstallationId, so each installation is notified once and the
                    // poster's never. Those list entries are rewritten with this match's data
                    // before being passed on. A reply notifies only the parent's author.
                    // AggiungiNotifica is not awaited.
                    Dictionary<String, String> commentiInUty = new Dictionary<string, string>();

                    if (!commento.IsReply)
                    {
                        foreach (Commento c in CommentiList.ToList())
                        {
                            if (!commentiInUty.ContainsKey(c.InstallationId) && c.InstallationId != commento.InstallationId)
                            {
                                commentiInUty.Add(c.InstallationId, c.InstallationId);

                                c.TipoCommento = "match";
                                c.Match = commento.Match;
                                c.MatchId = commento.MatchId;
                                c.IsReply = false;
                                AggiungiNotifica(c, Avatar.AvatarLink);
                            }
                        }
                    }
                    else
                    {
                        _replicaAlCommento.Match = commento.Match;
                        _replicaAlCommento.MatchId = commento.MatchId;
                        _replicaAlCommento.TipoCommento = "match";
                        _replicaAlCommento.Avatar = Avatar.AvatarLink;
                        _replicaAlCommento.DataOra = commento.DataOra;


                        AggiungiNotifica(_replicaAlCommento, Avatar.AvatarLink);
                    }

                    // The sort is by Id descending, then Id_Reply ascending, then time. Within the
                    // group with Id 40, an entry with Id_Reply "" comes before one with "40", so a
                    // parent precedes its replies, and the replies follow in time order.
                    CommentiList = CommentiList.Cast<Commento>().OrderByDescending(c => c.Id).ThenBy(c => c.Id_Reply).ThenBy(c => c.DataOra).ToList();

                    // Only a top-level comment scrolls the list to its first entry.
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
        /// Checks the text against the blocked word list. On a hit it shows an alert and returns
        /// false.
        /// </summary>
        private async Task<bool> ControlloCommento()
        {
            if (!Global.ParoleBloccate.ParolaCorretta(_testoCommento))
            {
                string messaggio = AppResources.testobloccato;
                await View.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), messaggio, "Ok");
                return false;
            }

            return true;
        }


        private bool _liveMatchIsVisible;
        /// <summary>
        /// Any assignment, true or false, also resets the live sub-view to the summary. Since each
        /// tab command sets this property, switching tabs always brings the live tab back on the
        /// summary.
        /// </summary>
        public bool LiveMatchIsVisible
        {
            get
            {
                return _liveMatchIsVisible;
            }
            set
            {
                _liveMatchIsVisible = value;

                RaisePropertyChanged("LiveMatchIsVisible");

                SintesiPartitaIsVisible = true;

                AbilitaSintesiPartita();
            }
        }


        double _liveMatchButtonOpacity;
        public double LiveMatchButtonOpacity
        {
            get
            {
                return _liveMatchButtonOpacity;
            }
            set
            {
                _liveMatchButtonOpacity = value;
                RaisePropertyChanged("LiveMatchButtonOpacity");
            }
        }

        double _commentiButtonOpacity;
        public double CommentiButtonOpacity
        {
            get
            {
                return _commentiButtonOpacity;
            }
            set
            {
                _commentiButtonOpacity = value;
                RaisePropertyChanged("CommentiButtonOpacity");
            }
        }

        double _formazioniButtonOpacity;
        public double FormazioniButtonOpacity
        {
            get
            {
                return _formazioniButtonOpacity;
            }
            set
            {
                _formazioniButtonOpacity = value;
                RaisePropertyChanged("FormazioniButtonOpacity");
            }
        }

        public RelayCommand AbilitaLiveMatchCommand { get; private set; }
        /// <summary>
        /// Shows the live tab: the other two tabs are hidden and dimmed and the sound panel is
        /// closed. The pivot field becomes 1, which is the value the background video step checks.
        /// The snapshot is cleared and the visit is logged.
        /// </summary>
        private async void AbilitaLiveMatch()
        {
            LiveMatchIsVisible = true;
            CommentiIsVisible = false;
            FormazioniIsVisible = false;

            LiveMatchButtonOpacity = 1;
            CommentiButtonOpacity = Global.OpacityValue;
            FormazioniButtonOpacity = Global.OpacityValue;

            AnnullaSendSoundCommand.Execute("");

            _dettaglioPivotIndex = 1;
            dettaglioPartitaStringOld = "";

            App.MainModel.AggiungiUtilizzoApp("live", "match", "");
        }



        bool _commentiVisible;
        public bool CommentiIsVisible
        {
            get
            {
                return _commentiVisible;
            }
            set
            {
                _commentiVisible = value;
                RaisePropertyChanged("CommentiIsVisible");
            }
        }

        public AsyncCommand AbilitaCommentiCommand { get; private set; }
        /// <summary>
        /// Shows the comments tab and sets the pivot field to 2. It builds the avatar from the
        /// stored user name and link and raises the notification by hand, because Avatar's setter
        /// does not. Comments are fetched only when none are cached.
        /// </summary>
        private async Task AbilitaCommenti()
        {
            LiveMatchIsVisible = false;
            CommentiIsVisible = true;
            FormazioniIsVisible = false;

            LiveMatchButtonOpacity = Global.OpacityValue;
            CommentiButtonOpacity = 1;
            FormazioniButtonOpacity = Global.OpacityValue;

            _dettaglioPivotIndex = 2;
            dettaglioPartitaStringOld = "";

            Avatar = new DettaglioAvatarUser
            {
                UserName = Impostazioni.UserName,
                AvatarLink = Impostazioni.AvatarLink
            };
            RaisePropertyChanged("Avatar");

            if (_commentiList == null || _commentiList.Count() == 0)
            {
                await UpdateCommenti_Aggiorna();
            }

            App.MainModel.AggiungiUtilizzoApp("live", "commenti", "");
        }

        public RelayCommand AbilitaFormazioniCommand { get; private set; }
        /// <summary>
        /// Shows the lineups tab with pivot field 4. No data is fetched, and a refresh on this tab
        /// does nothing.
        /// </summary>
        private async void AbilitaFormazioni()
        {
            LiveMatchIsVisible = false;
            CommentiIsVisible = false;
            FormazioniIsVisible = true;

            LiveMatchButtonOpacity = Global.OpacityValue;
            CommentiButtonOpacity = Global.OpacityValue;
            FormazioniButtonOpacity = 1;

            _dettaglioPivotIndex = 4;
            dettaglioPartitaStringOld = "";

            App.MainModel.AggiungiUtilizzoApp("live", "lineup", "");
        }

        bool _formazioniVisible;
        public bool FormazioniIsVisible
        {
            get
            {
                return _formazioniVisible;
            }
            set
            {
                _formazioniVisible = value;
                RaisePropertyChanged("FormazioniIsVisible");
            }
        }


        private bool _cronacaPartitaIsVisible;
        public bool CronacaPartitaIsVisible
        {
            get
            {
                return _cronacaPartitaIsVisible;
            }
            set
            {
                _cronacaPartitaIsVisible = value;
                RaisePropertyChanged("CronacaPartitaIsVisible");
            }
        }

        private bool _sintesiPartitaIsVisible;
        public bool SintesiPartitaIsVisible
        {
            get
            {
                return _sintesiPartitaIsVisible;
            }
            set
            {
                _sintesiPartitaIsVisible = value;
                RaisePropertyChanged("SintesiPartitaIsVisible");
            }
        }

        double _sintesiPartitaButtonOpacity;
        public double SintesiPartitaButtonOpacity
        {
            get
            {
                return _sintesiPartitaButtonOpacity;
            }
            set
            {
                _sintesiPartitaButtonOpacity = value;
                RaisePropertyChanged("SintesiPartitaButtonOpacity");
            }
        }

        double _cronacaPartitaButtonOpacity;
        public double CronacaPartitaButtonOpacity
        {
            get
            {
                return _cronacaPartitaButtonOpacity;
            }
            set
            {
                _cronacaPartitaButtonOpacity = value;
                RaisePropertyChanged("CronacaPartitaButtonOpacity");
            }
        }

        public AsyncCommand AbilitaSintesiPartitaCommand { get; private set; }
        /// <summary>
        /// Shows the summary sub-view of the live tab and dims the commentary button. Its body has
        /// no awaits and completes at once.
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
        /// Shows the commentary sub-view and loads the commentary only when none is cached.
        /// </summary>
        private async Task AbilitaCronacaPartita()
        {
            SintesiPartitaIsVisible = false;

            CronacaPartitaIsVisible = true;

            SintesiPartitaButtonOpacity = Global.OpacityValue;
            CronacaPartitaButtonOpacity = 1;

            if (_commentaryList == null || _commentaryList.Count() == 0)
            {
                await UpdateCommentary_Aggiorna();
            }
        }

        /// <summary>
        /// Asks whether replies to comments should be enabled. Yes enables them and stops asking.
        /// No disables them and stops asking only while Global.RichiediRispostaAiCommenti is still
        /// set; otherwise it changes nothing.
        /// </summary>
        private async Task RichiestaRispostaAiCommenti()
        {
            var answer = await (new AboutPage()).DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), AppResources.richiestarispostaaicommenti, "Ok", "No");
            if (answer)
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

        bool _dettaglioAvatarIsVisible;
        public bool DettaglioAvatarIsVisible
        {
            get
            {
                return _dettaglioAvatarIsVisible;
            }
            set
            {
                _dettaglioAvatarIsVisible = value;
                RaisePropertyChanged("DettaglioAvatarIsVisible");
            }
        }

        public RelayCommand<object> ApriDettaglioAvatarCommand { get; private set; }
        /// <summary>
        /// Re-notifies Avatar and shows the avatar panel, which displays the Avatar property.
        /// </summary>
        public void ApriDettaglioAvatar(object arg)
        {
            Commento commento = arg as Commento;

            RaisePropertyChanged("Avatar");
            DettaglioAvatarIsVisible = true;
        }

        public RelayCommand<object> ChiudiDettaglioAvatarCommand { get; private set; }
        public void ChiudiDettaglioAvatar(object arg)
        {
            DettaglioAvatarIsVisible = false;
        }

        private DettaglioAvatarUser _avatar;
        /// <summary>
        /// The setter stores the value without notifying, so callers raise "Avatar" themselves.
        /// </summary>
        public DettaglioAvatarUser Avatar
        {
            get { return _avatar; }
            set { _avatar = value; }
        }

        XDocument xmlDocCalendario;
        string _commentary = "";
        /// <summary>
        /// Commentary rows of the shown match, newest first. Inizializza clears the list so the
        /// commentary sub-view reloads.
        /// </summary>
        private IList<CommentaryEnt> _commentaryList;
        public IList<CommentaryEnt> CommentaryList
        {
            get { return _commentaryList; }
            set { _commentaryList = value; RaisePropertyChanged("CommentaryList"); }
        }

        /// <summary>
        /// Loads the commentary of the shown match. The payload is parsed as XML, and the Match
        /// whose Id equals the shown match is taken. Its Cronaca text is split into rows on "[TR]",
        /// and each row into minute and text on "[TD]": "12'[TD]Corner" gives Minuto "12'" and
        /// Commento "Corner". A row without "[TD]" gives two empty strings.
        /// </summary>
        private async Task AggiornaCommentary()
        {
            BusyRunning = true;

            string s = await GetCommentary();
            _commentary = s;

            int progr = 0;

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


            // The query is deferred and runs once for Count and again for ElementAt, so the
            // captured progr keeps growing across runs. The numbers still ascend in row order, and
            // sorting them descending puts the latest row first.
            IEnumerable<MatchCommentary> calendarioPartita =
                (from a3 in xmlDocCalendario.Descendants("Match")
                 where (a3.Element("Id").Value == _dettaglioPartitaLive.Id.ToString())
                 select new MatchCommentary
                 {
                     League = a3.Element("League")==null || a3.Element("League").Value=="" ? "":a3.Element("League").Value,
                     MatchId = a3.Element("Id")==null || a3.Element("Id").Value=="" ? "":a3.Element("Id").Value,
                     CommentaryList = a3.Element("Cronaca") != null && a3.Element("Cronaca").Value!="" ? (from c in a3.Element("Cronaca").Value.Split(new[]{"[TR]"}, StringSplitOptions.RemoveEmptyEntries)
                         select new CommentaryEnt
                                              {
                                                  Progr = progr++,
                                                  Minuto = c.IndexOf("[TD]") > -1 ? c.Substring(0, c.IndexOf("[TD]")) : "",
                                                  Commento = c.IndexOf("[TD]") > -1 ? c.Substring(c.IndexOf("[TD]")+4) : "",
                                           }).ToList() : new List<CommentaryEnt>()
                 });

            if (calendarioPartita != null && calendarioPartita.Count() > 0)
            {
                CommentaryList = calendarioPartita.ElementAt(0).CommentaryList.OrderByDescending(c => c.Progr).ToList();

                // Rows whose minute is a phase tag become phase headings. "[1T]" becomes "1T" with
                // the localised first-half text, and the same happens for the second half, both
                // extra-time halves and penalties ("Rig.").
                foreach (var c in CommentaryList.Where(c => c.Minuto == "[1T]" || c.Minuto == "[2T]" || c.Minuto == "[1TS]" || c.Minuto == "[2TS]" || c.Minuto == "[RIG]").ToList())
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
                // When there is no commentary for this match, the list is emptied rather than left
                // stale.
                CommentaryList = new List<CommentaryEnt>();
            }

            BusyRunning = false;
        }

        /// <summary>
        /// Requests the commentary by app country and the shown match id, so it needs
        /// _dettaglioPartitaLive to be set.
        /// </summary>
        private async Task<String> GetCommentary()
        {
            return await ParseServiceCommentary.GetCommentary(App.Paese, _dettaglioPartitaLive.Id.ToString(), false);
        }

        ElneRen.Views.DettaglioVideoPage _dettaglioVideoPage;
        public RelayCommand<DetailMatchEnt> MostraVideoPartitaCommand { get; private set; }
        private bool CanMostraVideoPartita(DetailMatchEnt match)
        {
            return true;
        }
        /// <summary>
        /// Opens the video page for a match, starting with the first entry of its Videos, which
        /// therefore must hold at least one video.
        /// </summary>
        public async void MostraVideoPartita(DetailMatchEnt match)
        {
            if (match != null)
            {
                App.DettaglioVideoModel.VideoList = match.Videos;
                App.DettaglioVideoModel.VideoUrl = match.Videos.ElementAt(0).Url;

                _dettaglioVideoPage = new DettaglioVideoPage();

                await _view.Navigation.PushAsync(_dettaglioVideoPage);
            }
        }

        public RelayCommand<Evento> MostraVideoEventoPartitaCommand { get; private set; }
        private bool CanMostraVideoEventoPartita(Evento evento)
        {
            return true;
        }
        /// <summary>
        /// Opens the video page for one event; an event without ids opens nothing. With a single id
        /// the list is empty and only the URL is set. With several ids, each becomes an entry
        /// labelled "Video #1", "Video #2" and so on. The URL is VideoBaseUrl followed by the first
        /// id.
        /// </summary>
        public async void MostraVideoEventoPartita(Evento evento)
        {
            if (evento != null)
            {
                if (evento.VideoIds != null && evento.VideoIds.Count() > 0)
                {
                    if (evento.VideoIds.Count == 1)
                    {
                        App.DettaglioVideoModel.VideoList = new List<Video>();
                    }
                    else
                    {
                        int progr = 0;
                        App.DettaglioVideoModel.VideoList = new List<Video>();

                        foreach (String id in evento.VideoIds)
                        {
                            progr++;
                            App.DettaglioVideoModel.VideoList.Add(new Video { Base = "Video #" + progr.ToString(), Url = Global.GoalEvent.VideoBaseUrl + id });
                        }
                    }

                    App.DettaglioVideoModel.VideoUrl = Global.GoalEvent.VideoBaseUrl + evento.VideoIds.ElementAt(0);


                    _dettaglioVideoPage = new DettaglioVideoPage();

                    await _view.Navigation.PushAsync(_dettaglioVideoPage);
                }
            }
        }

        /// <summary>
        /// Decides whether to ask about live sound. It returns false without sound settings,
        /// without a favourite team or with a multi-team favourite. Otherwise it asks when
        /// NumMinEsecuzioni is at most Global.NumeroEsecuzioni (for example 3 against 5), sounds
        /// exist, the feature is on and the question has not been stored as asked. It then returns
        /// true whether it asked or not.
        /// </summary>
        public async Task<bool> RichiesteLiveSound()
        {
            if (Global.SoundSettingEnt == null)
            {
                return false;
            }

            if (Global.SquadraPreferita == null || Global.SquadraPreferita.MultiTeam)
            {
                return false;
            }

            if (Global.SoundSettingEnt.NumMinEsecuzioni <= Global.NumeroEsecuzioni && Global.SoundList != null && Global.SoundList.Count() > 0)
            {
                bool richiestaEffettuata = CrossSettings.Current.GetValueOrDefault("LiveSoundRequest", false);

                if (Global.SoundSettingEnt.LiveSoundIsEnabled && !richiestaEffettuata)
                {
                    await ControlloAttivazioneLiveSound();
                }
            }

            return true;
        }

        /// <summary>
        /// Starts downloading all sounds in the background when the feature and the user's choice
        /// are both on, and returns true at once without waiting. It reads Global.SoundSettingEnt,
        /// which must be set.
        /// </summary>
        public async Task<bool> AggiornaLiveSoundBackground()
        {
            if (Global.SoundSettingEnt.LiveSoundIsEnabled && Impostazioni.ShowLiveSound)
            {
                Task.Run(async () =>
                    {
                        await DownloadSoundBackground();
                    });
            }

            return true;
        }


        /// <summary>
        /// Asks the user to enable live sound, with the wait in seconds and the download size
        /// filled into the message. Yes downloads the sounds. No stores SendLiveSound as false,
        /// hides live sound and saves false to the cloud push setting. The result is true on both
        /// paths.
        /// </summary>
        private async Task<bool> ControlloAttivazioneLiveSound()
        {
            bool result = false;

            result = true;
            var answer = await _view.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), AppResources.abilitaresound.Replace("<num>", Global.SoundSettingEnt.NumberSecondsToWait.ToString()).Replace("<team>", "del Galteria").Replace("<mb>", Global.SoundSettingEnt.DimensioneDownloadSound.ToString()), AppResources.si, "No");

            // Stored before the answer is handled, so the question is not repeated even if the
            // download that follows fails or is stopped.
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("LiveSoundRequest", true);

            if (answer)
            {
                await DownloadSound();
                result = true;
            }
            else
            {
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("SendLiveSound", false);
                Impostazioni.ShowLiveSound = false;
                App.CreateService.CloudService().SalvaPushLiveSound(false);
            }

            return result;
        }

        /// <summary>
        /// Stop flag for DownloadSound; it is cleared at the start of DownloadSound and raised by
        /// AnnullaDownloadSound.
        /// </summary>
        private bool _fermaDownloadSound;
        /// <summary>
        /// Downloads the sounds one file at a time and shows progress as a whole percentage: after
        /// 3 of 8 files it is 300 / 8 = 37. A stop request is checked before each file and after
        /// the loop, and a stopped download returns without turning live sound on. Only a full run
        /// logs the install, enables showing and sending, and opens the sound list.
        /// </summary>
        private async Task DownloadSound()
        {
            _fermaDownloadSound = false;

            ICloudService ParseServiceSound = App.CreateService.CloudService();

            int progr = 0;
            int soundIndex = 0;

            BusyRunningDownload = true;

            DownloadSoundIsVisible = true;
            DownloadSoundText = AppResources.downloadsoudstatus.Replace("<perc>", "0");

            foreach (SoundEnt soundEnt in Global.SoundList)
            {
                if (_fermaDownloadSound)
                {
                    return;
                }

                try
                {
                    await ParseServiceSound.DownloadLiveSound(new List<SoundEnt> { soundEnt });
                }
                catch (Exception)
                {
                    // A file that fails ends the download as a stop does: the progress panel
                    // hides and live sound stays off.
                    BusyRunningDownload = false;
                    DownloadSoundIsVisible = false;
                    return;
                }
                soundIndex += 1;

                progr = (soundIndex * 100) / Global.SoundList.Count;
                DownloadSoundText = AppResources.downloadsoudstatus.Replace("<perc>", progr.ToString());
            }

            // A stop raised during the last file is caught here, so the install is not logged and
            // live sound stays off.
            if (_fermaDownloadSound)
            {
                return;
            }

            Log logAudio = new Log { TipoLog = "Install audio", NoteLog = "Installazione suoni completata da richiesta Live" };
            await ParseServiceSound.InserisciLogAudio(logAudio);

            Impostazioni.ShowLiveSound = true;
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("SendLiveSound", true);
            ParseServiceSound.SalvaPushLiveSound(true);

            BusyRunningDownload = false;
            DownloadSoundIsVisible = false;

            SoundListIsVisible = true;
        }

        /// <summary>
        /// Downloads every sound without progress, stop checks or error handling;
        /// AggiornaLiveSoundBackground runs it on a background task.
        /// </summary>
        private async Task DownloadSoundBackground()
        {
            ICloudService ParseServiceSound = App.CreateService.CloudService();

            foreach (SoundEnt soundEnt in Global.SoundList)
            {
                await ParseServiceSound.DownloadLiveSound(new List<SoundEnt> { soundEnt });
            }

            return;
        }

        public RelayCommand AnnullaDownloadSoundCommand { get; private set; }
        /// <summary>
        /// Asks for confirmation and then raises the stop flag. DownloadSound sees the flag before
        /// the next file, so the file in progress still finishes.
        /// </summary>
        public async void AnnullaDownloadSound()
        {
            var answer2 = await _view.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), AppResources.richiestafermadownloadsound, AppResources.si, AppResources.no);
            if (answer2)
            {
                _fermaDownloadSound = true;
                BusyRunningDownload = false;
                DownloadSoundIsVisible = false;
            }
        }

        private bool _downloadSoundIsVisible;
        public bool DownloadSoundIsVisible
        {
            get
            {
                return _downloadSoundIsVisible;
            }
            set
            {
                _downloadSoundIsVisible = value;
                RaisePropertyChanged("DownloadSoundIsVisible");
            }
        }

        String _downloadSundText = "";
        public String DownloadSoundText
        {
            get { return _downloadSundText; }
            set { _downloadSundText = value; RaisePropertyChanged("DownloadSoundText"); }
        }

        private bool _busyRunningDownload;
        public bool BusyRunningDownload
        {
            get
            {
                return _busyRunningDownload;
            }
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
        /// Shows the sound list when live sound is already on; otherwise asks the user to enable
        /// it.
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

        public bool ShowLiveSoundIsVisible
        {
            get { return showLiveSoundIsVisible; }
            set
            {
                // Without sound settings the button stays hidden.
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

                    // This setter runs on every refresh of UpdateLiveScore_Aggiorna. While these
                    // conditions hold and the question has not been asked yet, the activation
                    // question is started once, without being awaited.
                    if (Global.SoundSettingEnt != null && Global.SoundSettingEnt.NumMinEsecuzioni <= Global.NumeroEsecuzioni && Global.SoundList != null && Global.SoundList.Count() > 0 && !CrossSettings.Current.GetValueOrDefault("LiveSoundRequest", false))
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

        private bool showLiveSoundIsVisible = false;

        SoundEnt currentSound;
        /// <summary>
        /// Write-only. PlaySound and SendSound read the sound stored here, so it must be set before
        /// either runs.
        /// </summary>
        public SoundEnt CurrentSound
        {
            set
            {
                currentSound = value;
            }
        }

        bool soundListIsVisible = false;

        /// <summary>
        /// Each read returns a new list of the enabled sounds and renumbers their Id from 0 in list
        /// order, which changes the SoundEnt objects held by Global.SoundList. With sounds a, b and
        /// c where b is disabled, a gets 0 and c gets 1. With no global list it returns null.
        /// </summary>
        public IList<SoundEnt> SoundList
        {
            get
            {
                if (Global.SoundList != null)
                {
                    int progr = 0;
                    IList<SoundEnt> SoundList = Global.SoundList.Where(s => s.IsEnabled).ToList();
                    foreach (SoundEnt s in SoundList)
                    {
                        s.Id = progr;
                        progr++;
                    }
                    return SoundList;
                }
                {
                    return null;
                }
            }
        }

        public bool SoundListIsVisible
        {
            get { return soundListIsVisible; }
            set { soundListIsVisible = value; RaisePropertyChanged("SoundListIsVisible"); }
        }

        public AsyncCommand PlaySoundCommand { get; private set; }
        private bool CanPlaySound()
        {
            return true;
        }
        /// <summary>
        /// Plays the current sound on a worker thread unless other audio is active. The file name
        /// has the form "Categoria_NomeSuono_Progr.wav"; for example, category coro, name gol and
        /// progr 2 give "coro_gol_2.wav". Any exception shows the play error in the status bar.
        /// </summary>
        public async Task PlaySound()
        {
            await System.Threading.Tasks.Task.Run(
                () =>
                {
                    try
                    {
                        String nameFile = currentSound.Categoria + "_" + currentSound.NomeSuono + "_" + currentSound.Progr + ".wav";
                        if (!mediaService.MusicIsActive)
                        {
                            mediaService.CreateAudioFromResource(nameFile);
                            mediaService.PlayAudio();
                        }
                    }
                    catch (Exception)
                    {
                        StatusBarText = AppResources.errorplaysound;
                        StatusBarVisible = true;
                    }
                }
                );
        }

        public AsyncCommand SendSoundCommand { get; private set; }
        private bool CanSendSoundCommand()
        {
            return true;
        }
        /// <summary>
        /// Sends the current sound, at most once per NumberSecondsToWait, comparing times in UTC.
        /// With a 30-second wait and a last send 10 seconds ago, 20 seconds remain and the alert
        /// shows 20. Once the wait has passed, the new time is stored. The sound is then played
        /// locally, filled with user, teams, device and time and sent, and a confirmation is shown.
        /// </summary>
        public async Task SendSound()
        {
            DateTime ora = DateTime.Now;
            DateTime ora2 = ora.ToUniversalTime();

            DateTime ultimoInvio = CrossSettings.Current.GetValueOrDefault("UltimoInvioLiveSound", DateTime.MinValue);
            DateTime ultimoInvioConvertito = ultimoInvio.ToUniversalTime();

            DateTime ultimoInvioMax = ultimoInvioConvertito.AddSeconds(Global.SoundSettingEnt.NumberSecondsToWait);

            if (ultimoInvioMax.CompareTo(ora2) > 0)
            {
                ultimoInvioMax = ultimoInvioConvertito.AddSeconds(Global.SoundSettingEnt.NumberSecondsToWait);
                TimeSpan ts = ultimoInvioMax.Subtract(ora2);

                if (ts.Seconds != 0)
                {
                    await _view.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), AppResources.attendereinviosuono.Replace("<num>", ts.Seconds.ToString()), "Ok");
                    return;
                }
            }

            CrossSettings.Current.AddOrUpdateValue("UltimoInvioLiveSound", ora2.ToUniversalTime());

            if (App.MediaService == null)
            {
                App.MediaService = App.CreateService.MediaService();
            }

            // While other audio is playing, the send stops here.
            if (App.MediaService.MusicIsActive)
            {
                return;
            }

            await PlaySound();
            currentSound.UserName = Impostazioni.UserName;
            currentSound.HomeTeam = _dettaglioPartitaLive.SquadraHome;
            currentSound.AwayTeam = _dettaglioPartitaLive.SquadraAway;
            currentSound.DeviceId = Impostazioni.DeviceId;
            // Joins the UTC hour and minute with a dot and no padding, so 14:05 becomes "14.5".
            currentSound.Orario = DateTime.Now.ToUniversalTime().Hour + "." + DateTime.Now.ToUniversalTime().Minute;
            await ParseServiceLive.SendLiveSound(currentSound);
            SoundListIsVisible = false;
            // The confirmation is shown and hidden on a background task, so this method does not
            // wait the 3 seconds.
            Task.Run(async () =>
            {
                StatusBarText = AppResources.suonoinviato;
                StatusBarVisible = true;
                await Task.Delay(3000);
                StatusBarVisible = false;
                StatusBarText = "";
            });
        }

        public AsyncCommand AnnullaSendSoundCommand { get; private set; }
        private bool CanAnnullaSendSound()
        {
            return true;
        }
        /// <summary>
        /// Clears the status bar and closes the sound list. AbilitaLiveMatch runs it when the live
        /// tab opens.
        /// </summary>
        public async Task AnnullaSendSound()
        {
            StatusBarText = "";
            StatusBarVisible = false;
            SoundListIsVisible = false;
        }

        bool menuBarIsVisible = true;
        /// <summary>
        /// False whenever this model's own flag is false; otherwise it follows the inherited
        /// MenuBarIsVisible.
        /// </summary>
        public bool MenuBarIsVisible2
        {
            get
            {
                if (menuBarIsVisible == false)
                {
                    return false;
                }
                else
                {
                    return MenuBarIsVisible;
                }
            }
            set
            {
                menuBarIsVisible = value;
                RaisePropertyChanged("MenuBarIsVisible2");
            }
        }

        IList<DettaglioEventiYouTube> videoList;

        /// <summary>
        /// Finds videos of goals and red cards and attaches them to the events. It sets player
        /// photos, builds one search per event with a time window and a text, runs the searches
        /// through the video service and maps the results back by Guid. soloEventiCache goes into
        /// each search: it is true for the pass before the timeline is shown and false for the
        /// background pass. Nothing happens when video matches are disabled.
        /// </summary>
        public async Task CercaEventiVideo(List<Evento> eventi, bool soloEventiCache)
        {
            if (!VideoMatchIsEnabled)
            {
                return;
            }


            IList<RicercaEventiYouTube> listaRicerca = new List<RicercaEventiYouTube>();
            string eventiGoal = "";
            int progrGoalHome = 0;
            int progrGoalAway = 0;

            int searchTimeOffset = Global.GoalEvent.SearchTimeOffset;



            try
            {
                // Player photos come from rosaSquadra, and any error here is ignored so the video
                // search still runs. The favourite team's XmlSoccerTeamID limits the partial name
                // match.
                if (rosaSquadra != null)
                {
                    if (rosaSquadra != null && rosaSquadra.Count() > 0)
                    {
                        foreach (Evento e in eventi)
                        {
                            if (e.Giocatore != "")
                            {
                                GiocatoreEnt r = null;

                                r = CercaGiocatoreEnt(Global.SquadraPreferita.XmlSoccerTeamID, e.Giocatore);
                                if (r != null)
                                {
                                    if (r.Foto != null && r.Foto != "")
                                    {
                                        e.ThumbnailPlayer = r.FotoSmall;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // The window starts at kick-off plus an offset built from the minute: up to 45 the
            // offset is the minute itself, above 45 it adds 20 and above 90 another 10. Minute 67
            // starts 87 minutes after DataCompleta, and minute 93 starts at 123. The window lasts
            // SearchTimeOffset minutes, and minute 121 gets no search.
            foreach (Evento a in eventi.Where(e => e.Tipo == (int)TipoEvento.Goal))
            {
                int offset = a.MinutoInt;

                if (a.MinutoInt > 45)
                {
                    offset = offset + 20;
                }

                if (a.MinutoInt > 90)
                {
                    offset = offset + 10;
                }




                if (a.MinutoInt != 121)
                {
                    DateTime dataDa = _dettaglioPartitaLive.DataCompleta.AddMinutes(offset);

                    // A start before kick-off is moved to kick-off.
                    if (dataDa.CompareTo(_dettaglioPartitaLive.DataCompleta) < 0)
                    {
                        dataDa = _dettaglioPartitaLive.DataCompleta;
                    }


                    DateTime dataA = dataDa.AddMinutes(Global.GoalEvent.SearchTimeOffset);

                    String ricerca = a.Giocatore;
                    // The scorer name is stripped of "(11m)", "(OG)", "(Own goal)" and
                    // "(Penalty)". Names shorter than 3 characters get no search, and "Junior" is
                    // removed from names that contain a space.
                    ricerca = ricerca.Replace("(11m)", "");
                    ricerca = ricerca.Replace("(OG)", "");
                    ricerca = ricerca.Replace("(Own goal)", "");
                    ricerca = ricerca.Replace("(Penalty)", "");
                    ricerca = ricerca.Trim();

                    if (ricerca != "" && ricerca.Length >= 3)
                    {
                        if (ricerca.IndexOf(" ") > -1)
                        {
                            if (ricerca.ToLower().Contains("junior"))
                            {
                                ricerca = ricerca.Replace("Junior", "");
                            }
                        }
                        ricerca = ricerca.Trim();
                        string xx = DateTime.Parse(_dettaglioPartitaLive.Data.ToString()).ToString("yyyy/MM/dd");

                        // The counters count goals per side in the order the events arrive. With
                        // events sorted by minute they follow the score: the third goal, scored by
                        // the away side after two home goals, gives home 2 and away 1.
                        if (a.AwayHome == "A")
                        {
                            progrGoalHome++;
                        }
                        else
                        {
                            progrGoalAway++;
                        }


                        // Each search carries the event's Guid so results can be mapped back, plus
                        // the window, the cache flag and the result settings from
                        // Global.GoalEvent.
                        RicercaEventiYouTube r = new RicercaEventiYouTube { TpoEvento = TipoEventoEnum.Goal, UtilizzaSoloCache = soloEventiCache, EventoGuid = a.Guid, DataDa = dataDa, DataA = dataA, MaxResults = Global.GoalEvent.MaxVideo, OffsetTime = searchTimeOffset, OrderBy = Global.GoalEvent.SearchOrderBy, VideoLenght = Global.GoalEvent.VideoLenght };
                        r.Ricerca = AggiungiParametriRicercaGoal(Global.GoalEvent.SearchForGoal, ricerca, progrGoalHome, progrGoalAway);

                        listaRicerca.Add(r);
                        eventiGoal += r.Ricerca;
                    }
                }
            }

            // Red cards get the same window and name length rules, without the goal markers. Their
            // text is both team names, the word for a sending-off in Italian or "red card"
            // otherwise, and the player name.
            foreach (Evento a in eventi.Where(e => e.Tipo == (int)TipoEvento.CartelliniRosso))
            {
                int offset = a.MinutoInt;

                if (a.MinutoInt > 45)
                {
                    offset = offset + 20;
                }

                if (a.MinutoInt > 90)
                {
                    offset = offset + 10;
                }


                if (a.MinutoInt != 121)
                {
                    DateTime dataDa = _dettaglioPartitaLive.DataCompleta.AddMinutes(offset);

                    if (dataDa.CompareTo(_dettaglioPartitaLive.DataCompleta) < 0)
                    {
                        dataDa = _dettaglioPartitaLive.DataCompleta;
                    }


                    DateTime dataA = dataDa.AddMinutes(Global.GoalEvent.SearchTimeOffset);

                    String ricerca = a.Giocatore;

                    ricerca = ricerca.Trim();

                    if (ricerca != "" && ricerca.Length >= 3)
                    {
                        if (ricerca.IndexOf(" ") > -1)
                        {
                            if (ricerca.ToLower().Contains("junior"))
                            {
                                ricerca = ricerca.Replace("Junior", "");
                            }
                        }
                        ricerca = ricerca.Trim();
                        string xx = DateTime.Parse(_dettaglioPartitaLive.Data.ToString()).ToString("yyyy/MM/dd");

                        if (a.AwayHome == "A")
                        {
                            progrGoalHome++;
                        }
                        else
                        {
                            progrGoalAway++;
                        }

                        string espStr = "espulsione";

                        if (Global.TwoLetterLanguage != "it")
                        {
                            espStr = "red card";
                        }


                        RicercaEventiYouTube r = new RicercaEventiYouTube { TpoEvento = TipoEventoEnum.Goal, UtilizzaSoloCache = soloEventiCache, EventoGuid = a.Guid, DataDa = dataDa, DataA = dataA, MaxResults = Global.GoalEvent.MaxVideo, OffsetTime = searchTimeOffset, OrderBy = Global.GoalEvent.SearchOrderBy, VideoLenght = Global.GoalEvent.VideoLenght };
                        r.Ricerca = _dettaglioPartitaLive.SquadraHome + " " + _dettaglioPartitaLive.SquadraAway + " " + espStr + " " + ricerca;

                        listaRicerca.Add(r);
                        eventiGoal += r.Ricerca;
                    }
                }
            }



            // Searches run only when at least one event qualified, and eventiGoalOld records their
            // joined texts.
            if (listaRicerca != null && listaRicerca.Count() > 0)
            {
                videoList = await eventiVideoService.CercaEventi(listaRicerca);
                eventiGoalOld = eventiGoal;


                if (videoList != null && videoList.Count() > 0)
                {
                    foreach (DettaglioEventiYouTube dettaglioVideo in videoList)
                    {
                        // Search results are matched back to events through EventoGuid. Only goal
                        // and red-card events were given a Guid when the timeline was built.
                        Evento evento = eventi.Where(ev => ev.Guid == dettaglioVideo.EventoGuid).FirstOrDefault();
                        if (evento != null)
                        {
                            if (evento.VideoIds == null)
                            {
                                evento.VideoIds = new List<string> { };
                            }

                            // Each event keeps at most MaxVideo ids. The thumbnail follows
                            // ThumbnailsType: "standard" and "small" both use the small image, and
                            // any other value leaves it unchanged.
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
        /// Builds the goal search text from the ';' tokens in searchType, in their order, and
        /// unknown tokens add nothing. With "teamhome;teamaway;goal;goalhome;goalaway", teams Alfa
        /// and Beta and a score of 2 to 1, the result is "Alfa Beta Goal 2-1". goalaway adds "-"
        /// before its number only when goalhome came earlier.
        /// </summary>
        private string AggiungiParametriRicercaGoal(string searchType, string playerName, int progrGoalHome, int progrGoalAway)
        {
            string ricerca = "";
            bool goalProgrId = false;

            foreach (string s in searchType.Split(";".ToCharArray()))
            {
                switch (s)
                {
                    case "teamhome":
                        ricerca += _dettaglioPartitaLive.SquadraHome + " ";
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
                        goalProgrId = true;
                        ricerca += progrGoalHome.ToString();
                        break;
                    case "goalaway":
                        if (goalProgrId)
                        {
                            ricerca = ricerca + "-" + progrGoalAway.ToString();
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


        /// <summary>
        /// Thumbnail size taken directly from the goal event settings.
        /// </summary>
        public double ThumbnailSizeWidth
        {
            get { return Global.GoalEvent.ThumbnailSizeWidth; }
        }

        public double ThumbnailSizeHeight
        {
            get { return Global.GoalEvent.ThumbnailSizeHeight; }
        }



        /// <summary>
        /// Finds the squad entry for a timeline player name. After lowercasing and removing every
        /// "in " and "out ", an exact name match in the combined squad wins. Otherwise the first 5
        /// characters are searched in names longer than 5 among players whose IdXmlSoccer equals
        /// teamId. An entry is returned only when exactly one player matches: "marchetti" is
        /// searched as "march", and two players containing that give null.
        /// </summary>
        private GiocatoreEnt CercaGiocatoreEnt(string teamId, string nomePlayer)
        {
            GiocatoreEnt ret = null;

            

            nomePlayer = nomePlayer.ToLower();
            nomePlayer = nomePlayer.Replace("in ", "").Replace("out ", "").Trim();

            ret = rosaSquadra.Where(r => r.Nome.ToLower() == nomePlayer).FirstOrDefault();
            if (ret != null)
            {
                return ret;
            }

            int progr = 0;

            foreach (GiocatoreEnt g in rosaSquadra.Where(r => r.IdXmlSoccer == teamId))
            {
                string cognomeNome = g.Nome.ToLower();
                if (cognomeNome.Length > 5)
                {
                    if (nomePlayer.Length > 5)
                    {
                        nomePlayer = nomePlayer.Substring(0, 5);
                    }
                    if (cognomeNome.Contains(nomePlayer))
                    {
                        progr++;
                        ret = g;
                    }
                }
            }

            if (progr == 1)
            {
                return ret;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Loads the comments of type "match" for one match from the cloud service.
        /// </summary>
        private async Task<List<Commento>> GetListaCommenti(string matchId)
        {
            return await ParseServiceCommenti.GetListaCommenti(matchId, "match", "", null, false);
        }

        /// <summary>
        /// Saves the comment through the cloud service and returns the id it assigns.
        /// ConfermaCommento uses that id for a top-level comment.
        /// </summary>
        private async Task<int> InserisciCommento(Commento commento)
        {
            return await ParseServiceCommenti.InserisciCommento(commento);
        }

        /// <summary>
        /// Sends the vote and returns true once the call completes; a failure propagates to the
        /// caller.
        /// </summary>
        private async Task<bool> InviaVotoSuCloud(string matchId, string teamHomeId, string playerHomeOld, string playerHomeNew, string teamAwayId, string playerAwayOld, string playerAwayNew)
        {
            await ParseServiceVoti.InviaVotoSuCloud(matchId, teamHomeId, playerHomeOld, playerHomeNew, teamAwayId, playerAwayOld, playerAwayNew);
            return true;
        }

        /// <summary>
        /// Sends a comment notification with the avatar link. A call that throws yields false
        /// instead of an exception.
        /// </summary>
        public async Task<bool> AggiungiNotifica(Commento commento, String avatarLink)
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
    }
}
