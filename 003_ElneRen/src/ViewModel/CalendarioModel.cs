/*
 * Drives the team calendar screen. It fetches a team's fixture XML and its league standings
 * through three cloud service instances, turns them into home-leg, return-leg and cup match lists
 * plus one standings row, and switches which of four panels is shown. VisualizzaStagioneSquadra is
 * the entry point: it awaits global initialisation, then runs GetCalendario and GetStatistiche in
 * that order, and each fetch catches its own failure. Each fetch first calls the service with
 * true; if that text is empty it fetches again with false while reporting progress, otherwise it
 * shows the first result at once and refreshes in an unawaited background task. The
 * forzaLetturaStatistiche flag links the two fetches, and match commands open detail or video
 * pages through the shared App models.
 */
using GalaSoft.MvvmLight.Command;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Services;
using ElneRen.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Forms;

namespace ElneRen.ViewModel
{
    /// <summary>
    /// View model for one team's season: the raw XML text sits in string fields, parsed lists in
    /// backing fields, and the page in View is told to rebuild itself after each parse.
    /// </summary>
    public class CalendarioModel : ModelBase
    {
        /// <summary>
        /// Holds the most recently parsed standings document; it is replaced on every call to
        /// MostraStatisticheSquadra.
        /// </summary>
        XDocument xmlDocStatisticheSquadra;
        /// <summary>
        /// Holds the most recently parsed fixture document; VisualizzaStagioneSquadra resets it
        /// before fetching and MostraCalendarioSquadra replaces it.
        /// </summary>
        XDocument xmlDocCalendario;
        /// <summary>
        /// Each fetch kind has its own service instance, so a DownloadProgress handler attached for
        /// one download is not raised by another instance.
        /// </summary>
        ICloudService ParseServiceCalendario;
        ICloudService ParseServiceStatistiche;
        ICloudService ParseServiceMatch;

        public CalendarioModel()
        {
            // The season load is asynchronous, while the two match commands take the tapped
            // CalendarioEnt as parameter.
            VisualizzaStagioneSquadraCommand = new AsyncCommand(VisualizzaStagioneSquadra, CanVisualizzaStagioneSquadra);

            DettaglioPartitaCommand = new RelayCommand<CalendarioEnt>(DettaglioPartita, CanDettaglioPartita);

            MostraVideoPartitaCommand = new RelayCommand<CalendarioEnt>(MostraVideoPartita, CanMostraVideoPartita);

            // Selects the home-leg panel as the starting state; this also logs a usage entry
            // through App.MainModel, so that model must already exist when this view model is
            // built.
            AbilitaCalendarioAndata();

            // The services are created after the panel setup, so nothing in
            // AbilitaCalendarioAndata may use them.
            ParseServiceCalendario = App.CreateService.CloudService();
            ParseServiceStatistiche = App.CreateService.CloudService();
            ParseServiceMatch = App.CreateService.CloudService();
        }

        public CalendarioPage View { get; set; }

        /// <summary>
        /// Reads the team from the shared Global state, so every view model reading
        /// Global.SquadraSelezionata sees the same team; the setter only raises the change
        /// notification.
        /// </summary>
        public SquadraEnt SquadraDaVisualizzare
        {
            get { return Global.SquadraSelezionata; }
            set
            {
                RaisePropertyChanged("SquadraDaVisualizzare");
            }
        }
        /// <summary>
        /// Backed by Global.SerieSelezionata; its Nome filters league matches and its Key selects
        /// the standings to download.
        /// </summary>
        public SerieAbilitate SerieDaVisualizzare
        {
            get { return Global.SerieSelezionata; }
            set
            {
                Global.SerieSelezionata = value;
                RaisePropertyChanged("SerieDaVisualizzare");
            }
        }

        #region VisualizzaStagioneSquadra

        /// <summary>
        /// Always executable: CanVisualizzaStagioneSquadra returns true unconditionally.
        /// </summary>
        public AsyncCommand VisualizzaStagioneSquadraCommand { get; private set; }

        bool CanVisualizzaStagioneSquadra()
        {
            return true;
        }

        /// <summary>
        /// Loads calendar, then standings, in strict sequence, because GetCalendario may set
        /// forzaLetturaStatistiche, which GetStatistiche reads.
        /// </summary>
        async Task VisualizzaStagioneSquadra()
        {
            // Records the current module and routine in Global before any awaited work starts.
            Global.ModuloAttuale = "CalendarioModel";
            Global.RoutineAttuale = "VisualizzaStagioneSquadra";

            BusyRunning = true;

            // The busy flag is raised and a 50 ms pause follows before the initialisation wait.
            await Task.Delay(50);

            await Global.AttendiInizizializzazione();

            // Clears any earlier problem state, so only failures from this load leave the flag
            // set.
            ProblemaRicezioneDati(false);

            // A calendar failure is caught here and only flags the problem, so the standings fetch
            // below still runs.
            xmlDocCalendario = new XDocument();
            try
            {
                await GetCalendario();
            }
            catch (Exception)
            {
                ProblemaRicezioneDati(true);
            }

            // Separate try block: a standings failure flags the problem without discarding the
            // calendar already shown.
            xmlDocStatisticheSquadra = new XDocument();
            try
            {
                await GetStatistiche();
            }
            catch
            {
                ProblemaRicezioneDati(true);
            }

            // Reset after both awaits, but the background refresh tasks started inside the fetches
            // may still be running.
            BusyRunning = false;
        }

