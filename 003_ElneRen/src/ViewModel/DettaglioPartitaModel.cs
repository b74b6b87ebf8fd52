/*
 * Turns a football API JSON response for one match into the data behind a match detail screen, and
 * switches between its five sections. VisualizzaDettaglioPartita parses the SeasonMatch text into
 * a DetailMatchEnt with score, halftime score and per-team statistics. The same parse fills
 * per-side field lists of goals, cards, substitutions and starting players. AggiungiDatiDettagli
 * copies those lists onto the match, and AggiungiDatiEventi then flattens them into one
 * time-ordered EventiList, so the parse must run first. The tab commands show one section and dim
 * the other buttons; the best-player tab builds per-team voting lists on first use from the
 * lineups, substitutions, stored choices and a cloud vote read. Helpers attach roster thumbnails
 * to events, open a video page and fetch comments.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using GalaSoft.MvvmLight.Command;
using ElneRen.Services; 
using ElneRen.Entities; 
using System.Threading.Tasks;
using ElneRen.Common;
using ElneRen.Views; 
using GalaSoft.MvvmLight.Messaging;
using Xamarin.Auth;
using System.Linq.Expressions;
using Newtonsoft.Json.Linq;

namespace ElneRen.ViewModel
{
    /// <summary>
    /// View model for one match screen. The parsing steps pass data to each other mostly through
    /// the fields below rather than through return values, so their call order matters.
    /// </summary>
    public class DettaglioPartitaModel : ModelBase
    {
        #region Fields
        private System.Xml.Linq.XDocument xmlDocPartite; 
        private bool _saving=false;
        
        /// <summary>
        /// Comments and votes each use their own service instance, created from the app's service
        /// factory when this model is constructed.
        /// </summary>
        private ICloudService ParseServiceDettaglio=App.CreateService.CloudService();
        private ICloudService ParseServiceVoti=App.CreateService.CloudService();
        private ICloudService ParseRosaSquadra=App.CreateService.CloudService();
        private DettaglioPartitaPage _view;

        private int _dettaglioPivotIndex;
        private int _commentiPivotIndex = 1;
        private bool _swPrimaLetturaCommenti = true;
        private bool _commandBarVisible=true;
        /// <summary>
        /// Tab button opacities: the selected tab gets 1 and each other tab gets
        /// Global.OpacityValue.
        /// </summary>
        private double _liveMatchButtonOpacity;
        private double _commentiButtonOpacity;
        private double _eventiButtonOpacity;
        private double _bestPlayerButtonOpacity;
        private double _formazioniButtonOpacity;
        /// <summary>
        /// Section visibility flags; every tab command sets exactly one of these five to true and
        /// the other four to false.
        /// </summary>
        private bool _liveMatchIsVisible;
        private bool _commentiVisible;
        private bool _eventiVisible;
        private bool _bestPlayerVisible;
        private bool _formazioniVisible;
        /// <summary>
        /// Raw JSON text of the API response; VisualizzaDettaglioPartita parses it, so it must be
        /// set before that call.
        /// </summary>
        private string _seasonMatch;
        private List<MatchEnt> _partiteList;


        /// <summary>
        /// Per-side event buckets. ApiFootbalToXml_Eventi resets and fills them, and
        /// AggiungiDatiDettagli copies them onto the match, so they carry data between those two
        /// calls.
        /// </summary>
        List<Goal> dettaglioGoalHome;
        List<Goal> dettaglioGoalAway;
        List<Evento> dettaglioCartelliniRossiHome;
        List<Evento> dettaglioCartelliniGialliHome;
        List<Evento> dettaglioCartelliniRossiAway;
        List<Evento> dettaglioCartelliniGialliAway;
        List<Evento> dettaglioSostituzioniInHome;
        List<Evento> dettaglioSostituzioniInAway;
        List<Evento> dettaglioSostituzioniOutHome;
        List<Evento> dettaglioSostituzioniOutAway;
        /// <summary>
        /// Starting players grouped by role and side. ApiFootbalToXml_Formazioni fills them, and
        /// AggiungiDatiDettagli copies the non-empty ones onto the match.
        /// </summary>
        protected  List<string> formazionePortiereHomeList;
        protected  List<string> formazioneDifesaHomeList;
        protected  List<string> formazioneCentrocampoHomeList;
        protected  List<string> formazioneAttaccoHomeList;
        protected  List<string> formazionePortiereAwayList;
        protected  List<string> formazioneDifesaAwayList;
        protected  List<string> formazioneCentrocampoAwayList;
        protected  List<string> formazioneAttaccoAwayList;

        /// <summary>
        /// The match currently shown; RiempimentoVotazione reads its lineups, substitutions,
        /// coaches, Id and FixtureId.
        /// </summary>
        private DetailMatchEnt _dettaglioPartita;
        private string _partitaId;
        /// <summary>
        /// In the shown code this id is only a gate in AbilitaBestPlayer deciding whether votes may
        /// be loaded; the load itself uses the match's own FixtureId.
        /// </summary>
        private string _fixtureId;
        private List<Commento> _commentiList;
        private List<Evento> _eventiList;
        /// <summary>
        /// Roster searched by CercaGiocatoreEnt when attaching thumbnails to events;
        /// CercaEventiVideo does nothing while it is null or empty.
        /// </summary>
        private List<GiocatoreEnt> rosaSquadra{get;set;}
        /// <summary>
        /// Voting lists per side; null means not yet built for the current match, which
        /// AbilitaBestPlayer uses to decide whether to load.
        /// </summary>
        private List<ElneRen.Entities.Voto> _votazioneHomeList;
        private List<ElneRen.Entities.Voto> _votazioneAwayList;
        /// <summary>
        /// Lineup rows for display: copies of the voting lists with a coach row at the front, built
        /// only by RiempimentoVotazione.
        /// </summary>
        private List<ElneRen.Entities.Voto> _formazioneHomeList;
        private List<ElneRen.Entities.Voto> _formazioneAwayList;
        string datiPrincipali = "";
        string datiEventi = "";
        string datiFormazioni = "";
        private DettaglioVideoPage _dettaglioVideoPage;
        private List<Video> _videos;
        

        /// <summary>
        /// Player chosen in the vote for each side: the Cloud values are read from stored settings,
        /// and the Scelto values start as copies of them.
        /// </summary>
        string _giocatoreVotatoHomeCloud = ""; 
        string _giocatoreSceltoHome = "";
        string _nuovoGiocatoreSceltoHome = "";
        string _giocatoreVotatoAwayCloud = ""; 
        string _giocatoreSceltoAway = "";
        #endregion
        #region Constructor
        /// <summary>
        /// Binds each command to its handler; the three section switches that may wait on data are
        /// AsyncCommand, the other two are plain RelayCommand.
        /// </summary>
        public DettaglioPartitaModel()
        {
            this.AbilitaLiveMatchCommand = new RelayCommand(AbilitaLiveMatch);
            this.AbilitaCommentiCommand = new AsyncCommand(AbilitaCommenti);
            this.AbilitaEventiCommand = new AsyncCommand(AbilitaEventi);
            this.AbilitaBestPlayerCommand = new AsyncCommand(AbilitaBestPlayer);
            this.AbilitaFormazioniCommand = new RelayCommand(AbilitaFormazioni);
            // CanMostraVideoPartita returns true for every argument, so the only guard on the
            // video command is the null check inside MostraVideoPartita.
            this.MostraVideoPartitaCommand = new RelayCommand<DetailMatchEnt>(MostraVideoPartita, CanMostraVideoPartita);
        }
        #endregion
        #region Property

        
        /// <summary>
        /// Page hosting this model; MostraVideoPartita pushes through View.Navigation, so View must
        /// be set before the video command runs.
        /// </summary>
        public DettaglioPartitaPage View
        {
            get { return _view; }
            set 
            {
                    _view = value;
                    RaisePropertyChanged("View");
            }
        }

        public int DettaglioPivotIndex
        {
            get { return _dettaglioPivotIndex; }
            set
            {
             { _dettaglioPivotIndex = value; RaisePropertyChanged("DettaglioPivotIndex"); }
            }
        }

        public bool CommandBarVisible
        {
            get { return _commandBarVisible; }
            set
            {
                { _commandBarVisible = value; RaisePropertyChanged("CommandBarVisible"); }
            }
        }
        #endregion
        #region Command
        public RelayCommand AbilitaLiveMatchCommand { get; private set; }
        /// <summary>
        /// Shows the live match section. Like every tab switch it writes all five flags and all
        /// five opacities, so no state from the previous tab survives.
        /// </summary>
        private void AbilitaLiveMatch()
        {
                LiveMatchIsVisible = true;
                CommentiIsVisible = false;
                EventiIsVisible = false;
                BestPlayerIsVisible = false;
                FormazioniIsVisible = false;
                LiveMatchButtonOpacity =1;
                CommentiButtonOpacity =Global.OpacityValue;
                EventiButtonOpacity = Global.OpacityValue;
                BestPlayerButtonOpacity = Global.OpacityValue;
                FormazioniButtonOpacity = Global.OpacityValue;
        }

        public AsyncCommand AbilitaCommentiCommand { get; private set; }
        /// <summary>
        /// Contains no await, so it finishes synchronously; BusyRunning is raised and cleared
        /// around the switch.
        /// </summary>
        private async Task AbilitaCommenti()
        {
            {
                BusyRunning = true;
                LiveMatchIsVisible = false;
                CommentiIsVisible = true;
                EventiIsVisible = false;
                BestPlayerIsVisible = false;
                FormazioniIsVisible = false;
                LiveMatchButtonOpacity = Global.OpacityValue;
                CommentiButtonOpacity = 1;
                EventiButtonOpacity = Global.OpacityValue;
                BestPlayerButtonOpacity = Global.OpacityValue;
                FormazioniButtonOpacity = Global.OpacityValue;
                BusyRunning = false;
            }
        }

        public AsyncCommand AbilitaEventiCommand { get; private set; }
        /// <summary>
        /// Same switch for the events section; it does not rebuild EventiList, which
        /// VisualizzaDettaglioPartita already prepared.
        /// </summary>
        private async Task AbilitaEventi()
        {
            {
                BusyRunning = true;

                LiveMatchIsVisible = false;
                EventiIsVisible = true;
                CommentiIsVisible = false;
                BestPlayerIsVisible = false;
                FormazioniIsVisible = false;
                LiveMatchButtonOpacity = Global.OpacityValue;
                CommentiButtonOpacity = Global.OpacityValue;
                EventiButtonOpacity = 1;
                BestPlayerButtonOpacity = Global.OpacityValue;
                FormazioniButtonOpacity = Global.OpacityValue;
                BusyRunning = false;

            }
        }

        public AsyncCommand AbilitaBestPlayerCommand { get; private set; }
        /// <summary>
        /// Switches to the best-player section and builds the voting data the first time it is
        /// needed for a match.
        /// </summary>
        private async Task AbilitaBestPlayer()
        {
            {
                BusyRunning = true;
                LiveMatchIsVisible = false;
                CommentiIsVisible = false;
                EventiIsVisible = false;
                BestPlayerIsVisible = true;
                FormazioniIsVisible = false;
                LiveMatchButtonOpacity = Global.OpacityValue;
                CommentiButtonOpacity = Global.OpacityValue;
                EventiButtonOpacity = Global.OpacityValue;
                BestPlayerButtonOpacity = 1;
                FormazioniButtonOpacity = Global.OpacityValue;
                // Both lists present means they were already built for this match, so a refresh
                // notification is enough. VisualizzaDettaglioPartita nulls them, which forces a
                // rebuild after a new match loads.
                if (_votazioneHomeList != null && _votazioneAwayList !=null)
                {
                    RaisePropertyChanged("VotazioneHomeList");
                }
                else if (_fixtureId !=null && _fixtureId != "")
                {
                     await RiempimentoVotazione();
                }
                // Cleared after the await, so BusyRunning stays true for the whole vote load.
                BusyRunning = false;
            }
        }

        public RelayCommand AbilitaFormazioniCommand { get; private set; }
        /// <summary>
        /// Formations switch; it does not fill FormazioneHomeList or FormazioneAwayList, which are
        /// set only by RiempimentoVotazione, so they stay empty until the best-player tab has
        /// loaded once.
        /// </summary>
        private void AbilitaFormazioni()
        {
            LiveMatchIsVisible = false;
            CommentiIsVisible = false;
            EventiIsVisible = false;
            BestPlayerIsVisible = false;
            FormazioniIsVisible = true;
            LiveMatchButtonOpacity = Global.OpacityValue;
            CommentiButtonOpacity = Global.OpacityValue;
            EventiButtonOpacity = Global.OpacityValue;
            BestPlayerButtonOpacity = Global.OpacityValue;
            FormazioniButtonOpacity = 1;
        }

        #endregion

        #region Property

        public double LiveMatchButtonOpacity
        {
            get { return _liveMatchButtonOpacity; }
            set
            {
                {
                    _liveMatchButtonOpacity = value; RaisePropertyChanged("LiveMatchButtonOpacity");
                }
            }
        }
        public double CommentiButtonOpacity
        {
            get { return _commentiButtonOpacity; }
            set
            {
                {
                    _commentiButtonOpacity = value; RaisePropertyChanged("CommentiButtonOpacity");
                }
            }
        }

        public double EventiButtonOpacity
        {
            get { return _eventiButtonOpacity; }
            set
            {
                {
                    _eventiButtonOpacity = value; RaisePropertyChanged("EventiButtonOpacity");
                }
            }
        }

        public double BestPlayerButtonOpacity
        {
            get { return _bestPlayerButtonOpacity; }
            set
            {
                {
                    _bestPlayerButtonOpacity = value; RaisePropertyChanged("BestPlayerButtonOpacity");
                }
            }
        }
        public double FormazioniButtonOpacity
        {
            get { return _formazioniButtonOpacity; }
            set
            {
                {
                    _formazioniButtonOpacity = value; RaisePropertyChanged("FormazioniButtonOpacity");
                }
            }
        }
        public bool LiveMatchIsVisible
        {
            get { return _liveMatchIsVisible; }
            set
            {
                { _liveMatchIsVisible = value; RaisePropertyChanged("LiveMatchIsVisible"); }
            }
        }
        public bool CommentiIsVisible
        {
            get { return _commentiVisible; }
            set
            {
                { _commentiVisible = value; RaisePropertyChanged("CommentiIsVisible"); }
            }
        }
        public bool EventiIsVisible
        {
            get { return _eventiVisible; }
            set
            {
                { _eventiVisible = value; RaisePropertyChanged("EventiIsVisible"); }
            }
        }
        public bool BestPlayerIsVisible
        {
            get { return _bestPlayerVisible; }
            set
            {
                { _bestPlayerVisible = value; RaisePropertyChanged("BestPlayerIsVisible"); }
            }
        }
        public bool FormazioniIsVisible
        {
            get { return _formazioniVisible; }
            set
            {
                { _formazioniVisible = value; RaisePropertyChanged("FormazioniIsVisible"); }
            }
        }

        public string SeasonMatch
        {
            get { return _seasonMatch; }
            set
            {
                {
                    _seasonMatch = value; RaisePropertyChanged("SeasonMatch");
                }
            }
        }
        public List<MatchEnt> PartiteList
        {
            get { return _partiteList; }
            set
            {
                {
                    _partiteList = value; RaisePropertyChanged("PartiteList");
                }
            }
        }

        /// <summary>
        /// Loads the match from SeasonMatch and rebuilds every derived list and the event timeline.
        /// Its only return value is true; any failure surfaces as an exception.
        /// </summary>
        public async Task<Boolean> VisualizzaDettaglioPartita()
        {
            var partiteList = new List<DetailMatchEnt>();
            _saving = false;
            await Global.AttendiInizizializzazione();
            var soapData = new StringReader(_seasonMatch);
            // The parse also refills the per-side event and lineup fields. If AggiungiDatiDettagli
            // ran before this line, it would copy the previous match's lists.
            DettaglioPartita = ApiFootbalToXml_DatiPrincipali(_seasonMatch);
            AggiungiDatiDettagli(DettaglioPartita);
            // Reads the lists that AggiungiDatiDettagli just placed on the match, so it must come
            // after that call.
            AggiungiDatiEventi(DettaglioPartita);
            // Nulling the voting lists makes the next best-player switch rebuild them for this
            // match instead of showing the previous one.
            _votazioneHomeList = null;
            _votazioneAwayList = null;
            // The parser starts both goal lists as empty lists, so they are not null here. The
            // merged list is ordered by each goal's Minuto string.
            DettaglioPartita.DettaglioGoal = DettaglioPartita.DettaglioGoalHome.ToList();
            DettaglioPartita.DettaglioGoal.AddRange(DettaglioPartita.DettaglioGoalAway.ToList());
            DettaglioPartita.DettaglioGoal = DettaglioPartita.DettaglioGoal.OrderBy(m => m.Minuto).ToList();
            // Every load opens on the live match tab.
            AbilitaLiveMatch();
            return true;

        }

        /// <summary>
        /// Builds the match from the first element of the response array; with an empty array no
        /// match is built and null is returned.
        /// </summary>
        private DetailMatchEnt ApiFootbalToXml_DatiPrincipali(string soapData)
        {
            DetailMatchEnt m = null;
            JObject jObjectModel = new JObject();
            jObjectModel = JObject.Parse(soapData);
            foreach (var ojModel in jObjectModel["response"])
            {
                m = new DetailMatchEnt();
                var fixture = ojModel["fixture"];
                var teams = ojModel["teams"];
                var league = ojModel["league"];
                var goals = ojModel["goals"];
                var score = ojModel["score"];
                var statistics = ojModel["statistics"];
                // Statistics are taken by position: the first entry is home and the second is
                // away. A missing entry leaves that side's counters at their defaults.
                var statisticsHome = statistics.Count() > 0 ? statistics.ElementAt(0)["statistics"]: null;
                var statisticsAway = statistics.Count() > 1 ? statistics.ElementAt(1)["statistics"] : null;
                var data = DateTime.MinValue;
                // Date and time come from the same fixture date, formatted with the current
                // culture's short date ("d") and short time ("t") patterns; a missing date gives
                // empty strings.
                m.Data = fixture.Value<string>("date") != null ?DateTime.Parse(fixture["date"].ToString()).ToString("d"): "";
                m.Ora = fixture.Value<string>("date") != null ? DateTime.Parse(fixture["date"].ToString()).ToString("t"): "";
                var serie = "";
                if (league.Value<string>("country") != null)
                {
                    serie = league["country"].ToString();
                }
                // Serie ends up as the league name, or empty when the league has no name.
                serie = league.Value<string>("name") != null ? league["name"].ToString() : "";
                m.Serie = serie;
                // Id and FixtureId both hold the fixture id. RiempimentoVotazione builds settings
                // keys from Id and reads cloud votes by FixtureId.
                m.Id = fixture["id"].ToString();
                m.FixtureId = fixture["id"].ToString();
                // Team names and ids fall back to empty when a side is missing. The away id is
                // later compared with each event's team id to assign the event to a side.
                m.SquadraHome = teams["home"] != null ? teams["home"]["name"].ToString() : "";
                m.SquadraAway= teams["away"] != null ? teams["away"]["name"].ToString() : "";
                m.SquadraHome_Id = teams["home"] != null ? teams["home"]["id"].ToString(): "";
                m.SquadraAway_Id = teams["away"] != null ? teams["away"]["id"].ToString() : "";

                m.Incontro = m.SquadraHome + " - " + m.SquadraAway;
                // The elapsed minute defaults to "0" when the token is absent.
                var min = fixture["status"]["elapsed"] != null ? fixture["status"]["elapsed"].ToString(): "0";
                var statoPartita = fixture["status"]["short"] != null ? fixture["status"]["short"].ToString(): "";
                m.Minuto = min;
                m.Stadio = fixture["venue"] != null ? fixture["venue"]["name"].ToString(): "";
                // Goals are read as text and parsed; a missing value or JSON null gives 0, so a
                // match not yet started shows "0 - 0".
                m.GoalHome = goals.Value<string>("home") != null ? int.Parse(goals["home"].ToString()) : 0;
                m.GoalAway = goals.Value<string>("away") != null ? int.Parse(goals["away"].ToString()) : 0;
                m.Risultato = m.GoalHome.ToString() + " - " + m.GoalAway.ToString();
                // The nullable int cast turns a JSON null into 0; for example, halftime {home: 1,
                // away: null} gives GoalPTHome 1 and GoalPTAway 0.
                m.GoalPTHome = score["halftime"]!=null?((int?)score["halftime"]["home"] ?? 0):0;
                m.GoalPTAway = score["halftime"] != null?((int?)score["halftime"]["away"] ?? 0):0;
                {
                    // Each statistics row is matched on its lower-cased type. Unknown types are
                    // ignored and null values count as 0; for example, {type: "Corner Kicks",
                    // value: 7} sets CalciDAngoloHome to 7.
                    foreach (var ojh in statisticsHome ?? new JArray())
                    {
                        switch (ojh["type"].ToString().ToLower())
                        {
                            case "shots on goal":
                                m.TiriInPortaHome = ojh.Value<string>("value") != null ? ojh.Value<int>("value") : 0;
                                break;
                            case "total shots":
                                m.TiriTotaleHome = ojh.Value<string>("value") != null ? ojh.Value<int>("value") : 0;
                                break;
                            case "corner kicks":
                                m.CalciDAngoloHome = ojh.Value<string>("value") != null ? ojh.Value<int>("value") : 0;
                                break;
                            case "yellow cards":
                                m.YellowCardHome = ojh.Value<string>("value") != null ? ojh.Value<int>("value") : 0;
                                break;
                            case "red cards":
                                m.RedCardHome = ojh.Value<string>("value") != null ? ojh.Value<int>("value") : 0;
                                break;
                            default:
                                break;
                        }
                    }
                    // Same mapping for the away side, writing the Away counters.
                    foreach (var oja in statisticsAway ?? new JArray())
                    {
                        switch (oja["type"].ToString().ToLower())
                        {
                            case "shots on goal":
                                m.TiriInPortaAway = oja.Value<string>("value") != null ? oja.Value<int>("value") : 0;
                                break;
                            case "total shots":
                                m.TiriTotaleAway = oja.Value<string>("value") != null ? oja.Value<int>("value") : 0;
                                break;
                            case "corner kicks":
                                m.CalciDAngoloAway = oja.Value<string>("value") != null ? oja.Value<int>("value") : 0;
                                break;
                            case "yellow cards":
                                m.YellowCardAway = oja.Value<string>("value") != null ? oja.Value<int>("value") : 0;
                                break;
                            case "red cards":
                                m.RedCardAway = oja.Value<string>("value") != null ? oja.Value<int>("value") : 0;
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Goal lists start empty so AggiungiDatiDettagli and the merge in
                // VisualizzaDettaglioPartita can use them without null checks.
                m.DettaglioGoalHome = new List<Goal>();
                m.DettaglioGoalAway = new List<Goal>();
                m.DettaglioGoal = new List<Goal>();
                // Leaves the loop after the first element, so any later response elements are
                // ignored for the main data.
                break;
            }

            // Events are parsed before lineups, and any exception from either is discarded. A
            // failure while reading events therefore skips the lineups and keeps whatever was
            // added before the failure.
            try
            {
                ApiFootbalToXml_Eventi(jObjectModel, m);
                ApiFootbalToXml_Formazioni(jObjectModel, m);
            }
            catch (Exception exeption)
            {
            }
            return m;
        }

        /// <summary>
        /// Resets all ten per-side lists, then walks every event of every response element and
        /// files each one by type and side. A new match therefore never inherits entries from the
        /// previous one.
        /// </summary>
        private void ApiFootbalToXml_Eventi(JObject jObjectModel, DetailMatchEnt detailMatchEnt)
        {

            dettaglioGoalHome = new List<Goal>();
            dettaglioGoalAway = new List<Goal>();
            dettaglioCartelliniGialliHome = new List<Evento>();
            dettaglioCartelliniGialliAway = new List<Evento>();
            dettaglioCartelliniRossiHome = new List<Evento>();
            dettaglioCartelliniRossiAway = new List<Evento>();
            dettaglioSostituzioniInHome = new List<Evento>();
            dettaglioSostituzioniInAway = new List<Evento>();
            dettaglioSostituzioniOutAway = new List<Evento>();
            dettaglioSostituzioniOutHome = new List<Evento>();
            Evento evento = null;
            // EventiList is emptied here and rebuilt from the match by AggiungiDatiEventi.
            EventiList = new List<Evento>();

         
            foreach (var ojEvento in jObjectModel["response"])
            {
                foreach (var eventi in ojEvento["events"])
                {
                    
                    evento = new Evento();
                    Goal goal = new Goal();

                    var playerModel = eventi["player"] != null ? eventi["player"] : null;
                    var timeModel = eventi["time"] != null ? eventi["time"] : null;
                    var teamModel = eventi["team"] != null ? eventi["team"] : null;
                    var assistModel = eventi["assist"] != null ? eventi["assist"] : null;
                    // Only an event whose team id equals the away team id counts as away; any
                    // other id, including one matching neither team, counts as home.
                    bool swHome = true;
                    var teamId = teamModel["id"].ToString();
                    if (detailMatchEnt.SquadraAway_Id == teamId)
                    {
                        swHome = false;
                    }
                    var eventoType = eventi["type"].ToString().ToLower();
                    switch (eventoType)
                    {
                        // A goal records the scorer name and elapsed minute. For example, {type:
                        // "Goal", player: {name: "X"}, time: {elapsed: 23}} adds Goal X at "23"
                        // with the side's H or A marker.
                        case "goal":
                            goal.Marcatore = playerModel["name"].ToString();
                            goal.Minuto = timeModel["elapsed"].ToString();
                            if (swHome)
                            {
                                goal.AwayHome = "H";
                                dettaglioGoalHome.Add(goal);
                            }
                            else
                            {
                                goal.AwayHome = "A";
                                dettaglioGoalAway.Add(goal);
                            }
                            break;
                        // Cards are split by their detail text; details other than yellow card or
                        // red card are dropped.
                        case "card":
                            evento.Giocatore = playerModel["name"].ToString();
                            evento.Minuto = timeModel["elapsed"].ToString();
                            switch (eventi["detail"].ToString().ToLower())
                            {
                                case "yellow card":

                                    if (swHome)
                                    {
                                        evento.AwayHome = "H";
                                        dettaglioCartelliniGialliHome.Add(evento);
                                    }
                                    else
                                    {
                                        evento.AwayHome = "A";
                                        dettaglioCartelliniGialliAway.Add(evento);
                                    }
                                    break;
                                case "red card":
                                    if (swHome)
                                    {
                                        evento.AwayHome = "H";
                                        dettaglioCartelliniRossiHome.Add(evento);
                                    }
                                    else
                                    {
                                        evento.AwayHome = "A";
                                        dettaglioCartelliniRossiAway.Add(evento);
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;
                        // One substitution can give two entries: the player field becomes an
                        // entering entry with Tipo 0 and the assist field a leaving entry with
                        // Tipo 1, both filed under the event's side.
                        case "subst":

                            if (playerModel != null)
                            {
                                evento = new Evento();
                                evento.Giocatore = playerModel["name"].ToString();
                                evento.Minuto = timeModel["elapsed"].ToString();
                                evento.Tipo = 0;
                                if (swHome)
                                {
                                    evento.AwayHome = "H";
                                    this.dettaglioSostituzioniInHome.Add(evento);
                                }
                                else
                                {
                                    evento.AwayHome = "A";
                                    this.dettaglioSostituzioniInAway.Add(evento);
                                }
                            }

                            if (assistModel != null)
                            {
                                evento = new Evento();
                                evento.Giocatore = assistModel["name"].ToString();
                                evento.Minuto = timeModel["elapsed"].ToString();
                                evento.Tipo = 1;
                                if (swHome)
                                {
                                    evento.AwayHome = "H";
                                   this.dettaglioSostituzioniOutHome.Add(evento);
                                }
                                else
                                {
                                    evento.AwayHome = "A";
                                    this.dettaglioSostituzioniOutAway.Add(evento);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }

            }


        }


        /// <summary>
        /// Sorts starting players into role lists per side. Indexing into the first response's
        /// lineups throws when they are absent, and ApiFootbalToXml_DatiPrincipali catches that.
        /// </summary>
        private void ApiFootbalToXml_Formazioni(JObject jObjectModel, DetailMatchEnt detailMatchEnt)
        {
            var tattica = new List<string>();
            var allenatore = new List<string>();
            formazionePortiereHomeList = new List<string>();
            formazionePortiereAwayList = new List<string>();
            formazioneDifesaHomeList = new List<string>();
            formazioneCentrocampoHomeList = new List<string>();
            formazioneAttaccoHomeList = new List<string>();
            formazioneDifesaAwayList = new List<string>();
            formazioneCentrocampoAwayList = new List<string>();
            formazioneAttaccoAwayList = new List<string>();

            JToken ojHome = null;
            JToken ojAway = null;
            JToken lineUp = null;


            // Lineups are taken by position, index 0 as home and index 1 as away, without checking
            // the team id.
            ojHome = jObjectModel["response"][0]["lineups"][0];
            ojAway = jObjectModel["response"][0]["lineups"][1];
            if (ojHome != null)
            {
                var tac = ojHome["formation"].ToString();
                tac = CorreggiTattica(tac);
                if (ojHome["coach"] != null)
                {

                    // The coach name is stored only when the lineup has a coach token.
                    detailMatchEnt.AllenatoreHome = ojHome["coach"]["name"].ToString(); 

                }
                lineUp = ojHome["startXI"];
                if (lineUp != null)
                {
                    foreach (var oj in lineUp)
                    {
                        var player = oj["player"];
                        // Position letters G, D, M and F map to goalkeeper, defence, midfield and
                        // attack; a player with any other letter is left out.
                        switch (player["pos"].ToString().ToLower())
                        {
                            case "g":
                                formazionePortiereHomeList.Add(player["name"].ToString());
                                break;
                            case "d":
                                formazioneDifesaHomeList.Add(player["name"].ToString());
                                break;
                            case "m":
                                formazioneCentrocampoHomeList.Add(player["name"].ToString());
                                break;
                            case "f":
                                formazioneAttaccoHomeList.Add(player["name"].ToString());
                                break;
                            default:
                                break;
                        }

                    }

                }

            }
            if (ojAway != null)
            {
                // Same steps for the away lineup, writing the Away role lists and coach.
                var tac = ojAway["formation"].ToString();
                tac = CorreggiTattica(tac);
                if (ojAway["coach"]!=null)
                {

                    detailMatchEnt.AllenatoreAway = ojAway["coach"]["name"].ToString();


                }
                lineUp = ojAway["startXI"];
                if (lineUp != null)
                {
                    foreach (var oj in lineUp)
                    {
                        var player = oj["player"];
                        switch (player["pos"].ToString().ToLower())
                        {
                            case "g":
                                formazionePortiereAwayList.Add(player["name"].ToString());
                                break;
                            case "d":
                                formazioneDifesaAwayList.Add(player["name"].ToString());
                                break;
                            case "m":
                                formazioneCentrocampoAwayList.Add(player["name"].ToString());
                                break;
                            case "f":
                                formazioneAttaccoAwayList.Add(player["name"].ToString());
                                break;
                            default:
                                break;
                        }

                    }

                }

            }
        }
        /// <summary>
        /// Turns the match's goal, card and substitution lists into one Evento list for the
        /// timeline. Each entry gets a half, an integer minute, a type code, an icon path and a
        /// side marker.
        /// </summary>
        private void AggiungiDatiEventi(DetailMatchEnt detailMatchEnt)
        {
            _eventiList = new List<Evento>();
            // Each block adds only when its source list is non-empty, so missing categories simply
            // add nothing.
            if (detailMatchEnt.DettaglioGoalHome != null && detailMatchEnt.DettaglioGoalHome.Count > 0)
            {
                // A goal is first half when its cleaned minute is below 46, otherwise second half;
                // for example, "23" gives MinutoInt 23 and first half, and "67" gives second half.
                // Tipo 0 marks goals.
                _eventiList.AddRange(detailMatchEnt.DettaglioGoalHome.Select(a => new Evento
                {
                    Guid = Guid.NewGuid().ToString(),
                    TimingPartita = a.Minuto != null && a.Minuto != "" && int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo,
                    Minuto = a.Minuto,
                    MinutoInt = int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                    Giocatore = a.Marcatore,
                    Tipo = 0,
                    Descrizione = "",
                    LinkImage = "/Assets/pallone.png",
                    AwayHome = "H"
                }));
            }
            if (detailMatchEnt.DettaglioGoalAway != null && detailMatchEnt.DettaglioGoalAway.Count > 0)
            {
                _eventiList.AddRange(detailMatchEnt.DettaglioGoalAway.Select(a => new Evento
                {
                    Guid = Guid.NewGuid().ToString(),
                    TimingPartita = a.Minuto != null && a.Minuto != "" && int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo,
                    Minuto = a.Minuto,
                    MinutoInt = int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                    Giocatore = a.Marcatore,
                    Tipo = 0,
                    Descrizione = "",
                    LinkImage = "/Assets/pallone.png",
                    AwayHome = "A"
                }));
            }
            // Yellow cards get Tipo 1 and the yellow icon; unlike goals, card entries get no Guid.
            if (detailMatchEnt.DettaglioCartelliniGialliHome != null && detailMatchEnt.DettaglioCartelliniGialliHome.Count > 0)
            {
                _eventiList.AddRange(detailMatchEnt.DettaglioCartelliniGialliHome.Select(a => new Evento
                {
                    TimingPartita = a.Minuto != null && a.Minuto != "" && int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo,
                    Minuto = a.Minuto,
                    MinutoInt = int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                    Giocatore = a.Giocatore,
                    Tipo = 1,
                    Descrizione = "",
                    LinkImage = "/Assets/cartellinogiallo.png",
                    AwayHome = "H"
                }));
            }
            if (detailMatchEnt.DettaglioCartelliniGialliAway != null && detailMatchEnt.DettaglioCartelliniGialliAway.Count > 0)
            {
                _eventiList.AddRange(detailMatchEnt.DettaglioCartelliniGialliAway.Select(a => new Evento
                {
                    TimingPartita = a.Minuto != null && a.Minuto != "" && int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo,
                    Minuto = a.Minuto,
                    MinutoInt = int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                    Giocatore = a.Giocatore,
                    Tipo = 1,
                    Descrizione = "",
                    LinkImage = "/Assets/cartellinogiallo.png",
                    AwayHome = "A"
                }));
            }
            // Red cards get Tipo 2 and the red icon.
            if (detailMatchEnt.DettaglioCartelliniRossiHome != null && detailMatchEnt.DettaglioCartelliniRossiHome.Count > 0)
            {
                _eventiList.AddRange(detailMatchEnt.DettaglioCartelliniRossiHome.Select(a => new Evento
                {
                    TimingPartita = a.Minuto != null && a.Minuto != "" && int.Parse(a.Minuto.Replace("'", "").Replace("0+","").Replace("5+","")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo,
                    Minuto = a.Minuto,
                    MinutoInt = int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                    Giocatore = a.Giocatore,
                    Tipo = 2,
                    Descrizione = "",
                    LinkImage = "/Assets/cartellinorosso.png",
                    AwayHome = "H"
                }));
            }
            if (detailMatchEnt.DettaglioCartelliniRossiAway != null && detailMatchEnt.DettaglioCartelliniRossiAway.Count > 0)
            {
                _eventiList.AddRange(detailMatchEnt.DettaglioCartelliniRossiAway.Select(a => new Evento
                {
                    TimingPartita = a.Minuto != null && a.Minuto != "" && int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo,
                    Minuto = a.Minuto,
                    MinutoInt = int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                    Tipo = 2,
                    Giocatore = a.Giocatore,
                    Descrizione = "",
                    LinkImage = "/Assets/cartellinorosso.png",
                    AwayHome = "A"
                }));
            }
            // Substitutions map source Tipo 0 (entering) to 3 with the entering icon, and any
            // other Tipo to 4 with the leaving icon.
            if (detailMatchEnt.DettaglioSostitutiHome != null && detailMatchEnt.DettaglioSostitutiHome.Count > 0)
            {
                _eventiList.AddRange(detailMatchEnt.DettaglioSostitutiHome.Select(a => new Evento
                {
                    TimingPartita = a.Minuto != null && a.Minuto != "" && int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo,
                    Minuto = a.Minuto,
                    MinutoInt = int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")),
                    Giocatore = a.Giocatore,
                    Tipo = a.Tipo == 0 ? 3 : 4,
                    LinkImage = a.Tipo == 0 ? "/Assets/entrata.png" : "/Assets/uscita.png",
                    AwayHome = "H"
                }));
            }
            if (detailMatchEnt.DettaglioSostitutiAway != null && detailMatchEnt.DettaglioSostitutiAway.Count > 0)
            {
                _eventiList.AddRange(detailMatchEnt.DettaglioSostitutiAway.Select(a => new Evento
                {
                    TimingPartita = a.Minuto != null && int.Parse(a.Minuto.Replace("'","").Replace("0+", "").Replace("5+", "")) < 46 ? EnumTimingPartita.PrimoTempo : EnumTimingPartita.SecondoTempo,
                    Minuto = a.Minuto,
                    MinutoInt =int.Parse(a.Minuto.Replace("'", "").Replace("0+", "").Replace("5+", "")) ,
                    Giocatore = a.Giocatore,
                    Tipo = a.Tipo == 0 ? 3 : 4,
                    Descrizione = "",
                    LinkImage = a.Tipo == 0 ? "/Assets/entrata.png" : "/Assets/uscita.png",
                    AwayHome = "A"
                }));
            }

            // Orders by half (descending enum value), then by minute descending, then by AwayHome
            // ascending so "A" comes before "H", then by Tipo ascending. At the same minute and
            // side, a goal (0) comes before a yellow card (1), then red (2), entering (3) and
            // leaving (4).
            EventiList = _eventiList.OrderByDescending(a => a.TimingPartita).ThenByDescending(a => a.MinutoInt).ThenBy(a => a.AwayHome).ThenBy(a => a.Tipo).ToList();
            RaisePropertyChanged("EventiList");
        }

        /// <summary>
        /// Gives timeline events a player thumbnail found in the roster; it returns at once when
        /// video match is disabled.
        /// </summary>
        public async Task CercaEventiVideo(List<Evento> eventi, Boolean soloEventiCache)
        {
            if (!VideoMatchIsEnabled)
            {
                return;
            }
            try
            {

                // Nothing happens without a loaded roster, and any exception during the lookups is
                // discarded, leaving the thumbnails set so far.
                if (rosaSquadra != null && rosaSquadra.Count() > 0)
                {
                    foreach (Evento evento in eventi)
                    {
                        if (evento.Giocatore != "")
                        {
                            GiocatoreEnt giocatore = null;
                            // The favourite team's id limits only the fuzzy pass of the lookup; an
                            // exact name match can come from any team in the roster.
                            giocatore = CercaGiocatoreEnt(Global.SquadraPreferita.XmlSoccerTeamID, evento.Giocatore);
                            // A thumbnail is assigned only when Foto is non-empty, but the value
                            // copied is FotoSmall.
                            if (giocatore != null && giocatore.Foto != null && giocatore.Foto != "")
                            {
                                evento.ThumbnailPlayer = giocatore.FotoSmall;
                            }
                        }
                    }
                }
            }
            catch (Exception eee)
            {
            }
        }

        /// <summary>
        /// Finds one roster entry for a name. It tries an exact case-insensitive match across the
        /// whole roster first, then a fuzzy match limited to one team, and returns null unless
        /// exactly one fuzzy candidate is found.
        /// </summary>
        private GiocatoreEnt CercaGiocatoreEnt(string teamId, string nomePlayer)
        {
            GiocatoreEnt giocatore = null;
            nomePlayer = nomePlayer.ToLower();
            // Removes "in " and "out " markers and trims; for example, "Out Rossi" becomes
            // "rossi".
            nomePlayer = nomePlayer.Replace("in ", "").Replace("out ", "").Trim();
            giocatore = rosaSquadra.Where(r => r.Nome.ToLower() == nomePlayer).FirstOrDefault();
            if (giocatore != null)
                {return giocatore;}
            int conta = 0;
            // Fuzzy pass: only players of the given team with names longer than five characters
            // are checked for containing the searched name's first five characters.
            foreach (var ele in rosaSquadra.Where(r => r.IdXmlSoccer == teamId))
            {
                string nomeGiocatore = ele.Nome.ToLower();
                if (nomeGiocatore.Length > 5)
                {
                    // Truncation keeps five characters; for example, "barella" becomes "barel".
                    // Names of five characters or fewer are used whole.
                    nomePlayer = nomePlayer.Length > 5 ? nomePlayer.Substring(0, 5) : nomePlayer;
                    if (nomeGiocatore.Contains(nomePlayer))
                    {
                        conta = conta + 1;
                        giocatore = ele;
                        
                    }
                }
            }
            // A single candidate is returned. With zero or two or more candidates (for example,
            // two roster names containing "rossi") the result is null.
            if (conta == 1)
                return giocatore;
            return null;
        }

        /// <summary>
        /// Maps four-band formations to a three-band form, such as "4-2-3-1" to "4-5-1" and
        /// "3-4-1-2" to "3-4-3"; any formation not listed is returned unchanged.
        /// </summary>
        private string CorreggiTattica(string tattica)
        {
            string tac = tattica;
            switch (tattica)
            {
                case "4-3-1-2":
                    tac = "4-3-3";
                    break;
                case "4-3-2-1":
                    tac = "4-3-3";
                    break;
                case "4-2-3-1":
                    tac = "4-5-1";
                    break;
                case "4-2-2-2":
                    tac = "4-4-2";
                    break;
                case "3-4-2-1":
                    tac = "3-4-3";
                    break;
                case "3-4-1-2":
                    tac = "3-4-3";
                    break;
                case "3-5-1-1":
                    tac = "3-5-2";
                    break;
            }
            return tac;
        }

        /// <summary>
        /// Copies the parsed per-side event and lineup fields onto the match as fresh lists. A
        /// category that is empty here leaves the match's property untouched.
        /// </summary>
        protected void AggiungiDatiDettagli(DetailMatchEnt match)
        {
            if (dettaglioGoalHome != null && dettaglioGoalHome.Count > 0)
            { match.DettaglioGoalHome = dettaglioGoalHome.ToList();}
            
            if (dettaglioGoalAway != null && dettaglioGoalAway.Count > 0)
            { match.DettaglioGoalAway =dettaglioGoalAway.ToList();}

            if (dettaglioCartelliniGialliHome != null && dettaglioCartelliniGialliHome.Count > 0)
            { match.DettaglioCartelliniGialliHome=dettaglioCartelliniGialliHome.ToList();}
            
            if (dettaglioCartelliniGialliAway != null && dettaglioCartelliniGialliAway.Count > 0)
            { match.DettaglioCartelliniGialliAway = dettaglioCartelliniGialliAway.ToList();}
            
            if (dettaglioCartelliniRossiHome != null && dettaglioCartelliniRossiHome.Count > 0)
            { match.DettaglioCartelliniRossiHome=dettaglioCartelliniRossiHome.ToList();}

            if (dettaglioCartelliniRossiAway != null && dettaglioCartelliniRossiAway.Count > 0)
            { match.DettaglioCartelliniRossiAway = dettaglioCartelliniRossiAway.ToList();}
            // Null substitution buckets are replaced with empty lists so the concatenations below
            // cannot fail.
            if (dettaglioSostituzioniInHome == null)
            { dettaglioSostituzioniInHome = new List<Evento>();}

            if (dettaglioSostituzioniOutHome == null)
            { dettaglioSostituzioniOutHome = new List<Evento>();}

            if (dettaglioSostituzioniInAway == null)
            { dettaglioSostituzioniInAway = new List<Evento>();}

            if (dettaglioSostituzioniOutAway == null)
            { dettaglioSostituzioniOutAway = new List<Evento>();}

            // In each side's combined list, entering entries come before leaving ones;
            // AggiungiDatiEventi later reorders them by minute and type code.
            var listaSostituzioniHome = dettaglioSostituzioniInHome.ToList().Concat(dettaglioSostituzioniOutHome.ToList()).ToList();
            var listaSostituzioniAway = dettaglioSostituzioniInAway.ToList().Concat(dettaglioSostituzioniOutAway.ToList()).ToList();

            if (listaSostituzioniHome.Count >0)
            { match.DettaglioSostitutiHome = listaSostituzioniHome.ToList(); }

            if (listaSostituzioniAway.Count > 0)
            { match.DettaglioSostitutiAway= listaSostituzioniAway.ToList();}
            // Lineup roles are copied only when non-empty. RiempimentoVotazione reads all eight of
            // these properties, so an unset role there ends its lineup read early.
            if (formazionePortiereHomeList !=null && formazionePortiereHomeList.Count() > 0)
            {
                match.FormazionePortiereHome = new List<string>(); match.FormazionePortiereHome = formazionePortiereHomeList.ToList();
            }
            if (formazioneDifesaHomeList != null && formazioneDifesaHomeList.Count() > 0)
            {
                match.FormazioneDifesaHome = new List<string>(); match.FormazioneDifesaHome = formazioneDifesaHomeList.ToList();
            }
            if (formazioneCentrocampoHomeList != null && formazioneCentrocampoHomeList.Count() > 0)
            {
                match.FormazioneCentrocampoHome = new List<string>(); match.FormazioneCentrocampoHome = formazioneCentrocampoHomeList.ToList();
            }

            if (formazioneAttaccoHomeList != null && formazioneAttaccoHomeList.Count() > 0)
            {
                match.FormazioneAttaccoHome= new List<string>(); match.FormazioneAttaccoHome = formazioneAttaccoHomeList.ToList();
            }
            if (formazionePortiereAwayList != null && formazionePortiereAwayList.Count() > 0)
            {
                match.FormazionePortiereAway= new List<string>(); match.FormazionePortiereAway = formazionePortiereAwayList.ToList();
            }
            if (formazioneDifesaAwayList != null && formazioneDifesaAwayList.Count() > 0)
            {
                match.FormazioneDifesaAway= new List<string>(); match.FormazioneDifesaAway = formazioneDifesaAwayList.ToList();
            }
            if (formazioneCentrocampoAwayList != null && formazioneCentrocampoAwayList.Count() > 0)
            {
                match.FormazioneCentrocampoAway = new List<string>(); match.FormazioneCentrocampoAway = formazioneCentrocampoAwayList.ToList();
            }

            if (formazioneAttaccoAwayList != null && formazioneAttaccoAwayList.Count() > 0)
            {
                match.FormazioneAttaccoAway = new List<string>();match.FormazioneAttaccoAway = formazioneAttaccoAwayList.ToList();
            }

          
        }

        /// <summary>
        /// Setting the match raises its change notification so bound views refresh.
        /// </summary>
        public DetailMatchEnt DettaglioPartita
        {
            get { return _dettaglioPartita; }
            set
            {
                {
                    _dettaglioPartita = value; RaisePropertyChanged("DettaglioPartita");
                }
            }
        }

        /// <summary>
        /// PartitaId and FixtureId raise no change notification when set.
        /// </summary>
        public string PartitaId
        {
            get { return _partitaId; }
            set
            {
                {
                    _partitaId = value;
                }
            }
        }

        public string FixtureId
        {
            get { return _fixtureId; }
            set
            {
                {
                    _fixtureId = value;
                }
            }
        }
        public List<Commento> CommentiList
        {
            get { return _commentiList; }
            set
            {
                {
                    _commentiList = value; RaisePropertyChanged("CommentiList");
                }
            }
        }

        public List<Evento> EventiList
        {
            get { return _eventiList; }
            set
            {
                {
                    _eventiList = value; RaisePropertyChanged("EventiList");
                }
            }
        }

        /// <summary>
        /// Thumbnail dimensions come from Global.GoalEvent and are read-only here.
        /// </summary>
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
        /// Builds each side's voting list: starters first, then entering substitutes. It then loads
        /// cloud votes, marks the stored choices, derives the coach-headed formation lists and
        /// sorts the voting lists by votes.
        /// </summary>
        public async Task RiempimentoVotazione()
        {
            // Empty when no favourite team or name is set.
            var myTeamName = Global.SquadraPreferita != null && Global.SquadraPreferita.Nome != "" ? Global.SquadraPreferita.Nome : "";

            Voto v;
            List<string> homePlayerList = new List<string>();
            List<string> awayPlayerList = new List<string>();
            List<Evento> eventiSostituzioniHomeList = new List<Evento>();
            List<Evento> eventiSostituzioniAwayList = new List<Evento>();
            
            try
            {
                // The stored home choice is read from settings under the "VotoMatchHome_1" prefix,
                // an underscore and the match Id; a read error falls back to empty.
                GiocatoreVotatoHomeCloud = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("VotoMatchHome_1" + "_" + _dettaglioPartita.Id.ToString(), "",null);
            }
            catch
            {
                GiocatoreVotatoHomeCloud = "";
            }
            GiocatoreSceltoHome = GiocatoreVotatoHomeCloud;
            this.VotazioneHomeList = new List<Voto>();
            this.VotazioneAwayList = new List<Voto>();

            try
            {
                // Same read for the away choice under the "VotoMatchAway_1" prefix; a null result
                // is then turned into empty.
                GiocatoreVotatoAwayCloud = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("VotoMatchAway_1" + "_" + _dettaglioPartita.Id.ToString(), "",null);
            }
            catch
            {
                GiocatoreVotatoAwayCloud = "";
            }
            if (GiocatoreVotatoAwayCloud == null)
            {
                GiocatoreVotatoAwayCloud = "";
            }
            GiocatoreSceltoAway = GiocatoreVotatoAwayCloud;
           

            this.VotazioneHomeList = new List<Voto>();
            this.VotazioneAwayList = new List<Voto>();

            // Joins the role lists in the order goalkeeper, defence, midfield, attack. If any role
            // list throws, the catch keeps whatever was appended before it.
            try
            {
                homePlayerList = _dettaglioPartita.FormazionePortiereHome.ToList();
                homePlayerList.AddRange(_dettaglioPartita.FormazioneDifesaHome.ToList());
                homePlayerList.AddRange(_dettaglioPartita.FormazioneCentrocampoHome.ToList());
                homePlayerList.AddRange(_dettaglioPartita.FormazioneAttaccoHome.ToList());

                awayPlayerList = _dettaglioPartita.FormazionePortiereAway.ToList();
                awayPlayerList.AddRange(_dettaglioPartita.FormazioneDifesaAway.ToList());
                awayPlayerList.AddRange(_dettaglioPartita.FormazioneCentrocampoAway.ToList());
                awayPlayerList.AddRange(_dettaglioPartita.FormazioneAttaccoAway.ToList());
            }
            catch
            {
            }

            // Each starter becomes a Voto with a trimmed name, zero votes, not voted and not a
            // substitute.
            if (homePlayerList != null)
            {
                foreach (var p in homePlayerList)
                {
                    v = new ElneRen.Entities.Voto();
                    v.Votato = false;
                    v.Giocatore = p.Trim();
                    v.NumeroVoti = 0;
                    v.Subentrato = false;

                    _votazioneHomeList.Add(v);
                }
            }
            if (awayPlayerList != null)
            {
                foreach (var p in awayPlayerList)
                {
                    v = new ElneRen.Entities.Voto();
                    v.Votato = false;
                    v.Giocatore = p.Trim();
                    v.NumeroVoti = 0;
                    v.Subentrato = false;
                    _votazioneAwayList.Add(v);
                }
            }
            // Only substitution entries whose trimmed name starts with "in " are added; the prefix
            // is removed, the entry is marked Subentrato and it goes after the starters.
            eventiSostituzioniHomeList = _dettaglioPartita.DettaglioSostitutiHome != null ? _dettaglioPartita.DettaglioSostitutiHome.ToList() : null;
            if (eventiSostituzioniHomeList != null && eventiSostituzioniHomeList.Count() > 0)
            {
                foreach (var p in eventiSostituzioniHomeList)
                {
                    var giocatore=p.Giocatore.Trim();
                    if (giocatore.StartsWith("in "))
                    {
                        v = new ElneRen.Entities.Voto();
                        v.Votato = false;
                        v.Giocatore = giocatore.Trim().Replace("in ", "");
                        v.NumeroVoti = 0;
                        v.Subentrato = true;
                        homePlayerList.Add(giocatore.Replace("in ","").Trim());
                        _votazioneHomeList.Add(v);
                    }
                }
            }

            eventiSostituzioniAwayList = _dettaglioPartita.DettaglioSostitutiAway != null ? _dettaglioPartita.DettaglioSostitutiAway.ToList() : null;
            if (eventiSostituzioniAwayList != null && eventiSostituzioniAwayList.Count() > 0)
            {
                foreach (var p in eventiSostituzioniAwayList)
                {
                    var giocatore = p.Giocatore.Trim();
                    if (giocatore.StartsWith("in "))
                    {
                        v = new ElneRen.Entities.Voto();
                        v.Votato = false;
                        v.Giocatore = giocatore.Trim().Replace("in ", "");
                        v.NumeroVoti = 0;
                        v.Subentrato = true;
                        awayPlayerList.Add(giocatore.Replace("in ", "").Trim());
                        _votazioneAwayList.Add(v);
                    }
                }
            }

            // Runs after every starter and substitute is in the lists and before the sort, so any
            // vote data placed on these entries affects the ordering.
            await LeggiVotiDaCloud(_dettaglioPartita.FixtureId);

            // When no name matches, CercaGiocatore returns a detached Voto, so an empty or unknown
            // stored choice marks nothing in the lists.
            CercaGiocatore(GiocatoreSceltoHome, true).Votato = true;
            CercaGiocatore(GiocatoreSceltoAway, false).Votato = true;
            // ToList copies the lists but not the Voto objects, so the formation lists share
            // entries with the voting lists. The coach row goes only into the formation copies,
            // and the sort below reorders only the voting lists.
            _formazioneHomeList = _votazioneHomeList.ToList();
            _formazioneAwayList  = _votazioneAwayList.ToList();
            _formazioneHomeList.Insert(0, new ElneRen.Entities.Voto { Giocatore = _dettaglioPartita.AllenatoreHome, Allenatore=true});
            _formazioneAwayList.Insert(0,new ElneRen.Entities.Voto { Giocatore = _dettaglioPartita.AllenatoreAway,Allenatore=true });
            
            // Most votes first, with ties broken by name; for example, votes 3, 5 and 5 give the
            // two fives in name order, then the three.
            _votazioneHomeList = _votazioneHomeList.OrderByDescending(sort => sort.NumeroVoti).ThenBy(sort => sort.Giocatore).ToList();
            _votazioneAwayList = _votazioneAwayList.OrderByDescending(sort => sort.NumeroVoti).ThenBy(sort => sort.Giocatore).ToList();
            // The fields were assigned directly, bypassing the property setters, so each
            // notification is raised here.
            RaisePropertyChanged("VotazioneHomeList");
            RaisePropertyChanged("VotazioneAwayList");
            RaisePropertyChanged("FormazioneHomeList");
            RaisePropertyChanged("FormazioneAwayList");
        }
        /// <summary>
        /// The settings-backed choice properties raise no change notification.
        /// </summary>
        public string GiocatoreVotatoHomeCloud
        {
            get { return _giocatoreVotatoHomeCloud; }
            set
            { _giocatoreVotatoHomeCloud = value; }
        }

        public string GiocatoreSceltoHome
        {
            get { return _giocatoreSceltoHome; }
            set
            {_giocatoreSceltoHome = value;}
        }

        public string NuovoGiocatoreSceltoHome
        {
            get { return _nuovoGiocatoreSceltoHome; }
            set
            { _nuovoGiocatoreSceltoHome = value; }
        }

        public string GiocatoreVotatoAwayCloud
        {
            get { return _giocatoreVotatoAwayCloud; }
            set
            { _giocatoreVotatoAwayCloud = value; }
        }

        public string GiocatoreSceltoAway
        {
            get { return _giocatoreSceltoAway; }
            set
            { _giocatoreSceltoAway = value; }
        }

        /// <summary>
        /// Finds a Voto by trimmed, case-insensitive name in the chosen side's list. When nothing
        /// matches it returns a new Voto that belongs to neither list.
        /// </summary>
        private Voto CercaGiocatore(string nomeGiocatore,bool swHome)
        {
            if (swHome)
            {
                
                foreach (ElneRen.Entities.Voto vh in VotazioneHomeList)
                {
                    if (vh.Giocatore.ToLower().Trim() == nomeGiocatore.ToLower().Trim())
                    {
                        return vh;
                    }
                }
             }
            else
            {
                foreach (ElneRen.Entities.Voto va in VotazioneAwayList)
                {
                    if (va.Giocatore.ToLower().Trim() == nomeGiocatore.ToLower().Trim())
                    {
                        return va;
                    }
                }
            }
            return new ElneRen.Entities.Voto();
        }

        /// <summary>
        /// Replacing a list raises its own notification; RiempimentoVotazione also writes the
        /// fields directly and notifies separately.
        /// </summary>
        public List<ElneRen.Entities.Voto> VotazioneHomeList
        {
            get { return _votazioneHomeList; }
            set
            {
                _votazioneHomeList = value; RaisePropertyChanged("VotazioneHomeList");
            }
        }

        public List<ElneRen.Entities.Voto> VotazioneAwayList
        {
            get { return _votazioneAwayList; }
            set
            {
                _votazioneAwayList = value; RaisePropertyChanged("VotazioneAwayList");
            }
        }

        public List<ElneRen.Entities.Voto> FormazioneHomeList
        {
            get { return _formazioneHomeList; }
            set
            {
                _formazioneHomeList = value; RaisePropertyChanged("FormazioneHomeList");
            }
        }

        public List<ElneRen.Entities.Voto> FormazioneAwayList
        {
            get { return _formazioneAwayList; }
            set
            {
                _formazioneAwayList = value; RaisePropertyChanged("FormazioneAwayList");
            }
        }

        #endregion
        #region Command
        public RelayCommand<DetailMatchEnt> MostraVideoPartitaCommand { get; private set; }
        private bool CanMostraVideoPartita(DetailMatchEnt match)
        {
            return true;
        }

        /// <summary>
        /// Requires Videos to hold at least one item. The whole list goes to the shared video
        /// model, the first item's Url becomes the starting video, and a new page is pushed on
        /// View's navigation stack.
        /// </summary>
        public async void MostraVideoPartita(DetailMatchEnt match)
        {
            if (match != null)
            {
                App.DettaglioVideoModel.VideoList = this.Videos;

                App.DettaglioVideoModel.VideoUrl = Videos.ElementAt(0).Url;
                _dettaglioVideoPage = new DettaglioVideoPage();
                await View.Navigation.PushAsync(_dettaglioVideoPage);
            }
        }

        public List<Video> Videos
        {
            get { return _videos; }
            set
            {
                {
                    _videos = value; RaisePropertyChanged("Videos");
                }
            }
        }

        /// <summary>
        /// Queries comments for a match with the final flag set to true first; when that returns
        /// null it repeats the query with false and returns that result.
        /// </summary>
        private async Task<List<Commento>> GetListaCommenti(string matchId)
        {
                List<Commento> commenti = null;
                commenti = await ParseServiceDettaglio.GetListaCommenti(matchId, "match", "", null,true);
                if (commenti == null)
                { commenti = await ParseServiceDettaglio.GetListaCommenti(matchId, "match", "", null, false); }
                else
                 {
                    var doubleCheck = Task.Run(async () => commenti = await ParseServiceDettaglio.GetListaCommenti(matchId, "match", "", null,false));
                 }
                return commenti;
        }

        private async Task<Boolean> LeggiVotiDaCloud(string matchId)
        {
            // Passes the fixture id and both current voting lists to the vote service and returns
            // the service's result.
            return await ParseServiceVoti.LeggiVotiDaCloud(matchId, VotazioneHomeList, VotazioneAwayList);
        }
        #endregion

  
    }
}
