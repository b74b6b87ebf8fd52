/*
 * Drives a football season screen that shows upcoming matches, one round of fixtures, the league
 * or cup standings, top scorers and betting odds for a chosen competition. Raw XML strings are
 * fetched through cloud service objects and cached in fields. LINQ to XML then parses them into
 * entity lists, which the bound view reads through change-notified properties. Inizializza picks
 * the season kind and starting series; AggiornaDati switches the visible tab and starts
 * VisualizzaDati, which loads every section with the visible one first. Several fetches show a
 * cached result at once, then refresh in a background task and redraw when the refreshed data is
 * usable or differs. The cloudBusy flag keeps round and series navigation commands disabled while
 * a round request is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using FFImageLoading.Forms;
using GalaSoft.MvvmLight.Command;
using HtmlAgilityPack;
using Newtonsoft.Json;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Resx;
using ElneRen.Services;
using ElneRen.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ElneRen.ViewModel
{
    public class StagioneModel : ModelBase
    {
        #region XmlVariables

        /// <summary>
        /// These hold the parsed form of the last loaded XML. Each VisualizzaDati* method replaces
        /// its document with an empty one before fetching, and the Mostra/Elabora methods reload it
        /// from the cached string, so each holds only its most recent parse. xmlDocClassifica is
        /// shared by the standings, group and top-scorer parsers.
        /// </summary>
        private XDocument xmlDocClassifica;
        private XDocument xmlDocPartite;
        private XDocument xmlTopScorers;
        private XDocument xmlNextMatches;
        private XDocument xmlGiornata;

        #endregion

        #region Variabili di Servizio

        private bool _saving;

        private bool swGetLeaderBoard;
        private bool swGetTopScorers;
        private bool swNextMatches;
        private bool swStagione;

        /// <summary>
        /// One service object per kind of data, all created in the constructor from
        /// App.CreateService. The download progress handler is added on ParseServiceTopScores for
        /// next-match and odds downloads and on ParseServiceGiornata for round downloads. Each time
        /// it is added just before a download and removed right after, so repeated loads do not
        /// stack handlers.
        /// </summary>
        private ICloudService ParseServiceClassifica;
        private ICloudService ParseServiceNextMatches;
        private ICloudService ParseServiceOdds;
        private ICloudService ParseServiceTopScores;
        private ICloudService ParseServiceGiornata;

        /// <summary>
        /// Next-matches key used when the season is not Completa; Inizializza sets it for each
        /// season kind, and GetNextMatches passes it in place of a country.
        /// </summary>
        private string serieHtml = "seriea";

        /// <summary>
        /// IDs sent to the odds service. MostraProssimePartite replaces this with an empty list and
        /// GetOdds fills it from the drawn matches, so odds can only be requested after the next
        /// matches have been shown at least once.
        /// </summary>
        IList<int> matchIdList;

        #endregion

        #region Costruttore e Proprietà comuni a tutti i view Model

        /// <summary>
        /// Binds each command to its execute and can-execute pair with the MvvmLight RelayCommand;
        /// the generic ones receive the binding's command parameter as a string or as a group.
        /// </summary>
        public StagioneModel()
        {
            DettaglioPartitaCommand = new RelayCommand(DettaglioPartita, CanDettaglioPartita);

            AggiornaDatiCommand = new RelayCommand<string>(AggiornaDati, CanAggiornaDati);

            SceltaSerieCommand = new RelayCommand(SceltaSerie, CanSceltaSerie);
            ConfermaSceltaSerieCommand = new RelayCommand(ConfermaSceltaSerie, CanConfermaSceltaSerie);
            ConfermaSceltaSerieDaVisualizzareCommand = new RelayCommand(ConfermaSceltaSerieDaVisualizzare, CanConfermaSceltaSerieDaVisualizzare);

            FiltroSquadraCommand = new RelayCommand(FiltroSquadra, CanFiltroSquadra);
            ConfermaFiltroSquadraCommand = new RelayCommand(ConfermaFiltroSquadra, CanConfermaFiltroSquadra);
            AnnullaFiltroSquadraCommand = new RelayCommand(AnnullaFiltroSquadra, CanAnnullaFiltroSquadra);

            CambiaGruppoCommand = new RelayCommand<GruppoEnt>(CambiaGruppo, CanCambiaGruppo);

            GiornataPrecedenteCommand = new RelayCommand<string>(GiornataPrecedente, CanGiornataPrecedente);

            GiornataSuccessivaCommand = new RelayCommand<string>(GiornataSuccessiva, CanGiornataSuccessiva);

            GiornataInizialeCommand = new RelayCommand<string>(GiornataIniziale, CanGiornataIniziale);

            GiornataFinaleCommand = new RelayCommand<string>(GiornataFinale, CanGiornataFinale);

            GiornataSeriePrecedenteCommand = new RelayCommand<string>(GiornataSeriePrecedente, CanGiornataSeriePrecedente);

            GiornataSerieSuccessivaCommand = new RelayCommand<string>(GiornataSerieSuccessiva, CanGiornataSerieSuccessiva);

            ClassificaSeriePrecedenteCommand = new RelayCommand<string>(ClassificaSeriePrecedente, CanClassificaSeriePrecedente);

            ClassificaSerieSuccessivaCommand = new RelayCommand<string>(ClassificaSerieSuccessiva, CanClassificaSerieSuccessiva);

            TopScoresSeriePrecedenteCommand = new RelayCommand<string>(TopScoresSeriePrecedente, CanTopScoresSeriePrecedente);

            TopScoresSerieSuccessivaCommand = new RelayCommand<string>(TopScoresSerieSuccessiva, CanTopScoresSerieSuccessiva);

            ParseServiceClassifica = App.CreateService.CloudService();
            ParseServiceNextMatches = App.CreateService.CloudService();
            ParseServiceOdds = App.CreateService.CloudService();
            ParseServiceTopScores = App.CreateService.CloudService();
            ParseServiceGiornata = App.CreateService.CloudService();

            // The default title is the season page; Inizializza replaces it for each season kind.
            PageName = AppResources.stagione;
        }

        #endregion

        #region definizione tipo Stagione

        /// <summary>
        /// When true, GetNextMatches and GetUltimaGiornata skip the cached answer and take the
        /// download path with progress shown.
        /// </summary>
        bool forzaLettura=false;
        /// <summary>
        /// GetGiornata and GetUltimaGiornata set this while a round is being fetched, and it is
        /// cleared when the fetch ends or fails. The round and series navigation can-execute
        /// methods return false while it is set, which stops a second round request from starting
        /// over the first.
        /// </summary>
        bool cloudBusy=false;
        public TipoStagioneEnum TipoStagione
        {
            get
            {
                return _tipoStagione ;
            }
        }
        /// <summary>
        /// Clears cloudBusy before re-initialising, so navigation starts enabled for the new
        /// season.
        /// </summary>
        public void Inizializza(TipoStagioneEnum tipoStagione)
        {
            cloudBusy = false;
            Inizializza(tipoStagione, null);
        }
        /// <summary>
        /// Current round number. At 0 the number is not yet known and NumeroGiornata yields "00"
        /// for the request; MostraGiornata then overwrites it with the round found in the returned
        /// data.
        /// </summary>
        int _numeroGiornataIndex = 0;
        int _numeroGiornataVisualizzataIndex;
        TipoStagioneEnum _tipoStagione;
        GruppoEnt _currentGroup = null;
        /// <summary>
        /// Last tab key passed to AggiornaDati. Empty means no tab has been shown since the last
        /// Inizializza, which makes AggiornaDati rebuild the series lists and leaves "refresh" with
        /// no tab to replay.
        /// </summary>
        string ultimiDatiVisualizzati = "";
        /// <summary>
        /// Resets round, group and last-tab state so the next AggiornaDati starts from scratch.
        /// Cached XML in _classifica, _topScores and _nextMatches is left as it is; PulisciDati,
        /// reached from the SerieSelezionata setter or a refresh, is what forces new downloads.
        /// </summary>
        public void Inizializza(TipoStagioneEnum tipoStagione, GruppoEnt gruppo)
        {
            _numeroGiornataIndex = 0;
            _tipoStagione = tipoStagione;
            _currentGroup = null;
            ultimiDatiVisualizzati = "";

            // Each season kind sets the page title, the next-matches key and one shared starting
            // index into the three series lists ordered by Ordine. The three lists are built with
            // the same filter, so one index selects the same series in each. An enum value without
            // a case leaves title, key and indexes as they were.
            switch (_tipoStagione)
            {
                case TipoStagioneEnum.Completa:
                    PageName =  AppResources.stagione;
                    serieHtml = "seriea";
                    _classificaSerieIndex = 0;
                    _topScoresSerieIndex = 0;
                    _giornataSerieIndex = 0;
                    break;
                case TipoStagioneEnum.WorldCup:
                    PageName =  AppResources.worldcup;
                    serieHtml = "worldcup";
                    _classificaSerieIndex = 4;
                    _topScoresSerieIndex = 4;
                    _giornataSerieIndex = 4;
                    break;
                case TipoStagioneEnum.ChampionsLeague:
                    PageName =  AppResources.championsleague;
                    serieHtml = "championsleague";
                    _classificaSerieIndex = 2;
                    _topScoresSerieIndex = 2;
                    _giornataSerieIndex = 2;
                    break;
                case TipoStagioneEnum.EuropeLeague:
                    PageName =  AppResources.europeleague;
                    serieHtml = "europeleague";
                    _classificaSerieIndex = 3;
                    _topScoresSerieIndex = 3;
                    _giornataSerieIndex = 3;
                    break;
            }
            // Notifies the bound series headers, whose getters read the indexes just set; an index
            // past the end of its list makes the getter throw.
            RaisePropertyChanged("ClassificaSerie");
            RaisePropertyChanged("GiornataSerie");
            RaisePropertyChanged("TopScoresSerie");

        }

        #endregion

        #region Seleziona Serie da Visualizzare

        SerieAbilitate _serieSelezionata;
        /// <summary>
        /// Setting a series clears every cached download through PulisciDati, so the next
        /// VisualizzaDati fetches all sections for the new series.
        /// </summary>
        public SerieAbilitate SerieSelezionata
        {
            get
            {
                return _serieSelezionata;
            }
            set
            {
                _serieSelezionata = value;
                RaisePropertyChanged("SerieSelezionata");
                PulisciDati();
            }
        }

        List<SerieAbilitate> _sceltaSerieDaVisualizzareList;
        public List<SerieAbilitate> SceltaSerieDaVisualizzareList
        {
            get
            {
                return _sceltaSerieDaVisualizzareList;
            }
            set
            {
                _sceltaSerieDaVisualizzareList = value;
                RaisePropertyChanged("SceltaSerieDaVisualizzareList");
            }
        }

        bool _sceltaSerieDaVisualizzareVisible;
        public bool SceltaSerieDaVisualizzareVisible
        {
            get
            {
                return _sceltaSerieDaVisualizzareVisible;
            }
            set
            {
                _sceltaSerieDaVisualizzareVisible = value;
                RaisePropertyChanged("SceltaSerieDaVisualizzareVisible");
            }
        }
        public RelayCommand SceltaSerieDaVisualizzareCommand { get; private set; }
        bool CanSceltaSerieDaVisualizzare()
        {
            return true;
        }
        /// <summary>
        /// Toggles the list of series to show and closes the selection panel, so at most one of the
        /// two is open after the call.
        /// </summary>
        void SceltaSerieDaVisualizzare()
        {
            SceltaSerieDaVisualizzareVisible = !SceltaSerieDaVisualizzareVisible;
            SceltaSerieVisible = false;
        }
        public RelayCommand ConfermaSceltaSerieDaVisualizzareCommand { get; private set; }
        bool CanConfermaSceltaSerieDaVisualizzare()
        {
            return true;
        }
        /// <summary>
        /// Applies only the first checked entry through App.ImpostaSerie, then drops cached
        /// standings and scorers and starts a reload on the next-matches tab. The series choice is
        /// saved under the "SerieList" key, the same key InizializzaSerie reads back for Completa
        /// seasons.
        /// </summary>
        void ConfermaSceltaSerieDaVisualizzare()
        {
            foreach (var serie in _sceltaSerieDaVisualizzareList)
            {
                if (serie.Checked)
                {
                    App.ImpostaSerie(serie.Key);
                    break;
                }
            }
            SceltaSerieVisible = false;

            _topScores = "";
            _classifica = "";
            // AggiornaDati starts VisualizzaDati without awaiting it, so the reload is still
            // running when the next lines close the panel and save the list.
            AggiornaDatiCommand.Execute("prossimepartite");
            SceltaSerieDaVisualizzareVisible = false;
            App.CreateService.CloudService().SalvaDatiInLocale("SerieList", _serieList);
        }

        /// <summary>
        /// Marks every listed series as checked and saves the list. MostraProssimePartite skips
        /// unchecked series, so the change shows on the next redraw of upcoming matches. After
        /// InizializzaSerie the entries are the same objects held in Global.SerieList, so the
        /// global flags change too.
        /// </summary>
        public void SelezionaSerieTutte()
        {
            foreach (var serie in _serieList)
            {
                serie.Checked = true;
            }

            RaisePropertyChanged("SerieList");
            App.CreateService.CloudService().SalvaDatiInLocale("SerieList", _serieList);
        }

        /// <summary>
        /// Counterpart of SelezionaSerieTutte: it unchecks every series and saves. On its next run
        /// MostraProssimePartite then has no series to draw and turns on NessunaSerieIsVisible.
        /// </summary>
        public void SelezionaSerieNessuna()
        {
            foreach (var serie in _serieList)
            {
                serie.Checked = false;
            }

            RaisePropertyChanged("SerieList");
            App.CreateService.CloudService().SalvaDatiInLocale("SerieList", _serieList);
        }


        #endregion

        #region Seleziona Serie da Visualizzare

        /// <summary>
        /// Series offered in the next-matches filter: those of the selected country plus those
        /// marked "all", ordered by Ordine, with Checked restored by InizializzaSerie from the
        /// saved copy.
        /// </summary>
        List<SerieAbilitate> _serieList;
        public List<SerieAbilitate> SerieList
        {
            get
            {
                return _serieList;
            }
            set
            {
                _serieList = value;
                RaisePropertyChanged("SerieList");
            }
        }

        bool _sceltaSerieVisible;
        public bool SceltaSerieVisible
        {
            get
            {
                return _sceltaSerieVisible;
            }
            set
            {
                _sceltaSerieVisible = value;
                RaisePropertyChanged("SceltaSerieVisible");
            }
        }
        public RelayCommand SceltaSerieCommand { get; private set; }
        bool CanSceltaSerie()
        {
            return true;
        }
        /// <summary>
        /// Series choice applies only to Completa seasons. Other kinds get an alert titled with the
        /// app name, where "&lt;team&gt;" is replaced by App.SquadraApp.
        /// </summary>
        void SceltaSerie()
        {
            if (_tipoStagione != TipoStagioneEnum.Completa)
            {
                ((Page)View).DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), AppResources.sceltaserienonprevista, AppResources.ok);
                return;
            }
            // Switching to the next-matches tab sets ProssimePartiteIsVisible, so the check below
            // takes its first branch and the panel toggles; the team filter panel is closed in
            // both branches.
            AbilitaProssimePartite();

            if (_prossimePartiteIsVisible)
            {
                SceltaSerieDaVisualizzareVisible = !SceltaSerieDaVisualizzareVisible;
            }
            else
            {
                SceltaSerieDaVisualizzareVisible = false;
            }
            FiltroSquadraVisible = false;
        }
        public RelayCommand ConfermaSceltaSerieCommand { get; private set; }
        bool CanConfermaSceltaSerie()
        {
            return true;
        }
        /// <summary>
        /// Snapshot of Global.SerieList, keyed by series key, holding each entry's Checked flag;
        /// ConfermaSceltaSerie rebuilds it.
        /// </summary>
        Dictionary<string, bool> _serieAbilitateList = new Dictionary<string, bool>();
        /// <summary>
        /// Builds the snapshot into a new dictionary rather than updating the old one, so keys no
        /// longer in Global.SerieList do not linger. It then closes both panels and reloads from
        /// the next-matches tab.
        /// </summary>
        void ConfermaSceltaSerie()
        {
            SceltaSerieDaVisualizzareVisible = false;
            _serieAbilitateList = new Dictionary<string, bool>();
            foreach (var serie in Global.SerieList)
            {
                _serieAbilitateList.Add(serie.Key, serie.Value.Checked);
            }
            SceltaSerieVisible = false;
            AggiornaDatiCommand.Execute("prossimepartite");
        }



        #endregion

        #region filtro squadra

        /// <summary>
        /// Team name used to filter matches and scorers and to mark a standings row. "" means no
        /// filter, and the parsers treat "" as matching every row.
        /// </summary>
        string _squadraDaFiltrare = "";
        public string SquadraDaFiltrare
        {
            get
            {
                return _squadraDaFiltrare;
            }
            set
            {
                _squadraDaFiltrare = value;
                RaisePropertyChanged("SquadraDaFiltrare");
            }
        }



        /// <summary>
        /// Recomputed on each read from Global.SquadreList, keeping teams whose Serie, lowercased,
        /// equals the selected series key. The key itself is not lowercased, so it must already be
        /// lower case to match. Without a team list the getter returns an empty list.
        /// </summary>
        public List<SquadraEnt> FiltroSquadraList
        {
            get
            {
                if (Global.SquadreList != null)
                {
                    return Global.SquadreList.Where(s => s.Value.Serie.ToLower() == SerieSelezionata.Key).Select(s => s.Value).ToList();
                }
                return new List<SquadraEnt>();
            }
            set
            {
                _filtroSquadraList = value;
                RaisePropertyChanged("FiltroSquadraList");
            }
        }
        List<SquadraEnt> _filtroSquadraList;

        bool _filtroSquadraVisible;
        /// <summary>
        /// Also notifies FiltroSquadraList, so the team list is recomputed each time the panel
        /// opens or closes.
        /// </summary>
        public bool FiltroSquadraVisible
        {
            get
            {
                return _filtroSquadraVisible;
            }
            set
            {
                _filtroSquadraVisible = value;
                RaisePropertyChanged("FiltroSquadraVisible");
                RaisePropertyChanged("FiltroSquadraList");

            }
        }
        public RelayCommand FiltroSquadraCommand { get; private set; }
        bool CanFiltroSquadra()
        {
            return true;
        }
        /// <summary>
        /// Toggles the team filter panel and closes both series panels, keeping one panel open at a
        /// time.
        /// </summary>
        void FiltroSquadra()
        {
            FiltroSquadraVisible = !FiltroSquadraVisible;
            SceltaSerieVisible = false;
            SceltaSerieDaVisualizzareVisible = false;
        }

        public RelayCommand ConfermaFiltroSquadraCommand { get; private set; }
        bool CanConfermaFiltroSquadra()
        {
            return true;
        }
        /// <summary>
        /// Takes the first checked team in Global.SquadreList order and stops there. If that team
        /// is already the filter, nothing reloads. Otherwise it becomes the filter, cached scorers
        /// and next matches are dropped, and the next-matches tab reloads. With no team checked the
        /// filter stays as it was, yet the caches are still dropped and reloaded. Standings keep
        /// their cache; ElaboraClassifica reapplies the team mark from it during the reload.
        /// </summary>
        void ConfermaFiltroSquadra()
        {
            bool imposta = false;
            foreach (SquadraEnt squadra in Global.SquadreList.Values)
            {
                if (squadra.Checked)
                {
                    if (SquadraDaFiltrare == squadra.Nome)
                    {
                        imposta = true;
                        break;
                    }
                    SquadraDaFiltrare = squadra.Nome;
                    break;
                }
            }
            FiltroSquadraVisible = false;
            if (!imposta)
            {
                _topScores = "";
                _nextMatches = null;
                AggiornaDatiCommand.Execute("prossimepartite");
            }
        }
        public RelayCommand AnnullaFiltroSquadraCommand { get; private set; }
        bool CanAnnullaFiltroSquadra()
        {
            return true;
        }
        /// <summary>
        /// Only closes the panel when no filter is set. Otherwise it clears the filter and the
        /// filtered caches and reloads the next-matches tab.
        /// </summary>
        void AnnullaFiltroSquadra()
        {
            FiltroSquadraVisible = false;
            if (SquadraDaFiltrare != "")
            {
                SquadraDaFiltrare = "";
                _topScores = "";
                _nextMatches = null;
                AggiornaDatiCommand.Execute("prossimepartite");
            }
        }


        #endregion

        #region Aggiorna i Dati

        public RelayCommand<string> AggiornaDatiCommand { get; private set; }
        bool CanAggiornaDati(string arg)
        {
            return true;
        }
        /// <summary>
        /// Records the current module and routine names in Global. On the first call after
        /// Inizializza it then builds the series lists before any tab is enabled, because
        /// AbilitaProssimePartite reads _serieList.
        /// </summary>
        void AggiornaDati(string arg)
        {
            Global.ModuloAttuale = "LiveScoreModel";
            Global.RoutineAttuale = "AggiornaDati - Arg: " + arg;
            if (ultimiDatiVisualizzati == "")
            {
                // InizializzaSerie is async void. For Completa it returns here at its local read
                // with _serieList still an empty list and fills it afterwards; for the other kinds
                // it finishes before returning.
                InizializzaSerie(false);
            }
            // "refresh" drops every cache and replays the last tab. Before any tab has been shown
            // the argument stays "refresh": no tab is switched and VisualizzaDati matches no
            // section.
            if (arg == "refresh")
            {
                PulisciDati();
                if (ultimiDatiVisualizzati != "")
                {
                    arg = ultimiDatiVisualizzati;
                }
            }
            ultimiDatiVisualizzati = arg;
            // "giornata" has no case here, so the tab buttons are left as they were for it, while
            // VisualizzaDati still loads with round priority.
            switch(arg)
            {
                case "prossimepartite":
                    AbilitaProssimePartite(); break;
                case "classifica":
                    AbilitaClassifica(); break;
                case "marcatori":
                    AbilitaMarcatori(); break;
            }

            // Not awaited: AggiornaDati returns at VisualizzaDati's first await, and loading goes
            // on afterwards.
            VisualizzaDati(arg);
        }

        /// <summary>
        /// Drops the raw downloads so each VisualizzaDati* section fetches again, clears the team
        /// filter and closes the series panels. Fields are written directly, so no change
        /// notification is raised for them. The parsed lists stay bound until the next parse
        /// replaces them, and odds are kept.
        /// </summary>
        public void PulisciDati()
        {
            _classifica = "";
            _topScores = "";
            _seasonMatch = "";
            _nextMatches = null;
            giornataInfoEnt = null;
            _squadraDaFiltrare = "";
            SceltaSerieVisible = false;
            SceltaSerieDaVisualizzareVisible = false;
        }

        #endregion

        #region Proprietà

        #region Proprietà Selezione Serie

        #region variabili collegate al tipo di stagione

        #endregion




        #region XMLData

        int _stagioneIndex;
        /// <summary>
        /// Changing the index closes all three option panels.
        /// </summary>
        public int StagioneIndex
        {
            get
            {
                return _stagioneIndex;
            }
            set
            {
                _stagioneIndex = value;
                RaisePropertyChanged("StagioneIndex");
                SceltaSerieDaVisualizzareVisible = false;
                SceltaSerieVisible = false;
                FiltroSquadraVisible = false;

            }
        }
        #endregion

        #endregion

        #region XMLData

        /// <summary>
        /// Raw standings XML from GetLeaderBoard. Null or "" means not loaded yet, which makes
        /// VisualizzaDatiClassifica download it.
        /// </summary>
        string _classifica;
        public string Classifica
        {
            get
            {
                return _classifica;
            }
            set
            {
                _classifica = value;
                RaisePropertyChanged("Classifica");
            }
        }

        /// <summary>
        /// Raw season-match XML, parsed by MostraPartite and passed unchanged to the match detail
        /// model.
        /// </summary>
        string _seasonMatch;
        public string SeasonMatch
        {
            get
            {
                return _seasonMatch;
            }
            set
            {
                _seasonMatch = value;
                RaisePropertyChanged("SeasonMatch");
            }
        }

        /// <summary>
        /// Result of the last round request: its Data holds the round XML, and UltimaGiornata
        /// blocks moving forward. Setting the field to null, as GiornataPrecedente does, re-enables
        /// the forward commands until the next result arrives.
        /// </summary>
        GiornataInfoEnt giornataInfoEnt;
        public GiornataInfoEnt GiornataInfoEnt
        {
            get
            {
                return giornataInfoEnt;
            }
            set
            {
                giornataInfoEnt = value;
                RaisePropertyChanged("GiornataInfoEnt");
            }
        }

        /// <summary>
        /// Raw top-scorer XML; null or "" triggers a download in VisualizzaDatiMarcatori.
        /// </summary>
        string _topScores;
        public string TopScores
        {
            get
            {
                return _topScores;
            }
            set
            {
                _topScores = value;
                RaisePropertyChanged("TopScores");
            }
        }

        /// <summary>
        /// Next-match XML per competition, keyed "nextmatch_" plus the series key, as matched in
        /// MostraProssimePartite; null or empty triggers GetNextMatches.
        /// </summary>
        Dictionary<string, string> _nextMatches;
        public Dictionary<string, string> NextMatches
        {
            get
            {
                return _nextMatches;
            }
            set
            {
                _nextMatches = value;
                RaisePropertyChanged("NextMatches");
            }
        }

        //Odds in dictionary (chiave=matchid)
        Dictionary<int, IList<Odds>> _odds;
        public Dictionary<int, IList<Odds>> Odds
        {
            get
            {
                return _odds;
            }
            set
            {
                _odds = value;
                RaisePropertyChanged("Odds");
            }
        }


        #endregion

        #region Visualizza Dati dell'App

        /// <summary>
        /// Loads the five sections one after another, the one named by priorita first, so the
        /// visible tab fills earliest; faseProgress counts 1 to 5 through them. Each section method
        /// catches its own failures, so one bad download does not stop the rest. BusyRunning is set
        /// again inside several sections and cleared only at the end. An unknown priority loads
        /// nothing.
        /// </summary>
        async Task VisualizzaDati(string priorita)
        {
            ProblemaRicezioneDati(false);
            BusyRunning = true;
            await Global.AttendiInizizializzazione();
            // Crest references on the old lists are released before any new list is built.
            PulisciImages();
            numeroFasiProgress = 4;
            switch (priorita)
            {
                case "prossimepartite":
                    faseProgress = 1;
                    await VisualizzaDatiProssimePartite();
                    faseProgress = 2;
                    await VisualizzaDatiGiornata();
                    faseProgress = 3;
                    await VisualizzaDatiClassifica();
                    faseProgress = 4;
                    await VisualizzaDatiMarcatori();
                    faseProgress = 5;
                    await VisualizzaDatiOdds();
                    break;
                case "giornata":
                    faseProgress = 1;
                    await VisualizzaDatiGiornata();
                    faseProgress = 2;
                    await VisualizzaDatiProssimePartite();
                    faseProgress = 3;
                    await VisualizzaDatiClassifica();
                    faseProgress = 4;
                    await VisualizzaDatiMarcatori();
                    faseProgress = 5;
                    await VisualizzaDatiOdds();
                    break;
                case "classifica":
                    faseProgress = 1;
                    await VisualizzaDatiClassifica();
                    faseProgress = 2;
                    await VisualizzaDatiProssimePartite();
                    faseProgress = 3;
                    await VisualizzaDatiGiornata();
                    faseProgress = 4;
                    await VisualizzaDatiMarcatori();
                    faseProgress = 5;
                    await VisualizzaDatiOdds();
                    break;
                case "marcatori":
                    faseProgress = 1;
                    await VisualizzaDatiMarcatori();
                    faseProgress = 2;
                    await VisualizzaDatiProssimePartite();
                    faseProgress = 3;
                    await VisualizzaDatiGiornata();
                    faseProgress = 4;
                    await VisualizzaDatiClassifica();
                    faseProgress = 5;
                    await VisualizzaDatiOdds();
                    break;
                }
            BusyRunning = false;
        }

        /// <summary>
        /// GetNextMatches both fetches and draws, so the method returns right after it; with a
        /// cache present, the cached XML is only redrawn.
        /// </summary>
        async Task VisualizzaDatiProssimePartite()
        {
            ProblemaRicezioneDati(false);
            xmlNextMatches = new System.Xml.Linq.XDocument();
            try
            {
                if (_nextMatches == null || _nextMatches.Count()==0)
                {
                    await GetNextMatches();
                    return;
                }
                MostraProssimePartite();
            }
            catch (Exception)
            {
                ProblemaRicezioneDati(true);
            }
        }

        /// <summary>
        /// Downloads only when no standings are cached, then parses. A failed download leaves null
        /// or "", which makes the StringReader or the XML load throw, and the catch turns that into
        /// the data-problem flag.
        /// </summary>
        async Task VisualizzaDatiClassifica()
        {
            ProblemaRicezioneDati(false);
            BusyRunning = true;
            xmlDocClassifica = new System.Xml.Linq.XDocument();
            try
            {
                if (_classifica == null || _classifica == "")
                {
                    await GetLeaderBoard();
                }
                ElaboraClassifica();
            }
            catch
            {
                ProblemaRicezioneDati(true);
            }
        }

        /// <summary>
        /// Downloads the standings for the current ClassificaSerie regardless of the cache and
        /// returns the parsed list. It has no catch, so download and parse errors reach the caller.
        /// </summary>
        public async Task<List<ClassificaEnt>> GetLeaderBoardPerHomePage()
        {
            await GetLeaderBoard();
            ElaboraClassifica();
            return ClassificaList;
        }

        /// <summary>
        /// Downloads scorers only when none are cached, parses them, and flags a problem if the
        /// cache is still empty afterwards.
        /// </summary>
        async Task VisualizzaDatiMarcatori()
        {
            ProblemaRicezioneDati(false);
            BusyRunning = true;
            xmlTopScorers = new System.Xml.Linq.XDocument();
            try
            {
                if (_topScores == null || _topScores == "")
                {
                    await GetTopScorers();
                }
                MostraMarcatori();
                if (_topScores == null || _topScores == "")
                {
                    ProblemaRicezioneDati(true);
                }
            }
            catch (Exception)
            {
                ProblemaRicezioneDati(true);
            }
        }

        /// <summary>
        /// Every call downloads the round for the current series and number. The catch clears
        /// cloudBusy, because GetGiornata sets it first and would otherwise leave round navigation
        /// disabled after a failure.
        /// </summary>
        async Task VisualizzaDatiGiornata()
        {
            ProblemaRicezioneDati(false);
            BusyRunning = true;
            xmlGiornata = new System.Xml.Linq.XDocument();
            try
            {
                await GetGiornata();
            }
            catch
            {
                cloudBusy = false;
            }
        }
        /// <summary>
        /// Works like VisualizzaDatiGiornata but asks for the latest round; the catch clears
        /// cloudBusy for the same reason.
        /// </summary>
        async Task VisualizzaDatiUltimaGiornata()
        {
            ProblemaRicezioneDati(false);
            BusyRunning = true;
            xmlGiornata = new System.Xml.Linq.XDocument();
            try
            {
                await GetUltimaGiornata();
            }
            catch
            {
                cloudBusy = false;
            }
        }

        /// <summary>
        /// Skipped when Global.GestioneOdds is off. It runs last in each VisualizzaDati order,
        /// after the next matches, whose list and matchIdList GetOdds reads.
        /// </summary>
        async Task VisualizzaDatiOdds()
        {
            if (Global.GestioneOdds == false)
            {
                return;
            }

            ProblemaRicezioneDati(false);
            xmlNextMatches = new System.Xml.Linq.XDocument();
            try
            {
                await GetOdds();
            }
            catch (Exception)
            {
                ProblemaRicezioneDati(true);
            }

        }


        #endregion

        #region Inizializza Serie

        /// <summary>
        /// Builds two lists. The first holds copies, all checked, of the championship series whose
        /// Nome equals the selected series. The second holds the global series of the selected
        /// country or of "all", ordered by Ordine, with Checked restored by key from the locally
        /// saved list; series missing from that list default to checked. Notifications then go out
        /// for both lists and the two visibility flags.
        /// </summary>
        public async void InizializzaSerie(bool VisualizzaTutteleSerie)
        {
            _sceltaSerieDaVisualizzareList = new List<SerieAbilitate>();
            foreach (var serie in Global.SerieList.Values.ToList().Where(serie => serie.Campionato && serie.Nome == SerieSelezionata.Nome).ToList())
            {
                _sceltaSerieDaVisualizzareList.Add(new SerieAbilitate
                {
                    Key = serie.Key,
                    Abilitato = serie.Abilitato,
                    Checked = true,
                    Stemma = serie.Stemma,
                    Descrizione = serie.Descrizione,
                    Campionato = serie.Campionato,
                    Nome = serie.Nome,
                    Paese = serie.Paese,
                    XmlSoccerHttp = serie.XmlSoccerHttp,
                });
            }
            ICloudService ParseService = App.CreateService.CloudService();

            _serieList = new List<SerieAbilitate>();
            List<SerieAbilitate> serieOldList = new List<SerieAbilitate>();
            if (_tipoStagione == TipoStagioneEnum.Completa)
            {
                serieOldList = await ParseService.LeggiDatiDaLocale<List<SerieAbilitate>>("SerieList", _serieList);
            }
            // These are the entries of Global.SerieList themselves, so the Checked values set
            // below also change the global entries that ConfermaSceltaSerie reads.
            _serieList = Global.SerieList.Values.ToList().Where(serie => serie.Paese == SerieSelezionata.Paese || serie.Paese.ToLower()=="all").OrderBy(serie => serie.Ordine).ToList();
            foreach (var serie in _serieList)
            {
                // The first saved entry with the same key wins. With no saved entry, as for every
                // non-Completa season, the series starts checked.
                var serieOld = serieOldList.Where(serieOld => serieOld.Key == serie.Key).FirstOrDefault();
                if (serieOldList.Where(serieOld => serieOld.Key == serie.Key).FirstOrDefault() == null)
                {
                    serie.Checked = true;
                }
                else
                {
                    serie.Checked = serieOld.Checked;
                }
            }
            RaisePropertyChanged("SerieList");
            RaisePropertyChanged("SceltaSerieDaVisualizzareList");
            RaisePropertyChanged("SceltaSerieIsVisible");
            RaisePropertyChanged("FiltroSerieVisibile");
        }

        /// <summary>
        /// Set by AbilitaProssimePartite: true while at least one listed series is unchecked.
        /// </summary>
        bool filtroSerieVisibile;
        public bool FiltroSerieVisibile
        {
            get
            {
                return filtroSerieVisibile;
            }
        }
        /// <summary>
        /// Series selection is offered only for Completa seasons.
        /// </summary>
        public bool SceltaSerieIsVisible
        {
            get
            {
                return _tipoStagione == TipoStagioneEnum.Completa;
            }
        }

        #endregion

        #region Popola TabelleList

        public void ElaboraClassificaPerGruppo(GruppoEnt gruppo)
        {

        }

        /// <summary>
        /// Parses the cached standings into ClassificaList. Championships use the league-standing
        /// elements; cups use the cup-standing ones and show one group at a time. Each row's crest
        /// comes from the team whose XmlSoccerTeamID equals the lowercased Team_Id. The row
        /// matching the team filter, compared case-insensitively, is marked. Group and Group_Id are
        /// optional; every other element must exist or the row throws.
        /// </summary>
        public void ElaboraClassifica()
        {
            XNamespace nspace = "http://xmlsoccer.com/LeagueStanding";
            var namespaceClassifica = nspace + "TeamLeagueStanding";
            if (!(ClassificaSerie.Campionato))
            {
                nspace = "http://xmlsoccer.com/TeamCupStanding";
                namespaceClassifica = nspace + "TeamCupStanding";
                // On the first parse for a cup, the group list is built from the same XML, and the
                // first group becomes current and is drawn at full opacity. A cup without groups
                // gets an empty table and no further parsing.
                if (_currentGroup == null)
                {
                    CaricaGruppiList();
                    if (_gruppiList.Count == 0)
                    {
                        ClassificaList = new List<ClassificaEnt>();
                        return;
                    }
                    _currentGroup = _gruppiList.ElementAt(0);
                    _gruppiList.ElementAt(0).Opacity = 1;
                }
            }


            RaisePropertyChanged("GruppiListIsVisible");


            System.IO.TextReader stringReader = new StringReader(_classifica);
            xmlDocClassifica = XDocument.Load(stringReader);
            var classifica = xmlDocClassifica.Descendants(namespaceClassifica).Select(a => new ClassificaEnt
            {
                NomeSquadra = a.Element(nspace + "Team").Value,
                TeamId = a.Element(nspace + "Team_Id").Value,
                Giocate = a.Element(nspace + "Played").Value,
                Vinte = a.Element(nspace + "Won").Value,
                Pareggiate = a.Element(nspace + "Draw").Value,
                Perse = a.Element(nspace + "Lost").Value,
                GoalFatti = a.Element(nspace + "Goals_For").Value,
                GoalSubiti = a.Element(nspace + "Goals_Against").Value,
                DiffReti = a.Element(nspace + "Goal_Difference").Value,
                Gruppo = a.Element(nspace + "Group") != null ? a.Element(nspace + "Group").Value :"",
                GruppoId = a.Element(nspace + "Group_Id") != null ? a.Element(nspace + "Group_Id").Value : "",
                Punti = a.Element(nspace + "Points").Value,
                Stemma = Global.SquadreList.Where(squadra => squadra.Value.XmlSoccerTeamID == a.Element(nspace + "Team_Id").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault(),
                SquadraDaFiltrare = _squadraDaFiltrare.ToLower() == a.Element(nspace + "Team").Value.ToLower()
            });
            // Cups keep only the rows of the current group, matched by exact Group_Id.
            if (!(ClassificaSerie.Campionato))
            {
                ClassificaList = classifica.ToList().Where(t => t.GruppoId == _currentGroup.Id).ToList();
            }
            else
            {
                ClassificaList = classifica.ToList();
            }

            // Rows keep feed order, and equal points share a rank: points 30, 30, 28 give
            // positions 1, 1 and 3, because posizione jumps to the running row count when the
            // points change. Points are compared as text, so "30" and "030" would count as
            // different.
            int posizione = 0;
            int numero = 0;

            for (int i = 0; i < ClassificaList.Count; i++)
            {
                numero++;
                ClassificaEnt riga = ClassificaList.ElementAt(i);
                if (i == 0 || riga.Punti != ClassificaList.ElementAt(i - 1).Punti)
                {
                    posizione = numero;
                    riga.Posizione = posizione.ToString();
                }
                else
                {
                    riga.Posizione = posizione.ToString();
                }
            }
        }

        /// <summary>
        /// Parses the cached season matches into PartiteList, keeping matches where the filter team
        /// plays home or away, or all of them when no filter is set. Date and time use the current
        /// culture's short formats. When the date falls in daylight saving time by local rules, the
        /// shown time is moved by Global.OreSolariAggiunte hours. The casts to DateTime and int
        /// throw on a missing or malformed element.
        /// </summary>
        public void MostraPartite()
        {
            XNamespace nspace = "http://xmlsoccer.com/LeagueStanding";
            var namespaceclassifica = nspace + "LeagueStanding";

            System.IO.TextReader stringReader = new StringReader(_seasonMatch);
            xmlDocPartite = XDocument.Load(stringReader);
            var partite = xmlDocPartite.Descendants("Match").Where(a => a.Element("HomeTeam").Value == SquadraDaFiltrare || a.Element("AwayTeam").Value == SquadraDaFiltrare || SquadraDaFiltrare == null || SquadraDaFiltrare == "").Select(a => new MatchEnt
            {
                Id = a.Element("Id").Value,
                FixtureId = a.Element("FixtureMatch_Id").Value,
                Data = ((DateTime)a.Element("Date")).ToString("d"),
                Ora = (!((DateTime)a.Element("Date")).IsDaylightSavingTime()) ? ((DateTime)a.Element("Date")).ToString("t") : ((DateTime)a.Element("Date")).AddHours(Global.OreSolariAggiunte).ToString("t"),
                Incontro = a.Element("HomeTeam").Value + " - " + a.Element("AwayTeam").Value,
                SquadraHome = a.Element("HomeTeam").Value,
                SquadraAway = a.Element("AwayTeam").Value,
                SquadraHomeId = a.Element("HomeTeam_Id").Value,
                SquadraAwayId = a.Element("AwayTeam_Id").Value,
                Risultato = a.Element("HomeGoals").Value + ":" + a.Element("AwayGoals").Value,
                GoalHome = (int)a.Element("HomeGoals"),
                GoalAway = (int)a.Element("AwayGoals"),
                HomeStemma = Global.SquadreList.Where(squadra => squadra.Value.XmlSoccerTeamID == a.Element("HomeTeam_Id").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault(),
                AwayStemma = Global.SquadreList.Where(squadra => squadra.Value.XmlSoccerTeamID == a.Element("AwayTeam_Id").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault()
            });
            PartiteList = partite.ToList();
        }

        /// <summary>
        /// Releases crest references on the old scorer list first, then parses the Topscorer
        /// elements. It keeps those of the filter team, matched by case-insensitive name, or all of
        /// them without a filter. Only the first 50 in feed order are kept. Numeric fields use int
        /// casts that throw on a missing element.
        /// </summary>
        public void MostraMarcatori()
        {
            if (_topScoresList != null)
            {
                foreach (var item in _topScoresList)
                {
                    item.Stemma = null;
                }
                RaisePropertyChanged("TopScoresList");
            }
            XNamespace nspace = "http://xmlsoccer.com/LeagueStanding";
            var namespaceclassifica = nspace + "LeagueStanding";

            System.IO.TextReader stringReader = new StringReader(_topScores);
            xmlDocClassifica = XDocument.Load(stringReader);
            var topscores = xmlDocClassifica.Descendants("Topscorer").Where(a => a.Element("TeamName").Value.ToLower() == SquadraDaFiltrare.ToLower() || SquadraDaFiltrare == null || SquadraDaFiltrare == "").Select(a => new TopScoresEnt
            {
                Rank = (int)a.Element("Rank"),
                Name = a.Element("Name").Value,
                TeamName = a.Element("TeamName").Value,
                Nationality = a.Element("Nationality").Value,
                TeamId = (int)a.Element("Team_Id"),
                Goals = (int)a.Element("Goals"),
                FirstGoal = (int)a.Element("FirstScorer"),
                PenaltiesOk = (int)a.Element("Penalties"),
                PenaltiesKo = (int)a.Element("MissedPenalties"),
                Stemma = Global.SquadreList.Where(squadra => squadra.Value.XmlSoccerTeamID == a.Element("Team_Id").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault()
            });

            TopScoresList = topscores.ToList().Take(50).ToList();
        }

        /// <summary>
        /// Rebuilds the upcoming-matches list from every cached feed. A feed is used only when a
        /// listed, enabled and checked series has the key that forms its "nextmatch_" name. Matches
        /// are read in date order; those whose Time mentions finished, cancelled, postponed or
        /// abandoned are dropped, and only matches dated today or later by local date are kept. A
        /// feed that throws while being read is skipped, and the others still load.
        /// </summary>
        public void MostraProssimePartite()
        {
            // Reset here so that GetOdds collects IDs only from this drawing.
            matchIdList = new List<int>();
            if (_nextMatchesList != null)
            {
                foreach (var item in _nextMatchesList)
                {
                    item.HomeStemma = null;
                    item.HomeTeam = null;
                }
                RaisePropertyChanged("NextMatchesList");
            }
            // NextMatchesList and _nextMatchesList are the same list, which the loop below fills
            // through AddRange.
            NextMatchesList = new List<NextMatchEnt>();
            foreach (var dato in _nextMatches)
            {
                var serieCheck = _serieList.Where(serie => "nextmatch_" + serie.Key == dato.Key && serie.Abilitato == true);
                if (serieCheck.FirstOrDefault() == null
                   || serieCheck.FirstOrDefault().Checked == false)
                    continue;

                System.IO.TextReader stringReader = new StringReader(dato.Value);
                if (stringReader != null)
                {
                    xmlNextMatches = XDocument.Load(stringReader);
                    try
                    {
                        // The Time test runs on the element's full XML text, lowercased, so the
                        // keywords are found anywhere inside it; a missing Time keeps the match.
                        // Missing optional elements become 0 or "". The crest lookups read
                        // HomeTeam_Id and AwayTeam_Id directly, so a match lacking them throws and
                        // the whole feed is skipped through the catch below.
                        var matches = xmlNextMatches.Descendants("Match").OrderBy(a => ((DateTime)a.Element("Date"))).Where(a => a != null && a.Element("League") != null
                            && (a.Element("Time") == null || a.Element("Time").ToString().ToLower().IndexOf("finished") == -1 && a.Element("Time").ToString().ToLower().IndexOf("cancelled") == -1 && a.Element("Time").ToString().ToLower().IndexOf("postponed") == -1 && a.Element("Time").ToString().ToLower().IndexOf("abandoned") == -1)).Select(a => new NextMatchEnt
                        {
                            Data = (DateTime)a.Element("Date"),
                            MatchId = a.Element("Id") == null ? 0 : (int)a.Element("Id"),
                            Ora = (!((DateTime)a.Element("Date")).IsDaylightSavingTime()) ? ((DateTime)a.Element("Date")) : ((DateTime)a.Element("Date")).AddHours(Global.OreSolariAggiunte),
                            Time = a.Element("Time") == null ? "" : a.Element("Time").Value,
                            HomeGoals = a.Element("HomeGoals") == null ? 0 : (int)a.Element("HomeGoals"),
                            AwayGoals = a.Element("AwayGoals") == null ? 0 : (int)a.Element("AwayGoals"),
                            League = a.Element("League") == null ? "" : a.Element("League").Value,
                            Round = a.Element("Round") == null ? "" : a.Element("Round").Value,
                            HomeTeam = a.Element("HomeTeam") == null ? "" : a.Element("HomeTeam").Value,
                            AwayTeam = a.Element("AwayTeam") == null ? "" : a.Element("AwayTeam").Value,
                            HomeTeamId = a.Element("HomeTeam_Id") == null ? "" : a.Element("HomeTeam_Id").Value,
                            AwayTeamId = a.Element("AwayTeam_Id") == null ? "" : a.Element("AwayTeam_Id").Value,
                            Location = a.Element("Location") == null ? "" : a.Element("Location").Value,
                            HomeStemma = Global.SquadreList.Where(squadra => squadra.Value.XmlSoccerTeamID == a.Element("HomeTeam_Id").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault(),
                            AwayStemma = Global.SquadreList.Where(squadra => squadra.Value.XmlSoccerTeamID == a.Element("AwayTeam_Id").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault(),
                            Intestazione = false
                        });
                        _nextMatchesList.AddRange(matches.ToList().Where(m => m.Data.Date.CompareTo(DateTime.Now.Date) >= 0).ToList());

                    }
                    catch (Exception)
                    {

                    }
                }
            }

            // The team filter is a case-insensitive substring match on either side, looser than
            // the exact match used for standings. The result is re-sorted by date across feeds, so
            // matches from different leagues interleave. The stable sort keeps feed order for
            // equal dates.
            _nextMatchesList = _nextMatchesList.Where(m => (m.HomeTeam.ToLower()).IndexOf(SquadraDaFiltrare.ToLower()) > -1 || (m.AwayTeam.ToLower()).IndexOf(SquadraDaFiltrare.ToLower()) > -1 || SquadraDaFiltrare == null || SquadraDaFiltrare == "").OrderBy(m => m.Data).ToList();
            // World Cup series show only matches of one fixed league name, compared in lower case.
            if (ClassificaSerie.Key == "worldcup")
            {
                _nextMatchesList = _nextMatchesList.Where(m => m.League.ToLower() == "world cup 2018").ToList();
            }

            // Inserts a header row before the first match of each run of the same day and league.
            // Today and tomorrow get localized labels; other days get the weekday and date. After
            // an insert, i is bumped so the match that moved down is not visited twice. Example:
            // [A today L1, B today L1, C tomorrow L1] becomes [header, A, B, header, C]. The loop
            // bound reads Count on each pass, so it grows with the inserts.
            DateTime giornoPartita = DateTime.MinValue;
            string leaguePartita = "";

            for (int i = 1; i <= NextMatchesList.Count ; i++)
            {
                var riga = NextMatchesList.ElementAt(i-1);
                // Started matches show the score; matches whose Time is empty or "not started"
                // show the kickoff time in the short time format.
                if(riga.Time != "" && riga.Time.ToLower() != "not started")
                {
                    riga.DettaglioMatch =  " " + riga.HomeGoals.ToString() + "  -  " + riga.AwayGoals.ToString() + " ";
                }
                else
                {
                    riga.DettaglioMatch = riga.Ora.ToString("t");
                }

                // giornoPartita and leaguePartita hold the day and league of the last header; a
                // change in either starts a new group.
                if (riga.Data.Date.CompareTo(DateTime.Now.Date) == 0 && 
                   (giornoPartita.Date.CompareTo(DateTime.Now.Date) != 0 || leaguePartita != riga.League))
                {
                    // An empty Round leaves the second header line blank.
                    var nuovoItem = new NextMatchEnt { RigaIntestazione1 = AppResources.oggi + " - " + riga.League, RigaIntestazione2 = (riga.Round == "" ? "": AppResources.giornata2 + " " + riga.Round), Intestazione = true };
                    NextMatchesList.Insert(i - 1, nuovoItem);
                    giornoPartita = DateTime.Now.Date;
                    leaguePartita = riga.League;
                    i++;
                }
                else if (riga.Data.Date.CompareTo(DateTime.Now.Date.AddDays(1)) == 0 &&
                        (giornoPartita.Date.CompareTo(DateTime.Now.Date.AddDays(1)) != 0 || leaguePartita != riga.League))
                {
                    var nuovoItem = new NextMatchEnt { RigaIntestazione1 = AppResources.domani + " - " + riga.League, RigaIntestazione2 = (riga.Round == "" ? "": AppResources.giornata2 + " " + riga.Round), Intestazione = true };
                    NextMatchesList.Insert(i - 1, nuovoItem);
                    giornoPartita = DateTime.Now.Date.AddDays(1);
                    leaguePartita = riga.League;
                    i++;
                }
                else if (giornoPartita.Date.CompareTo(riga.Data.Date) != 0 ||
                    leaguePartita != riga.League)
                {
                    var nuovoItem = new NextMatchEnt { RigaIntestazione1 = riga.Data.ToString("dddd") + " " + riga.Data.ToString("d") + " - " + riga.League, RigaIntestazione2 = (riga.Round == "" ? "" : AppResources.giornata2 + " " + riga.Round), Intestazione = true };
                    NextMatchesList.Insert(i - 1, nuovoItem);
                    giornoPartita = riga.Data;
                    leaguePartita = riga.League;
                    i++;
                }
            }

            RaisePropertyChanged("NextMatchesList");

            // Headers exist only when matches do, so an empty list means nothing is left to show
            // after filtering.
            NoMatchesIsVisible = _nextMatchesList == null || _nextMatchesList.Count == 0;
            // Checks the saved choices, not the feeds: true when no listed series is checked.
            NessunaSerieIsVisible = _serieList == null || _serieList.Where(s => s.Checked).Count() == 0;
        }

        /// <summary>
        /// Parses the current round's XML into GiornataList. Matches involving App.SquadraApp get
        /// Ordine 0 and sort first, then all sort by date. Both Id and FixtureId come from the Id
        /// element. Video holds entries split on ';', each read as base '*' url: "a*b;c" yields {a,
        /// b} and {"", ""}. A round result must exist first, since a null giornataInfoEnt throws at
        /// its Data.
        /// </summary>
        public void MostraGiornata()
        {
            RaisePropertyChanged("NumeroGiornata");

            XNamespace nspace = "http://xmlsoccer.com";
            var namespaceclassifica = nspace + "Match";

            System.IO.TextReader stringReader = new StringReader(giornataInfoEnt.Data);
            xmlGiornata = XDocument.Load(stringReader);
            _giornataList = xmlGiornata.Descendants("Match").OrderBy(a => (DateTime)a.Element("Date")).Select(a => new CalendarioEnt
            {
                Id = a.Element("Id") == null || a.Element("Id").Value == "" ? "" : a.Element("Id").Value,
                FixtureId = a.Element("Id") == null || a.Element("Id").Value == "" ? "" : a.Element("Id").Value,
                Time = a.Element("Time") == null || a.Element("Time").Value == "" ? "" : a.Element("Time").Value,
                SquadraHome = a.Element("HomeTeam").Value,
                SquadraAway = a.Element("AwayTeam").Value,
                Ordine = (a.Element("HomeTeam").Value.ToLower() == App.SquadraApp.ToLower() || a.Element("AwayTeam").Value.ToLower() == App.SquadraApp.ToLower()) ? 0 : 1,
                Risultato = a.Element("HomeGoals") == null || a.Element("AwayGoals").Value == null ? "" : a.Element("HomeGoals").Value + ":" + a.Element("AwayGoals").Value,
                AndataRitorno = "A",
                DataCompleta = (DateTime)a.Element("Date"),
                Data = ((DateTime)a.Element("Date")).ToString("ddd") + " " + ((DateTime)a.Element("Date")).ToString("d"),
                Giornata = a.Element("Round").Value,
                Ora = ((DateTime)a.Element("Date")).ToString("t"),
                Torneo = a.Element("League").Value,
                Videos = a.Element("Video") != null && a.Element("Video").Value != "" ? a.Element("Video").Value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(g => { return new Video { Base = g.IndexOf("*") > -1 ? g.Substring(0, g.IndexOf("*")) : "", Url = g.IndexOf("*") > -1 ? g.Substring(g.IndexOf("*") + 1) : "" }; }).ToList() : new List<Video>(),
                HomeStemma = Global.SquadreList.Where(squadra => squadra.Value.XmlSoccerTeamID == a.Element("HomeTeam_Id").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault(),
                AwayStemma = Global.SquadreList.Where(squadra => squadra.Value.XmlSoccerTeamID == a.Element("AwayTeam_Id").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault()
            }).OrderBy(o => o.Ordine).ThenBy(o => o.DataCompleta).ToList();

            // The round number comes from the first match after sorting, which syncs the index
            // with the round actually returned after a "00" or latest-round request. An empty
            // round or a non-numeric Round throws here; when reached through
            // VisualizzaDatiGiornata, its catch clears cloudBusy.
            _numeroGiornataIndex = int.Parse(_giornataList.ElementAt(0).Giornata);
            _numeroGiornataVisualizzataIndex = _numeroGiornataIndex;

            RaisePropertyChanged("NumeroGiornata");
            RaisePropertyChanged("GiornataList");
        }

        #region Giornata Precedente
        public RelayCommand<string> GiornataPrecedenteCommand { get; private set; }
        /// <summary>
        /// Enabled only from round 2 on and while no round request runs.
        /// </summary>
        bool CanGiornataPrecedente(string arg)
        {
            return !cloudBusy && _numeroGiornataIndex > 1;
        }
        /// <summary>
        /// Clearing giornataInfoEnt lifts the last-round block on the forward commands. BusyRunning
        /// is reset here because VisualizzaDatiGiornata sets it and leaves it on.
        /// </summary>
        public async void GiornataPrecedente(string arg)
        {
            _numeroGiornataIndex--;
            giornataInfoEnt = null;
            await VisualizzaDatiGiornata();
            BusyRunning = false;
        }
        #endregion

        #region GiornataSuccessiva
        public RelayCommand<string> GiornataSuccessivaCommand { get; private set; }
        /// <summary>
        /// Disabled while a request runs, or once the shown round is flagged as the last.
        /// </summary>
        bool CanGiornataSuccessiva(string arg)
        {
            if (cloudBusy)
            {
                return false;
            }
            if (giornataInfoEnt != null && giornataInfoEnt.UltimaGiornata)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// The only upper bound is the UltimaGiornata flag checked by the command.
        /// </summary>
        public async void GiornataSuccessiva(string arg)
        {
            _numeroGiornataIndex++;
            await VisualizzaDatiGiornata();
            BusyRunning = false;
        }
        #endregion

        #region GiornataIniziale
        public RelayCommand<string> GiornataInizialeCommand { get; private set; }
        bool CanGiornataIniziale(string arg)
        {
            return !cloudBusy;
        }
        /// <summary>
        /// Returns at once when round 1 is already selected; otherwise jumps to it.
        /// </summary>
        public async void GiornataIniziale(string arg)
        {
            if (_numeroGiornataIndex == 1)
            {
                return;
            }
            _numeroGiornataIndex = 1;
            await VisualizzaDatiGiornata();
            BusyRunning = false;
        }
        #endregion

        #region GiornataFinale
        public RelayCommand<string> GiornataFinaleCommand { get; private set; }
        /// <summary>
        /// Shares GiornataSuccessiva's guard, so neither forward command is offered while the last
        /// round is shown.
        /// </summary>
        bool CanGiornataFinale(string arg)
        {
            if (cloudBusy)
            {
                return false;
            }
            if (giornataInfoEnt != null && giornataInfoEnt.UltimaGiornata)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Asks for the latest round directly; its number is learned from the reply in
        /// MostraGiornata.
        /// </summary>
        public async void GiornataFinale(string arg)
        {
            await VisualizzaDatiUltimaGiornata();
            BusyRunning = false;
        }
        #endregion

        /// <summary>
        /// Two-digit round text sent to the service: 7 gives "07", 12 gives "12", and the initial 0
        /// gives "00".
        /// </summary>
        public string NumeroGiornata
        {
            get
            {
                return _numeroGiornataIndex.ToString("00");
            }
        }

        #region Giornata Serie Precedente

        /// <summary>
        /// Position in GiornataSerieList; Inizializza sets it, and the series commands move it
        /// between 0 and Count - 1.
        /// </summary>
        int _giornataSerieIndex = 0;

        List<SerieAbilitate> giornataSerieList;
        /// <summary>
        /// Filled once per instance from the global series of the selected country or of "all" that
        /// use rounds; later changes to Global.SerieSelezionata do not rebuild it. Each read
        /// returns a new copy sorted by Ordine, and indexes refer to that order.
        /// </summary>
        public List<SerieAbilitate> GiornataSerieList
        {
            get
            {
                if (giornataSerieList == null)
                {
                    giornataSerieList = new List<SerieAbilitate>();
                    foreach (SerieAbilitate serie in Global.SerieList.Values)
                    {
                        if (serie.Paese.ToLower() == "all" || serie.Paese.ToLower() == Global.SerieSelezionata.Paese.ToLower())
                        {
                            if (serie.UtilizzaGiornate)
                            {
                                giornataSerieList.Add(serie);
                            }
                        }
                    }
                }

                return giornataSerieList.OrderBy(s => s.Ordine).ToList();
            }

        }

        public RelayCommand<string> GiornataSeriePrecedenteCommand { get; private set; }
        bool CanGiornataSeriePrecedente(string arg)
        {
            // Enabled only above the first series and while no round request runs.
            return !cloudBusy && (_giornataSerieIndex > 0);
        }
        /// <summary>
        /// The round number is reset to 0, so the next request sends "00" for the new series.
        /// </summary>
        public async void GiornataSeriePrecedente(string arg)
        {
            _giornataSerieIndex--;
            _numeroGiornataIndex = 0;
            RaisePropertyChanged("GiornataSerie");
            await VisualizzaDatiGiornata();
            BusyRunning = false;
        }

        #endregion

        #region Giornata Serie Successiva
        public RelayCommand<string> GiornataSerieSuccessivaCommand { get; private set; }
        bool CanGiornataSerieSuccessiva(string arg)
        {
            // Count is taken from a freshly sorted copy on every check.
            return !cloudBusy && (_giornataSerieIndex < GiornataSerieList.Count() - 1 );
        }
        public async void GiornataSerieSuccessiva(string arg)
        {
            _giornataSerieIndex++;
            _numeroGiornataIndex = 0;
            RaisePropertyChanged("GiornataSerie");
            await VisualizzaDatiGiornata();
            BusyRunning = false;
        }
        #endregion

        /// <summary>
        /// Throws when the index is past the end, for example a starting index of 4 with fewer than
        /// five series.
        /// </summary>
        public SerieAbilitate GiornataSerie
        {
            get
            {
                return GiornataSerieList.ElementAt(_giornataSerieIndex);
            }
        }

        #endregion

        #region Classifica Serie Precedente

        /// <summary>
        /// Position in ClassificaSerieList, moved by the standings series commands.
        /// </summary>
        int _classificaSerieIndex = 0;

        List<SerieAbilitate> classificaSerieList;
        /// <summary>
        /// Built with the same filter and ordering as GiornataSerieList, so both lists hold the
        /// same series in the same order.
        /// </summary>
        public List<SerieAbilitate> ClassificaSerieList
        {
            get
            {
                if (classificaSerieList == null)
                {
                    classificaSerieList = new List<SerieAbilitate>();
                    foreach (SerieAbilitate serie in Global.SerieList.Values)
                    {
                        if (serie.Paese.ToLower() == "all" || serie.Paese.ToLower() == Global.SerieSelezionata.Paese.ToLower())
                        {
                            if (serie.UtilizzaGiornate)
                            {
                                classificaSerieList.Add(serie);
                            }
                        }
                    }
                }

                return classificaSerieList.OrderBy(s => s.Ordine).ToList();
            }

        }

        public RelayCommand<string> ClassificaSeriePrecedenteCommand { get; private set; }
        bool CanClassificaSeriePrecedente(string arg)
        {
            return !cloudBusy && (_classificaSerieIndex > 0);
        }
        /// <summary>
        /// Clears the current group and the cached standings, so the new series is downloaded and,
        /// for a cup, ElaboraClassifica rebuilds its groups.
        /// </summary>
        public async void ClassificaSeriePrecedente(string arg)
        {
            _currentGroup = null;
            _classifica = null;
            _classificaSerieIndex--;
            RaisePropertyChanged("ClassificaSerie");
            await VisualizzaDatiClassifica();
            RaisePropertyChanged("ClassificaSerie");
            BusyRunning = false;
        }
        

        #endregion

        #region Classifica Serie Successiva
        public RelayCommand<string> ClassificaSerieSuccessivaCommand { get; private set; }
        bool CanClassificaSerieSuccessiva(string arg)
        {
            return !cloudBusy && (_classificaSerieIndex < ClassificaSerieList.Count() - 1);
        }
        /// <summary>
        /// Mirror of ClassificaSeriePrecedente, one position forward.
        /// </summary>
        public async void ClassificaSerieSuccessiva(string arg)
        {
            _currentGroup = null;
            _classifica = null;
            _classificaSerieIndex++;
            RaisePropertyChanged("ClassificaSerie");
            await VisualizzaDatiClassifica();
            RaisePropertyChanged("ClassificaSerie");
            BusyRunning = false;
        }
        #endregion

        public SerieAbilitate ClassificaSerie
        {
            get
            {
                return ClassificaSerieList.ElementAt(_classificaSerieIndex);
            }
        }

        #region Top Scores Serie Precedente

        /// <summary>
        /// Position in TopScoresSerieList, moved by the scorer series commands.
        /// </summary>
        int _topScoresSerieIndex = 0;

        List<SerieAbilitate> topScoresSerieList;
        /// <summary>
        /// Same filter and order as the other two series lists, which keeps Inizializza's single
        /// starting index valid for all three.
        /// </summary>
        public List<SerieAbilitate> TopScoresSerieList
        {
            get
            {
                if (topScoresSerieList == null)
                {
                    topScoresSerieList = new List<SerieAbilitate>();
                    foreach (SerieAbilitate serie in Global.SerieList.Values)
                    {
                        if (serie.Paese.ToLower() == "all" || serie.Paese.ToLower() == Global.SerieSelezionata.Paese.ToLower())
                        {
                            if (serie.UtilizzaGiornate)
                            {
                                topScoresSerieList.Add(serie);
                            }
                        }
                    }
                }

                return topScoresSerieList.OrderBy(s => s.Ordine).ToList();
            }

        }

        public RelayCommand<string> TopScoresSeriePrecedenteCommand { get; private set; }
        bool CanTopScoresSeriePrecedente(string arg)
        {
            return !cloudBusy && (_topScoresSerieIndex > 0);
        }
        /// <summary>
        /// Clears cached scorers so VisualizzaDatiMarcatori downloads the new series.
        /// </summary>
        public async void TopScoresSeriePrecedente(string arg)
        {
            _topScores = null;
            _topScoresSerieIndex--;
            RaisePropertyChanged("TopScoresSerie");
            await VisualizzaDatiMarcatori();
            BusyRunning = false;
        }
        #endregion

        #region Top Scores Serie Successiva
        public RelayCommand<string> TopScoresSerieSuccessivaCommand { get; private set; }
        bool CanTopScoresSerieSuccessiva(string arg)
        {
            return !cloudBusy && (_topScoresSerieIndex < TopScoresSerieList.Count() - 1);
        }
        public async void TopScoresSerieSuccessiva(string arg)
        {
            _topScores = null;
            _topScoresSerieIndex++;
            RaisePropertyChanged("TopScoresSerie");
            await VisualizzaDatiMarcatori();
            BusyRunning = false;
        } 
        #endregion

        /// <summary>
        /// Throws like GiornataSerie when the index is out of range.
        /// </summary>
        public SerieAbilitate TopScoresSerie
        {
            get
            {
                return TopScoresSerieList.ElementAt(_topScoresSerieIndex);
            }
        }

        /// <summary>
        /// Copies the first odds entry of each drawn match with a nonzero MatchId onto that match;
        /// any odds value that is null leaves the match's field unchanged. The list is then
        /// reassigned as a copy, so the setter's notification reaches the view with a new instance.
        /// </summary>
        public void MostraOdds()
        {
            if (_nextMatchesList != null && _nextMatchesList.Count > 0)
            {
                foreach (var next in _nextMatchesList.Where(m => m.MatchId != 0))
                {
                    if (_odds.ContainsKey(next.MatchId))
                    {
                        var odd = _odds[next.MatchId].FirstOrDefault();
                        next.Bookmaker = odd.Bookmaker;
                        next.Type = odd.Type;
                        if (odd.HomeOdds != null)
                        {
                            next.HomeOdds = odd.HomeOdds.Value.ToString();
                        }
                        if (odd.AwayOdds != null)
                        {
                            next.AwayOdds = odd.AwayOdds.Value.ToString();
                        }
                        if (odd.DrawOdds != null)
                        {
                            next.DrawOdds = odd.DrawOdds.Value.ToString();
                        }
                    }
                }
                NextMatchesList = NextMatchesList.ToList();
            }
        }

        /// <summary>
        /// Releases crest references on every parsed list and notifies each one, before
        /// VisualizzaDati rebuilds them.
        /// </summary>
        void PulisciImages()
        {
            if (_topScoresList != null)
            {
                foreach (var item in _topScoresList)
                {
                    item.Stemma = null;
                }
                RaisePropertyChanged("TopScoresList");
            }
            if (_classificaList != null)
            {
                foreach (var item in _classificaList)
                {
                    item.Stemma = null;
                }
                RaisePropertyChanged("ClassificaList");
            }
            if (_partiteList != null)
            {
                foreach (var item in _partiteList)
                {
                    item.HomeStemma = null;
                    item.AwayStemma = null;
                }
                RaisePropertyChanged("PartiteList");
            }
            if (_nextMatchesList != null)
            {
                foreach (var item in _nextMatchesList)
                {
                    item.HomeStemma = null;
                    item.AwayStemma = null;
                }
                RaisePropertyChanged("NextMatchesList");
            }
            if (_giornataList != null)
            {
                foreach (var item in _giornataList)
                {
                    item.HomeStemma = null;
                    item.AwayStemma = null;
                }
                RaisePropertyChanged("GiornataList");
            }
        }

        #region Liste Popolazi

        /// <summary>
        /// Parsed standings, one row per team; for cups, only the current group.
        /// </summary>
        List<ClassificaEnt> _classificaList;
        public List<ClassificaEnt> ClassificaList
        {
            get
            {
                return _classificaList;
            }
            set
            {
                _classificaList = value;
                RaisePropertyChanged("ClassificaList");
            }
        }

        /// <summary>
        /// Parsed season matches from MostraPartite.
        /// </summary>
        List<MatchEnt> _partiteList;
        public List<MatchEnt> PartiteList
        {
            get
            {
                return _partiteList;
            }
            set
            {
                _partiteList = value;
                RaisePropertyChanged("PartiteList");
            }
        }

        /// <summary>
        /// Parsed scorers, at most 50.
        /// </summary>
        List<TopScoresEnt> _topScoresList;
        public List<TopScoresEnt> TopScoresList
        {
            get
            {
                return _topScoresList;
            }
            set
            {
                _topScoresList = value;
                RaisePropertyChanged("TopScoresList");
            }
        }

        /// <summary>
        /// Upcoming matches with header rows mixed in; Intestazione tells them apart.
        /// </summary>
        List<NextMatchEnt> _nextMatchesList;
        public List<NextMatchEnt> NextMatchesList
        {
            get
            {
                return _nextMatchesList;
            }
            set
            {
                _nextMatchesList = value;
                RaisePropertyChanged("NextMatchesList");
            }
        }

        /// <summary>
        /// Matches of the shown round, with the app team's match first.
        /// </summary>
        List<CalendarioEnt> _giornataList;
        public List<CalendarioEnt> GiornataList
        {
            get
            {
                return _giornataList;
            }
            set
            {
                _giornataList = value;
                RaisePropertyChanged("GiornataList");
            }
        }
        #endregion

        #endregion

        #region Selezione Partita

        int _partitaIndex;
        public int PartitaIndex
        {
            get
            {
                return _partitaIndex;
            }
            set
            {
                _partitaIndex = value;
                RaisePropertyChanged("PartitaIndex");
            }
        }

        /// <summary>
        /// Set by the view without notification and handed to the detail page by DettaglioPartita;
        /// FixtureId below works the same way.
        /// </summary>
        string _partitaId;
        public string PartitaId
        {
            get
            {
                return _partitaId;
            }
            set
            {
                _partitaId = value;
            }
        }

        string _fixtureId;
        public string FixtureId
        {
            get
            {
                return _fixtureId;
            }
            set
            {
                _fixtureId = value;
            }
        }
        #endregion

        #region Visualizzazione on Screen

        /// <summary>
        /// Makes only the next-matches section visible and its button opaque, dimming the others to
        /// Global.OpacityValue. The series filter flag turns on when fewer series are checked than
        /// listed: 3 checked out of 5 gives true. _serieList must already be set, so
        /// InizializzaSerie has to run first. The usage entry records the section key.
        /// </summary>
        public void AbilitaProssimePartite()
        {
            ProssimePartiteIsVisible = true;
            ClassificaIsVisible = false;
            MarcatoriIsVisible = false;
            GiornataIsVisible = false;
            ProssimePartiteButtonOpacity = 1;
            ClassificaButtonOpacity = Global.OpacityValue;
            MarcatoriButtonOpacity = Global.OpacityValue;
            GiornataButtonOpacity = Global.OpacityValue;
            var serieSelezionabili = _serieList.Where(se => se.Checked).Count();
            filtroSerieVisibile = serieSelezionabili < _serieList.Count;
            RaisePropertyChanged("FiltroSerieVisibile");
            App.MainModel.AggiungiUtilizzoApp("stag", "next", "");
        }

        /// <summary>
        /// Same pattern for standings; AbilitaMarcatori and AbilitaGiornata follow it for their
        /// sections.
        /// </summary>
        public void AbilitaClassifica()
        {
            ProssimePartiteIsVisible = false;
            ClassificaIsVisible = true;
            MarcatoriIsVisible = false;
            GiornataIsVisible = false;
            ProssimePartiteButtonOpacity = Global.OpacityValue;
            ClassificaButtonOpacity = 1;
            MarcatoriButtonOpacity = Global.OpacityValue;
            GiornataButtonOpacity = Global.OpacityValue;
            App.MainModel.AggiungiUtilizzoApp("stag", "class", "");
        }

        public void AbilitaMarcatori()
        {
            ProssimePartiteIsVisible = false;
            ClassificaIsVisible = false;
            MarcatoriIsVisible = true;
            GiornataIsVisible = false;
            ProssimePartiteButtonOpacity = Global.OpacityValue;
            ClassificaButtonOpacity = Global.OpacityValue;
            MarcatoriButtonOpacity = 1;
            GiornataButtonOpacity = Global.OpacityValue;
            App.MainModel.AggiungiUtilizzoApp("stag", "marc", "");
        }

        public void AbilitaGiornata()
        {
            ProssimePartiteIsVisible = false;
            ClassificaIsVisible = false;
            MarcatoriIsVisible = false;
            GiornataIsVisible = true;
            ProssimePartiteButtonOpacity = Global.OpacityValue;
            ClassificaButtonOpacity = Global.OpacityValue;
            MarcatoriButtonOpacity = Global.OpacityValue;
            GiornataButtonOpacity = 1;
            App.MainModel.AggiungiUtilizzoApp("stag", "giorn", "");
        }

        double _prossimePartiteButtonOpacity;
        public double ProssimePartiteButtonOpacity
        {
            get
            {
                return _prossimePartiteButtonOpacity;
            }
            set
            {
                _prossimePartiteButtonOpacity = value;
                RaisePropertyChanged("ProssimePartiteButtonOpacity");
            }
        }

        double _classificaButtonOpacity;
        public double ClassificaButtonOpacity
        {
            get
            {
                return _classificaButtonOpacity;
            }
            set
            {
                _classificaButtonOpacity = value;
                RaisePropertyChanged("ClassificaButtonOpacity");
            }
        }

        double _marcatoriButtonOpacity;
        public double MarcatoriButtonOpacity
        {
            get
            {
                return _marcatoriButtonOpacity;
            }
            set
            {
                _marcatoriButtonOpacity = value;
                RaisePropertyChanged("MarcatoriButtonOpacity");
            }
        }

        double _giornataButtonOpacity;
        public double GiornataButtonOpacity
        {
            get
            {
                return _giornataButtonOpacity;
            }
            set
            {
                _giornataButtonOpacity = value;
                RaisePropertyChanged("GiornataButtonOpacity");
            }
        }

        bool _noMatchesIsVisible;
        public bool NoMatchesIsVisible
        {
            get
            {
                return _noMatchesIsVisible;
            }
            set
            {
                _noMatchesIsVisible = value;
                RaisePropertyChanged("NoMatchesIsVisible");
            }
        }

        bool _nessunaSerieIsVisible;
        public bool NessunaSerieIsVisible
        {
            get
            {
                return _nessunaSerieIsVisible;
            }
            set
            {
                _nessunaSerieIsVisible = value;
                RaisePropertyChanged("NessunaSerieIsVisible");
            }
        }



        /// <summary>
        /// Also makes SceltaSerieCommand re-query its can-execute; the standings and scorer
        /// visibility setters do the same.
        /// </summary>
        bool _prossimePartiteIsVisible;
        public bool ProssimePartiteIsVisible
        {
            get
            {
                return _prossimePartiteIsVisible;
            }
            set
            {
                _prossimePartiteIsVisible = value;
                RaisePropertyChanged("ProssimePartiteIsVisible");
                SceltaSerieCommand.RaiseCanExecuteChanged();
            }
        }

        bool _classificaIsVisible;
        public bool ClassificaIsVisible
        {
            get
            {
                return _classificaIsVisible;
            }
            set
            {
                _classificaIsVisible = value;
                RaisePropertyChanged("ClassificaIsVisible");
                SceltaSerieCommand.RaiseCanExecuteChanged();
            }
        }

        bool _marcatoriIsVisible;
        public bool MarcatoriIsVisible
        {
            get
            {
                return _marcatoriIsVisible;
            }
            set
            {
                _marcatoriIsVisible = value;
                RaisePropertyChanged("MarcatoriIsVisible");
                SceltaSerieCommand.RaiseCanExecuteChanged();
            }
        }
        bool _giornataIsVisible;
        public bool GiornataIsVisible
        {
            get
            {
                return _giornataIsVisible;
            }
            set
            {
                _giornataIsVisible = value;
                RaisePropertyChanged("GiornataIsVisible");
            }
        }

        #region Dettaglio Partita

        public RelayCommand DettaglioPartitaCommand { get; private set; }
        bool CanDettaglioPartita()
        {
            return true;
        }
        /// <summary>
        /// Hands the cached season XML and the selected match and fixture IDs to the shared detail
        /// model, resets its pivot to the first page, and pushes a new detail page onto the view's
        /// navigation stack. View must be a Xamarin.Forms Page for the cast to succeed.
        /// </summary>
        async void DettaglioPartita()
        {
            _saving = false;
            BusyRunning = true;
            ProblemaRicezioneDati(false);

            App.DettaglioPartitaModel.SeasonMatch = _seasonMatch;
            App.DettaglioPartitaModel.PartitaId = _partitaId;
            App.DettaglioPartitaModel.FixtureId = _fixtureId;
            App.DettaglioPartitaModel.DettaglioPivotIndex = 0;
            _dettaglioPartitaPage = new DettaglioPartitaPage();
            await ((Page)View).Navigation.PushAsync(_dettaglioPartitaPage);
            BusyRunning = false;
        }

        DettaglioPartitaPage _dettaglioPartitaPage;

        #endregion

        List<DetailMatchEnt> _dettaglioPartiteList;
        public List<DetailMatchEnt> DettaglioPartiteList
        {
            get
            {
                return _dettaglioPartiteList;
            }
            set
            {
                _dettaglioPartiteList = value;
                RaisePropertyChanged("DettaglioPartiteList");
            }
        }

        #endregion

        #region Visualizzazione Dettaglio

        #region Mostra Dettaglio TeamProfile

        SquadraEnt _squadraDaVisualizzare;
        /// <summary>
        /// The getter reads Global.SquadraSelezionata; assigning any value only raises the change
        /// notification, so bindings read it again.
        /// </summary>
        public SquadraEnt SquadraDaVisualizzare
        {
            get
            {
                return Global.SquadraSelezionata;
            }
            set
            {
                RaisePropertyChanged("SquadraDaVisualizzare");
            }
        }

        #endregion

        #endregion

        #region Gestione Gruppi

        /// <summary>
        /// Group buttons appear only for cup series.
        /// </summary>
        public bool GruppiListIsVisible
        {
            get { return !(ClassificaSerie.Campionato); }
        }

        public GruppoEnt CurrentGroup
        {
            get
            {
                return _currentGroup;
            }
            set
            {
                _currentGroup = value;
            }
        }

        public RelayCommand<GruppoEnt> CambiaGruppoCommand { get; private set; }
        bool CanCambiaGruppo(GruppoEnt arg)
        {
            return true;
        }
        /// <summary>
        /// Shows the chosen group at full opacity and the others at 0.9, matching IDs
        /// case-insensitively. It then re-parses the cached standings for that group without a new
        /// download. Groups start at 0.85 from CaricaGruppiList.
        /// </summary>
        public async void CambiaGruppo(GruppoEnt gruppo)
        {
            _currentGroup = gruppo;
            foreach (var g in _gruppiList)
            {
                if (g.Id.ToLower() != gruppo.Id.ToLower())
                {
                    g.Opacity = 0.9;
                }
                else
                {
                    g.Opacity = 1;
                }
            }
            ElaboraClassifica();
        }

        /// <summary>
        /// Groups the cup standing rows by Group_Id and names each group after its first row's
        /// Group value; groups keep the order in which they first appear. Every row needs a
        /// Group_Id element, or the grouping throws.
        /// </summary>
        public void CaricaGruppiList()
        {
            XNamespace nspace = "http://xmlsoccer.com/TeamCupStanding";
            var namespaceClassifica = nspace + "TeamCupStanding";

            System.IO.TextReader stringReader = new StringReader(_classifica);
            xmlDocClassifica = XDocument.Load(stringReader);
            var gruppi  = xmlDocClassifica.Descendants(namespaceClassifica).GroupBy(a => a.Element(nspace + "Group_Id").Value).Select(g => new { Id = g.Key, Nome = g.Select(x => x.Element(nspace + "Group").Value).FirstOrDefault() }).ToList();
            GruppiList = new ObservableCollection<GruppoEnt>(gruppi.Select(g => new GruppoEnt
            {
                Id = g.Id,
                Nome = g.Nome,
                IsEnabled = true,
                Opacity = 0.85
            }));
        }


        public ObservableCollection<GruppoEnt> _gruppiList;
        public ObservableCollection<GruppoEnt> GruppiList
        {
            get
            {
                return _gruppiList;
            }
            set
            {
                _gruppiList = value;
                RaisePropertyChanged("GruppiList");
            }
        }

        void VisualizzaGruppo(GruppoEnt gruppo)
        {
        }

        #endregion

        #region Dati Parse

        #region Classifica
        /// <summary>
        /// Downloads the standings of the current ClassificaSerie into the cache, replacing
        /// whatever was there.
        /// </summary>
        public async Task GetLeaderBoard()
        {
            var serie = ClassificaSerie.Key;

            _classifica = await ParseServiceClassifica.GetLeaderBoard(serie, false);
        }
        #endregion

        #region Top Scorers

        /// <summary>
        /// Same as GetLeaderBoard, for the scorers of the current TopScoresSerie.
        /// </summary>
        public async Task GetTopScorers()
        {
            var serie = TopScoresSerie.Key;

            _topScores = await ParseServiceTopScores.GetTopScorers(serie, false);
        }
        #endregion

        #region Next Matches

        /// <summary>
        /// Non-Completa seasons ask by the next-matches key with no country; Completa asks by the
        /// selected country with no key. The first call passes true. When it returns null, or
        /// forzaLettura is set, the request is repeated with false while download progress is
        /// shown, and the result is drawn.
        /// </summary>
        public async Task GetNextMatches()
        {
            if (_tipoStagione != TipoStagioneEnum.Completa)
            {
                _nextMatches = await ParseServiceNextMatches.GetNextMatches("", serieHtml, true);
            }
            else
            {
                _nextMatches = await ParseServiceNextMatches.GetNextMatches(Global.SerieSelezionata.Paese, "", true);
            }
            if (_nextMatches == null || forzaLettura)
            {
                DownloadProgress = 0;
                DownloadProgressVisible = true;
                ParseServiceTopScores.DownloadProgress += ParseServiceStagione_DownloadProgress;
                if (_tipoStagione != TipoStagioneEnum.Completa)
                {
                    _nextMatches = await ParseServiceNextMatches.GetNextMatches( "", serieHtml, false);
                }
                else
                {
                    _nextMatches = await ParseServiceNextMatches.GetNextMatches(Global.SerieSelezionata.Paese, "", false);
                }
                ParseServiceTopScores.DownloadProgress -= ParseServiceStagione_DownloadProgress;
                DownloadProgressVisible = false;
                MostraProssimePartite();
                if (_nextMatches == null)
                {
                    ProblemaRicezioneDati(true);
                }
            }
            else
            {
                // A cached result is drawn at once, then a background task repeats the request
                // with false. All values are concatenated, before and after, in dictionary order,
                // and the list is redrawn only when the text differs. The task is not awaited, so
                // VisualizzaDati carries on meanwhile.
                MostraProssimePartite();
                var tmp = Task.Run(async () =>
                {
                    var nxtMatchXmlAll = "";
                    foreach (var dato in _nextMatches.Values)
                    {
                        nxtMatchXmlAll = nxtMatchXmlAll + dato;
                    }
                    DownloadProgress = 0;
                    DownloadProgressVisible = true;
                    ParseServiceTopScores.DownloadProgress += ParseServiceStagione_DownloadProgress;
                    Dictionary<string, string> ritorno ;
                    if (_tipoStagione != TipoStagioneEnum.Completa)
                    {
                        ritorno = await ParseServiceNextMatches.GetNextMatches("", serieHtml, false);
                    }
                    else
                    {
                        ritorno = await ParseServiceNextMatches.GetNextMatches(Global.SerieSelezionata.Paese, "", false);

                    }
                    ParseServiceTopScores.DownloadProgress -= ParseServiceStagione_DownloadProgress;
                    DownloadProgressVisible = false;
                    if (ritorno != null)
                    {
                        var nextMatchesAllPressoTask = "";
                            foreach (var dato in ritorno.Values)
                        {
                            nextMatchesAllPressoTask = nextMatchesAllPressoTask + dato;
                        }
                        if (nxtMatchXmlAll != nextMatchesAllPressoTask)
                        {
                            _nextMatches = ritorno;
                            MostraProssimePartite();
                        }
                    }
                });
            }
        }

        #endregion

        #region Calendario

        /// <summary>
        /// Holds cloudBusy for the whole download, requesting the current series and zero-padded
        /// round with false while download progress is shown. The result is drawn before it is
        /// checked, so a null result throws in MostraGiornata, and VisualizzaDatiGiornata's catch
        /// clears cloudBusy.
        /// </summary>
        public async Task GetGiornata()
        {
            cloudBusy = true;
            string serie = GiornataSerie.Key;
            string giornata = NumeroGiornata;

            DownloadProgressVisible = true;
            ParseServiceGiornata.DownloadProgress += ParseServiceStagione_DownloadProgress;
            giornataInfoEnt = await ParseServiceGiornata.GetGiornata( serie, giornata, false);
            ParseServiceGiornata.DownloadProgress -= ParseServiceStagione_DownloadProgress;
            DownloadProgressVisible = false;
            MostraGiornata();
            if (giornataInfoEnt == null || GiornataInfoEnt.Data == "" )
            {
                ProblemaRicezioneDati(true);
            }
            cloudBusy = false;
        }

        /// <summary>
        /// Tries the call with true first. A null or empty result, or forzaLettura, leads to a
        /// second call with false while download progress is shown. Otherwise the first result is
        /// drawn and a background task repeats the call with false. cloudBusy stays set until that
        /// background call returns, keeping navigation disabled during the refresh.
        /// </summary>
        public async Task GetUltimaGiornata()
        {
            cloudBusy = true;
            string serie = GiornataSerie.Key;
            string giornata = NumeroGiornata;

            giornataInfoEnt = await ParseServiceGiornata.GetUltimaGiornata(serie, true);
            if (giornataInfoEnt == null || GiornataInfoEnt.Data == "" || forzaLettura)
            {
                DownloadProgressVisible = true;
                ParseServiceGiornata.DownloadProgress += ParseServiceStagione_DownloadProgress;
                giornataInfoEnt = await ParseServiceGiornata.GetUltimaGiornata(serie, false);
                ParseServiceGiornata.DownloadProgress -= ParseServiceStagione_DownloadProgress;
                DownloadProgressVisible = false;
                MostraGiornata();
                cloudBusy = false;
                if (giornataInfoEnt==null || GiornataInfoEnt.Data== "" )
                {
                    ProblemaRicezioneDati(true);
                }
            }
            else
            {
                MostraGiornata();
                var giornataMostrata = giornataInfoEnt;
                var tmp = Task.Run(async () =>
                {
                    var giornataListPressoTask = await ParseServiceGiornata.GetUltimaGiornata(serie, false);
                    cloudBusy = false;
                    // The background result replaces the cached round only when it has data that
                    // differs, and only if the shown round has not been replaced meanwhile; it is
                    // then redrawn.
                    if (giornataInfoEnt == giornataMostrata && giornataListPressoTask != null && giornataListPressoTask.Data != "" && giornataInfoEnt.Data != giornataListPressoTask.Data)
                    {
                        giornataInfoEnt = giornataListPressoTask;
                        MostraGiornata();
                    }
                });
            }
        }

        #endregion

        #region Odds

        /// <summary>
        /// Collects at most 30 nonzero match IDs from the drawn list; the limit counts any IDs
        /// already in matchIdList, so 45 drawn matches send 30. The call with true comes first, and
        /// a null answer leads to a call with false while download progress is shown, after which
        /// the odds are drawn. A non-null first answer is stored but not drawn; a background call
        /// with false replaces it when non-null and draws it then.
        /// </summary>
        public async Task GetOdds()
        {
            if (_nextMatchesList != null)
                foreach (var next in _nextMatchesList.Where(m => m.MatchId != 0))
                {
                    if (matchIdList.Count() >= 30)
                    {
                        break;
                    }
                    matchIdList.Add(next.MatchId);
                }
            _odds = await ParseServiceOdds.GetListOdds(matchIdList, true);
            if (_odds == null)
            {
                DownloadProgressVisible = true;
                FaseProgress = 4;
                ParseServiceTopScores.DownloadProgress += ParseServiceStagione_DownloadProgress;
                _odds = await ParseServiceNextMatches.GetListOdds(matchIdList, false);
                ParseServiceTopScores.DownloadProgress -= ParseServiceStagione_DownloadProgress;
                DownloadProgressVisible = false;
                MostraOdds();
            }
            else
            {
                var tmp = Task.Run(async () =>
                {
                    var ritorno = await ParseServiceOdds.GetListOdds(matchIdList, false);
                    if (ritorno != null)
                    {
                        _odds = ritorno;
                        MostraOdds();
                    }
                });
            }
        }

        #endregion

        /// <summary>
        /// Scales progress to a 0–340 range: 50 of 200 gives 85.
        /// </summary>
        private void ParseServiceStagione_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            DownloadProgress = e.Progr * 340 / e.Totale;
            RaisePropertyChanged("DownloadProgress");
        }
        #endregion

        /// <summary>
        /// Season kinds handled by Inizializza's switch; each chooses a page title, a next-matches
        /// key and a starting series index.
        /// </summary>
        public enum TipoStagioneEnum
        {
            Completa = 0,
            WorldCup = 1,
            ChampionsLeague = 2,
            EuropeLeague = 3,
        }
    }
}