        /// <summary>
        /// Parses _calendario and builds three lists: league matches split into first and second
        /// half by round number, and matches from any other competition. The lists are written to
        /// backing fields without change notification; the view is refreshed instead through
        /// CreaCalendario.
        /// </summary>
        private void MostraCalendarioSquadra()
        {
            // Declared but unused here: the queries below look up elements by local name without a
            // namespace.
            XNamespace defaultNamespace = "http://xmlsoccer.com";

            TextReader textReader = new StringReader(_calendario);
            xmlDocCalendario = XDocument.Load(textReader);

            // Counts the team's matches in the selected league, comparing league names
            // case-insensitively via ToLower. With 38 league matches the half-season size becomes
            // 19.
            var numPartiteGirone = (from a in xmlDocCalendario.Descendants("Match")
                                    where a.Element("League").Value.ToLower() == SerieDaVisualizzare.Nome.ToLower()
                                    select 1).ToList().Count();

            // Integer division: 38 gives 19, and an odd count such as 37 gives 18, which moves the
            // boundary round one earlier.
            numPartiteGirone /= 2;

            //Calendario Andata
            _calendarioAndataList = (from a in xmlDocCalendario.Descendants("Match")
                                     where a.Element("League").Value.ToLower() == SerieDaVisualizzare.Nome.ToLower() &&
                                     a.Element("Round") != null && (int)a.Element("Round") < numPartiteGirone + 1
                                     orderby (DateTime)a.Element("Date") ascending
                                     select new CalendarioEnt
                                     {
                                         // Missing or empty Id and Time become "". Video holds
                                         // entries separated by ';', each split at the first '*'
                                         // into Base and Url; for example "a*b;c" gives {a, b} and
                                         // {"", ""}. Crests are found by matching the lowercased
                                         // HomeTeam_Id/AwayTeam_Id against XmlSoccerTeamID in
                                         // Global.SquadreList, and are null when no team matches.
                                         Id = a.Element("Id") == null || a.Element("Id").Value == "" ? "" : a.Element("Id").Value,
                                         FixtureId = a.Element("Id") == null || a.Element("Id").Value == "" ? "" : a.Element("Id").Value,
                                         Time = a.Element("Time") == null || a.Element("Time").Value == "" ? "" : a.Element("Time").Value,
                                         SquadraHome = a.Element("HomeTeam").Value,
                                         SquadraAway = a.Element("AwayTeam").Value,
                                         Risultato = a.Element("HomeGoals") == null || a.Element("AwayGoals").Value == null ? "" : a.Element("HomeGoals").Value + ":" + a.Element("AwayGoals").Value,
                                         AndataRitorno = "A",
                                         Data = ((DateTime)a.Element("Date")).ToString("ddd") + " " + ((DateTime)a.Element("Date")).ToString("d"),
                                         Giornata = (int)a.Element("Round") < numPartiteGirone + 1 ? a.Element("Round").Value : ((int)a.Element("Round") - numPartiteGirone).ToString(),
                                         Ora = ((DateTime)a.Element("Date")).ToString("t"),
                                         Torneo = a.Element("League").Value,
                                         Videos = a.Element("Video") != null && a.Element("Video").Value != "" ?
                                                (from g in a.Element("Video").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                 select new Video { Base = g.IndexOf("*") > -1 ? g.Substring(0, g.IndexOf("*")) : "", Url = g.IndexOf("*") > -1 ? g.Substring(g.IndexOf("*") + 1) : "" }).ToList()
                                                 : new List<Video>(),
                                         HomeStemma = (from squadra in Global.SquadreList
                                                       where squadra.Value.XmlSoccerTeamID == a.Element("HomeTeam_Id").Value.ToLower()
                                                       select squadra.Value.Stemma).FirstOrDefault(),
                                         AwayStemma = (from squadra in Global.SquadreList
                                                       where squadra.Value.XmlSoccerTeamID == a.Element("AwayTeam_Id").Value.ToLower()
                                                       select squadra.Value.Stemma).FirstOrDefault(),
                                     }).ToList();

            //Calendario Ritorno
            _calendarioRitornoList = (from a in xmlDocCalendario.Descendants("Match")
                                      where a.Element("League").Value.ToLower() == SerieDaVisualizzare.Nome.ToLower() &&
                                      (int)a.Element("Round") > numPartiteGirone
                                      orderby (DateTime)a.Element("Date") ascending
                                      select new CalendarioEnt
                                      {
                                          // Return leg: rounds above the half-season count.
                                          // Giornata is renumbered from 1, so with a count of 19,
                                          // round 25 is shown as giornata 6.
                                          Id = a.Element("Id") == null || a.Element("Id").Value == "" ? "" : a.Element("Id").Value,
                                          FixtureId = a.Element("Id") == null || a.Element("Id").Value == "" ? "" : a.Element("Id").Value,
                                          Time = a.Element("Time") == null || a.Element("Time").Value == "" ? "" : a.Element("Time").Value,
                                          SquadraHome = a.Element("HomeTeam").Value,
                                          SquadraAway = a.Element("AwayTeam").Value,
                                          Risultato = a.Element("HomeGoals") == null || a.Element("AwayGoals").Value == null ? "" : a.Element("HomeGoals").Value + ":" + a.Element("AwayGoals").Value,
                                          AndataRitorno = "A",
                                          Data = ((DateTime)a.Element("Date")).ToString("ddd") + " " + ((DateTime)a.Element("Date")).ToString("d"),
                                          Giornata = (int)a.Element("Round") < numPartiteGirone + 1 ? a.Element("Round").Value : ((int)a.Element("Round") - numPartiteGirone).ToString(),
                                          Ora = ((DateTime)a.Element("Date")).ToString("t"),
                                          Torneo = a.Element("League").Value,
                                          Videos = a.Element("Video") != null && a.Element("Video").Value != "" ?
                                                (from g in a.Element("Video").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                 select new Video { Base = g.IndexOf("*") > -1 ? g.Substring(0, g.IndexOf("*")) : "", Url = g.IndexOf("*") > -1 ? g.Substring(g.IndexOf("*") + 1) : "" }).ToList()
                                                 : new List<Video>(),
                                          HomeStemma = (from squadra in Global.SquadreList
                                                        where squadra.Value.XmlSoccerTeamID == a.Element("HomeTeam_Id").Value.ToLower()
                                                        select squadra.Value.Stemma).FirstOrDefault(),
                                          AwayStemma = (from squadra in Global.SquadreList
                                                        where squadra.Value.XmlSoccerTeamID == a.Element("AwayTeam_Id").Value.ToLower()
                                                        select squadra.Value.Stemma).FirstOrDefault(),
                                      }).ToList();

            //Calendario Coppe
            _calendarioCoppeList = (from a in xmlDocCalendario.Descendants("Match")
                                    where a.Element("League").Value.ToLower() != SerieDaVisualizzare.Nome.ToLower()
                                    orderby (DateTime)a.Element("Date") ascending
                                    select new CalendarioEnt
                                    {
                                        // Every match whose league differs from the selected
                                        // series lands here, regardless of round; Giornata keeps
                                        // the raw round text, or "" when it is missing or empty.
                                        Id = a.Element("Id") == null || a.Element("Id").Value == "" ? "" : a.Element("Id").Value,
                                        FixtureId = a.Element("Id") == null || a.Element("Id").Value == "" ? "" : a.Element("Id").Value,
                                        Time = a.Element("Time") == null || a.Element("Time").Value == "" ? "" : a.Element("Time").Value,
                                        SquadraHome = a.Element("HomeTeam").Value,
                                        SquadraAway = a.Element("AwayTeam").Value,
                                        Risultato = a.Element("HomeGoals") == null || a.Element("AwayGoals").Value == null ? "" : a.Element("HomeGoals").Value + ":" + a.Element("AwayGoals").Value,
                                        AndataRitorno = "A",
                                        Data = ((DateTime)a.Element("Date")).ToString("ddd") + " " + ((DateTime)a.Element("Date")).ToString("d"),
                                        Giornata = a.Element("Round") == null || a.Element("Round").Value == "" ? "" : a.Element("Round").Value,
                                        Ora = ((DateTime)a.Element("Date")).ToString("t"),
                                        Torneo = a.Element("League").Value,
                                        Videos = a.Element("Video") != null && a.Element("Video").Value != "" ?
                                                (from g in a.Element("Video").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                                 select new Video { Base = g.IndexOf("*") > -1 ? g.Substring(0, g.IndexOf("*")) : "", Url = g.IndexOf("*") > -1 ? g.Substring(g.IndexOf("*") + 1) : "" }).ToList()
                                                 : new List<Video>(),
                                        HomeStemma = (from squadra in Global.SquadreList
                                                      where squadra.Value.XmlSoccerTeamID == a.Element("HomeTeam_Id").Value.ToLower()
                                                      select squadra.Value.Stemma).FirstOrDefault(),
                                        AwayStemma = (from squadra in Global.SquadreList
                                                      where squadra.Value.XmlSoccerTeamID == a.Element("AwayTeam_Id").Value.ToLower()
                                                      select squadra.Value.Stemma).FirstOrDefault(),
                                    }).ToList();

            // The lists may be built on a background thread (see GetCalendario), so the page
            // rebuild is marshalled to the UI thread; nothing is drawn when no View is attached.
            Device.BeginInvokeOnMainThread(() =>
            {
                View?.CreaCalendario();
            });
        }

