/*
 * View model for a historical-data page that shows a standings table and a top-scorers list for a
 * chosen season, both received as XML strings from two cloud service instances. Inizializza sets
 * the page title and builds the two season pickers, selecting the newest entry of each. The
 * AggiornaDati command then switches the visible panel and loads both lists, the chosen one first.
 * Each list's raw XML is held in _classifica or _topScores: an empty value triggers a fetch, while
 * a held one is reparsed. A fetch shows a first result at once and refreshes it in the background,
 * dropping results for a season no longer selected.
 */
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Resx;
using ElneRen.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ElneRen.ViewModel
{
    public class HistoricalModel : ModelBase
    {
        /// <summary>
        /// Holds the document parsed last; ElaboraClassifica and MostraMarcatori both load into it,
        /// and the display methods reset it before each load.
        /// </summary>
        XDocument xmlDocLeaderBoard = null;
        /// <summary>
        /// Reset by VisualizzaDatiTopScores before each load.
        /// </summary>
        XDocument xmlTopScorers = null;

        private bool _saving = false;

        /// <summary>
        /// Set per season type by Inizializza, together with the page title.
        /// </summary>
        string serieHtml = "seriea";

        bool swGetLeaderBoard = false;
        bool swGetTopScorers = false;

        #region Proprietà pubbliche

        #region Variabili

        public ElneRen.Views.HistoricalPage View { get; set; }

        /// <summary>
        /// Standings and scorers use separate service instances, so each has its own
        /// DownloadProgress subscription and its own background refresh.
        /// </summary>
        ICloudService ParseServiceClassifica;
        ICloudService ParseServiceTopScores;

        IList<int> matchIdList = null;
        #endregion
        #endregion

        #region Costruttori
        public HistoricalModel()
        {
            // Only the data command is created here; CanAggiornaDati returns true, so it is always
            // enabled.
            AggiornaDatiCommand = new RelayCommand<string>(AggiornaDati, CanAggiornaDati);

            ParseServiceClassifica = App.CreateService.CloudService();
            ParseServiceTopScores = App.CreateService.CloudService();
        }
        #endregion

        #region Metodi pubblici
        /// <summary>
        /// Same as the two-argument overload with no group.
        /// </summary>
        public void Inizializza(TipoStagioneEnum tipoStagione)
        {
            Inizializza(tipoStagione, null);
        }

        /// <summary>
        /// Argument of the last data command shown ("classifica" or "marcatori"); a "refresh"
        /// command replays it.
        /// </summary>
        string ultimiDatiVisualizzati = "";

        public void Inizializza(TipoStagioneEnum tipoStagione, GruppoEnt gruppo)
        {
            _tipoStagione = tipoStagione;

            // After a new initialisation, a "refresh" has nothing to replay until a panel is
            // chosen.
            ultimiDatiVisualizzati = "";

            switch (_tipoStagione)
            {
                case TipoStagioneEnum.Completa:
                    PageName = AppResources.stagione;
                    serieHtml = "seriea";
                    break;
                case TipoStagioneEnum.WorldCup:
                    PageName = AppResources.worldcup;
                    serieHtml = "worldcup";
                    break;
                case TipoStagioneEnum.EuropeLeague:
                    PageName = AppResources.europeleague;
                    serieHtml = "europeleague";
                    break;
                case TipoStagioneEnum.ChampionsLeague:
                    PageName = AppResources.championsleague;
                    serieHtml = "championsleague";
                    break;
            }

            // Builds the standings picker from Global's historical options for the selected
            // series; with no matching entry the list stays empty and no season is selected.
            CaricaStagioniClassificaList();
            if (_stagioniClassificaList != null && _stagioniClassificaList.Count > 0)
            {
                // CaricaStagioniClassificaList always assigns a new collection, so only an empty
                // list skips this. Seasons are inserted at index 0, so First() is the most recent
                // season.
                currentClassifica = _stagioniClassificaList.First();
                _stagioniClassificaList.First().Opacity = 1;
            }

            // The scorers picker is built the same way, but its historical entry is looked up
            // under the fixed key "seriea".
            CaricaStagioniTopScoresList();
            if (_stagioniTopScoresList != null && _stagioniTopScoresList.Count > 0)
            {
                CurrentTopScores = _stagioniTopScoresList.First();
                _stagioniTopScoresList.First().Opacity = 1;
            }
        }

        /// <summary>
        /// Set by Inizializza and read only by its switch.
        /// </summary>
        private TipoStagioneEnum _tipoStagione;

        /// <summary>
        /// Passed to Inizializza; each value maps to a page title and a serieHtml string.
        /// </summary>
        public enum TipoStagioneEnum
        {
            Completa,
            WorldCup,
            ChampionsLeague,
            EuropeLeague
        }

        #region Proprietà

        #region Visibilità

        /// <summary>
        /// Selected series; its Key is sent with every service call and its Campionato flag picks
        /// the standings XML layout.
        /// </summary>
        private SerieAbilitate _serieSelezionata;

        public SerieAbilitate SerieSelezionata
        {
            get { return _serieSelezionata; }
            // Changing the series clears both held XML strings, so the next display fetches them
            // again instead of reparsing the previous series' data.
            set
            {
                _serieSelezionata = value;
                RaisePropertyChanged("SerieSelezionata");
                PulisciDati();
            }
        }

        public RelayCommand<string> AggiornaDatiCommand { get; private set; }

        private bool CanAggiornaDati(string arg)
        {
            return true;
        }

        string ultimoTemporaneamenteDisabilitato = "";

        /// <summary>
        /// "refresh" clears both held XML strings and replays the last shown argument; "classifica"
        /// or "marcatori" switch to that panel and load it, after which VisualizzaDati loads both
        /// lists with that one first. Example: after "marcatori" was shown, "refresh" empties both
        /// strings, becomes "marcatori", shows the scorers panel and fetches again. If nothing was
        /// shown yet, "refresh" stays as it is, matches no case, and VisualizzaDati only toggles
        /// BusyRunning.
        /// </summary>
        private async void AggiornaDati(string arg)
        {
            // Records the running routine and its argument in Global before any work.
            Global.ModuloAttuale = "LiveScoreModel";
            Global.RoutineAttuale = "AggiornaDati - Arg: " + arg;
            if (arg == "refresh")
            {
                PulisciDati();
                if (ultimiDatiVisualizzati != "")
                {
                    arg = ultimiDatiVisualizzati;
                }
            }

            // Stored even when it is a "refresh" with nothing to replay.
            ultimiDatiVisualizzati = arg;

            switch (arg)
            {
                case "classifica":
                    await AbilitaClassifica();
                    break;
                case "marcatori":
                    await AbilitaMarcatori();
                    break;
            }

            // When the panel's own load left its XML string set, this pass reparses that string
            // rather than fetching it, then loads the other list.
            await VisualizzaDati(arg);
        }

        /// <summary>
        /// Empties both held XML strings so the next display of each fetches it again; the fields
        /// are written directly, so no Classifica or TopScores change is raised, and the season
        /// selections are kept.
        /// </summary>
        public void PulisciDati()
        {
            _classifica = "";
            _topScores = "";
        }


        #endregion

        #region Campi singoli
        private string _classifica;

        public string Classifica
        {
            get { return _classifica; }
            set
            {
                _classifica = value;
                RaisePropertyChanged("Classifica");
            }
        }



        private string _topScores;

        public string TopScores
        {
            get { return _topScores; }
            set
            {
                _topScores = value;
                RaisePropertyChanged("TopScores");
            }
        }

        private Dictionary<int, IList<Odds>> _odds;

        #endregion

        #region Metodi pubblici
        public Dictionary<int, IList<Odds>> Odds
        {
            get { return _odds; }
            set
            {
                _odds = value;
                RaisePropertyChanged("Odds");
            }
        }

        /// <summary>
        /// Loads both lists in the order named by priorita, setting faseProgress before each step:
        /// 1 then 2 for "classifica", 1 then 3 for "marcatori", with numeroFasiProgress fixed at 2.
        /// Any other value loads nothing. Global's initialisation is awaited first; both parsers
        /// read Global.SquadreList.
        /// </summary>
        private async Task VisualizzaDati(string priorita)
        {
            ProblemaRicezioneDati(false);


            BusyRunning = true;

            await Global.AttendiInizizializzazione();

            numeroFasiProgress = 2;

            switch (priorita)
            {
                case "classifica":
                    faseProgress = 1;
                    await VisualizzaDatiClassifica();
                    faseProgress = 2;
                    await VisualizzaDatiTopScores();
                    break;

                case "marcatori":
                    faseProgress = 1;
                    await VisualizzaDatiTopScores();
                    faseProgress = 3;
                    await VisualizzaDatiClassifica();
                    break;
            }

            BusyRunning = false;
        }

        /// <summary>
        /// Shows the standings for the current season. An empty or null _classifica hands the whole
        /// job to GetLeaderBoard, which fetches, parses and reports problems itself; otherwise the
        /// held XML is reparsed. Any exception from fetching or parsing ends up in the catch below
        /// and is shown as a data-reception problem.
        /// </summary>
        private async Task VisualizzaDatiClassifica()
        {
            ProblemaRicezioneDati(false);

            BusyRunning = true;

            // Waits 50 ms after raising BusyRunning before the work begins.
            await Task.Delay(50);

            xmlDocLeaderBoard = new XDocument();

            try
            {
                // Null comes from a season change and the empty string from PulisciDati; both mean
                // nothing is held for the current selection.
                if (_classifica == null || _classifica == "")
                {
                    await GetLeaderBoard();
                    return;
                }

                ElaboraClassifica();

                BusyRunning = false;

                if (_classifica == null || _classifica == "")
                {
                    ProblemaRicezioneDati(true);
                }
            }
            catch
            {
                ProblemaRicezioneDati(true);
            }
        }

        /// <summary>
        /// Mirrors VisualizzaDatiClassifica for the scorers: an empty string goes to GetTopScorers,
        /// a held one is reparsed by MostraMarcatori, and exceptions become a data-reception
        /// problem.
        /// </summary>
        private async Task VisualizzaDatiTopScores()
        {
            ProblemaRicezioneDati(false);
            BusyRunning = true;
            await Task.Delay(50);
            xmlTopScorers = new XDocument();

            try
            {
                if (_topScores == null || _topScores == "")
                {
                    await GetTopScorers();
                    return;
                }

                MostraMarcatori();

                BusyRunning = false;

                if (_topScores == null || _topScores == "")
                {
                    ProblemaRicezioneDati(true);
                }
            }
            catch
            {
                ProblemaRicezioneDati(true);
            }
        }

        /// <summary>
        /// Parses _classifica into ClassificaList, ranks the rows and asks the view to rebuild the
        /// table. League data uses the LeagueStanding namespace with TeamLeagueStanding rows; when
        /// Campionato is false, the TeamCupStanding namespace and rows are used instead. A null
        /// _classifica makes StringReader throw, which the display methods catch.
        /// </summary>
        public void ElaboraClassifica()
        {
            XNamespace ns = "http://xmlsoccer.com/LeagueStanding";
            XName tableRow = ns + "TeamLeagueStanding";

            if (!SerieSelezionata.Campionato)
            {
                ns = "http://xmlsoccer.com/TeamCupStanding";
                tableRow = ns + "TeamCupStanding";
            }

            RaisePropertyChanged("GruppiListIsVisible");
            TextReader tr = new StringReader(_classifica);

            xmlDocLeaderBoard = XDocument.Load(tr);

            // Each row becomes one ClassificaEnt. Group and Group_Id may be missing and then
            // become empty strings; the other elements are required. DiffReti is computed from the
            // integer goal values, e.g. 40 for and 25 against give "15". Stemma is the crest of
            // the first Global.SquadreList team whose XmlSoccerTeamID equals the lowercased
            // Team_Id, or null when none matches.
            IEnumerable<ClassificaEnt> tipiCartaList = xmlDocLeaderBoard.Descendants(tableRow).Select(
                a => new ClassificaEnt
                {
                    NomeSquadra = a.Element(ns + "Team").Value,
                    TeamId = a.Element(ns + "Team_Id").Value,
                    Giocate = a.Element(ns + "Played").Value,
                    Vinte = a.Element(ns + "Won").Value,
                    Pareggiate = a.Element(ns + "Draw").Value,
                    Perse = a.Element(ns + "Lost").Value,
                    GoalFatti = a.Element(ns + "Goals_For").Value,
                    GoalSubiti = a.Element(ns + "Goals_Against").Value,
                    DiffReti = ((int)a.Element(ns + "Goals_For") - (int)a.Element(ns + "Goals_Against")).ToString(),
                    Gruppo = a.Element(ns + "Group") != null ? a.Element(ns + "Group").Value : "",
                    GruppoId = a.Element(ns + "Group_Id") != null ? a.Element(ns + "Group_Id").Value : "",
                    Punti = a.Element(ns + "Points").Value,
                    Stemma = Global.SquadreList.Where(squadra => squadra.Value.XmlSoccerTeamID == a.Element(ns + "Team_Id").Value.ToLower()).Select(squadra => squadra.Value.Stemma).FirstOrDefault()
                });

            // The query runs only here; if a row lacks a required element or has a non-integer
            // goal count, the exception is swallowed and ClassificaList keeps its previous value.
            try
            {
                ClassificaList = tipiCartaList.ToList();
            }
            catch (Exception)
            {
            }

            // Rows keep document order; a row whose Punti string equals the previous row's takes
            // the previous rank, while any other row takes its 1-based index. Example: points 30,
            // 30, 28 give positions 1, 1, 3.
            int avg = 0;
            int itemTmp = 0;

            //Calcola la posizione della squadra in base al punteggio
            for (int i = 0; i < ClassificaList.Count; i++)
            {
                itemTmp++;
                ClassificaEnt classificaItemAttuale = ClassificaList.ElementAt(i);

                if (i == 0 || classificaItemAttuale.Punti != ClassificaList.ElementAt(i - 1).Punti)
                {
                    avg = itemTmp;
                    classificaItemAttuale.Posizione = avg.ToString();
                }
                else
                {
                    classificaItemAttuale.Posizione = avg.ToString();
                }
            }

            // View must be set before any standings are parsed.
            View.CreaStoricoClassifica();
        }

        /// <summary>
        /// Parses _topScores into the scorers list and asks the view to rebuild it. First, the
        /// crest of each entry in the old list is cleared and a TopScoresList change is raised.
        /// Elements have no namespace; Rank, Team_Id, Goals, FirstScorer, Penalties and
        /// MissedPenalties are cast to int, so a missing or non-numeric one throws when the list is
        /// built.
        /// </summary>
        public void MostraMarcatori()
        {
            if (_topScoresList != null)
            {
                foreach (TopScoresEnt ts in _topScoresList)
                {
                    ts.Stemma = null;
                }
                RaisePropertyChanged("TopScoresList");
            }

            TextReader tr = new StringReader(_topScores);

            // The scorers document goes into xmlDocLeaderBoard, replacing any standings document
            // held there.
            xmlDocLeaderBoard = XDocument.Load(tr);


            IEnumerable<TopScoresEnt> listaMarcatori = xmlDocLeaderBoard.Descendants("Topscorer").Select(
                    a => new TopScoresEnt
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


            // Keeps the first 50 scorers in document order. The field is set directly, so no
            // TopScoresList change is raised for the new list; the view is told through
            // CreaStoricoTopScores instead.
            _topScoresList = listaMarcatori.ToList().Take(50).ToList();

            View.CreaStoricoTopScores();
        }

        #endregion

        #region Proprietà

        #region Campi di collegamento

        private List<ClassificaEnt> _classificaList;

        public List<ClassificaEnt> ClassificaList
        {
            get { return _classificaList; }
            set
            {
                _classificaList = value;
                RaisePropertyChanged("ClassificaList");
            }
        }


        private List<TopScoresEnt> _topScoresList;

        public List<TopScoresEnt> TopScoresList
        {
            get { return _topScoresList; }
            set
            {
                _topScoresList = value;
                RaisePropertyChanged("TopScoresList");
            }
        }

        /// <summary>
        /// Public backing field of StagioniClassificaList; writing it directly bypasses the change
        /// notification.
        /// </summary>
        public ObservableCollection<GruppoEnt> _stagioniClassificaList = null;

        #endregion

        #endregion

        #endregion

        #region Gestione Stagioni
        public ObservableCollection<GruppoEnt> StagioniClassificaList
        {
            get { return _stagioniClassificaList; }
            set
            {
                _stagioniClassificaList = value;
                RaisePropertyChanged("StagioniClassificaList");
            }
        }
        GruppoEnt _currentClassifica = null;
        /// <summary>
        /// Selected standings season, whose Id is sent to the service; the setter raises no change
        /// notification.
        /// </summary>
        public GruppoEnt currentClassifica
        {
            get { return _currentClassifica; }
            set { _currentClassifica = value; }
        }

        public RelayCommand<GruppoEnt> CambiaStagioneClassificaCommand { get; private set; }

        private bool CanCambiaStagioneClassifica(GruppoEnt arg)
        {
            return true;
        }

        /// <summary>
        /// Selects a standings season: it gets opacity 1 and every other season 0.9, matching Ids
        /// case-insensitively. Setting _classifica to null makes VisualizzaDatiClassifica fetch the
        /// new season instead of reparsing the old one.
        /// </summary>
        public async void CambiaStagioneClassifica(GruppoEnt stagioneClassifica)
        {
            currentClassifica = stagioneClassifica;
            foreach (GruppoEnt stagione in StagioniClassificaList)
            {
                if (stagione.Id.ToLower() != stagioneClassifica.Id.ToLower())
                {
                    stagione.Opacity = 0.9;
                }
                else
                {
                    stagione.Opacity = 1;
                }
            }

            _classifica = null;
            await VisualizzaDatiClassifica();
        }

        /// <summary>
        /// Rebuilds the standings picker from the historical entry of type "classifica" for
        /// Global's selected series. Each season number i from SeasonFrom to SeasonEnd gives an Id
        /// made of i and i+1 as two digits and a 2000-based label; for i = 5 that is Id "0506" and
        /// label "2005/2006". Inserting at 0 puts the newest season first. With no matching entry,
        /// or SeasonFrom above SeasonEnd, the list is empty.
        /// </summary>
        public void CaricaStagioniClassificaList()
        {
            string stagione = "";
            string stagioneVisualizzata = "";

            StagioniClassificaList = new ObservableCollection<GruppoEnt>();
            HistoricalEnt stagioniHistorical = Global.OtherOptionsEnt.Historical.Where(s => s.Type == "classifica" && s.Key == Global.SerieSelezionata.Key).FirstOrDefault();
            if (stagioniHistorical != null)
            {
                for (int i = stagioniHistorical.SeasonFrom; i <= stagioniHistorical.SeasonEnd; i++)
                {
                    stagione = i.ToString("00") + (i + 1).ToString("00");
                    stagioneVisualizzata = (i + 2000).ToString() + "/" + (i + 2001).ToString();
                    GruppoEnt tmp = new GruppoEnt();
                    tmp.IsEnabled = true;
                    // New entries start at 0.85; selecting one sets it to 1, and a later season
                    // change sets the others to 0.9.
                    tmp.Opacity = 0.85;
                    tmp.Id = stagione;
                    tmp.Nome = stagioneVisualizzata;
                    StagioniClassificaList.Insert(0, tmp);
                }
            }
        }


        public ObservableCollection<GruppoEnt> _stagioniTopScoresList = null;
        public ObservableCollection<GruppoEnt> StagioniTopScoresList
        {
            get { return _stagioniTopScoresList; }
            set
            {
                _stagioniTopScoresList = value;
                RaisePropertyChanged("StagioniTopScoresList");
            }
        }
        GruppoEnt _currentTopScores = null;
        /// <summary>
        /// Selected scorers season; the setter raises no change notification.
        /// </summary>
        public GruppoEnt CurrentTopScores
        {
            get { return _currentTopScores; }
            set { _currentTopScores = value; }
        }

        public RelayCommand<GruppoEnt> CambiaStagioneTopScoresCommand { get; private set; }

        private bool CanCambiaStagioneTopScores(GruppoEnt arg)
        {
            return true;
        }

        /// <summary>
        /// Same as CambiaStagioneClassifica for the scorers list; clearing _topScores forces a
        /// fetch for the new season.
        /// </summary>
        public async void CambiaStagioneTopScores(GruppoEnt stagioneTopScores)
        {
            CurrentTopScores = stagioneTopScores;
            foreach (GruppoEnt stagione in StagioniTopScoresList)
            {
                if (stagione.Id.ToLower() != stagioneTopScores.Id.ToLower())
                {
                    stagione.Opacity = 0.9;
                }
                else
                {
                    stagione.Opacity = 1;
                }
            }

            _topScores = null;
            await VisualizzaDatiTopScores();
        }


        /// <summary>
        /// Carica le stagioni per la classifica dei marcatori
        /// </summary>
        public void CaricaStagioniTopScoresList()
        {
            // Same construction as CaricaStagioniClassificaList, except the entry has type
            // "topscore" and key "seriea", whatever series is selected.
            string stagione = "";
            string stagioneVisualizzata = "";

            StagioniTopScoresList = new ObservableCollection<GruppoEnt>();
            HistoricalEnt stagioniHistorical = Global.OtherOptionsEnt.Historical.Where(s => s.Type == "topscore" && s.Key == "seriea").FirstOrDefault();
            if (stagioniHistorical != null)
            {
                for (int i = stagioniHistorical.SeasonFrom; i <= stagioniHistorical.SeasonEnd; i++)
                {
                    stagione = i.ToString("00") + (i + 1).ToString("00");
                    stagioneVisualizzata = (i + 2000).ToString() + "/" + (i + 2001).ToString();
                    GruppoEnt tmp = new GruppoEnt();
                    tmp.IsEnabled = true;
                    tmp.Opacity = 0.85;
                    tmp.Id = stagione;
                    tmp.Nome = stagioneVisualizzata;
                    StagioniTopScoresList.Insert(0, tmp);
                }
            }
        }

        #endregion

        #region Classifica Marcatori
        /// <summary>
        /// Shows the standings panel at full button opacity, dims the scorers button to
        /// Global.OpacityValue, loads the standings, and records an app-usage entry only after the
        /// load finishes.
        /// </summary>
        public async Task AbilitaClassifica()
        {
            ClassificaIsVisible = true;
            MarcatoriIsVisible = false;

            ClassificaButtonOpacity = 1;
            MarcatoriButtonOpacity = Global.OpacityValue;

            await VisualizzaDatiClassifica();

            App.MainModel.AggiungiUtilizzoApp("stor", "class", "");
        }

        /// <summary>
        /// Mirror of AbilitaClassifica for the scorers panel and its usage entry.
        /// </summary>
        public async Task AbilitaMarcatori()
        {
            ClassificaIsVisible = false;
            MarcatoriIsVisible = true;

            ClassificaButtonOpacity = Global.OpacityValue;
            MarcatoriButtonOpacity = 1;

            await VisualizzaDatiTopScores();


            App.MainModel.AggiungiUtilizzoApp("stor", "marc", "");
        }

        /// <summary>
        /// Both button opacities stay at 0 until a panel is chosen.
        /// </summary>
        double _classificaButtonOpacity = 0;
        public double ClassificaButtonOpacity
        {
            get { return _classificaButtonOpacity; }
            set
            {
                _classificaButtonOpacity = value;
                RaisePropertyChanged("ClassificaButtonOpacity");
            }
        }

        double _marcatoriButtonOpacity = 0;
        public double MarcatoriButtonOpacity
        {
            get { return _marcatoriButtonOpacity; }
            set
            {
                _marcatoriButtonOpacity = value;
                RaisePropertyChanged("MarcatoriButtonOpacity");
            }
        }

        bool _noMatchesIsVisible;

        public bool NoMatchesIsVisible
        {
            get { return _noMatchesIsVisible; }
            set
            {
                _noMatchesIsVisible = value;
                RaisePropertyChanged("NoMatchesIsVisible");
            }
        }

        bool _classificaIsVisible;
        public bool ClassificaIsVisible
        {
            get { return _classificaIsVisible; }
            set
            {
                _classificaIsVisible = value;
                RaisePropertyChanged("ClassificaIsVisible");
            }
        }

        bool _marcatoriIsVisible;
        public bool MarcatoriIsVisible
        {
            get { return _marcatoriIsVisible; }
            set
            {
                _marcatoriIsVisible = value;
                RaisePropertyChanged("MarcatoriIsVisible");
            }
        }


        /// <summary>
        /// When true, GetLeaderBoard and GetTopScorers make the second service call even if the
        /// first returned data.
        /// </summary>
        bool forzaLettura = false;

        #endregion
        #region Metodi

        /// <summary>
        /// Loads the standings for the current season in two steps. The first service call, with
        /// its last argument true, gives a quick result. If that is null, or forzaLettura is set, a
        /// second call with false is awaited with download progress shown and then parsed.
        /// Otherwise the first result is parsed at once and a background task repeats the call with
        /// false, applying the new XML only if it differs, is non-empty and the same season is
        /// still selected.
        /// </summary>
        public async Task GetLeaderBoard()
        {
            // Needs _currentClassifica to be set, as Inizializza or CambiaStagioneClassifica do.
            _classifica = await ParseServiceClassifica.GetStoricoLeaderBoard(SerieSelezionata.Key, _currentClassifica.Id, true);
            if (_classifica == null || forzaLettura)
            {
                DownloadProgressVisible = true;
                // The handler is attached only for this download and detached right after it.
                ParseServiceClassifica.DownloadProgress += ParseServiceStagione_DownloadProgress;
                _classifica = await ParseServiceClassifica.GetStoricoLeaderBoard(SerieSelezionata.Key, _currentClassifica.Id, false);
                ParseServiceClassifica.DownloadProgress -= ParseServiceStagione_DownloadProgress;
                DownloadProgressVisible = false;
                ElaboraClassifica();

                BusyRunning = false;

                if (_classifica == null || _classifica == "")
                {
                    ProblemaRicezioneDati(true);
                }
            }
            else
            {
                ElaboraClassifica();
                // Captured so the background task can tell whether another season was picked
                // meanwhile.
                GruppoEnt stagioneRichiesta = _currentClassifica;
                // The task is not awaited, so this method returns as soon as the first result is
                // shown.
                Task.Run(async () =>
                {
                    string tmpCl = await ParseServiceClassifica.GetStoricoLeaderBoard(SerieSelezionata.Key, stagioneRichiesta.Id, false);
                    // A season chosen meanwhile has its own load in progress.
                    if (stagioneRichiesta != _currentClassifica)
                    {
                        return;
                    }
                    if (_classifica != tmpCl)
                    {
                        if (tmpCl != null && tmpCl != "")
                        {
                            // ElaboraClassifica raises property changes and calls the view, so the
                            // update runs on the main thread; the season is checked again there
                            // because it may have changed while the call was queued.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (stagioneRichiesta != _currentClassifica)
                                {
                                    return;
                                }
                                _classifica = tmpCl;
                                ElaboraClassifica();
                                BusyRunning = false;
                            });
                        }
                        else
                        {
                            // A null or empty refresh leaves the first result on screen and only
                            // clears the busy flag.
                            BusyRunning = false;
                        }
                    }
                    else
                    {
                        BusyRunning = false;
                    }

                });
            }

        }

        /// <summary>
        /// Same two-step flow as GetLeaderBoard, for the scorers of _currentTopScores, which must
        /// be set.
        /// </summary>
        public async Task GetTopScorers()
        {
            _topScores = await ParseServiceTopScores.GetStoricoTopScores(SerieSelezionata.Key, _currentTopScores.Id, true);
            if (_topScores == null || forzaLettura)
            {
                DownloadProgressVisible = true;
                ParseServiceTopScores.DownloadProgress += ParseServiceStagione_DownloadProgress;
                _topScores = await ParseServiceTopScores.GetStoricoTopScores(SerieSelezionata.Key, _currentTopScores.Id, false);
                ParseServiceTopScores.DownloadProgress -= ParseServiceStagione_DownloadProgress;
                DownloadProgressVisible = false;
                MostraMarcatori();
                BusyRunning = false;

                if (_topScores == null || _topScores == "")
                {
                    ProblemaRicezioneDati(true);
                }
            }
            else
            {
                MostraMarcatori();
                GruppoEnt stagioneRichiesta = _currentTopScores;
                Task.Run(async () =>
                {
                    string tmpScores = await ParseServiceTopScores.GetStoricoTopScores(SerieSelezionata.Key, stagioneRichiesta.Id, false);
                    // A season chosen meanwhile has its own load in progress.
                    if (stagioneRichiesta != _currentTopScores)
                    {
                        return;
                    }
                    if (_topScores != tmpScores)
                    {
                        if (tmpScores != null && tmpScores != "")
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (stagioneRichiesta != _currentTopScores)
                                {
                                    return;
                                }
                                _topScores = tmpScores;
                                MostraMarcatori();
                                BusyRunning = false;
                            });
                        }
                        else
                        {
                            BusyRunning = false;
                        }
                    }
                    else
                    {
                        BusyRunning = false;
                    }

                });
            }
        }

        /// <summary>
        /// Scales the download to a 0 to 340 range for the progress display as Progr goes from 0 to
        /// Totale; e.g. Progr 50 of Totale 100 gives 170.
        /// </summary>
        private void ParseServiceStagione_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            DownloadProgress = (e.Progr * 340) / e.Totale;
            RaisePropertyChanged("DownloadProgress");
        }

        #endregion







    }
    #endregion
}
