using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Services;
using ElneRen.Views;
using GalaSoft.MvvmLight.Command;
using HtmlAgilityPack;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ServiceModel.Syndication;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Auth;
using Xamarin.Forms;
using WebClient = ElneRen.Common.Classes.WebClient;

namespace ElneRen.ViewModel
{
    /// <summary>
    /// One instance drives the news page and the detail, info and poll pages opened from it; most
    /// state lives in instance fields that are changed both by UI commands and by background
    /// cache-refresh tasks.
    /// </summary>
    public class NotizieModel : ModelBase
    {
        /// <summary>
        /// Selects the loader that VisualizzaNotizie_run calls: web feeds go through CaricaNotizie
        /// and Twitter through CaricaNotizieTwitter. CaricaFontiList passes true to FontiList only
        /// for the Twitter value.
        /// </summary>
        public enum ModalitaNotizieEnum
        {
            NotizieWeb = 0,
            NotizieTwitter = 1
        }
        private NewsEnt _fonteVisualizzata;
        private ModalitaNotizieEnum modalitaNotizie;
        private TipiDiNotizie _tipoDiNotizie;
        private SquadraEnt squadraDaVisualizzare;
        private bool _fonteDefault;     
        /// <summary>
        /// Fixed at 40. LikeNotizie sizes its placeholder list with it, so the list holds 40 empty
        /// strings.
        /// </summary>
        public int numeroMaxNotizie { get {  return 40; } }
        private string _url;
        private bool _notizieRaggruppate;       
        private bool _rileggiNotizie;
        /// <summary>
        /// Per-request timeout for feed downloads. Each loader resets it: 3 seconds when several
        /// sources are grouped and 10 seconds for a single source. GetStringAsync reads the current
        /// value as well.
        /// </summary>
        private TimeSpan newsTimeout = new TimeSpan(0, 0, 3);        
        private List<string> currentFeeds;
        private NotiziaEnt notizia;
        /// <summary>
        /// Guards the loaders against re-entry. It is set once a load begins and cleared at the
        /// end. AggiornaNotizieFonte and VisualizzaNotizie(string) clear it first, so a reload they
        /// request is not blocked by a stale flag.
        /// </summary>
        private bool caricamentoNotizieInCorso;      
        private bool _fontiNotizieIsVisible;
        /// <summary>
        /// These hold the oldest publication date of the last load and the moment that load ended.
        /// Both start at DateTime.MinValue, and AggiornaLikeNotizie uses them as the window for
        /// likes and comments.
        /// </summary>
        private DateTime dataNotiziaDa;
        private DateTime dataNotiziaA;
        private List<NotiziaEnt> _notizieList;
        private System.Collections.ObjectModel.ObservableCollection<View> _notizieItemList;
        private List<NotiziaEnt> _currentNews;
        private int _notizieIndex;
        public List<NewsEnt> _fontiList;
        private int _fonteIndex;
        private int _notiziaIndex;

        public string FonteAttuale = "";
        private string _fonte = "";
        /// <summary>
        /// Raw feed or tweet text keyed by URL for the current session. The persisted copy lives in
        /// CrossSettings under a key derived from the URL. AggiornaNotizieFonte replaces the
        /// dictionary to empty the session copy.
        /// </summary>
        private Dictionary<string, string> notizieCacheDict = new Dictionary<string, string>();
        /// <summary>
        /// Stays at -1 until CurrentNewsSmall copies _notiziaIndex into NotiziaDettaglioIndex.
        /// </summary>
        private int _notiziaDettaglioIndex = -1;

        private IList<YourLikeEnt> yourLikeEntList;
        private IList<LikeEnt> likeEntNotizie;
        private IList<LikeEnt> commentiEntNotizie;
        private Dictionary<string, IList<string>> likeNotizie;
        private bool aggiungiLikeInCorso;
        /// <summary>
        /// Four separate cloud service instances, each created in the constructor. They serve news
        /// bundles, likes and comments (including the local YourLike store), polls and
        /// notifications respectively.
        /// </summary>
        private ICloudService ParseServiceNotizie;
        private ICloudService ParseServiceLike;
        private ICloudService ParseServiceSondaggi;
        private ICloudService ParseServiceNotifiche;
        /// <summary>
        /// Two timers from App.CreateService. timerService re-reads live matches and
        /// timerServiceMatches rotates the match shown. AttivaTimerMatchTeam creates them, and
        /// DisattivaTimerMatchTeam detaches and drops them.
        /// </summary>
        private ITimerService timerService;
        private ITimerService timerServiceMatches;
        
        /// <summary>
        /// Selects whose news SwapTipoNotizie shows: Squadra uses Global.SquadraPreferita and
        /// Generiche uses the team built from App.SquadraApp. Setting ModalitaNotizie resets it to
        /// Squadra.
        /// </summary>
        private enum tipoNotizieEnum
        {
            Squadra,
            Generiche
        }
        private tipoNotizieEnum tipoNotizie;
        /// <summary>
        /// Wires every command to its handler and can-execute check, then creates the four cloud
        /// services. The fields are still null at this point, so each null check leads to a new
        /// service.
        /// </summary>
        public NotizieModel()
        {
            VisualizzaNotizieCommand = new RelayCommand<string>(VisualizzaNotizie, CanVisualizzaNotizie);
            DettaglioNotiziaCommand = new RelayCommand(DettaglioNotizia, CanDettaglioNotizia);
            ApriDettaglioNotiziaCommand = new RelayCommand<NotiziaEnt>(ApriDettaglioNotizia, CanApriDettaglioNotizia);
            AggiornaNotizieFonteCommand = new RelayCommand(AggiornaNotizieFonte, CanAggiornaNotizieFonte);
            ScegliNotizieCommand = new RelayCommand(ScegliNotizie, CanScegliNotizie);            
            CambiaNotificaNotizieCommand = new AsyncCommand<NewsEnt>(CambiaNotificaNotizie, CanCambiaNotificaNotizie);
            CondividiNotiziaCommand = new AsyncCommand<string>(CondividiNotizia, CanCondividiNotizia);
            CommentiNotiziaCommand = new AsyncCommand<object>(CommentiNotizia, CanCommentiNotizia);
            SwapTipoNotizieCommand = new RelayCommand(SwapTipoNotizie, CanSwapTipoNotizie);
            AggiungiLikeCommand = new RelayCommand<object>(AggiungiLike, CanAggiungiLike);
            DisattivaTimerMatchTeamCommand = new AsyncCommand<object>(DisattivaTimerMatchTeam, CanDisattivaTimerMatchTeam);
            ApriElencoNotificheCommand = new RelayCommand(ApriElencoNotifiche, CanApriElencoNotifiche);
            ChiudiElencoNotificheCommand = new RelayCommand(ChiudiElencoNotifiche, CanChiudiElencoNotifiche);
            InfoNotiziaCommand = new AsyncCommand<string>(InfoNotizia, CanInfoNotizia);
            ApriCommentiNotiziaCommand = new RelayCommand<LikeEnt>(ApriCommentiNotizia, CanApriCommentiNotizia);
            ParticipaSondaggioCommand = new AsyncCommand<SondaggioEnt>(ParticipaSondaggio, CanParticipaSondaggio);
            if (ParseServiceLike == null)
            {
                ParseServiceLike = App.CreateService.CloudService();
            }
            if (ParseServiceNotizie == null)
            {
                ParseServiceNotizie = App.CreateService.CloudService();                
            }
            if (ParseServiceSondaggi == null)
            {
                ParseServiceSondaggi = App.CreateService.CloudService();
            }
            if (ParseServiceNotifiche == null)
            {
                ParseServiceNotifiche = App.CreateService.CloudService();
            }
        }
        public ModalitaNotizieEnum ModalitaNotizie
        {
            get
            {
                return modalitaNotizie;
            }
            // Setting the mode resets the team toggle to Squadra. In multi-team builds it also
            // empties the source list, so the next CaricaFontiList rebuilds it for the new mode.
            // No change event is raised.
            set
            {
                if (App.MultiTeam)
                {
                    _fontiList = new List<NewsEnt>();
                }
                tipoNotizie = tipoNotizieEnum.Squadra;
                modalitaNotizie = value;
            }
        }
        
        public GalaSoft.MvvmLight.Command.RelayCommand AggiornaNotizieFonteCommand { get; private set; }
        /// <summary>
        /// Target of every redraw and navigation call (CreaNotizie, CreaItemCommento,
        /// CreaItemSondaggi, CreaToolbar, ScrollToFonte, PushAsync), so it has to be assigned
        /// before a load completes.
        /// </summary>
        public ElneRen.Views.NotiziePage View { get; set; }
        public ElneRen.Views.DettaglioNotiziaPage DettaglioView { private get; set; }
        public bool NotiziePropriaSquadra { get; set; }

        public TipiDiNotizie TipoDiNotizie
        {
            get
            {
                return _tipoDiNotizie;
            }
            set
            {
                _tipoDiNotizie = value;
            }
        }
        /// <summary>
        /// Read-only pass-through that reads Global.SerieSelezionata on every access.
        /// </summary>
        public SerieAbilitate SerieDaVisualizzare
        {
            get
            {
                return Global.SerieSelezionata;
            }            
        }
        /// <summary>
        /// Falls back to Global.SquadraSelezionata whenever the stored team is null. Assigning null
        /// therefore makes the next read follow the global selection again.
        /// </summary>
        public SquadraEnt SquadraDaVisualizzare
        {
            get
            {
                if (squadraDaVisualizzare == null)
                {
                    squadraDaVisualizzare = Global.SquadraSelezionata;
                }
                return squadraDaVisualizzare;
            }
            set
            {
                squadraDaVisualizzare = value;
            }
        }

        private bool CanAggiornaNotizieFonte()
        {
            return true;
        }

        /// <summary>
        /// Forced refresh of the current source. It clears the re-entry flag and the session cache,
        /// waits for global initialisation, then reloads the stored _url and FonteVisualizzata
        /// without rebuilding the source list. Being async void, it is not awaited by the command
        /// that runs it.
        /// </summary>
        private async void AggiornaNotizieFonte()
        {
            caricamentoNotizieInCorso = false;
            notizieCacheDict = new Dictionary<string, string>();
            await Global.AttendiInizizializzazione();
            await VisualizzaNotizie_run();
        }

        public RelayCommand<string> VisualizzaNotizieCommand { get; private set; }
        private bool CanVisualizzaNotizie(string arg)
        {
            return true;
        }

        /// <summary>
        /// Entry point that loads without a command argument. It waits for global initialisation,
        /// builds the source list and shows the first source in priority order. With no enabled
        /// sources nothing is loaded and the error flag stays cleared.
        /// </summary>
        public async Task LeggiNotiziePerIntro()
        {
            Global.ModuloAttuale = "NotizieModel";
            Global.RoutineAttuale = "LeggiNotiziePerIntro";
            ProblemaRicezioneDati(false);
            _notizieIndex = 0;
            await Global.AttendiInizizializzazione();

            _fonteIndex = 0;
            await CaricaFontiList();
            if (_fontiList.Count() > 0)
            {
                await VisualizzaNotizie(_fontiList.ElementAt(_fonteIndex));
            }
        }

        /// <summary>
        /// Handler for VisualizzaNotizieCommand. An empty argument keeps the current FonteAttuale;
        /// any other value replaces it before the source list is rebuilt. Both the re-entry and
        /// like flags are cleared, and both panels are hidden first.
        /// </summary>
        private async void VisualizzaNotizie(string fonte)
        {
            caricamentoNotizieInCorso = false;
            aggiungiLikeInCorso = false;
            FontiNotizieIsVisible = false;
            NotificheIsVisible = false;
            if (fonte != "")
            {
                FonteAttuale = fonte;
            }
            // Stores the requested argument, even when it is empty, as the current page function
            // in settings.
            CrossSettings.Current.AddOrUpdateValue("PaginaAttuale_funzione", fonte);
            // Global.ModuloAttuale, RoutineAttuale and NoteRoutineAttuale record where execution
            // is. The loaders add the numbered markers [1] to [5] to the notes as they proceed.
            Global.ModuloAttuale = "NotizieModel";
            Global.RoutineAttuale = "VisualizzaNotizie";
            Global.NoteRoutineAttuale = "[1] Fonte:  " + fonte;
            ProblemaRicezioneDati(false);
            // Grouped mode comes from the saved NotizieRaggruppate setting, default false. It
            // decides in the loaders whether five sources are merged or one source is shown.
            NotizieRaggruppate = CrossSettings.Current.GetValueOrDefault("NotizieRaggruppate", false);
            _notizieIndex = 0;
            await Global.AttendiInizizializzazione();
            _fonteIndex = 0;
            await CaricaFontiList();
            if (_fontiList.Count() > 0)
            {
                Global.NoteRoutineAttuale = "[2]" + "Fonte:  " + FonteAttuale + " FontiList.Count:  " + _fontiList.Count();
                // The requested key is matched case-insensitively. A key that no enabled source
                // has falls back to the first source in priority order; an empty key uses index 0
                // as well.
                if (FonteAttuale != null && FonteAttuale != "")
                {
                    NewsEnt _fontiDaVisualizzare = _fontiList.Where(f => f.Key.ToLower() == FonteAttuale.ToLower()).FirstOrDefault();
                    if (_fontiDaVisualizzare == null) {
                        await VisualizzaNotizie(_fontiList.ElementAt(0));
                    }
                    else
                    {
                        await VisualizzaNotizie(_fontiList.Where(f => f.Key.ToLower() == FonteAttuale.ToLower()).FirstOrDefault());
                    }
                }
                else
                {
                    await VisualizzaNotizie(_fontiList.ElementAt(_fonteIndex));
                }
            }
            _rileggiNotizie = false;
            RaisePropertyChanged("FontiList");
            // Unlike the lookup above, this match is case-sensitive. VisualizzaNotizie(NewsEnt)
            // has just set FonteAttuale to the source's own Key, and a null result only skips the
            // scroll.
            _fonteVisualizzata = _fontiList.Where(f => f.Key == FonteAttuale).FirstOrDefault();
            // Scrolling the source strip applies only when one source is shown; grouped mode has
            // no single selected source to scroll to.
            if (!_notizieRaggruppate)
            {
                if (FonteVisualizzata != null)
                {
                    View.ScrollToFonte(FonteVisualizzata);
                }
            }
            RaisePropertyChanged("FontiList");
        }

        public NewsEnt FonteVisualizzata
        {
            get
            {
                return _fonteVisualizzata;
            }
            set
            {
                _fonteVisualizzata = value;
            }
        }

        /// <summary>
        /// Starts at index 1 so the first source has no predecessor. If FonteAttuale is first or
        /// not in the list, nothing happens. The method is async void, so callers continue without
        /// waiting for the load.
        /// </summary>
        public async void PrecedenteFonte()
        {
            for (int f = 1; f < _fontiList.Count; f++)
            {
                if (_fontiList.ElementAt(f).Key == FonteAttuale)
                {
                    await VisualizzaNotizie(_fontiList.ElementAt(f-1));
                    View.ScrollToFonte(FonteVisualizzata);
                    break;
                }
            }
        }