        /// <summary>
        /// Returns every match of the team dated from four hours before now onward, in any
        /// competition, ordered by date. It returns an empty list when the fetch throws or yields
        /// no text. Because it goes through GetCalendario, it also re-renders the calendar view and
        /// may start a background refresh.
        /// </summary>
        public async Task<List<CalendarioEnt>> GetCalendarioCompletoSquadra()
        {
            // The problem flag is reset here too, even though an error makes this method return an
            // empty list rather than setting the flag.
            await Global.AttendiInizizializzazione();

            ProblemaRicezioneDati(false);

            // This local shadows the field of the same name, so parsing here leaves the field set
            // by MostraCalendarioSquadra untouched.
            XDocument xmlDocCalendario = new XDocument();
            try
            {
                await GetCalendario();
            }
            catch (Exception)
            {
                // Any exception from the fetch is swallowed and reported to the caller only as an
                // empty list.
                return new List<CalendarioEnt>();
            }

            // Covers the case where GetCalendario finished without throwing but both downloads
            // produced nothing.
            if (_calendario == null || _calendario == "")
            {
                return new List<CalendarioEnt>();
            }

            XNamespace defaultNamespace = "http://xmlsoccer.com";

            // Parses the text again rather than reusing the document MostraCalendarioSquadra built
            // from it.
            TextReader textReader = new StringReader(_calendario);
            xmlDocCalendario = XDocument.Load(textReader);

            //Calendario 
            return (from a in xmlDocCalendario.Descendants("Match")
                    where (DateTime)a.Element("Date") >= DateTime.Now.AddHours(-4)
                    orderby (DateTime)a.Element("Date") ascending
                    select new CalendarioEnt
                    {
                        // The four-hour window keeps matches in progress: at 20:00, a match dated
                        // 16:00 is still included. Round and League are null-checked here, unlike
                        // in the per-league lists.
                        Id = a.Element("Id") == null || a.Element("Id").Value == "" ? "" : a.Element("Id").Value,
                        FixtureId = a.Element("Id") == null || a.Element("Id").Value == "" ? "" : a.Element("Id").Value,
                        Time = a.Element("Time") == null || a.Element("Time").Value == "" ? "" : a.Element("Time").Value,
                        SquadraHome = a.Element("HomeTeam").Value,
                        SquadraAway = a.Element("AwayTeam").Value,
                        Risultato = a.Element("HomeGoals") == null || a.Element("AwayGoals").Value == null ? "" : a.Element("HomeGoals").Value + ":" + a.Element("AwayGoals").Value,
                        AndataRitorno = "A",
                        Data = ((DateTime)a.Element("Date")).ToString("ddd") + " " + ((DateTime)a.Element("Date")).ToString("d"),
                        Giornata = a.Element("Round") != null ? a.Element("Round").Value : "",
                        Ora = ((DateTime)a.Element("Date")).ToString("t"),
                        Torneo = a.Element("League") != null ? a.Element("League").Value : "",
                        Videos = a.Element("Video") != null && a.Element("Video").Value != "" ?
                                (from g in a.Element("Video").Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                                 select new Video { Base = g.IndexOf("*") > -1 ? g.Substring(0, g.IndexOf("*")) : "", Url = g.IndexOf("*") > -1 ? g.Substring(g.IndexOf("*") + 1) : "" }).ToList()
                                 : new List<Video>(),
                        HomeStemma = (from squadra in Global.SquadreList
                                      where squadra.Value.XmlSoccerTeamID == a.Element("HomeTeam_Id").Value.ToLower()
                                      select squadra.Value.Stemma).FirstOrDefault(),
                        AwayStemma = (from squadra in Global.SquadreList
                                      where squadra.Value.XmlSoccerTeamID == a.Element("AwayTeam_Id").Value.ToLower()
                                      select squadra.Value.Stemma).FirstOrDefault(),
                    }).ToList();
        }

        /// <summary>
        /// Raw calendar XML. The fetch code writes the field directly, so the Calendario change
        /// notification is not raised by a download.
        /// </summary>
        private string _calendario;
        public string Calendario
        {
            get { return _calendario; }
            set 
            {
                _calendario = value;
                RaisePropertyChanged("Calendario");
            }
        }

        private string _seasonMatch;
        public string SeasonMatch
        {
            get { return _seasonMatch; }
            set
            {
                _seasonMatch = value;
                RaisePropertyChanged("SeasonMatch");
            }
        }

        /// <summary>
        /// Matches outside the selected league; filled by MostraCalendarioSquadra.
        /// </summary>
        private List<CalendarioEnt> _calendarioCoppeList;
        public List<CalendarioEnt> CalendarioCoppeList
        {
            get { return _calendarioCoppeList; }
            set
            {
                _calendarioCoppeList = value;
                RaisePropertyChanged("CalendarioCoppeList");
            }
        }

        /// <summary>
        /// First half of the league season; filled by MostraCalendarioSquadra through the backing
        /// field.
        /// </summary>
        private List<CalendarioEnt> _calendarioAndataList;
        public List<CalendarioEnt> CalendarioAndataList
        {
            get { return _calendarioAndataList; }
            set
            {
                _calendarioAndataList = value;
                RaisePropertyChanged("CalendarioListAndata");
            }
        }