        /// <summary>
        /// Stops one short of the end so the last source has no successor. For example, with 4
        /// sources only indices 0 to 2 are compared, and a match at 2 moves to index 3.
        /// </summary>
        public async void ProssimaFonte()
        {
            for (int f = 0; f < _fontiList.Count - 1; f++)
            {
                if (_fontiList.ElementAt(f).Key == FonteAttuale)
                {
                    await VisualizzaNotizie(_fontiList.ElementAt(f + 1));
                    View.ScrollToFonte(FonteVisualizzata);
                    break;
                }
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

        /// <summary>
        /// Shows one source. It loads the user's own likes from local storage once per instance,
        /// marks the chosen source, stores its URL and default flag, runs the loader and records a
        /// usage event. BusyRunning is set on entry and cleared after the load returns.
        /// </summary>
        public async Task VisualizzaNotizie(NewsEnt fonte)
        {
            BusyRunning = true;
            // yourLikeEntList stays loaded after the first call. AggiungiLike edits it and saves
            // it back locally, so it is not re-read on later calls.
            if (yourLikeEntList == null)
            {
                yourLikeEntList = new List<YourLikeEnt>();
                yourLikeEntList = await ParseServiceLike.LeggiDatiDaLocale<IList<YourLikeEnt>>("YourLike",yourLikeEntList);
            }
            string url = fonte.Url;
            FonteVisualizzata = fonte;
            FonteAttuale = fonte.Key;
            Global.NoteRoutineAttuale = "[3]" + "Fonte:  " + fonte + " Url:  " + url;
            // The chosen source gets opacity 1 and the others are dimmed to 0.9, with keys
            // compared case-insensitively.
            foreach (NewsEnt f in _fontiList)
            {
                if (f.Key.ToLower() == fonte.Key.ToLower())
                {
                    f.Opacity = 1;
                }
                else
                {
                    f.Opacity = 0.9;
                }
            }
            // Assigns a fresh list holding the same entries, so a binding that compares list
            // references sees a different object when FontiList is raised.
            _fontiList = _fontiList.ToList();
            RaisePropertyChanged("FontiList");
            _url = url;
            // The default flag decides, in the loaders, whether the newest title is also saved
            // under the general UltimaNotiziaNotificata key.
            _fonteDefault = fonte.Default;
            await VisualizzaNotizie_run();
            App.MainModel.AggiungiUtilizzoApp("news", "list", fonte.Key.ToLower());
            BusyRunning = false;
        }

        

        /// <summary>
        /// Clears CurrentNews and hides the scroll-up control, then runs the loader for the current
        /// mode. Loader exceptions are swallowed, so the second CurrentNews change is raised even
        /// after a failure.
        /// </summary>
        private async Task VisualizzaNotizie_run()
        {
            Global.RoutineAttuale = "VisualizzaNotizie_run";
            Global.NoteRoutineAttuale = "[4]" + " Url:  " + _url;
            _currentNews = null;
            RaisePropertyChanged("CurrentNews");
            ScrollUpIsVisible = false;
            try
            {
                switch (ModalitaNotizie)
                {
                    case ModalitaNotizieEnum.NotizieWeb:
                        await CaricaNotizie();
                        break;
                    case ModalitaNotizieEnum.NotizieTwitter:
                        await CaricaNotizieTwitter();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception) { }
            RaisePropertyChanged("CurrentNews");
        }

        /// <summary>
        /// Drops the image link of every loaded article and raises NotizieList so bound image views
        /// let go of them. With no list loaded it does nothing.
        /// </summary>
        public void PulisciImages()
        {
            if (_notizieList != null)
            {
                foreach (NotiziaEnt n in _notizieList)
                {
                    n.ImageLink = null;
                }
                RaisePropertyChanged("NotizieList");
            }
        }

        public bool NotizieRaggruppate
        {
            get { return _notizieRaggruppate; }
            set {
                _notizieRaggruppate = value;
                RaisePropertyChanged("NotizieRaggruppate");
            }
        }
        public bool RileggiNotizie
        {
            get
            {
                return _rileggiNotizie;
            }
            set
            {
                _rileggiNotizie = value;
                RaisePropertyChanged("RileggiNotizie");
            }
        }
        /// <summary>
        /// Loads web-feed articles for the shown source or, in grouped mode, for the first five
        /// sources merged. Each source tries, in order: cached text, a syndication parse, a plain
        /// HTTP stream, a direct XML load of the source URL and an HttpWebRequest stream; the first
        /// attempt that yields items is used. Afterwards the list is filtered and sorted only for
        /// the app's own team, the date window is set and the page is redrawn.
        /// </summary>
        public async Task CaricaNotizie()
        {            
            // The date window is reset before the re-entry check, so a call that returns early
            // still clears it.
            dataNotiziaDa = DateTime.MinValue;
            dataNotiziaA = DateTime.MinValue;
            if (caricamentoNotizieInCorso)
            {
                return;
            }
            BusyRunning = true;
            await Task.Delay(100);
            caricamentoNotizieInCorso = true;
            Global.RoutineAttuale = "CaricaNotizie";
            Global.NoteRoutineAttuale = "[5]" + " Url:  " + _url;
            if (_notizieRaggruppate)
            {
                newsTimeout = new TimeSpan(0, 0, 3);
            }
            else
            {
                newsTimeout = new TimeSpan(0, 0, 10);
            }            
            ProblemaRicezioneDati(false);
            DownloadProgress = 0;
            DownloadProgressVisible = true;
            NumeroFasiProgress = 1;
            // Assigning through the property replaces _notizieList with an empty list and raises
            // the change. All later AddRange calls, including those from background refresh tasks,
            // append to this instance without further change events.
            NotizieList = new List<NotiziaEnt>();
            Stream streamData = null;
            List<NotiziaEnt> notiziaList = new List<NotiziaEnt>();
            List<NewsEnt> newsEnts = new List<NewsEnt>();
            if (_notizieRaggruppate)
            { 
                // Grouped mode copies the first five sources in priority order. Only Key, Url,
                // Encoding, Margin and BlogReadMode are carried into the copies.
                newsEnts = _fontiList.Take(5).Select(f => new NewsEnt { Key = f.Key, Url = f.Url, Encoding = f.Encoding, Margin=f.Margin, BlogReadMode=f.BlogReadMode }).ToList();
            }
            else
            {
                newsEnts.Add(new NewsEnt { Key = FonteVisualizzata.Key, Url = FonteVisualizzata.Url, Encoding = FonteVisualizzata.Encoding, Margin = FonteVisualizzata.Margin, BlogReadMode = FonteVisualizzata.BlogReadMode });
            }
            int idx = 0;
            foreach(NewsEnt news in newsEnts)
            {
                idx++;
                notiziaList = null;
                // Progress is scaled to 340 over the source count. With five sources it reads 68,
                // 136, 204, 272 and 340; with one source it goes straight to 340.
                DownloadProgress = (idx*340) / newsEnts.Count();
                // _url is overwritten for each source, so after the loop it holds the URL of the
                // last source processed.
                _url = news.Url;
                using (var httpClient = new HttpClient())
                {
                    try
                    {
                        httpClient.Timeout = newsTimeout;
                        App.CreateService.CloudService();
                        string chiavePerCache = "";
                        // The persisted cache key is urlcache_ followed by
                        // Global.TransformTextToNumber of the URL, so the same URL maps to the
                        // same setting on every run.
                        string key = ("urlcache_" + Global.TransformTextToNumber(_url)).ToString();
                        chiavePerCache = CrossSettings.Current.GetValueOrDefault(key, "");
                        // Cache use needs the global option. When it is on, text in either the
                        // session dictionary or the settings is enough, and the session copy is
                        // preferred when both exist.
                        if (Global.OtherOptionsEnt.UtilizzaCacheNotizie)
                        {
                            if (notizieCacheDict.ContainsKey(_url) || chiavePerCache != "")
                            {
                                string stringaCacheEsistente = "";
                                if (notizieCacheDict.ContainsKey(_url))
                                {
                                    stringaCacheEsistente = notizieCacheDict[_url];
                                    streamData = StringToStream(stringaCacheEsistente);
                                }
                                else
                                {
                                    stringaCacheEsistente = chiavePerCache;
                                    streamData = StringToStream(chiavePerCache);
                                }
                                // Cached text is parsed and shown at once. A background task then
                                // refetches the URL and, only when the text differs, updates both
                                // caches, appends the fresh items and redraws through the main
                                // thread. The continue skips the network path for this source.
                                notiziaList = GetBlogList(streamData, null, news);
                                if (notiziaList != null)
                                {
                                    _notizieList.AddRange(notiziaList);
                                }
                                // The URL is captured in a local because _url changes on the next
                                // iteration, before the background task runs.
                                string urlCache = _url;
                                var task = new Task(async () =>
                                {
                                    try
                                    {
                                        if (await Global.InternetIsAvailable())
                                        {
                                            var client = new System.Net.Http.HttpClient();
                                            Stream streamNuovo = await client.GetStreamAsync(urlCache);
                                            string stringaCacheNuova = StreamToString(streamNuovo);
                                            if (stringaCacheEsistente != stringaCacheNuova)
                                            {
                                                // Changed text is written to settings and to the
                                                // session dictionary. Removing before adding
                                                // replaces the entry without throwing on an existing
                                                // key.
                                                CrossSettings.Current.AddOrUpdateValue(key, stringaCacheNuova);
                                                notizieCacheDict.Remove(urlCache);
                                                notizieCacheDict.Add(urlCache, stringaCacheNuova);
                                                List<NotiziaEnt> notiziaListNuova = GetBlogList(streamNuovo, null, news);
                                                if (notiziaListNuova != null)
                                                {
                                                    _notizieList.AddRange(notiziaListNuova);
                                                }
                                                AggiornaViewNotizie(true);
                                            }
                                        }
                                    }
                                    catch (Exception) { }
                                });
                                // The Task wraps an async lambda, so the refresh runs on its own,
                                // the loop does not wait for it, and its errors are swallowed
                                // inside the lambda.
                                task.Start();
                                continue;
                            }
                        }
                        // Sources marked syndication try the SyndicationFeed parser first. Any
                        // other mode, or a null result from it, falls through to the raw stream.
                        if (news.BlogReadMode == "syndication") {
                            notiziaList = await GetBlogList(_url, news);
                        }
                        if (notiziaList == null)
                        {
                            // ConfigureAwait(false) lets the rest of this method resume without
                            // the captured context.
                            streamData = await httpClient.GetStreamAsync(_url).ConfigureAwait(false);
                            // For URLs containing this site name the downloaded stream is
                            // discarded, so parsing moves on to the later fallbacks.
                            if (_url.Contains("Gazzetta"))
                            {
                                streamData = null;
                            }
                            notiziaList = GetBlogList(streamData, null, news);
                        }
                    }
                    catch (Exception) { streamData = null; }
                }
                // Second fallback: with both streams null, the third attempt in GetBlogList loads
                // the source URL directly as XML.
                if (notiziaList == null || notiziaList.Count() == 0)
                {
                    try
                    {
                        notiziaList = GetBlogList(null, null, news);
                    }
                    catch (Exception) { streamData = null; }
                }
                // Last fallback: an HttpWebRequest response stream, passed as the second stream
                // and bounded by newsTimeout through WithTimeout.
                if (notiziaList == null || notiziaList.Count() == 0)
                {
                    try
                    {
                        streamData = await GetStringAsync(_url);
                        notiziaList = GetBlogList(null, streamData, news);                        
                    }
                    catch (Exception) { streamData = null; }
                }                
                try
                {
                    if (notiziaList != null)
                    {
                        _notizieList.AddRange(notiziaList);
                    }
                }
                catch (Exception) { }
                
            }
            // With nothing loaded from any source the error state is shown. Otherwise, filtering
            // and title bookkeeping run only when the shown team is the app's own team, so other
            // teams keep feed order and dates.
            if ((NotizieList == null || NotizieList.Count() == 0))
            {
                ProblemaRicezioneDati(true);
            }
            else
            {
                if (SquadraDaVisualizzare.Nome == App.SquadraApp)
                {
                    // Drops articles dated more than 12 hours ahead or with an empty title, then
                    // sorts newest first. For example, at 10:00 an item stamped 21:00 the same day
                    // stays and one stamped 23:00 is dropped. Items whose date did not parse carry
                    // DateTime.MinValue and sink to the end.
                    _notizieList = _notizieList.Where(n => n.DateTimePubblicazione.CompareTo(DateTime.Now.AddHours(12)) <= 0 && n.Titolo != "").OrderByDescending(n => n.DateTimePubblicazione).ToList();
                    if (FonteVisualizzata != null && FonteVisualizzata.Key != null)
                    {
                        if (_notizieList != null && _notizieList.Count() > 0)
                        {
                                if (!_notizieRaggruppate)
                            {
                              // In single-source mode the newest title is saved under a per-source
                              // key built from the lower-cased source key.
                              CrossSettings.Current.AddOrUpdateValue(("UltimaNotiziaNotificata_" + FonteVisualizzata.Key.ToLower()), NotizieList.ElementAt(0).Titolo);
                        }
                    }
                    }
                    // The general key is written only when the default source is shown on its own.
                    if (_fonteDefault && !_notizieRaggruppate)
                    {
                        if (_notizieList != null && _notizieList.Count() > 0)
                            {
                                CrossSettings.Current.AddOrUpdateValue("UltimaNotiziaNotificata", NotizieList.ElementAt(0).Titolo);
                            }
                    }
                }
            }
            caricamentoNotizieInCorso = false;
            DownloadProgressVisible = false;
            // dataNotiziaDa becomes the oldest publication date loaded and dataNotiziaA the
            // current time. With no articles both stay at DateTime.MinValue.
            if (_notizieList != null && _notizieList.Count() > 0)
            {
                dataNotiziaDa = _notizieList.OrderBy(d => d.DateTimePubblicazione).First().DateTimePubblicazione;
                dataNotiziaA = DateTime.Now;
            }
            // Passing false redraws on the calling thread. Likes, polls and notifications then
            // reload inside AggiornaViewNotizie.
            AggiornaViewNotizie(false);
            // The source strip is shown again only in single-source mode.
            if (!_notizieRaggruppate)
            {
                FontiNotizieIsVisible = true;
            }
        }

        /// <summary>
        /// Loads the team's headline feed. It forces grouped mode, asks ParseServiceNotizie for the
        /// favourite team's news bundle and parses the first entry's Feeds text as RSS. Unlike
        /// CaricaNotizie it has no per-source download, no cache and no fallback chain.
        /// </summary>
        public async Task CaricaNotiziePrincipali()
        {
            NotizieRaggruppate = true;
            dataNotiziaDa = DateTime.MinValue;
            dataNotiziaA = DateTime.MinValue;
            if (caricamentoNotizieInCorso)
            {
                return;
            }
            caricamentoNotizieInCorso = true;
            Global.RoutineAttuale = "CaricaNotizie";
            Global.NoteRoutineAttuale = "[5]" + " Url:  " + _url;
            if (_notizieRaggruppate)
            {
                newsTimeout = new TimeSpan(0, 0, 3);
            }
            else
            {
                newsTimeout = new TimeSpan(0, 0, 10);
            }
            ProblemaRicezioneDati(false);
            DownloadProgress = 0;
            DownloadProgressVisible = true;
            NumeroFasiProgress = 1;
            NotizieList = new List<NotiziaEnt>();
            List<NotiziaEnt> notiziaList = new List<NotiziaEnt>();
            // With a null or empty bundle the error state is shown, and both the re-entry flag and
            // the progress bar are cleared before returning.
            List<NotizieSquadraEnt>  notizieSquadraEnt = await ParseServiceNotizie.LetturaNotizie(Global.SquadraPreferita,true);
            if ((notizieSquadraEnt == null || notizieSquadraEnt.Count() == 0))
            {
                ProblemaRicezioneDati(true);
                caricamentoNotizieInCorso = false;
                DownloadProgressVisible = false;
                return;
            }
            XDocument res = new XDocument();                      
            // Assigning the parsed list through NotizieList raises the change. A null result from
            // a failed parse leads to the error state below.
            NotizieList = GetBlogList(null, null, null,notizieSquadraEnt.ElementAt(0).Feeds);
            if ((NotizieList == null || NotizieList.Count() == 0))
            {
                ProblemaRicezioneDati(true);
            }
            else
            {
                // Same post-processing as CaricaNotizie. Because grouped mode was forced above,
                // the per-source and general title keys are not written here.
                if (SquadraDaVisualizzare.Nome == App.SquadraApp)
                {
                    _notizieList = _notizieList.Where(n => n.DateTimePubblicazione.CompareTo(DateTime.Now.AddHours(12)) <= 0 && n.Titolo != "").OrderByDescending(n => n.DateTimePubblicazione).ToList();
                    if (FonteVisualizzata != null && FonteVisualizzata.Key != null)
                    {
                        if (_notizieList != null && _notizieList.Count() > 0)
                        {
                            if (!_notizieRaggruppate)
                            {                                
                                CrossSettings.Current.AddOrUpdateValue(("UltimaNotiziaNotificata_" + FonteVisualizzata.Key.ToLower()), NotizieList.ElementAt(0).Titolo);
                            }
                        }
                    }
                    if (_fonteDefault && !_notizieRaggruppate)
                    {
                        if (_notizieList != null && _notizieList.Count() > 0)
                        {
                            CrossSettings.Current.AddOrUpdateValue("UltimaNotiziaNotificata", NotizieList.ElementAt(0).Titolo);
                        }
                    }
                }
            }
            caricamentoNotizieInCorso = false;
            DownloadProgressVisible = false;
            if (_notizieList != null && _notizieList.Count() > 0)
            {
                dataNotiziaDa = _notizieList.OrderBy(d => d.DateTimePubblicazione).First().DateTimePubblicazione;
                dataNotiziaA = DateTime.Now;
            }
            AggiornaViewNotizie(false);
            if (!_notizieRaggruppate)
            {
                FontiNotizieIsVisible = true;
            }            
        }

        /// <summary>
        /// Twitter counterpart of CaricaNotizie. Each source URL is passed as a page name with the
        /// team's Twitter settings, the raw response text is cached like feed text, and
        /// TwitterServices turns it into articles. There is no fallback chain; a failure for one
        /// source is swallowed and the loop moves to the next.
        /// </summary>
        public async Task CaricaNotizieTwitter()
        {
            if (caricamentoNotizieInCorso)
            {
                return;
            }
            caricamentoNotizieInCorso = true;
            Global.RoutineAttuale = "CaricaNotizie";
            Global.NoteRoutineAttuale = "[5]" + " Url:  " + _url;
            if (_notizieRaggruppate)
            {
                newsTimeout = new TimeSpan(0, 0, 3);
            }
            else
            {
                newsTimeout = new TimeSpan(0, 0, 10);
            }
            ProblemaRicezioneDati(false);
            DownloadProgress = 0;
            DownloadProgressVisible = true;
            NumeroFasiProgress = 1;
            NotizieList = new List<NotiziaEnt>();
            Stream streamData = null;
            List<NotiziaEnt> notiziaList = new List<NotiziaEnt>();
            List<NewsEnt> newsEnts = new List<NewsEnt>();
            if (_notizieRaggruppate)
            {
                newsEnts = _fontiList.Take(5).Select(f => new NewsEnt { Key = f.Key, Url = f.Url, Encoding = f.Encoding, Margin = f.Margin, BlogReadMode = f.BlogReadMode }).ToList();
            }
            else
            {
                // In single-source mode the copied entry has an empty Key.
                newsEnts.Add(new NewsEnt { Key = "", Url = FonteVisualizzata.Url, Encoding = FonteVisualizzata.Encoding, Margin = FonteVisualizzata.Margin, BlogReadMode = FonteVisualizzata.BlogReadMode });
            }
            int idx = 0;
            foreach (NewsEnt news in newsEnts)
            {
                idx++;
                DownloadProgress = (idx * 340) / newsEnts.Count();
                _url = news.Url;
                // Search order and tweet count come from SquadraDaVisualizzare's Twitter settings,
                // while the access token below uses the credentials of Global.SquadraSelezionata.
                TweetServicesEnt tweetService = new TweetServicesEnt { PageName=_url, OrderBy=SquadraDaVisualizzare.Twitter.SearchOrderBy, MaxTweets = SquadraDaVisualizzare.Twitter.MaxTweets };
                using (var httpClient = new HttpClient())
                {
                    try
                    {
                        App.CreateService.CloudService();
                        string chiavePerCache = "";                        
                        string key = ("urlcache_" + Global.TransformTextToNumber(_url)).ToString();
                        chiavePerCache = CrossSettings.Current.GetValueOrDefault(key, "");                        
                        if (Global.OtherOptionsEnt.UtilizzaCacheNotizie)
                        {
                            if (notizieCacheDict.ContainsKey(_url) || chiavePerCache != "")
                            {
                                string stringaCacheEsistente = "";
                                if (notizieCacheDict.ContainsKey(_url))
                                {
                                    stringaCacheEsistente = notizieCacheDict[_url];
                                    streamData = StringToStream(stringaCacheEsistente);
                                }
                                else
                                {
                                    stringaCacheEsistente = chiavePerCache;
                                    streamData = StringToStream(chiavePerCache);
                                }
                                // Cached tweet text is converted and shown at once. The background
                                // task then gets a token and fresh tweets, and updates both caches
                                // and the view only when the text differs.
                                notiziaList = App.CreateService.TwitterServices().ElencoTweetsToList(stringaCacheEsistente, _url);
                                _notizieList.AddRange(notiziaList);
                                string urlCache = _url;
                                var task = new Task(async () =>
                                {
                                    try
                                    {
                                        if (await Global.InternetIsAvailable())
                                        {
                                            App.CreateService.TwitterServices().GetAccessToken(Global.SquadraSelezionata.Twitter.ConsumerApi, Global.SquadraSelezionata.Twitter.ConsumerKey);                                                                                                                        
                                            string stringaCacheNuova = await App.CreateService.TwitterServices().ElencoTweets(tweetService);
                                            if (stringaCacheEsistente != stringaCacheNuova)
                                            {
                                                CrossSettings.Current.AddOrUpdateValue(key, stringaCacheNuova);
                                                notizieCacheDict.Remove(urlCache);
                                                notizieCacheDict.Add(urlCache, stringaCacheNuova);                                           
                                                List<NotiziaEnt> notiziaListNuova = App.CreateService.TwitterServices().ElencoTweetsToList(stringaCacheNuova, urlCache);
                                                if (notiziaListNuova != null)
                                                {
                                                    _notizieList.AddRange(notiziaListNuova);
                                                }
                                                AggiornaViewNotizie(true);
                                            }
                                        }
                                    }
                                    catch (Exception) { }
                                });
                                task.Start();
                                continue;
                            }
                        }
                        // Uncached path: get the token and download tweets, store the raw text in
                        // the session dictionary if absent and in settings in every case, then
                        // convert it.
                        App.CreateService.TwitterServices().GetAccessToken(Global.SquadraSelezionata.Twitter.ConsumerApi, Global.SquadraSelezionata.Twitter.ConsumerKey);
                        string stringaCache = await App.CreateService.TwitterServices().ElencoTweets(tweetService);
                        if (!notizieCacheDict.ContainsKey(_url))
                        {
                            notizieCacheDict.Add(_url, stringaCache);
                        }
                        CrossSettings.Current.AddOrUpdateValue(key, stringaCache);
                        notiziaList = App.CreateService.TwitterServices().ElencoTweetsToList(stringaCache,_url);
                        if (notiziaList != null)
                        {
                            _notizieList.AddRange(notiziaList);
                        }
                    }
                    catch (Exception) { streamData = null; }
                }                
            }            
            if ((NotizieList == null || NotizieList.Count() == 0))
            {                
                ProblemaRicezioneDati(true);                
            }
            else
            {
                if (SquadraDaVisualizzare.Nome == App.SquadraApp)
                {
                    // This time filter has no 12-hour allowance and no empty-title check: any item
                    // dated after the current time is dropped.
                    _notizieList = _notizieList.Where(n => n.DateTimePubblicazione.CompareTo(DateTime.Now) <= 0).OrderByDescending(n => n.DateTimePubblicazione).ToList();
                    if (FonteVisualizzata != null && FonteVisualizzata.Key != null)
                    {
                        if (!_notizieRaggruppate)
                        {
                            // Titles are saved under the same per-source and general keys as in
                            // CaricaNotizie.
                            CrossSettings.Current.AddOrUpdateValue(("UltimaNotiziaNotificata_" + FonteVisualizzata.Key.ToLower()), NotizieList.ElementAt(0).Titolo);
                        }
                    }
                    if (_fonteDefault && !_notizieRaggruppate)
                    {
                        CrossSettings.Current.AddOrUpdateValue("UltimaNotiziaNotificata", NotizieList.ElementAt(0).Titolo);
                    }
                }
            }
            // Here the redraw happens before the re-entry flag and the progress bar are cleared,
            // the reverse of the order in CaricaNotizie.
            AggiornaViewNotizie(false);
            if (!_notizieRaggruppate)
            {
                FontiNotizieIsVisible = true;
            }
            caricamentoNotizieInCorso = false;
            DownloadProgressVisible = false;
        }

        /// <summary>
        /// Loads the shown source, FonteVisualizzata, with a 10-second timeout and returns the
        /// filled NotizieList. The url argument is only recorded in the diagnostic notes. Only the
        /// session cache is consulted, and no date filter or sort is applied.
        /// </summary>
        public async Task<IList<NotiziaEnt>> CaricaNotizie(string url)
        {
            Global.RoutineAttuale = "CaricaNotizieByUrl";
            Global.NoteRoutineAttuale = "url: " + url;
            if (notizieCacheDict == null)
            {
                notizieCacheDict = new Dictionary<string, string>();
            }
            newsTimeout = new TimeSpan(0, 0, 10);            
            NotizieList = new List<NotiziaEnt>();
            Stream streamData = null;
            List<NotiziaEnt> notiziaList = new List<NotiziaEnt>();
            List<NewsEnt> newsEnts = new List<NewsEnt>();
            newsEnts.Add(new NewsEnt { Key="", Url = FonteVisualizzata.Url, Encoding = FonteVisualizzata.Encoding, Margin = FonteVisualizzata.Margin, BlogReadMode = FonteVisualizzata.BlogReadMode });            
            int idx = 0;
            foreach (NewsEnt news in newsEnts)
            {
                idx++;
                DownloadProgress = (idx * 340) / newsEnts.Count();
                _url = news.Url;
                using (var httpClient = new HttpClient())
                {
                    try
                    {
                        httpClient.Timeout = newsTimeout;
                        // A cache hit parses the cached text now and starts a background refresh.
                        // When the text has changed, the refresh replaces the session entry,
                        // appends the new items and redraws through the main thread.
                        if (notizieCacheDict.ContainsKey(_url))
                        {
                            string stringaCacheEsistente = notizieCacheDict[_url];
                            streamData = StringToStream(stringaCacheEsistente);
                            var task = new Task(async () =>
                            {
                                try
                                {
                                    if (await Global.InternetIsAvailable())
                                    {
                                        var client = new System.Net.Http.HttpClient();
                                        streamData = await client.GetStreamAsync(_url);
                                        string stringaCacheNuova = StreamToString(streamData);
                                        if (stringaCacheEsistente != stringaCacheNuova)
                                        {
                                            notizieCacheDict.Remove(_url);
                                            notizieCacheDict.Add(_url, stringaCacheNuova);
                                            notiziaList = GetBlogList(streamData, null, news);
                                            if (notiziaList != null)
                                            {
                                                _notizieList.AddRange(notiziaList);
                                            }
                                            AggiornaViewNotizie(true);
                                        }
                                    }
                                }
                                catch (Exception) { }
                            });
                            task.Start();
                        }
                        else
                        {
                            // Cache miss: the downloaded text is stored in the session dictionary
                            // when the key is absent.
                            streamData = await httpClient.GetStreamAsync(_url).ConfigureAwait(false);
                            string stringaCacheNuova = StreamToString(streamData);
                            if (!notizieCacheDict.ContainsKey(_url))
                            {
                                notizieCacheDict.Add(_url, stringaCacheNuova);
                            }
                        }
                        // Both branches parse streamData here. An exception from either lands in
                        // the catch, leaving the fallbacks below to try.
                        notiziaList = GetBlogList(streamData, null, news);
                    }
                    catch (Exception) { streamData = null; }
                }
                if (notiziaList == null || notiziaList.Count() == 0)
                {
                    try
                    {
                        notiziaList = GetBlogList(null, null, news);
                    }
                    catch (Exception) { streamData = null; }
                }
                if (notiziaList == null || notiziaList.Count() == 0)
                {
                    try
                    {
                        streamData = await GetStringAsync(_url);
                        notiziaList = GetBlogList(null, streamData, news);
                    }
                    catch (Exception) { streamData = null; }
                }
                try
                {
                    if (notiziaList != null)
                    {
                        _notizieList.AddRange(notiziaList);
                    }
                }
                catch (Exception) { }
            }            
            return NotizieList;
        }

        /// <summary>
        /// Runs the same steps as CaricaNotizie(string): HTTP download, session cache and RSS
        /// parsing of FonteVisualizzata. It makes no call to TwitterServices.
        /// </summary>
        public async Task<IList<NotiziaEnt>> CaricaNotizieTwitter(string url)
        {                        
            Global.RoutineAttuale = "CaricaNotizieByUrl";
            Global.NoteRoutineAttuale = "url: " + url;
            if (notizieCacheDict == null)
            {
                notizieCacheDict = new Dictionary<string, string>();
            }
            newsTimeout = new TimeSpan(0, 0, 10);
            NotizieList = new List<NotiziaEnt>();
            Stream streamData = null;
            List<NotiziaEnt> notiziaList = new List<NotiziaEnt>();
            List<NewsEnt> newsEnts = new List<NewsEnt>();
            newsEnts.Add(new NewsEnt { Key = "", Url = FonteVisualizzata.Url, Encoding = FonteVisualizzata.Encoding, Margin = FonteVisualizzata.Margin, BlogReadMode = FonteVisualizzata.BlogReadMode });
            int idx = 0;
            foreach (NewsEnt news in newsEnts)
            {
                idx++;
                DownloadProgress = (idx * 340) / newsEnts.Count();
                _url = news.Url;
                using (var httpClient = new HttpClient())
                {
                    try
                    {
                        httpClient.Timeout = newsTimeout;
                        if (notizieCacheDict.ContainsKey(_url))
                        {
                            string stringaCacheEsistente = notizieCacheDict[_url];
                            streamData = StringToStream(stringaCacheEsistente);
                            var task = new Task(async () =>
                            {
                                try
                                {
                                    if (await Global.InternetIsAvailable())
                                    {
                                        var client = new System.Net.Http.HttpClient();
                                        streamData = await client.GetStreamAsync(_url);
                                        string stringaCacheNuova = StreamToString(streamData);
                                        if (stringaCacheEsistente != stringaCacheNuova)
                                        {
                                            notizieCacheDict.Remove(_url);
                                            notizieCacheDict.Add(_url, stringaCacheNuova);
                                            notiziaList = GetBlogList(streamData, null, news);
                                            if (notiziaList != null)
                                            {
                                                _notizieList.AddRange(notiziaList);
                                            }
                                            AggiornaViewNotizie(true);
                                        }
                                    }
                                }
                                catch (Exception) { }
                            });
                            task.Start();
                        }
                        else
                        {
                            streamData = await httpClient.GetStreamAsync(_url).ConfigureAwait(false);
                            string stringaCacheNuova = StreamToString(streamData);
                            if (!notizieCacheDict.ContainsKey(_url))
                            {
                                notizieCacheDict.Add(_url, stringaCacheNuova);
                            }
                        }
                        notiziaList = GetBlogList(streamData, null, news);
                    }
                    catch (Exception) { streamData = null; }
                }
                if (notiziaList == null || notiziaList.Count() == 0)
                {
                    try
                    {
                        notiziaList = GetBlogList(null, null, news);
                    }
                    catch (Exception) { streamData = null; }
                }
                if (notiziaList == null || notiziaList.Count() == 0)
                {
                    try
                    {
                        streamData = await GetStringAsync(_url);
                        notiziaList = GetBlogList(null, streamData, news);
                    }
                    catch (Exception) { streamData = null; }
                }
                try
                {
                    if (notiziaList != null)
                    {
                        _notizieList.AddRange(notiziaList);
                    }
                }
                catch (Exception) { }
            }            
            return NotizieList;
        }
        /// <summary>
        /// Redraws the article list and, for web news with likes enabled, reloads likes, polls and
        /// the notification count on the main thread, in that order. Background refresh tasks pass
        /// true, which moves the redraw inside the main-thread callback; false redraws on the
        /// caller's thread first. Nothing happens while NotizieList is null, and exceptions raised
        /// while scheduling are swallowed.
        /// </summary>
        private void AggiornaViewNotizie(bool utilizzaMainThread)
        {

            if (NotizieList != null)
            {
                try
                {
                    if (!utilizzaMainThread)
                    {
                        View.CreaNotizie();
                    }
                    Device.BeginInvokeOnMainThread(async () =>
                    {

                        if (utilizzaMainThread)
                        {
                            View.CreaNotizie();
                        }
                        // Twitter mode or disabled likes skip all three reloads.
                        if (Global.OtherOptionsEnt.LikeNewsAbilitati && ModalitaNotizie == ModalitaNotizieEnum.NotizieWeb)
                        {
                            await AggiornaLikeNotizie(FonteAttuale);
                            // BusyRunning is cleared between the like reload and the poll and
                            // notification reloads.
                            BusyRunning = false;
                            await AggiornaSondaggi();
                            await AggiornaNotifiche();
                        }
                    });
                }
                catch (Exception) { }
            }
        }


        /// <summary>
        /// Reads the whole stream as UTF-8. Disposing the reader also disposes the stream, so the
        /// stream cannot be read again afterwards.
        /// </summary>
        public static string StreamToString(Stream stream)
        {
            using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
            {
                return sr.ReadToEnd();
            }
        }

        /// <summary>
        /// Wraps the UTF-8 bytes of the text in a new MemoryStream at position 0, so cached text
        /// can be fed to the stream-based parsers.
        /// </summary>
        public static Stream StringToStream(string s)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(s));
        }

        /// <summary>
        /// Raises a change only when the value actually changes.
        /// </summary>
        public bool FontiNotizieIsVisible
        {
            get
            {
                return _fontiNotizieIsVisible;
            }
            set
            {
                if (_fontiNotizieIsVisible != value)
                {
                    _fontiNotizieIsVisible = value;
                    RaisePropertyChanged("FontiNotizieIsVisible");
                }
            }
        }
        /// <summary>
        /// Issues a GET through HttpWebRequest with the default credentials and adapts its
        /// Begin/End pair to a Task with FromAsync. It returns the response stream, with
        /// WithTimeout applying the newsTimeout value current at call time.
        /// </summary>
        public Task<Stream> GetStringAsync(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.UseDefaultCredentials = true;
            request.Method = "GET";

            return Task.Factory.FromAsync(request.BeginGetResponse, asyncResult => request.EndGetResponse(asyncResult), (object)null).ContinueWith(t => ReadStreamFromResponse(t.Result)).WithTimeout(newsTimeout);
        }
        /// <summary>
        /// Returns the response stream unchanged; no encoding conversion is applied.
        /// </summary>
        private Stream ReadStreamFromResponse(WebResponse wr)
        {
            Encoding encode = new System.Text.UTF8Encoding();
            return wr.GetResponseStream();
        }

        /// <summary>
        /// Parses a feed with SyndicationFeed for sources whose BlogReadMode is syndication. The
        /// feed is read once with an encoding chosen from newsEnt.Encoding. When that setting is
        /// exactly UTF7 it is read a second time as UTF-7, and titles and summaries can be taken
        /// from that parse. Each item becomes a NotiziaEnt with decoded, cleaned title and summary,
        /// publication date, link and an image link.
        /// </summary>
        private async Task<List<NotiziaEnt>> GetBlogList(string url, NewsEnt newsEnt)
        {
            SyndicationFeed feedsUTF7 = null;
            SyndicationFeed feedsUTF8 = null;
            XmlReader reader1 = null;
            XmlReader reader2 = null;
            StreamReader streamReader1 = null;
            // WebClient here is ElneRen.Common.Classes.WebClient, per the using alias, constructed
            // with 10 * 1000.
            WebClient webClient = new WebClient(10 * 1000);
            Stream stream2 = await webClient.OpenReadTaskAsync(url);
            Encoding encoding = Encoding.UTF7;
            // The mapping compares in lower case. utf7 and utf8 both read as UTF-8; utf32, unicode
            // and ascii use their own encodings; anything else reads as UTF-8, so the UTF-7
            // initial value is replaced in every case. A null Encoding throws before any parse.
            switch (newsEnt.Encoding.ToLower())
            {
                case "utf7":
                case "utf8":
                    encoding = Encoding.UTF8;
                    break;
                case "utf32":
                    encoding = Encoding.UTF32;
                    break;
                case "unicode":
                    encoding = Encoding.Unicode;
                    break;
                case "ascii":
                    encoding = Encoding.ASCII;
                    break;
                default:
                    encoding = Encoding.UTF8;
                    break;
            }
            streamReader1 = new StreamReader(stream2, encoding);
            reader2 = XmlReader.Create(streamReader1);
            try
            {
                // A parse failure leaves feedsUTF8 null. Iterating it below then throws, and that
                // exception reaches the caller's catch.
                feedsUTF8 = SyndicationFeed.Load(reader2);
            }
            catch (Exception)
            {
                feedsUTF8 = null;
            }
            reader2.Close();
            // This comparison is case-sensitive, unlike the switch: only the exact text UTF7
            // triggers the second download and parse.
            if (newsEnt.Encoding == "UTF7")
            {
                stream2 = await webClient.OpenReadTaskAsync(url);
                encoding = Encoding.UTF7;
                streamReader1 = new StreamReader(stream2, encoding);
                reader1 = XmlReader.Create(streamReader1);
                try
                {
                    feedsUTF7 = SyndicationFeed.Load(reader1);
                }
                catch (Exception)
                {
                    feedsUTF7 = null;
                }
                reader1.Close();
            }            
            // The stream and reader are closed before items are mapped, since SyndicationFeed.Load
            // has already read the feed into memory.
            stream2.Close();
            streamReader1.Close();
            List<NotiziaEnt> _notizieList1 = new List<NotiziaEnt>();
            int idx = -1;
            foreach (var i in feedsUTF8.Items)
            {
                idx++;
                NotiziaEnt n = new NotiziaEnt();
                n.Fonte = newsEnt.Key;
                if (i.Id != null && i.Id != "")
                {
                    n.Link = i.Id;
                }
                if (i.Title != null && i.Title.Text != null && i.Title.Text != "")
                {
                    n.Titolo = PulisciHtml(System.Net.WebUtility.HtmlDecode(i.Title.Text));
                }
                if (i.Summary != null && i.Summary.Text != null && i.Summary.Text != "")
                {
                    n.Descrizione = PulisciHtml(System.Net.WebUtility.HtmlDecode(i.Summary.Text));
                }
                // UTF-7 values replace the UTF-8 ones only when both parses have the same item
                // count, so items are paired by position. For example, 12 and 12 items pair index
                // 3 with index 3, while 12 and 11 keep every UTF-8 value.
                if (feedsUTF7 != null)
                {
                    if (feedsUTF7.Items.Count() == feedsUTF8.Items.Count())
                    {
                        var itemF7 = feedsUTF7.Items.ElementAtOrDefault(idx);
                        if (itemF7 != null)
                        {
                            n.Titolo = PulisciHtml(System.Net.WebUtility.HtmlDecode(itemF7.Title.Text));
                            n.Descrizione = PulisciHtml(System.Net.WebUtility.HtmlDecode(itemF7.Summary.Text));
                        }
                    }
                }
                // PublishDate is a DateTimeOffset. The stored DateTime drops the offset, while the
                // text keeps the offset's default string form.
                DateTime data = i.PublishDate.DateTime;
                n.DataPubblicazione = i.PublishDate.ToString();
                n.DateTimePubblicazione = i.PublishDate.DateTime;
                // Link and image handling runs only when the item has links; otherwise Link stays
                // the item Id and ImageLink stays null.
                if (i.Links != null && i.Links.Count() > 0)
                {
                    int id = 0;
                    foreach (var l in i.Links)
                    {
                        string mediaType = l.Uri != null ? l.Uri.ToString().ToLower() : "";
                        // A link counts as an image when its media type contains image or its URI
                        // contains .png, .jpg or .gif. The loop does not stop at a match, so the
                        // last matching link wins.
                        if ((l.MediaType != null && l.MediaType.ToLower().Contains("image")) || (mediaType.IndexOf(".png") > -1 || mediaType.IndexOf(".jpg") > -1 || mediaType.IndexOf(".gif") > -1))
                        {
                            n.ImageLink = l.Uri.ToString();
                        }
                        id++;
                    }
                    // With no image link among the links, the summary's HTML is searched instead.
                    if (n.ImageLink == null)
                    {
                        n.ImageLink = CercaImmagini(i.Summary.Text);
                    }
                    // An Id without http is not used as a web link, and the first link's URI
                    // replaces it.
                    if (!n.Link.ToLower().Contains("http"))
                    {
                        n.Link = i.Links.ElementAt(0).Uri.ToString();
                    }
                }
                _notizieList1.Add(n);
            }
            if (_notizieList1 != null && _notizieList1.Count() > 0)
            {
                // Site-specific fix keyed on the URL text. Spaces and %20 in image links become
                // underscores, and root-relative article links get that site's https origin
                // prefixed.
                if (url.ToLower().Contains("gazzetta"))
                {
                    foreach (NotiziaEnt n in _notizieList1)
                    {
                        if (n.ImageLink != null)
                        {
                            n.ImageLink = n.ImageLink.Replace("%20", "_");
                        }
                        if (n.ImageLink != null)
                        {
                            n.ImageLink = n.ImageLink.Replace(" ", "_");
                        }
                        if (n.Link.StartsWith("/"))
                            {
                                n.Link = "https://www.gazzetta.it" + n.Link;
                            }

                    }
                }                
            }
            return _notizieList1;
        }
        
        /// <summary>
        /// Convenience overload with no inline text, so parsing relies on the streams or on the
        /// source URL.
        /// </summary>
        private List<NotiziaEnt> GetBlogList(Stream blogRSSData1, Stream blogRSSData2, NewsEnt newsEnt)
        {
            return GetBlogList(blogRSSData1, blogRSSData2, newsEnt,"");
        }
        /// <summary>
        /// Turns RSS item elements into NotiziaEnt through up to three attempts, each run only if
        /// the previous one gave null or no items. The attempts use the first stream (or the inline
        /// text when that stream is null), then the second stream, then XElement.Load on
        /// newsEnt.Url. An exception inside an attempt is swallowed and lets the next attempt run,
        /// so the result is a list, possibly empty, or null.
        /// </summary>
        private List<NotiziaEnt> GetBlogList(Stream blogRSSData1, Stream blogRSSData2, NewsEnt newsEnt, string blogTextData)
        {
            IEnumerable<XElement> _Blog = null;
            List<NotiziaEnt> _notizieList2 = new List<NotiziaEnt>();
            try
            {
                // The inline text is used only when no first stream is given. An empty text with
                // no stream skips this attempt and leaves an empty list.
                if (blogRSSData1 != null || blogTextData != "")
            {
                    if (blogRSSData1 == null)
                    {
                        _Blog = XElement.Parse(blogTextData).Descendants("item");
                    }
                    else
                    {
                        _Blog = XElement.Load(blogRSSData1).Descendants("item");
                    }
                // Field mapping for each item: Fonte is the source key, or the item's guid when
                // there is no source. The title is HTML-decoded, and the description is decoded
                // and cleaned. pubDate is kept as text and parsed with CheckDate, with a missing
                // date giving DateTime.MinValue. The image is the enclosure's url attribute, else
                // the image element's url child or url attribute, else the first .jpg found in the
                // item's markup.
                _notizieList2 = _Blog.Select(blog => new NotiziaEnt
                {
                    Fonte = newsEnt!=null? newsEnt.Key : (blog.Element("guid") != null ? blog.Element("guid").Value : ""),
                    Link = (blog.Element("link") != null ? blog.Element("link").Value : ""),
                    Titolo = blog.Element("title") != null ? System.Net.WebUtility.HtmlDecode(blog.Element("title").Value) : "",
                    Descrizione = blog.Element("description") != null ? PulisciHtml(System.Net.WebUtility.HtmlDecode(blog.Element("description").Value)): "",
                    DataPubblicazione = (blog.Element("pubDate") != null ? blog.Element("pubDate").Value : ""),
                    DateTimePubblicazione = blog.Element("pubDate") != null ? CheckDate(blog.Element("pubDate").Value) : DateTime.MinValue,
                    ImageLink = blog.Element("enclosure") != null ? (blog.Element("enclosure").Attribute("url").Value) : (blog.Element("image") != null ? (blog.Element("image").Element("url") != null ? blog.Element("image").Element("url").Value : blog.Element("image").Attribute("url").Value) : CercaImmagini(blog.ToString()))
                }).ToList<NotiziaEnt>();
            }
            }
            catch (Exception)
            {                
                _notizieList2 = null;
            }
            if (_notizieList2 == null || _notizieList2.Count() == 0)
            {
                _Blog = null;
                try
                {
                    if (blogRSSData2 != null)
                    {
                        _Blog = XElement.Load(blogRSSData2).Descendants("item");
                        // The second attempt maps items the same way, except that a missing title
                        // element throws. A missing pubDate stores the current time as text, while
                        // the parsed date stays DateTime.MinValue.
                        _notizieList2 = _Blog.Select(blog => new NotiziaEnt
                        {
                            Fonte = newsEnt != null ? newsEnt.Key : (blog.Element("guid") != null ? blog.Element("guid").Value : ""),
                            Link = (blog.Element("link") != null ? blog.Element("link").Value : ""),
                            Titolo = System.Net.WebUtility.HtmlDecode(blog.Element("title").Value),
                            Descrizione = blog.Element("description") != null ? PulisciHtml(System.Net.WebUtility.HtmlDecode(blog.Element("description").Value)) : "",
                            DataPubblicazione = (blog.Element("pubDate") != null ? blog.Element("pubDate").Value : DateTime.Now.ToString()),
                            DateTimePubblicazione = blog.Element("pubDate") != null ? CheckDate(blog.Element("pubDate").Value) : DateTime.MinValue,
                            ImageLink = blog.Element("enclosure") != null ? (blog.Element("enclosure").Attribute("url").Value) : (blog.Element("image") != null ? (blog.Element("image").Element("url") != null ? blog.Element("image").Element("url").Value : blog.Element("image").Attribute("url").Value) : CercaImmagini(blog.ToString()))
                        }).ToList<NotiziaEnt>();
                    }
                }
                catch (Exception)
                { }
            }
            if (_notizieList2 == null || _notizieList2.Count() == 0)
            {
                _Blog = null;
                try
                {                    
                    // The third attempt loads the source URL directly as XML. With a null newsEnt
                    // this throws, and the result of the earlier attempts is kept.
                    _Blog = XElement.Load(newsEnt.Url).Descendants("item");
                    _notizieList2 = _Blog.Select(blog => new NotiziaEnt
                    {
                        Fonte = newsEnt != null ? newsEnt.Key : (blog.Element("guid") != null ? blog.Element("guid").Value : ""),
                        Link = (blog.Element("link") != null ? blog.Element("link").Value : ""),
                        Titolo = System.Net.WebUtility.HtmlDecode(blog.Element("title").Value),
                        Descrizione = blog.Element("description") != null ? PulisciHtml(System.Net.WebUtility.HtmlDecode(blog.Element("description").Value)) : "",
                        DataPubblicazione = (blog.Element("pubDate") != null ? blog.Element("pubDate").Value : DateTime.Now.ToString()),
                        DateTimePubblicazione = blog.Element("pubDate") != null ? CheckDate(blog.Element("pubDate").Value) : DateTime.MinValue,
                        ImageLink = blog.Element("enclosure") != null ? (blog.Element("enclosure").Attribute("url").Value) : (blog.Element("image") != null ? (blog.Element("image").Element("url") != null ? blog.Element("image").Element("url").Value : blog.Element("image").Attribute("url").Value) : CercaImmagini(blog.ToString()))
                    }).ToList<NotiziaEnt>();
                }
                catch (Exception)
                { }
            }
            if (_notizieList2 != null && _notizieList2.Count() > 0)
            {
                if (newsEnt != null)
                {
                    foreach (NotiziaEnt n in _notizieList2)
                    {
                        // Same site-specific link fix as in the syndication path, here keyed on
                        // each item's Fonte text, and only %20 is replaced, not plain spaces.
                        if (n.Fonte.ToLower().Contains("gazzetta"))
                        {
                            if (n.ImageLink != null)
                            {
                                n.ImageLink = n.ImageLink.Replace("%20", "_");
                            }
                            if (n.Link.StartsWith("/"))
                            {
                                n.Link = "https://www.gazzetta.it" + n.Link;
                            }
                        }
                    }
                }
            }
            return _notizieList2;
        }

        /// <summary>
        /// Parses free-form date text with the current culture. Text that does not parse yields
        /// DateTime.MinValue, which places such articles last when sorting newest first.
        /// </summary>
        private DateTime CheckDate(string dateTime)
        {
            DateTime dataDaRitornare = DateTime.MinValue;
            DateTime.TryParse(dateTime, out dataDaRitornare);
            return dataDaRitornare;            
        }
        /// <summary>
        /// Overload for plain markup, with no element to read a url attribute from.
        /// </summary>
        private string CercaImmagini(string blog)
        {
            return CercaImmagini(null,blog);
        }
        /// <summary>
        /// Finds an image URL. It uses the element's url attribute when one is given and non-empty;
        /// otherwise it scans a lower-cased copy of the markup. The scan starts at the first
        /// &lt;img, else &lt;enclosure, else a media:thumbnail or media:content tag. No such tag,
        /// or any exception, returns an empty string.
        /// </summary>
        private string CercaImmagini(XElement xElem, string blog)
        {
            if (xElem != null)
            {
                string url = "";
                try
                {
                    url = xElem.Attribute("url").Value;
                }
                catch { }
                if (url != null && url != "")
                {
                    return url;
                }
            }
            string img = "";
            string lower = blog.ToLower();
            int startIndex = lower.IndexOf("<img");
            if (startIndex == -1)
            {
                startIndex = lower.IndexOf("<enclosure");
            }
            if (startIndex == -1)
            {
                startIndex = lower.IndexOf("<media:thumbnail url=\"");
            }
            if (startIndex == -1)
            {
                startIndex = lower.IndexOf("<media:content url=\"");
            }
            try
            {
                if (startIndex > -1)
                {
                    int maxCount = 0;
                    int indexEnd;
                    do
                    {
                        maxCount++;
                        // The candidate runs from the first https: (or, failing that, http:) at or
                        // after the tag start. It does not have to lie inside the tag itself.
                        int indexStart = lower.IndexOf("https:", startIndex);
                        if (indexStart == -1)
                        {
                            indexStart = lower.IndexOf("http:", startIndex);
                        }
                        // indexBegin marks the end of the current tag: the next >, or failing that
                        // the next quote followed by a space. The text from the tag start through
                        // that point is cut from the lower-cased copy before the next search.
                        int indexBegin = lower.IndexOf(">", startIndex);
                        if (indexBegin == -1)
                        {
                            indexBegin = lower.IndexOf("\" ", startIndex);
                        }
                        // The URL is taken from the original markup, so its case is kept, through
                        // the end of .jpg. For example, with https: at 40 and .jpg at 70, the
                        // substring starts at 40 with length 34 and ends just after jpg. Only the
                        // first match is kept.
                        indexEnd = lower.IndexOf(".jpg", startIndex);
                        if (indexStart > -1 && indexEnd > -1)
                        {
                            if (img == "")
                            {
                                img = blog.Substring(indexStart, (indexEnd - indexStart) + 4);
                            }
                        }
                        if (startIndex > -1 && indexBegin > -1)
                        {
                            lower = lower.Substring(0, startIndex) + lower.Substring(indexBegin + 1);
                        }

                        startIndex = lower.IndexOf("<img");
                        if (startIndex == -1)
                        {
                            startIndex = lower.IndexOf("<enclosure");
                        }
                    }
                    while (startIndex > -1 && maxCount < 20);
                    return img;
                }

            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Strips elements of the given tag from the description of the notizia field and writes
        /// the result back; with no such tag the description is untouched. The first occurrence
        /// ends at its closing tag when one exists, otherwise at the next &gt;. Later occurrences
        /// end at the next &gt;, always with the same offset. For tag a the closing &lt;/a&gt; is 4
        /// characters long, so endIndex + 4 lands just past it. At most 20 passes run.
        /// </summary>
        private void RimuoviTag(string tipoTag)
        {
            string descrizione = notizia.Descrizione;
            int cercaFineTag;
            int startIndex = descrizione.IndexOf("<" + tipoTag);
            int endIndex = -1;
            if (startIndex > -1)
            {
                endIndex = descrizione.IndexOf("</" + tipoTag + ">", startIndex);
                if (endIndex == -1)
                {
                    endIndex = descrizione.IndexOf(">", startIndex);
                    cercaFineTag = 1;
                }
                else
                {
                    cercaFineTag = 4;
                }
                int maxCount = 0;
                do
                {
                    maxCount++;
                    if (startIndex > -1 && endIndex > -1)
                    {
                        if (startIndex == 0)
                        {
                            descrizione = descrizione.Substring(endIndex + cercaFineTag);
                        }
                        else
                        {
                            descrizione = descrizione.Substring(0, startIndex) + descrizione.Substring(endIndex + cercaFineTag);
                        }
                    }
                    startIndex = descrizione.IndexOf("<" + tipoTag);
                    if (startIndex > -1)
                    {
                        endIndex = descrizione.IndexOf(">", startIndex);
                    }
                    else
                    {
                        endIndex = -1;
                    }
                }
                while (startIndex > -1 && endIndex > -1 && maxCount < 20);
                notizia.Descrizione = descrizione;
            }
        }

        /// <summary>
        /// Cleans a title or summary for display with plain text edits instead of an HTML parser.
        /// The steps run in order, and each one works on the output of the previous step.
        /// </summary>
        private string PulisciHtml(string paragrafo)
        {
            int startIndex = -1;
            int endIndex = 0;
            // Everything up to the first > after the first occurrence of img is dropped. This
            // removes a leading image tag together with any text before it.
            startIndex = paragrafo.IndexOf("img");
            if (startIndex > -1)
            {
                endIndex = paragrafo.IndexOf(">", startIndex);
                paragrafo = paragrafo.Substring(endIndex + 1);
            }

            // Replaces the grave-accented e with the acute one, and deletes leftover CDATA
            // brackets and the common line-break, bold, paragraph, heading and strong tags.
            paragrafo = paragrafo.Replace("è", "é");
            paragrafo = paragrafo.Replace("]]", "");
            paragrafo = paragrafo.Replace("<br>", "");
            paragrafo = paragrafo.Replace("<br/>", "");
            paragrafo = paragrafo.Replace("<br />", "");
            paragrafo = paragrafo.Replace("</br>", "");
            paragrafo = paragrafo.Replace("<b>", "");
            paragrafo = paragrafo.Replace("<b/>", "");
            paragrafo = paragrafo.Replace("</b>", "");
            paragrafo = paragrafo.Replace("<p>", "");
            paragrafo = paragrafo.Replace("</p>", "");
            paragrafo = paragrafo.Replace("<h2>", "");
            paragrafo = paragrafo.Replace("</h2>", "");
            paragrafo = paragrafo.Replace("<h3>", "");
            paragrafo = paragrafo.Replace("</h3>", "");
            paragrafo = paragrafo.Replace("<strong>", "");
            paragrafo = paragrafo.Replace("</strong>", "");
            // The numeric entities for en dash, curly quotes, ellipsis and left single quote
            // become the characters shown. Any other &#...; entity is deleted by the loop below.
            paragrafo = paragrafo.Replace("&#8211;", "–");
            paragrafo = paragrafo.Replace("&#8217;", "'");
            paragrafo = paragrafo.Replace("&#8220;", "\"");
            paragrafo = paragrafo.Replace("&#8221;", "\"");
            paragrafo = paragrafo.Replace("&#8230;", "…");
            paragrafo = paragrafo.Replace("&#8216;", "'");
            paragrafo = paragrafo.Replace("<>", "");
            paragrafo = paragrafo.Replace("[]", "");

            // When a closing anchor is followed by a closing paragraph tag, only the text between
            // the two is kept.
            int index = paragrafo.IndexOf("</a>");
            int endIndex2 = -1;
            if (index > -1)
            {
                index = index + 4;
                endIndex2 = paragrafo.IndexOf("</p>", index);
                if (endIndex2 > -1)
                {
                    paragrafo = paragrafo.Substring(index, endIndex2 - index);
                }
            }
            // Everything from an <a rel tag onward is cut off.
            endIndex2 = paragrafo.IndexOf("<a rel");
            if (endIndex2 > -1)
            {
                paragrafo = paragrafo.Substring(0, endIndex2);
            }
            bool cnt = false;
            int maxCount = 0;
            int startIndex2 = 0;
            // Removes each remaining &#...; sequence, all occurrences of it at once, for up to 20
            // passes. The search restarts at the beginning each time because startIndex2 stays 0.
            // A &# with no later semicolon stays in place, and the loop repeats until the pass
            // limit.
            do
            {
                maxCount++;
                startIndex = paragrafo.IndexOf("&#", startIndex2);
                if (startIndex > -1)
                {
                    endIndex = paragrafo.IndexOf(";", startIndex);
                    if (endIndex > -1)
                    {
                        string txtDaRimuovere = paragrafo.Substring(startIndex, (endIndex - startIndex) + 1);
                        paragrafo = paragrafo.Replace(txtDaRimuovere, "");
                    }
                }
                else
                {
                    cnt = true;
                }
            }
            while (!cnt && maxCount < 20);

            cnt = false;
            startIndex2 = 0;
            maxCount = 0;
            // Deletes each <a ...> span up to, but not including, its </a>; the closing tags left
            // behind are removed after the loop. The search resumes at the same position, which
            // now holds the text that followed the span.
            do
            {
                maxCount++;
                startIndex2 = paragrafo.IndexOf("<a ", startIndex2);
                if (startIndex2 > -1)
                {
                    endIndex2 = paragrafo.IndexOf("</a>", startIndex2);
                    if (endIndex2 > -1)
                    {
                        string txtDaRimuovere = paragrafo.Substring(startIndex2, (endIndex2 - startIndex2));
                        paragrafo = paragrafo.Replace(txtDaRimuovere, "");
                    }
                    else
                    {
                        cnt = true;
                    }
                }
                else
                {
                    cnt = true;
                }
            }
            while (!cnt && maxCount < 20);

            // Final cleanup of a Canali: label and any stray anchor tags.
            paragrafo = paragrafo.Replace("Canali: ", "");
            paragrafo = paragrafo.Replace("</a>,", "");
            paragrafo = paragrafo.Replace("</a>", "");
            paragrafo = paragrafo.Replace("<a>", "");

            return paragrafo;
        }
        /// <summary>
        /// Backing list for the page. Loaders assign a new list through this property at the start
        /// and then append to it directly, so appends raise no change of their own and
        /// AggiornaViewNotizie redraws instead.
        /// </summary>
        public List<NotiziaEnt> NotizieList
        {
            get {
                return _notizieList;
            }
            set {
                _notizieList = value;
                RaisePropertyChanged("NotizieList");                
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<View> NotizieItemList
        {
            get
            {
                return _notizieItemList;
            }
            set
            {
                _notizieItemList = value;
                RaisePropertyChanged("NotizieItemList");
            }
        }

        /// <summary>
        /// Plain property with no change event; VisualizzaNotizie_run raises CurrentNews itself,
        /// once after clearing and once after loading.
        /// </summary>
        public List<NotiziaEnt> CurrentNews
        {
            get { return _currentNews; }
            set { _currentNews = value; }
        }
        /// <summary>
        /// Clears currentFeeds whenever the index changes value.
        /// </summary>
        public int NotizieIndex
        {
            get
            {
                return _notizieIndex;
            }
            set
            {
                if (_notizieIndex != value)
                {
                    currentFeeds = null;
                    _notizieIndex = value;
                    RaisePropertyChanged("NotizieIndex");
                }
            }
        }
                
        /// <summary>
        /// Rebuilds the source list for SquadraDaVisualizzare, passing true to FontiList for
        /// Twitter mode and false for web mode. In web mode the user's source choices are loaded,
        /// and each source takes its priority and push flag from the choice whose Descrizione
        /// matches its key case-insensitively. The list is then cut to enabled sources, sorted by
        /// priority and de-duplicated with NewsComparer. Twitter sources keep FontiList's order and
        /// are not filtered.
        /// </summary>
        public async Task CaricaFontiList() {
            if (ModalitaNotizie == ModalitaNotizieEnum.NotizieWeb)
            {
                _fontiList = new FontiList(SquadraDaVisualizzare, false);
            }
            else
            {
                _fontiList = new FontiList(SquadraDaVisualizzare, true);                
            }           
            if (modalitaNotizie == ModalitaNotizieEnum.NotizieWeb)
            {
                // Awaiting Inizializza loads SceltaNotizieList before the sources are matched
                // against it.
                await App.SceltaNotizieModel.Inizializza();
                foreach (NewsEnt n in _fontiList)
                {                    
                    SceltaNotiziaEnt sceltaNotiziaEnt = App.SceltaNotizieModel.SceltaNotizieList.Where(scelta => scelta.Descrizione.ToLower() == n.Key.ToLower()).FirstOrDefault();
                    if (sceltaNotiziaEnt != null)
                    { 
                        if (sceltaNotiziaEnt.Selezionato)
                        {
                            // A selected choice turns push on; an unselected one leaves
                            // PushNotification as FontiList set it.
                            n.PushNotification = true;
                        }
                        n.Priorita = sceltaNotiziaEnt.Priorita;
                    }                    
                }
                NewsComparer nc = new NewsComparer();
                _fontiList = _fontiList.Where(news => news.Abilitato).OrderBy(news => news.Priorita).Distinct(nc).ToList();
            }
        }
        
        public List<NewsEnt> FontiList
        {
            get { return _fontiList; }
            set { _fontiList = value;
                RaisePropertyChanged("FontiList");
            }
        }

        /// <summary>
        /// Setting the index forces a full garbage collection and waits for finalizers, then starts
        /// showing that source without awaiting it. An index outside the list makes ElementAt
        /// throw.
        /// </summary>
        public int FonteIndex
        {
            get
            {
                return _fonteIndex;
            }
            set
            {
                _fonteIndex = value;
                RaisePropertyChanged("FonteIndex");
                GC.Collect();
                GC.WaitForPendingFinalizers();
                if (_fontiList.Count() > 0)
                {
                    VisualizzaNotizie(_fontiList.ElementAt(_fonteIndex));
                }
            }
        }

        public int NotiziaIndex
        {
            get
            {
                return _notiziaIndex;
            }
            set
            {
                _notiziaIndex = value;
                RaisePropertyChanged("NotiziaIndex");
            }
        }

        public RelayCommand SwapTipoNotizieCommand { get; private set; }
        private bool CanSwapTipoNotizie()
        {
            return true;
        }
        /// <summary>
        /// Switches between the favourite team's news and the news of the team built from
        /// App.SquadraApp. Emptying the source list and executing VisualizzaNotizieCommand with an
        /// empty argument rebuilds the sources and keeps FonteAttuale, falling back to the first
        /// source when the other team lacks it.
        /// </summary>
        private void SwapTipoNotizie()
        {
            _fontiList = new List<NewsEnt>();
            if (tipoNotizie == tipoNotizieEnum.Squadra)
            {
                tipoNotizie = tipoNotizieEnum.Generiche;
                SquadraDaVisualizzare = App.ImpostaSquadra(App.SquadraApp);
            }
            else
            {
                tipoNotizie = tipoNotizieEnum.Squadra;
                SquadraDaVisualizzare = Global.SquadraPreferita;
            }
            VisualizzaNotizieCommand.Execute("");
        }

        public IList<YourLikeEnt> YourLikeEntList
        {
            get {                                
                return yourLikeEntList;
            }
        }
        public IList<LikeEnt> LikeEntNotizie
        {
            get
            {
                return likeEntNotizie;
            }
        }
        public IList<LikeEnt> CommentiEntNotizie
        {
            get
            {
                return commentiEntNotizie;
            }
        }
        /// <summary>
        /// On first read, builds seven reaction keys that share one list of 40 empty strings
        /// (numeroMaxNotizie of them). The setter replaces the whole dictionary and raises a
        /// change.
        /// </summary>
        public Dictionary<string, IList<string>> LikeNotizie
        {
            get
            {
                if (likeNotizie == null)
                {
                    likeNotizie = new Dictionary<string, IList<string>>();
                    IList<string> lst = new List<string>();
                    for (int idx = 0; idx < numeroMaxNotizie; idx++)
                    {
                        lst.Add("");
                    }
                    likeNotizie.Add("mipiace", lst);
                    likeNotizie.Add("sorpresa", lst);
                    likeNotizie.Add("cuore", lst);
                    likeNotizie.Add("arrabbiato", lst);
                    likeNotizie.Add("lacrima", lst);
                    likeNotizie.Add("risata", lst);
                    likeNotizie.Add("commento", lst);
                }
                return likeNotizie;
            }
            set
            {
                likeNotizie = value;
                RaisePropertyChanged("LikeNotizie");
            }
        }
        public RelayCommand<object> AggiungiLikeCommand { get; private set; }
        /// <summary>
        /// Enabled while no like counters are loaded or no like update is running; AggiungiLike
        /// still returns early when the counters are missing.
        /// </summary>
        private bool CanAggiungiLike(object obj)
        {
            return likeEntNotizie == null || !aggiungiLikeInCorso;
        }
        /// <summary>
        /// Adds, changes or removes the user's reaction on one article. The argument text is a
        /// reaction name, a date and a source key joined by semicolons, and a parse failure or a
        /// missing part ends the call. Counters in likeEntNotizie are adjusted and the cloud
        /// counters updated. Then, on the main thread, the user's own reaction list is changed, the
        /// cloud user record updated and the list saved locally, after which the busy flag clears.
        /// </summary>
        private async void AggiungiLike(object obj)
        {
            if (obj == null)
            {
                return;
            }
            aggiungiLikeInCorso = true;
            string[] voteArray = obj.ToString().Split(";".ToCharArray());
            string tipoLike = "";
            DateTime dtLike = DateTime.MinValue;
            string fonte = "";
            try
            {
                tipoLike = voteArray[0];
                dtLike = DateTime.Parse(voteArray[1]);
                fonte = voteArray[2];
            }
            catch (Exception)
            {
                aggiungiLikeInCorso = false;
                return;
            }
            int yourLikeEntIndex = -1;
            YourLikeEnt yourLikeEnt = null;
            if (yourLikeEntList == null)
            {
                yourLikeEntList = new List<YourLikeEnt>();
            }            
            // Looks for the user's earlier news reaction with the same date and source. The loop
            // does not stop at a match, so the last match wins, and its index is kept for a later
            // removal.
            for (int y = 0;y < yourLikeEntList.Count();y++)
            {
                if (yourLikeEntList.ElementAt(y).Funzione == "news")
                {
                    if (yourLikeEntList.ElementAt(y).Data.CompareTo(dtLike) == 0 && yourLikeEntList.ElementAt(y).Fonte == fonte)
                    {
                        yourLikeEnt = yourLikeEntList.ElementAt(y);
                        yourLikeEntIndex = y;
                    }
                }
            }
            if (yourLikeEnt != null)
            {
                // An earlier reaction without an ObjectId ends the call with nothing changed.
                if (yourLikeEnt.ObjectId == null || yourLikeEnt.ObjectId == "")
                {
                    aggiungiLikeInCorso = false;
                    return;
                }
            }
            string tipoAzioneYourLike = "new";
            if (likeEntNotizie == null)
            {
                aggiungiLikeInCorso = false;
                return;
            }
            // The counter entry is matched by date alone, not by source.
            LikeEnt likeEnt = likeEntNotizie.Where(l => l.Data.CompareTo(dtLike) == 0).FirstOrDefault();
            // First reaction: a counter entry is created with 1 on the chosen type, or the
            // existing entry is incremented; the action stays new.
            if (yourLikeEnt == null)
            {
                if (likeEnt == null)
                {
                    likeEnt = new LikeEnt
                    {
                        Data = dtLike,
                        Key = "",
                        NumMiPiace = (tipoLike == "mipiace" ? 1 : 0),
                        NumCuore = (tipoLike == "cuore" ? 1 : 0),
                        NumSorpresa = (tipoLike == "sorpresa" ? 1 : 0),
                        NumArrabbiato = (tipoLike == "arrabbiato" ? 1 : 0),
                        NumLacrima = (tipoLike == "lacrima" ? 1 : 0),
                        NumRisata = (tipoLike == "risata" ? 1 : 0),
                        NumCommenti = (tipoLike == "commento" ? 1 : 0),
                        ObjectId = "",
                        Tipo = "news",
                        Fonte = fonte
                    };
                    likeEntNotizie.Add(likeEnt);
                }
                else
                {
                    likeEnt.NumMiPiace += (tipoLike == "mipiace" ? 1 : 0);
                    likeEnt.NumCuore += (tipoLike == "cuore" ? 1 : 0);
                    likeEnt.NumSorpresa += (tipoLike == "sorpresa" ? 1 : 0);
                    likeEnt.NumArrabbiato += (tipoLike == "arrabbiato" ? 1 : 0);
                    likeEnt.NumLacrima += (tipoLike == "lacrima" ? 1 : 0);
                    likeEnt.NumRisata += (tipoLike == "risata" ? 1 : 0);
                    likeEnt.NumCommenti += (tipoLike == "commento" ? 1 : 0);
                }
            }
            else
            {
                // With an earlier reaction but no counter entry, an all-zero entry is created and
                // the action becomes remove.
                if (likeEnt == null)
                {
                    likeEnt = new LikeEnt
                    {
                        Data = dtLike,
                        Key = "",
                        NumMiPiace = 0,
                        NumCuore = 0,
                        NumSorpresa = 0,
                        NumArrabbiato = 0,
                        NumLacrima = 0,
                        NumRisata = 0,
                        NumCommenti = 0,
                        ObjectId = "",
                        Tipo = "news",
                        Fonte = fonte
                    };
                    likeEntNotizie.Add(likeEnt);
                    tipoAzioneYourLike = "remove";
                }
                else
                {
                    // The earlier reaction type is taken back without going below zero. A
                    // different new type is then added and the action is modify; tapping the same
                    // type only removes it. For example, cuore at 3 followed by risata gives cuore
                    // 2, risata one more, and action modify.
                    likeEnt.NumMiPiace += (yourLikeEnt.TipoLike == "mipiace" && likeEnt.NumMiPiace > 0 ? -1 : 0);
                    likeEnt.NumCuore += (yourLikeEnt.TipoLike == "cuore" && likeEnt.NumCuore > 0 ? -1 : 0);
                    likeEnt.NumSorpresa += (yourLikeEnt.TipoLike == "sorpresa" && likeEnt.NumSorpresa > 0 ? -1 : 0);
                    likeEnt.NumArrabbiato += (yourLikeEnt.TipoLike == "arrabbiato" && likeEnt.NumArrabbiato > 0 ? -1 : 0);
                    likeEnt.NumLacrima += (yourLikeEnt.TipoLike == "lacrima" && likeEnt.NumLacrima > 0 ? -1 : 0);
                    likeEnt.NumRisata += (yourLikeEnt.TipoLike == "risata" && likeEnt.NumRisata > 0 ? -1 : 0);
                    likeEnt.NumCommenti += (yourLikeEnt.TipoLike == "commento" && likeEnt.NumCommenti > 0 ? -1 : 0);
                    if (tipoLike != yourLikeEnt.TipoLike)
                    {
                        likeEnt.NumMiPiace += (tipoLike == "mipiace" ? 1 : 0);
                        likeEnt.NumCuore += (tipoLike == "cuore" ? 1 : 0);
                        likeEnt.NumSorpresa += (tipoLike == "sorpresa" ? 1 : 0);
                        likeEnt.NumArrabbiato += (tipoLike == "arrabbiato" ? 1 : 0);
                        likeEnt.NumLacrima += (tipoLike == "lacrima" ? 1 : 0);
                        likeEnt.NumRisata += (tipoLike == "risata" ? 1 : 0);
                        likeEnt.NumCommenti += (tipoLike == "commento" ? 1 : 0);
                        tipoAzioneYourLike = "modify";
                    }
                    else
                    {
                        tipoAzioneYourLike = "remove";
                    }
                }
            }
            // The last argument is true when the user had no earlier reaction. The call is not
            // awaited.
            ParseServiceLike.AggiornaLikeNotizia(likeEnt, tipoLike, yourLikeEnt == null);
            // The list change, the LikeNotizie event, the cloud user update and the local save run
            // in this order on the main thread. aggiungiLikeInCorso clears only after the save.
            Device.BeginInvokeOnMainThread(async () => {
                switch (tipoAzioneYourLike)
                {
                    case "new":
                        yourLikeEnt = new YourLikeEnt { Data = likeEnt.Data, Fonte = likeEnt.Fonte, Funzione = "news", Key = "", TipoLike = tipoLike };
                        yourLikeEntList.Add(yourLikeEnt);
                        break;
                    case "modify":                        
                        yourLikeEnt.TipoLike = tipoLike;
                        break;
                    case "remove":
                        try
                        {
                            // RemoveAt uses the index found above; a failure here is swallowed.
                            yourLikeEntList.RemoveAt(yourLikeEntIndex);
                        }
                        catch (Exception) { }                        
                        break;
                }
                RaisePropertyChanged("LikeNotizie");
                await ParseServiceLike.AggiornaLikeUser(likeEnt, yourLikeEnt, tipoAzioneYourLike);
                await ParseServiceLike.SalvaDatiInLocale<IList<YourLikeEnt>>("YourLike",yourLikeEntList);
                aggiungiLikeInCorso = false;
            });
        }

        /// <summary>
        /// Reloads like counters for the source over dataNotiziaDa to dataNotiziaA, and comments
        /// from the same start to six hours past dataNotiziaA. It then raises LikeNotizie and
        /// builds comment items unless the global option is never. For example, a window ending at
        /// 18:00 fetches comments up to midnight.
        /// </summary>
        public async Task<bool> AggiornaLikeNotizie(string fonte)
        {            
            likeEntNotizie = new List<LikeEnt>();
            likeEntNotizie = await GetLikeNotizie(fonte);
            commentiEntNotizie = await GetCommentiNotizie(fonte, dataNotiziaDa, dataNotiziaA.AddHours(6));
            RaisePropertyChanged("LikeNotizie");
            if (Global.OtherOptionsEnt.ModalitaVisualizzaCommentiNotizie != "never")
            {
                View.CreaItemCommento();
            }
            return true;
        }


        private async Task<IList<LikeEnt>> GetLikeNotizie(string fonte)
        {            
            return await ParseServiceLike.GetLikeNotizie(fonte, dataNotiziaDa, dataNotiziaA,false);
        }

        private async Task<IList<LikeEnt>> GetCommentiNotizie(string fonte, DateTime dataDa, DateTime dataA)
        {            
            return await ParseServiceLike.GetCommentiNotizie(fonte, dataDa, dataA,false);
        }

        public RelayCommand DettaglioNotiziaCommand { get; private set; }
        private bool CanDettaglioNotizia()
        {
            return true;
        }
        /// <summary>
        /// Only shows the busy indicator and waits 100 ms; it does not navigate or clear
        /// BusyRunning.
        /// </summary>
        private async void DettaglioNotizia()
        {
            BusyRunning = true;
            await Task.Delay(100);
        }

        private List<NotiziaEnt> _currentNewsSmall;
        /// <summary>
        /// Copies CurrentNews into a fixed array of 60 slots, so when CurrentNews is set the result
        /// has 60 entries. For example, 25 articles give 25 items followed by 35 nulls, and the
        /// copy needs CurrentNews to hold at most 60 articles. Each read also sets
        /// NotiziaDettaglioIndex from _notiziaIndex and clears BusyRunning. With no CurrentNews an
        /// empty list is returned.
        /// </summary>
        public List<NotiziaEnt> CurrentNewsSmall
        {
            get
            {
                _currentNewsSmall = new List<NotiziaEnt>();
                if (_currentNews != null)
                {
                    NotiziaEnt[] _segmento = new NotiziaEnt[60];
                    _currentNews.CopyTo(0, _segmento, 0, _currentNews.Count);
                    _currentNewsSmall = _segmento.ToList<NotiziaEnt>();
                    NotiziaDettaglioIndex = _notiziaIndex;
                    BusyRunning = false;
                }
                return _currentNewsSmall;
            }
        }

        private string _currentNewLink;
        public string CurrentNewLink
        {
            get { return _currentNewLink; }
            set
            {
                _currentNewLink = value;
                RaisePropertyChanged("CurrentNewLink");
            }
        }
        
        public int NotiziaDettaglioIndex
        {
            get
            {
                return _notiziaDettaglioIndex;
            }
            set
            {
                _notiziaDettaglioIndex = value;
                RaisePropertyChanged("NotiziaDettaglioIndex");
            }
        }

        /// <summary>
        /// Downloads a page and returns the src value of the first &lt;img alt= tag, up to and
        /// including .jpg; with no such tag it returns an empty string.
        /// </summary>
        private async Task<string> RecuperaHtml(string linkHtml)
        {
            var httpClient = new System.Net.Http.HttpClient();
            var htmlCurrent = await httpClient.GetStringAsync(linkHtml);
            var linkAnalyzer = new HtmlAgilityPack.HtmlDocument();
            linkAnalyzer.LoadHtml(htmlCurrent);
            string neww = "<img alt=";
            string imagine = "";
            int indexx = htmlCurrent.IndexOf(neww);

            if (indexx > -1)
            {
                imagine = htmlCurrent.Substring(indexx);
                int indexIn = imagine.IndexOf("src=");
                int indexEn = imagine.IndexOf(".jpg",indexIn);
                // The value starts 5 characters past src= to skip src and the opening quote, and
                // runs indexEn - indexIn - 1 characters. For example, src= at 20 and .jpg at 50
                // give start 25 and length 29, ending just after jpg.
                imagine = imagine.Substring(indexIn + 5, indexEn - indexIn - 1);
            }
            return imagine;
            
        }

        /// <summary>
        /// Returns only the open polls from the last loaded set, recomputed on each read. Before
        /// any load it is an empty list.
        /// </summary>
        public IList<SondaggioEnt> SondaggiList
        {
            get
            {
                if (sondaggiAllList == null)
                {
                    sondaggiAllList = new List<SondaggioEnt>();
                }
                sondaggiList = sondaggiAllList.Where(s => !s.SondaggioChiuso).ToList();
                return sondaggiList;                      
            }
        }

        /// <summary>
        /// Replaces the full poll set from ParseServiceSondaggi and rebuilds the poll items on the
        /// page.
        /// </summary>
        public async Task AggiornaSondaggi()
        {
            sondaggiAllList = await ElencoSondaggi(true);
            View.CreaItemSondaggi();
        }

        public async Task<IList<SondaggioEnt>> ElencoSondaggi(bool noSondaggiChiusi)
        {
            // Forwards the flag together with the fixed arguments 5, 0 and false.
            return await ParseServiceSondaggi.GetListSondaggi(noSondaggiChiusi,5,0,false);
        }

        public RelayCommand<NotiziaEnt> ApriDettaglioNotiziaCommand { get; private set; }
        private bool CanApriDettaglioNotizia(NotiziaEnt notiziaEnt)
        {
            return true;
        }
        private void ApriDettaglioNotizia(NotiziaEnt notiziaEnt)
        {
            // Contact info is filled in before navigation: the shown source's first, then the
            // tapped article takes it and becomes the detail entity. The usage record uses the
            // current source key in lower case.
            RiempiDettaglioNotiziaEnt();
            notiziaEnt.ContactSite = _fonteVisualizzata.ContactSite;
            notiziaEnt.ContactMail = _fonteVisualizzata.ContactMail;
            notiziaEnt.ContactPublisher = _fonteVisualizzata.ContactPublisher;
            DettaglioNotiziaEnt = notiziaEnt;
            DettaglioNotiziaLink = notiziaEnt.Link;
            _dettaglioNotiziaPage = new DettaglioNotiziaPage();
            // A new detail page is created for each article opened, and the push is not awaited.
            View.Navigation.PushAsync(_dettaglioNotiziaPage);
            App.MainModel.AggiungiUtilizzoApp("news", "dett", FonteAttuale.ToLower());
        }
        private DettaglioNotiziaPage _dettaglioNotiziaPage;
        private NotiziaEnt _dettaglioNotiziaEnt;
        public NotiziaEnt DettaglioNotiziaEnt
        {
            get { return _dettaglioNotiziaEnt; }
            set
            {
                _dettaglioNotiziaEnt = value;
                RaisePropertyChanged("DettaglioNotiziaEnt");
            }
        }

        private string _dettaglioNotiziaLink;
        public string DettaglioNotiziaLink
        {
            get { return _dettaglioNotiziaLink; }
            set
            {
                _dettaglioNotiziaLink = value;
                RaisePropertyChanged("DettaglioNotiziaLink");
            }
        }

        public RelayCommand ScegliNotizieCommand { get; private set; }
        private bool CanScegliNotizie()
        {
            return true;
        }
        private SceltaNotiziePage _sceltaNotiziePage;
        /// <summary>
        /// The page is created before the choices are initialised and pushed after, so
        /// SceltaNotizieList is loaded before the page is shown. The usage record follows
        /// navigation.
        /// </summary>
        private async void ScegliNotizie()
        {
            _sceltaNotiziePage = new SceltaNotiziePage();
            await App.SceltaNotizieModel.Inizializza();
            await View.Navigation.PushAsync(_sceltaNotiziePage);
            App.MainModel.AggiungiUtilizzoApp("news", "fonti", "");
        }

        public AsyncCommand<NewsEnt> CambiaNotificaNotizieCommand { get; private set; }
        private bool CanCambiaNotificaNotizie()
        {
            return true;
        }
        /// <summary>
        /// Switches push notifications for one source after a yes/no prompt, keeping
        /// news.PushNotification and the matching choice's Selezionato in step. A source with no
        /// matching choice ends the call. The choices are saved after the prompt whatever the
        /// answer.
        /// </summary>
        private async Task CambiaNotificaNotizie(NewsEnt news)
        {
            SceltaNotiziaEnt notiziaPush = App.SceltaNotizieModel.SceltaNotizieList.Where(s => s.Descrizione.ToLower() == news.Key.ToLower()).FirstOrDefault();
            if (notiziaPush == null)
            {
                return;
            }
            if (news.PushNotification)
            {                                
                if (await App.MainModel.View.DisplayAlert(Resx.AppResources.appname.Replace("<team>", App.SquadraApp), Resx.AppResources.notificanotizie_disattivare, Resx.AppResources.si, "No"))
                {
                    news.PushNotification = false;
                    notiziaPush.Selezionato = false;
                }               
            }
            else
            {                
                if (await App.MainModel.View.DisplayAlert(Resx.AppResources.appname.Replace("<team>", App.SquadraApp), Resx.AppResources.notificanotizie_attivare, Resx.AppResources.si, "No"))
                {
                    news.PushNotification = true;
                    notiziaPush.Selezionato = true;
                }                
            }
            App.SceltaNotizieModel.SalvaSceltaPushNotizie();
        }

        public AsyncCommand<string> CondividiNotiziaCommand { get; private set; }
        private bool CanCondividiNotizia()
        {
            return true;
        }
        /// <summary>
        /// Shares DettaglioNotiziaLink, the link of the article last opened, with the app name and
        /// the news title.
        /// </summary>
        private async Task CondividiNotizia(string news)
        {
            await App.CreateService.ShareService().Show(Resx.AppResources.appname.Replace("<team>", App.SquadraApp), Resx.AppResources.notizie,DettaglioNotiziaLink);
        }

        public AsyncCommand<object> CommentiNotiziaCommand { get; private set; }
        private bool CanCommentiNotizia()
        {
            return true;
        }
        private async Task CommentiNotizia(object obj)
        {
            string id;
            // Titles over 40 characters give their first 40 characters as id, the same cut as the
            // news page's comment button; shorter titles are used whole. The publication date text
            // becomes the Id.
            if ((_dettaglioNotiziaEnt.Titolo ?? "").Length > 40)
            {
                id = _dettaglioNotiziaEnt.Titolo.Substring(0, 40);
            }
            else
            {
                id = _dettaglioNotiziaEnt.Titolo;
            }
            CommentiEventArgs c = new CommentiEventArgs { Tipo = "news", Fonte = FonteAttuale, DataId = id, Id = _dettaglioNotiziaEnt.DateTimePubblicazione.ToString() };
            // CanExecute is asked with an empty string, while Execute receives the event
            // arguments.
            if (App.MainModel.CommentiCommand.CanExecute(""))
            {
                App.MainModel.CommentiCommand.Execute(c);
            }
        }

        public RelayCommand<LikeEnt> ApriCommentiNotiziaCommand { get; private set; }
        private bool CanApriCommentiNotizia(LikeEnt likeEnt)
        {
            return true;
        }
        /// <summary>
        /// Opens comments for a counter entry, using its DataId as both the data id and the id,
        /// with the text field focused.
        /// </summary>
        private void ApriCommentiNotizia(LikeEnt likeEnt)
        {
            CommentiEventArgs c = new CommentiEventArgs { Tipo = "news", Fonte = likeEnt.Fonte, DataId = likeEnt.DataId, Id = likeEnt.DataId, FocusTesto = true };
            if (App.MainModel.CommentiCommand.CanExecute(""))
            {
                App.MainModel.CommentiCommand.Execute(c);
            }
        }

        /// <summary>
        /// True only for languages other than Italian while the run count is at most
        /// Global.NumeroEsecuzioniSubmission.
        /// </summary>
        public bool SmallContactInfoIsVisible
        {
            get
            {
                if (Global.TwoLetterLanguage != "it")
                {
                    if (Global.NumeroEsecuzioni <= Global.NumeroEsecuzioniSubmission)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public AsyncCommand<string> InfoNotiziaCommand { get; private set; }
        private bool CanInfoNotizia()
        {
            return true;
        }
        private InfoNotiziaPage _infoNotiziaPage;
        /// <summary>
        /// Fills the detail entity with contact data first so InfoNotiziaModel receives it, then
        /// pushes the info page and hides the master panel.
        /// </summary>
        private async Task InfoNotizia(string infoNotizia)
        {
            RiempiDettaglioNotiziaEnt();
            App.InfoNotiziaModel.NotiziaEnt = _dettaglioNotiziaEnt;
            _infoNotiziaPage = new InfoNotiziaPage();
            await View.Navigation.PushAsync(_infoNotiziaPage);
            App.MainModel.IsMasterVisible = false;
        }
        /// <summary>
        /// Prepares contact data for the detail and info pages. Outside the detail page it builds a
        /// new detail entity for the shown source itself; on the detail page it only copies the
        /// source's contact fields onto the article already open. Contact fields come from
        /// Global.SourceFeedsInfo when a key matches case-insensitively; otherwise they are built
        /// from the source key, with the publisher from Global.PublisherMail.
        /// </summary>
        private void RiempiDettaglioNotiziaEnt()
        {
            if (Global.PaginaAttuale != Global.PagineAppEnum.DettaglioNotizia)
            {
                SourceFeedsInfoEnt sourceFeedsInfo = Global.SourceFeedsInfo.Where(s => s.Key.ToLower() == _fonteVisualizzata.Key.ToLower()).FirstOrDefault();
                if (sourceFeedsInfo != null)
                {
                    _fonteVisualizzata.ContactSite = sourceFeedsInfo.ContactSite;
                    _fonteVisualizzata.ContactMail = sourceFeedsInfo.ContactMail;
                    _fonteVisualizzata.ContactPublisher = sourceFeedsInfo.ContactPublisher;
                }
                else
                {
                    _fonteVisualizzata.ContactSite = "https://www." + _fonteVisualizzata.Key;
                    _fonteVisualizzata.ContactMail = "info@" + _fonteVisualizzata.Key;
                    _fonteVisualizzata.ContactPublisher = Global.PublisherMail;
                    // Keys that do not end in .it and are not exactly .com get .it appended to
                    // both the site and the mail.
                    if (!_fonteVisualizzata.Key.EndsWith(".it") && _fonteVisualizzata.Key != ".com")
                    {
                        _fonteVisualizzata.ContactSite += ".it";
                        _fonteVisualizzata.ContactMail += ".it";
                    }
                }
                _dettaglioNotiziaEnt = new NotiziaEnt();
                _dettaglioNotiziaEnt.Fonte = _fonteVisualizzata.NomeNews;
                _dettaglioNotiziaEnt.Link = _fonteVisualizzata.Url;
                _dettaglioNotiziaEnt.ContactSite = _fonteVisualizzata.ContactSite;
                _dettaglioNotiziaEnt.ContactMail = _fonteVisualizzata.ContactMail;
                _dettaglioNotiziaEnt.ContactPublisher = _fonteVisualizzata.ContactPublisher;
                App.InfoNotiziaModel.NotiziaEnt = _dettaglioNotiziaEnt;
            }
            else
            {
                _dettaglioNotiziaEnt.ContactSite = _fonteVisualizzata.ContactSite;
                _dettaglioNotiziaEnt.ContactMail = _fonteVisualizzata.ContactMail;
                _dettaglioNotiziaEnt.ContactPublisher = _fonteVisualizzata.ContactPublisher;
                App.InfoNotiziaModel.NotiziaEnt = _dettaglioNotiziaEnt;
            }
        }
        
        /// <summary>
        /// Starts the live-match banner. It reads the team's matches, then creates each timer once
        /// with its Tick handler, or stops it if it already exists. With no live match, the
        /// next-match list is loaded and the rotation timer is started; with one, the next-match
        /// list is dropped.
        /// </summary>
        public async Task AttivaTimerMatchTeam()
        {
            CurrentMatchPosition = 0;
            CurrentNextMatchesPosition = 0;
            await LeggiCurrentMatchTeam();            
            if (timerService == null)
            {
                timerService = App.CreateService.TimerService("refreshmatch");
                timerService.Tick += TimerService_Tick;
            }
            else
            {
                timerService.Stop();
            }                        
            if (timerServiceMatches == null)
            {
                timerServiceMatches = App.CreateService.TimerService("matches");
                timerServiceMatches.Tick += TimerServiceMatches_Tick;
            }
            else
            {
                timerServiceMatches.Stop();
            }            
            // While a match is live both timers start with 30000, 30000. Otherwise only the
            // reading timer starts here, with 60 * 1000 and 300 * 1000.
            if (currentMatch != null)
            {
                timerService.Start(30000, 30000);
                timerServiceMatches.Start(30000, 30000);                
            }
            else
            {
                timerService.Start(60 * 1000, 300 * 1000);
            }
            if (CurrentMatch == null)
            {
                VisualizzaNextMatches();
                if (timerServiceMatches == null)
                {
                    timerServiceMatches = App.CreateService.TimerService("matches");
                    timerServiceMatches.Tick += TimerServiceMatches_Tick;
                }
                timerServiceMatches.Start(30000, 30000);
            }
            else
            {
                // A live match hides the next-match carousel by dropping its list.
                nextMatchesList = null;
                RaisePropertyChanged("NextMatchesIsVisible");
            }
        }

        /// <summary>
        /// Advances whichever carousel is active, live matches first, wrapping to 0 after the last
        /// entry. For example, with 3 live matches the position runs 0, 1, 2, 0.
        /// </summary>
        private void TimerServiceMatches_Tick(object sender, EventArgs e)
        {
            if (liveScoreList != null && liveScoreList.Count() > 0)
            {
                if (currentMatchPosition < liveScoreList.Count() - 1)
                {
                    currentMatchPosition++;
                }
                else
                {
                    currentMatchPosition = 0;
                }
                RaisePropertyChanged("CurrentMatchPosition");
            }
            else if (nextMatchesList != null)
            {
                if (currentNextMatchesPosition < nextMatchesList.Count() - 1)
                {
                    currentNextMatchesPosition++;
                }
                else
                {
                    currentNextMatchesPosition = 0;
                }
                RaisePropertyChanged("CurrentNextMatchesPosition");
            }
        }
        
        public AsyncCommand<object> DisattivaTimerMatchTeamCommand { get; private set; }
        private bool CanDisattivaTimerMatchTeam()
        {
            return true;
        }
        /// <summary>
        /// Detaches the Tick handlers before stopping and dropping each timer, so the next
        /// AttivaTimerMatchTeam creates fresh timers with one handler each.
        /// </summary>
        private async Task DisattivaTimerMatchTeam(object obj)
        {
            if (timerService != null)
            {
                timerService.Tick -= TimerService_Tick;
                timerService.Stop();
                timerService = null;
            }
            if (timerServiceMatches != null)
            {
                timerServiceMatches.Tick -= TimerServiceMatches_Tick;
                timerServiceMatches.Stop();
                timerServiceMatches = null;
            }
        }

        /// <summary>
        /// Not awaited: each tick starts a re-read of live matches and returns at once.
        /// </summary>
        private void TimerService_Tick(object sender, EventArgs e)
        {
            LeggiCurrentMatchTeam();
        }
        private List<DetailMatchEnt> liveScoreList;
        public List<DetailMatchEnt> LiveScoreList
        {
            get
            {
                return liveScoreList;
            }
            set
            {
                liveScoreList = value;
                RaisePropertyChanged("LiveScoreList");
            }
        }
        private int liveScoreIndex;
        public int LiveScoreIndex
        {
            get
            {
                return liveScoreIndex;
            }
            set
            {
                liveScoreIndex = value;
                RaisePropertyChanged("LiveScoreIndex");
            }
        }
        private DetailMatchEnt currentMatch;
        public DetailMatchEnt CurrentMatch
        {
            get
            {
                return currentMatch;
            }
            set
            {
                currentMatch = value;
                RaisePropertyChanged("CurrentMatch");
            }
        }
        private int currentMatchPosition;
        public int CurrentMatchPosition
        {
            get
            {
                return currentMatchPosition;
            }
            set
            {
                currentMatchPosition = value;
                RaisePropertyChanged("CurrentMatchPosition");
            }
        }
        /// <summary>
        /// Rebuilds the live-match list from LiveScoreModel. A match is kept when the favourite
        /// team plays home or away in a series whose name lacks women, or when the match has push
        /// notifications on. Because &amp;&amp; binds before ||, push-enabled matches are kept
        /// whatever the teams. The first kept match becomes CurrentMatch.
        /// </summary>
        private async Task LeggiCurrentMatchTeam()
        {
            
            // The list is emptied and currentMatch cleared before reading, without change events.
            // A read with no data leaves both empty and raises only CurrentMatchTemIsVisible.
            liveScoreList = new List<DetailMatchEnt>();
            currentMatch = null;
            await App.LiveScoreModel.GetCurrentTeamLiveScore();
            if (App.LiveScoreModel.ElencoLiveScoreList == null || App.LiveScoreModel.ElencoLiveScoreList.Count == 0)
            {
                RaisePropertyChanged("CurrentMatchTemIsVisible");
                return;
            }
            int oldMatchPosition = currentMatchPosition;
            foreach (DetailMatchEnt ent in App.LiveScoreModel.ElencoLiveScoreList)
            {
                if ((ent.SquadraHome.ToLower() == Global.SquadraPreferita.Nome.ToLower() || ent.SquadraAway.ToLower() == Global.SquadraPreferita.Nome.ToLower()) && !ent.SerieDettaglio.ToLower().Contains("women") || ent.NotifichePush)
                {
                    liveScoreList.Add(ent);
                }
            }           
            if (liveScoreList.Count() > 0)
            {
                CurrentMatch = liveScoreList.ElementAt(0);
            }
            else
            {
                CurrentMatch = null;
            }
            // The stored position is unchanged either way. It is only raised again through
            // CurrentMatchPosition while it is still inside the list, for example position 2 with
            // three matches.
            if (oldMatchPosition < liveScoreList.Count)
            {
                CurrentMatchPosition = oldMatchPosition;
            }
            LiveScoreList = liveScoreList.ToList();
            RaisePropertyChanged("CurrentMatchTemIsVisible");
            RaisePropertyChanged("IndicatorLiveMatchesIsVisible");
        }

        private bool visualizzaMatch = true;
        /// <summary>
        /// False while VisualizzaMatch is off; otherwise true when at least one live match was
        /// kept.
        /// </summary>
        public bool CurrentMatchTemIsVisible
        {
            get
            {
                if (!visualizzaMatch)
                {
                    return false;
                }
                return liveScoreList != null && liveScoreList.Count > 0;
            }
        }
        /// <summary>
        /// The swipe indicator needs more than one live match.
        /// </summary>
        public bool IndicatorLiveMatchesIsVisible
        {
            get
            {
                if (LiveScoreList != null)
                {
                    return LiveScoreList.Count() > 1;
                }
                return false;
            }
        }
        private NextMatchesList nextMatchesList;
        public NextMatchesList NextMatchesList
        {
            get
            {
                return nextMatchesList;
            }
            set
            {
                nextMatchesList = value;
                RaisePropertyChanged("NextMatchesList");
            }
        }
        private int nextMatchesIndex;
        public int NextMatchesIndex
        {
            get
            {
                return nextMatchesIndex;
            }
            set
            {
                nextMatchesIndex = value;
                RaisePropertyChanged("NextMatchesIndex");
            }
        }
        private DetailMatchEnt currentNextMatches;
        public DetailMatchEnt CurrentNextMatches
        {
            get
            {
                return currentNextMatches;
            }
            set
            {
                currentNextMatches = value;
                RaisePropertyChanged("CurrentNextMatches");
            }
        }
        private int currentNextMatchesPosition;
        public int CurrentNextMatchesPosition
        {
            get
            {
                // Negative values are clamped to 0 on read.
                if (currentNextMatchesPosition < 0)
                {
                    currentNextMatchesPosition = 0;				
                }
                return currentNextMatchesPosition;
            }
            set
            {
                currentNextMatchesPosition = value;
                RaisePropertyChanged("CurrentNextMatchesPosition");
            }
        }

        private bool visualizzaFontiNotizie = true;
        public bool VisualizzaFontiNotizie
        {
            get
            {
                return visualizzaFontiNotizie;
            }
            set
            {
                visualizzaFontiNotizie = value;
                RaisePropertyChanged("VisualizzaFontiNotizie");
            }
        }
        public bool VisualizzaMatch
        {
            get
            {
                return visualizzaMatch;
            }
            set
            {
                if (visualizzaMatch != value)
                {
                    visualizzaMatch = value;
                    RaisePropertyChanged("VisualizzaMatch");
                }
            }
        }
        /// <summary>
        /// Loads next matches from the favourite team's NextMatches text; empty text leaves
        /// nextMatchesList as it was. The visibility and list change events are raised in both
        /// cases.
        /// </summary>
        private void VisualizzaNextMatches()
        {            
            if (Global.SquadraPreferita.NextMatches != null && Global.SquadraPreferita.NextMatches != "")
            {                
                int positionOld = currentNextMatchesPosition;
                currentNextMatches = null;
                nextMatchesList = new NextMatchesList();
                nextMatchesList.Load(Global.SquadraPreferita.NextMatches);
                if (currentNextMatchesPosition < nextMatchesList.Count)
                {
                    CurrentNextMatchesPosition = positionOld;
                }
            }
            RaisePropertyChanged("NextMatchesIsVisible");
            RaisePropertyChanged("IndicatorNextMatchesIsVisible");
            RaisePropertyChanged("NextMatchesList");
        }
        /// <summary>
        /// Shown with at least one next match; the indicator below needs more than one.
        /// </summary>
        public bool NextMatchesIsVisible
        {
            get
            {
                return nextMatchesList != null && nextMatchesList.Count > 0;
            }
        }
        public bool IndicatorNextMatchesIsVisible
        {
            get
            {
                return nextMatchesList != null && nextMatchesList.Count > 1;
            }
        }

        private bool largeNotizieVisible = true;
        public bool LargeNotizieVisible
        {
            get
            {
                return largeNotizieVisible;
            }
            set
            {
                largeNotizieVisible = value;
                RaisePropertyChanged("LargeNotizieVisible");
            }
        }

        private bool smallNotizieVisible = false;
        public bool SmallNotizieVisible
        {
            get
            {
                return smallNotizieVisible;
            }
            set
            {
                smallNotizieVisible = value;
                RaisePropertyChanged("SmallNotizieVisible");
            }
        }
        private bool _inserisciFakeBanner;
        public bool InserisciFakeBanner
        {
            get
            {
                return _inserisciFakeBanner;
            }
            set
            {
                _inserisciFakeBanner = value;
                RaisePropertyChanged("InserisciFakeBanner");
            }
        }

        /// <summary>
        /// Thin wrappers over ParseServiceNotifiche, each passing false.
        /// </summary>
        public async Task<int> ContaNotifiche()
        {
            return await ParseServiceNotifiche.ContaNotifiche(false);
        }

        public async Task<IList<NotificheEnt>> ElencoNotifiche()
        {
            return await ParseServiceNotifiche.GetListNotifiche(false);
        }

        /// <summary>
        /// Stores the count from ParseServiceNotifiche and passes it to View.CreaToolbar.
        /// </summary>
        public async Task AggiornaNotifiche()
        {
            numeroNotifiche = await ParseServiceNotifiche.ContaNotifiche(false);
            View.CreaToolbar(numeroNotifiche);
        }

        public RelayCommand ApriElencoNotificheCommand { get; private set; }
        private bool CanApriElencoNotifiche()
        {
            return true;
        }
        /// <summary>
        /// Toggles the panel and asks NotificheModel to reload its list with true on every call,
        /// whether opening or closing.
        /// </summary>
        private void ApriElencoNotifiche()
        {
            NotificheIsVisible = ! notificheIsVisible;
            App.NotificheModel.ElencoNotificheCommand.Execute(true);
        }
        private int numeroNotifiche = 0;
        private IList<NotificheEnt> notificheList;

        public RelayCommand ChiudiElencoNotificheCommand { get; private set; }
        private bool CanChiudiElencoNotifiche()
        {
            return true;
        }
        private void ChiudiElencoNotifiche()
        {
            NotificheIsVisible = false;
        }

        private bool notificheIsVisible = false;
        public bool NotificheIsVisible
        {
            get
            {
                return notificheIsVisible;
            }
            set
            {
                notificheIsVisible = value;
                RaisePropertyChanged("NotificheIsVisible");
            }
        }
        private IList<SondaggioEnt> sondaggiList;
        private IList<SondaggioEnt> sondaggiAllList;
        public ElneRen.Common.AsyncCommand<SondaggioEnt> ParticipaSondaggioCommand { get; private set; }
        private bool CanParticipaSondaggio()
        {
            return true;
        }
        /// <summary>
        /// Vibrates when the device can, pushes the poll page, then hands the poll to
        /// DettaglioSondaggiModel and runs its display command. A null poll does nothing.
        /// </summary>
        public async System.Threading.Tasks.Task ParticipaSondaggio(SondaggioEnt sondaggioEnt)
        {
            if (sondaggioEnt != null)
            {
                if (Global.VibrationService.CanVibrate)
                {
                    Global.VibrationService.Vibrate();
                }
                DettaglioSondaggioPage _dettaglioSondaggioPage = new DettaglioSondaggioPage();
                await View.Navigation.PushAsync(_dettaglioSondaggioPage);
                SondaggioEnt = sondaggioEnt;
                App.DettaglioSondaggiModel.SondaggioEnt = SondaggioEnt;
                App.DettaglioSondaggiModel.VisualizzaSondaggioCommand.Execute(true);
                App.MainModel.AggiungiUtilizzoApp("sondaggi", "dettaglio", sondaggioEnt.Id);
            }
        }

        /// <summary>
        /// Last poll opened through ParticipaSondaggio.
        /// </summary>
        public SondaggioEnt SondaggioEnt { get; set; }
    }
}