        /// <summary>
        /// Second half of the league season, with giornata numbers restarted from 1.
        /// </summary>
        private List<CalendarioEnt> _calendarioRitornoList;
        public List<CalendarioEnt> CalendarioRitornoList
        {
            get { return _calendarioRitornoList; }
            set
            {
                _calendarioRitornoList = value;
                RaisePropertyChanged("CalendarioListRitorno");
            }
        }

        /// <summary>
        /// Each of the four Abilita methods shows exactly one panel, gives its button opacity 1 and
        /// the other three Global.OpacityValue, then logs a usage entry under "cal" with a panel
        /// code.
        /// </summary>
        public void AbilitaCalendarioAndata()
        {
            CalendarioAndataIsVisible = true;
            CalendarioRitornoIsVisible = false;
            CalendarioCoppeIsVisible = false;
            StatisticheIsVisible = false;

            CalendarioAndataButtonOpacity = 1;
            CalendarioRitornoButtonOpacity = Global.OpacityValue;
            CalendarioCoppeButtonOpacity = Global.OpacityValue;
            StatisticheButtonOpacity = Global.OpacityValue;

            App.MainModel.AggiungiUtilizzoApp("cal", "and", "");
        }
        /// <summary>
        /// Same pattern as AbilitaCalendarioAndata, for the return-leg panel (usage code "rit").
        /// </summary>
        public void AbilitaCalendarioRitorno()
        {
            CalendarioAndataIsVisible = false;
            CalendarioRitornoIsVisible = true;
            CalendarioCoppeIsVisible = false;
            StatisticheIsVisible = false;

            CalendarioAndataButtonOpacity = Global.OpacityValue;
            CalendarioRitornoButtonOpacity = 1;
            CalendarioCoppeButtonOpacity = Global.OpacityValue;
            StatisticheButtonOpacity = Global.OpacityValue;

            App.MainModel.AggiungiUtilizzoApp("cal", "rit", "");
        }
        /// <summary>
        /// Same pattern, for the cup panel (usage code "cup").
        /// </summary>
        public void AbilitaCalendarioCoppe()
        {
            CalendarioAndataIsVisible = false;
            CalendarioRitornoIsVisible = false;
            CalendarioCoppeIsVisible = true;
            StatisticheIsVisible = false;

            CalendarioAndataButtonOpacity = Global.OpacityValue;
            CalendarioRitornoButtonOpacity = Global.OpacityValue;
            CalendarioCoppeButtonOpacity = 1;
            StatisticheButtonOpacity = Global.OpacityValue;

            App.MainModel.AggiungiUtilizzoApp("cal", "cup", "");
        }
        /// <summary>
        /// Same pattern, for the standings panel (usage code "stat").
        /// </summary>
        public void AbilitaStatistiche()
        {
            CalendarioAndataIsVisible = false;
            CalendarioRitornoIsVisible = false;
            CalendarioCoppeIsVisible = false;
            StatisticheIsVisible = true;

            CalendarioAndataButtonOpacity = Global.OpacityValue;
            CalendarioRitornoButtonOpacity = Global.OpacityValue;
            CalendarioCoppeButtonOpacity = Global.OpacityValue;
            StatisticheButtonOpacity = 1;

            App.MainModel.AggiungiUtilizzoApp("cal", "stat", "");
        }

        /// <summary>
        /// Opacity of the tab button; 1 marks the selected tab, and the others receive
        /// Global.OpacityValue.
        /// </summary>
        private double _calendarioAndataButtonOpacity;
        public double CalendarioAndataButtonOpacity
        {
            get { return _calendarioAndataButtonOpacity; }
            set { _calendarioAndataButtonOpacity = value; RaisePropertyChanged("CalendarioAndataButtonOpacity"); }
        }
        private double _calendarioRitornoButtonOpacity;
        public double CalendarioRitornoButtonOpacity
        {
            get { return _calendarioRitornoButtonOpacity; }
            set { _calendarioRitornoButtonOpacity = value; RaisePropertyChanged("CalendarioRitornoButtonOpacity"); }
        }
        private double _calendarioCoppeButtonOpacity;
        public double CalendarioCoppeButtonOpacity
        {
            get { return _calendarioCoppeButtonOpacity; }
            set { _calendarioCoppeButtonOpacity = value; RaisePropertyChanged("CalendarioCoppeButtonOpacity"); }
        }
        private double _statisticheButtonOpacity;
        public double StatisticheButtonOpacity
        {
            get { return _statisticheButtonOpacity; }
            set { _statisticheButtonOpacity = value; RaisePropertyChanged("StatisticheButtonOpacity"); }
        }

        /// <summary>
        /// Visibility of each panel, bound by the page; the Abilita methods keep exactly one of the
        /// four true.
        /// </summary>
        private bool _calendarioAndataIsVisible;
        public bool CalendarioAndataIsVisible
        {
            get { return _calendarioAndataIsVisible; }
            set { _calendarioAndataIsVisible = value; RaisePropertyChanged("CalendarioAndataIsVisible"); }
        }
        private bool _calendarioRitornoIsVisible;
        public bool CalendarioRitornoIsVisible
        {
            get { return _calendarioRitornoIsVisible; }
            set { _calendarioRitornoIsVisible = value; RaisePropertyChanged("CalendarioRitornoIsVisible"); }
        }
        private bool _calendarioCoppeIsVisible;
        public bool CalendarioCoppeIsVisible
        {
            get { return _calendarioCoppeIsVisible; }
            set { _calendarioCoppeIsVisible = value; RaisePropertyChanged("CalendarioCoppeIsVisible"); }
        }
        private bool _statisticheIsVisible;
        public bool StatisticheIsVisible
        {
            get { return _statisticheIsVisible; }
            set { _statisticheIsVisible = value; RaisePropertyChanged("StatisticheIsVisible"); }
        }

        /// <summary>
        /// Plain property without change notification.
        /// </summary>
        private string _partitaId;
        public string PartitaId
        {
            get { return _partitaId; }
            set { _partitaId = value; }
        }
        public RelayCommand<CalendarioEnt> DettaglioPartitaCommand { get; private set; }

        /// <summary>
        /// Disables the detail command for a null match or an empty Id; the mapping code turns a
        /// missing Id into "", so such rows cannot be opened.
        /// </summary>
        bool CanDettaglioPartita(CalendarioEnt match)
        {
            if (match == null || match.Id == "")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Keeps a reference to the last detail page pushed.
        /// </summary>
        DettaglioPartitaPage _dettaglioPartitaPage;

        /// <summary>
        /// Fetches the match by FixtureId and opens the detail page only when the returned text
        /// contains "Match Finished". Any other result, including null or "", shows an alert
        /// instead. async void: exceptions are not returned to the command.
        /// </summary>
        async void DettaglioPartita(CalendarioEnt match)
        {
            BusyRunning = true;

            // Shows download progress through ParseServiceMatch while it waits.
            string matchEnt = await GetMatchByMatchId(match.FixtureId);

            if (matchEnt != null && matchEnt != "" && matchEnt.Contains("Match Finished"))
            {
                // Fills the shared detail model before VisualizzaDettaglioPartita runs, since that
                // call works from these values; the pivot is reset to its first page.
                App.DettaglioPartitaModel.SeasonMatch = matchEnt;
                App.DettaglioPartitaModel.Videos = match.Videos;
                App.DettaglioPartitaModel.PartitaId = match.Id;
                App.DettaglioPartitaModel.FixtureId = match.Id;
                App.DettaglioPartitaModel.DettaglioPivotIndex = 0;

                // Navigation happens only when the detail model reports success; otherwise the
                // user stays on the calendar with no message.
                if (await App.DettaglioPartitaModel.VisualizzaDettaglioPartita())
                {
                    _dettaglioPartitaPage = new DettaglioPartitaPage();
                    await View.Navigation.PushAsync(_dettaglioPartitaPage);
                    BusyRunning = false;
                }

                // The usage entry is logged whenever the match was finished, whether or not the
                // page opened.
                App.MainModel.AggiungiUtilizzoApp("cal", "dett", match.Id);
            }
            else
            {
                // The alert title is the localized app name with "<team>" replaced by
                // App.SquadraApp.
                string buttonText = Resx.AppResources.dettaglinonpresenti;
                await View.DisplayAlert(Resx.AppResources.appname.Replace("<team>", App.SquadraApp), buttonText, "Ok");
            }

            // Reached on every path that does not throw, so the busy indicator is cleared even
            // when the page was not opened.
            BusyRunning = false;
        }

        /// <summary>
        /// Raw standings XML; the fetch code writes the field directly, so no notification is
        /// raised by a download.
        /// </summary>
        private string _statisticheSquadra;
        public string StatisticheSquadra
        {
            get { return _statisticheSquadra; }
            set
            {
                _statisticheSquadra = value;
                RaisePropertyChanged("StatisticheSquadra");
            }
        }

        /// <summary>
        /// Parses the standings, ranks teams by points and publishes the row of
        /// SquadraDaVisualizzare as StatisticheSquadraEnt.
        /// </summary>
        public void MostraStatisticheSquadra()
        {
            // Standings elements use this namespace, so every lookup below is qualified with ns.
            XNamespace ns = "http://xmlsoccer.com/LeagueStanding";

            TextReader textReader = new StringReader(_statisticheSquadra);
            xmlDocStatisticheSquadra = XDocument.Load(textReader);

            // Sorted by points as integers, highest first. The query is lazy and runs during the
            // loop below, which stops at the selected team.
            var statSquadra = from a in xmlDocStatisticheSquadra.Descendants(ns + "TeamLeagueStanding")
                              orderby (int)a.Element(ns + "Points") descending
                              select new ClassificaEnt
                              {
                                  // The series label comes from the current selection, not from
                                  // the XML.
                                  Serie = SerieDaVisualizzare.Descrizione,
                                  NomeSquadra = a.Element(ns + "Team").Value,
                                  Punti = a.Element(ns + "Points").Value,
                                  Giocate = a.Element(ns + "Played").Value,
                                  GiocateHome = a.Element(ns + "PlayedAtHome").Value,
                                  GiocateAway = a.Element(ns + "PlayedAway").Value,
                                  Vinte = a.Element(ns + "Won").Value,
                                  Pareggiate = a.Element(ns + "Draw").Value,
                                  Perse = a.Element(ns + "Lost").Value,
                                  GoalFatti = a.Element(ns + "Goals_For").Value,
                                  GoalSubiti = a.Element(ns + "Goals_Against").Value,
                                  DiffReti = ((int)a.Element(ns + "Goals_For") - (int)a.Element(ns + "Goals_Against")).ToString(),
                                  CartelliniGialli = a.Element(ns + "YellowCards").Value,
                                  CartelliniRossi = a.Element(ns + "RedCards").Value,
                                  NumeroTiri = a.Element(ns + "NumberOfShots").Value,
                                  Stemma = (from squadra in Global.SquadreList
                                            where squadra.Value.XmlSoccerTeamID == a.Element(ns + "Team_Id").Value.ToLower()
                                            select squadra.Value.Stemma).FirstOrDefault(),

                              };

            // Standard competition ranking: PosizioneClassifica is the rank of the current points
            // group and Posizione counts teams in that group. For points 10, 10, 8 the ranks are
            // 1, 1 and 3.
            int Posizione = 1;
            string PuntiCorrente = "";
            int PosizioneClassifica = 0;

            // Tracing 10, 10, 8: first row 0+1=1; second row equal points, Posizione becomes 2;
            // third row 1+2=3.
            foreach (ClassificaEnt c in statSquadra)
            {
                // Points are compared as text here, while the sort used integers; equal values
                // compare equal either way.
                if (c.Punti != PuntiCorrente)
                {
                    PosizioneClassifica = PosizioneClassifica + Posizione;
                    PuntiCorrente = c.Punti;
                    Posizione = 1;
                }
                else
                {
                    // Another team tied on points: rank stays and the group grows, so the next
                    // group's rank skips ahead.
                    Posizione = Posizione + 1;
                }

                // Team names are compared case-insensitively. When no row matches,
                // StatisticheSquadraEnt keeps its previous value.
                if (c.NomeSquadra.ToLower() == SquadraDaVisualizzare.Nome.ToLower())
                {
                    c.Posizione = PosizioneClassifica.ToString();
                    StatisticheSquadraEnt = c;
                    break;
                }
            }

            // Raised even when no team matched, so bindings re-read the current value.
            RaisePropertyChanged("StatisticheSquadraEnt");
        }

        private ClassificaEnt _statisticheSquadraEnt;
        public ClassificaEnt StatisticheSquadraEnt
        {
            get { return _statisticheSquadraEnt; }
            set
            {
                _statisticheSquadraEnt = value;
                RaisePropertyChanged("StatisticheSquadraEnt");
            }
        }

        /// <summary>
        /// Notifying flag for a standings-specific problem; nothing in this class sets it.
        /// </summary>
        private bool _problemaRicezioneDatiStatistiche;
        public bool ProblemaRicezioneDatiStatistiche
        {
            get { return _problemaRicezioneDatiStatistiche; }
            set
            {
                _problemaRicezioneDatiStatistiche = value;
                RaisePropertyChanged("ProblemaRicezioneDatiStatistiche");
            }
        }

        public RelayCommand<CalendarioEnt> MostraVideoPartitaCommand { get; private set; }

        /// <summary>
        /// Always executable; MostraVideoPartita itself ignores a null match.
        /// </summary>
        bool CanMostraVideoPartita(CalendarioEnt matchId)
        {
            return true;
        }

        DettaglioVideoPage _dettaglioVideoPage;
        /// <summary>
        /// Hands the match's whole video list to the shared video model and starts on the first
        /// entry's Url, then pushes a new video page.
        /// </summary>
        public async void MostraVideoPartita(CalendarioEnt match)
        {
            if (match != null)
            {
                App.DettaglioVideoModel.VideoList = match.Videos;
                App.DettaglioVideoModel.VideoUrl = match.Videos.ElementAt(0).Url;

                _dettaglioVideoPage = new DettaglioVideoPage();
                await View.Navigation.PushAsync(_dettaglioVideoPage);
            }
        }

        #endregion

        #region GetCalendario

        /// <summary>
        /// Loads the team's calendar text into _calendario and renders it. When the first call with
        /// true returns nothing, a second call with false runs with progress shown as phase 1 of 2.
        /// Otherwise the first result is shown at once and a background fetch with false replaces
        /// it only when it differs and is not empty.
        /// </summary>
        public async Task GetCalendario()
        {
            // Resets progress before either download path.
            DownloadProgress = 0;

            _calendario = await ParseServiceCalendario.GetCalendario(SquadraDaVisualizzare.XmlSoccerTeamID, true);

            if (_calendario == null || _calendario == "")
            {
                DownloadProgressVisible = true;

                // Set so that GetStatistiche, called next, skips its first result and downloads
                // again as phase 2.
                forzaLetturaStatistiche = true;

                NumeroFasiProgress = 2;
                FaseProgress = 1;
                // The handler is attached only around this download and removed right after, so
                // other downloads do not move this progress value.
                ParseServiceCalendario.DownloadProgress += ParseServiceCalendario_DownloadProgress;
                _calendario = await ParseServiceCalendario.GetCalendario(SquadraDaVisualizzare.XmlSoccerTeamID, false);
                // Unsubscribing does not run if the await throws; the exception then reaches the
                // caller's catch.
                ParseServiceCalendario.DownloadProgress -= ParseServiceCalendario_DownloadProgress;

                if (_calendario == null || _calendario == "")
                {
                    ProblemaRicezioneDati(true);
                }
                else
                {
                    // Rendering happens only after non-empty text arrived; empty text flags the
                    // problem instead.
                    MostraCalendarioSquadra();
                }
            }
            else
            {
                // Shows the first result before any refresh, so the page fills without waiting for
                // the second download.
                MostraCalendarioSquadra();

                // Not awaited: GetCalendario returns at once, and the refresh may finish after
                // GetStatistiche has already started.
                Task.Run(async () =>
                {
                    DownloadProgressVisible = true;

                    // Cleared inside the background task, so the standings code may still read the
                    // earlier value before this line runs.
                    forzaLetturaStatistiche = false;

                    NumeroFasiProgress = 1;
                    ParseServiceCalendario.DownloadProgress += ParseServiceCalendario_DownloadProgress;
                    string onlineCalendario = await ParseServiceCalendario.GetCalendario(SquadraDaVisualizzare.XmlSoccerTeamID, false);
                    ParseServiceCalendario.DownloadProgress -= ParseServiceCalendario_DownloadProgress;

                    DownloadProgressVisible = false;

                    // Re-renders only when the new text is non-empty and differs from the shown
                    // text; an unchanged download keeps the existing lists.
                    if (_calendario != onlineCalendario)
                    {
                        if (onlineCalendario != null && onlineCalendario != "")
                        {
                            _calendario = onlineCalendario;
                            MostraCalendarioSquadra();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Converts progress to a 0–340 scale: 50 of 100 gives 170, and a full download gives 340.
        /// </summary>
        void ParseServiceCalendario_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            DownloadProgress = e.Progr * 340 / e.Totale;
        }

        #endregion

        /// <summary>
        /// Set by GetCalendario when its first call returned nothing; it makes GetStatistiche skip
        /// its first result and download again.
        /// </summary>
        bool forzaLetturaStatistiche = false;
        /// <summary>
        /// Loads the standings of SerieDaVisualizzare.Key into _statisticheSquadra and renders the
        /// selected team's row. It mirrors GetCalendario: a first call with true, and a second call
        /// with false when that is empty or when the flag forces it; otherwise it shows the first
        /// result and refreshes in the background.
        /// </summary>
        public async Task GetStatistiche()
        {
            _statisticheSquadra = await ParseServiceStatistiche.GetLeaderBoard(SerieDaVisualizzare.Key, true);

            // The flag forces the second download even when the first returned text, so both data
            // sets come from the same kind of call.
            if (_statisticheSquadra == null || _statisticheSquadra == "" || forzaLetturaStatistiche)
            {
                // Second phase of the two-phase progress that GetCalendario set up.
                FaseProgress = 2;
                DownloadProgressVisible = true;
                // The progress handler is attached to the calendar service instance, while the
                // download runs on the standings instance.
                ParseServiceCalendario.DownloadProgress += ParseServiceCalendario_DownloadProgress;
                _statisticheSquadra = await ParseServiceStatistiche.GetLeaderBoard(SerieDaVisualizzare.Key, false);
                DownloadProgressVisible = false;
                ParseServiceCalendario.DownloadProgress -= ParseServiceCalendario_DownloadProgress;

                if (_statisticheSquadra == null || _statisticheSquadra == "")
                {
                    ProblemaRicezioneDati(true);
                }
                else
                {
                    MostraStatisticheSquadra();
                }
            }
            else
            {
                MostraStatisticheSquadra();

                // Not awaited; the refresh re-renders only when the new text is non-empty and
                // differs from the shown text.
                Task.Run(async () =>
                {
                    string onlineStatistiche = await ParseServiceStatistiche.GetLeaderBoard(SerieDaVisualizzare.Key, false);

                    if (_statisticheSquadra != onlineStatistiche)
                    {
                        if (onlineStatistiche != null && onlineStatistiche != "")
                        {
                            _statisticheSquadra = onlineStatistiche;
                            MostraStatisticheSquadra();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Downloads one match's text by id and returns it unchanged, possibly null or empty;
        /// DettaglioPartita decides whether it is usable.
        /// </summary>
        public async Task<string> GetMatchByMatchId(string matchId)
        {
            // Progress restarts at 0 and is driven by ParseServiceMatch only for the length of
            // this call.
            DownloadProgress = 0;

            DownloadProgressVisible = true;
            ParseServiceMatch.DownloadProgress += ParseServiceCalendario_DownloadProgress;
            string partita = await ParseServiceMatch.GetMatchByMatchId(matchId);
            DownloadProgressVisible = false;
            ParseServiceMatch.DownloadProgress -= ParseServiceCalendario_DownloadProgress;

            // If the service throws, visibility and subscription are not reset and the exception
            // reaches the caller.
            return partita;
        }

    }
}
