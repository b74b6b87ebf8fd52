/*
 * Runs a news screen that loads the selected team's news sources, picks one, and fetches its
 * tweets, or the first five sources' tweets at once when grouping is on. CaricaFontiList builds
 * the enabled, priority-ordered source list. VisualizzaNotizie(string) then chooses a source, and
 * VisualizzaNotizie(NewsEnt) marks it current, sets _url and calls CaricaNotizieTwitter(), which
 * appends parsed items to _notizieList. Raw response text is cached in notizieCacheDict and in
 * persisted settings, and cached text is shown before a background refresh. A second loader reads
 * RSS feeds by URL through GetBlogList, with several fallbacks, and commands handle detail
 * navigation, source choice, push toggles and sharing.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using HtmlAgilityPack;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Resx;
using ElneRen.Services;
using ElneRen.Views;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.ServiceModel.Syndication;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ElneRen.ViewModel
{
    /// <summary>
    /// Keeps the screen's shared state: the source list, the loaded items, the raw-text cache and
    /// the current URL, all read and written by the loaders below.
    /// </summary>
    public class NotizieTwitterModel : ModelBase
    {
        #region ViewControll

        /// <summary>
        /// Starts at 3 seconds. CaricaNotizieTwitter() sets it to 3 s when grouped and 10 s
        /// otherwise, and the URL loader sets 10 s. It bounds the URL loader's HttpClient and the
        /// GetStringAsync request.
        /// </summary>
        private TimeSpan newsTimeout = new TimeSpan(0, 0, 3);
        /// <summary>
        /// Source being shown. The NewsEnt overload sets it, and VisualizzaNotizie(string) looks it
        /// up again by exact key after loading.
        /// </summary>
        private NewsEnt _fonteVisualizzata;

        public NewsEnt FonteVisualizzata
        {
            get { return _fonteVisualizzata; }
            set { _fonteVisualizzata = value; }
        }

        /// <summary>
        /// Key of the current source, with no change notification. Source selection compares it
        /// case-insensitively, but PrecedenteFonte, ProssimaFonte and the lookup after loading
        /// compare it exactly.
        /// </summary>
        public string FonteAttuale = "";
        private string _fonte = "";
        private TipiDiNotizie _tipoDiNotizie;
        /// <summary>
        /// Copied from the chosen source's Default flag. When true in single-source mode, the
        /// newest title is also saved under "UltimaNotiziaNotificata".
        /// </summary>
        private bool _fonteDefault = false;
        /// <summary>
        /// URL being loaded. Each pass of the loading loops overwrites it, so after a grouped load
        /// it holds the last of the grouped sources' URLs.
        /// </summary>
        private string _url;
        private bool _notizieRaggruppate;
        private bool _rileggiNotizie;
        /// <summary>
        /// Item whose Descrizione RimuoviTag edits in place.
        /// </summary>
        private NotiziaEnt notizia;

        /// <summary>
        /// Wires every command to its handler; all the Can* checks return true, so the commands are
        /// always enabled.
        /// </summary>
        public NotizieTwitterModel()
        {
            VisualizzaNotizieCommand = new RelayCommand<string>(VisualizzaNotizie, CanVisualizzaNotizie);
            DettaglioNotiziaCommand = new RelayCommand(DettaglioNotizia, CanDettaglioNotizia);
            ApriDettaglioNotiziaCommand = new RelayCommand<string>(ApriDettaglioNotizia, CanApriDettaglioNotizia);
            AggiornaNotizieFonteCommand = new RelayCommand(AggiornaNotizieFonte, CanAggiornaNotizieFonte);
            ScegliNotizieCommand = new RelayCommand(ScegliNotizie, CanScegliNotizie);
            CambiaNotificaNotizieCommand = new AsyncCommand<NewsEnt>(CambiaNotificaNotizie, CanCambiaNotificaNotizie);
            CondividiNotiziaCommand = new AsyncCommand<string>(CondividiNotizia, CanCondividiNotizia);
        }

        /// <summary>
        /// The getter is private, so the page can hand itself in but not read it back.
        /// ScrollToFonte, CreaNotizie and the navigation pushes all go through this reference, so
        /// it must be set before those paths run.
        /// </summary>
        public NotiziePage View { private get; set; }
        public DettaglioNotiziaPage DettaglioView { private get; set; }

        public bool NotiziePropriaSquadra { get; set; }

        #region VisualizzaNotizie

        /// <summary>
        /// Raw response text keyed by URL, kept in memory. AggiornaNotizieFonte replaces it with an
        /// empty dictionary; the Twitter loader also persists each text in settings under a
        /// "urlcache_" key.
        /// </summary>
        Dictionary<string, string> notizieCacheDict = new Dictionary<string, string>();

        /// <summary>
        /// Re-entry guard for CaricaNotizieTwitter(): a call made while a load is running returns
        /// at once without loading anything. The finally block resets it even when the load throws.
        /// </summary>
        bool caricamentoNotizieInCorso = false;

        public TipiDiNotizie TipoDiNotizie
        {
            get { return _tipoDiNotizie; }
            set
            {
                _tipoDiNotizie = value;
            }
        }

        /// <summary>
        /// Reads the global selection on every access and raises no change notification of its own.
        /// </summary>
        public SerieAbilitate SerieDaVisualizzare
        {
            get
            {
                return Common.Global.SerieSelezionata;
            }
        }

        public SquadraEnt SquadraDaVisualizzare
        {
            get
            {
                return Common.Global.SquadraSelezionata;
            }
        }

        #region AggiornaNotizieFonteCommand
        public RelayCommand AggiornaNotizieFonteCommand { get; private set; }
        private bool CanAggiornaNotizieFonte()
        {
            return true;
        }

        /// <summary>
        /// Refresh handler. Only the memory cache is cleared; the settings copy stays, so with
        /// UtilizzaCacheNotizie on, the stored text is still shown first and refreshed in the
        /// background. It reloads the current _url without rebuilding the source list.
        /// </summary>
        private async void AggiornaNotizieFonte()
        {
            notizieCacheDict = new Dictionary<string, string>();

            await Common.Global.AttendiInizizializzazione();
            await VisualizzaNotizie_run();
        }
        #endregion

        #region VisualizzaNotizieCommand
        public RelayCommand<string> VisualizzaNotizieCommand { get; private set; }
        private bool CanVisualizzaNotizie(string arg)
        {
            return true;
        }

        /// <summary>
        /// Loads the source list and shows its first source, ignoring FonteAttuale. Unlike
        /// VisualizzaNotizie(string), it neither rereads the grouping setting nor scrolls the page.
        /// </summary>
        public async Task LeggiNotiziePerIntro()
        {
            Global.ModuloAttuale = "TwitterModel";
            Global.RoutineAttuale = "LeggiNotiziePerIntro";

            ProblemaRicezioneDati(false);

            _notizieIndex = 0;

            await Global.AttendiInizizializzazione();
            _fonteIndex = 0;
            await CaricaFontiList();

            // With no enabled sources nothing is loaded and the list stays as it was.
            if (_fontiList.Count() > (0))
            {
                await VisualizzaNotizie(FontiList.ElementAt(_fonteIndex));
            }
        }

        /// <summary>
        /// Command handler. An empty argument keeps the previous FonteAttuale. The source list is
        /// rebuilt on every call, then the source whose key matches FonteAttuale ignoring case is
        /// loaded, or the first source if none matches. Example: FonteAttuale "ABC" with sources
        /// [x, abc] loads abc; with sources [x, y] it loads x, and FonteAttuale becomes "x".
        /// </summary>
        private async void VisualizzaNotizie(string fonte)
        {
            FontiNotizieIsVisible = false;

            // A null argument also passes this test and sets FonteAttuale to null, which then
            // falls through to the first source.
            if (fonte != "")
            {
                FonteAttuale = fonte;
            }

            Global.ModuloAttuale = "TwitterModel";
            Global.RoutineAttuale = "VisualizzaNotizie";
            Global.NoteRoutineAttuale = "[1] Fonte:  " + fonte;

            ProblemaRicezioneDati(false);
            // The grouping preference is reread from settings on each call and defaults to false.
            NotizieRaggruppate = CrossSettings.Current.GetValueOrDefault("NotizieRaggruppate", false);

            _notizieIndex = 0;

            await Global.AttendiInizizializzazione();
            // Writing the field rather than FonteIndex avoids the setter, which would start a
            // second load.
            _fonteIndex = 0;
            await CaricaFontiList();

            if (_fontiList.Count() > (0))
            {
                Global.NoteRoutineAttuale = "[2]" + "Fonte:  " + FonteAttuale + " FontiList.Count:  " + _fontiList.Count().ToString();
                if (FonteAttuale != null && FonteAttuale != "")
                {
                        // Ignore-case lookup; a miss falls back to the first source instead of
                        // leaving the screen empty.
                        if (_fontiList.Where(f => f.Key.ToLower() ==FonteAttuale.ToLower()).FirstOrDefault() == null)
                        {
                            await VisualizzaNotizie(FontiList.ElementAt(0));
                        }
                        else
                        {
                            await VisualizzaNotizie(_fontiList.Where(f => f.Key.ToLower() == FonteAttuale.ToLower()).FirstOrDefault());
                        }
                    
                }
                else
                {
                    await VisualizzaNotizie(FontiList.ElementAt(_fonteIndex));
                }
            }
            // After loading, FonteAttuale holds the loaded source's key, so the exact-match lookup
            // below finds that same source.
            _rileggiNotizie = false;
            RaisePropertyChanged("FontiList");
            _fonteVisualizzata = _fontiList.Where(f => f.Key == FonteAttuale).FirstOrDefault();
            // The page scrolls to the chosen source only in single-source mode; with an empty
            // source list FonteVisualizzata stays null and nothing scrolls.
            if (!_notizieRaggruppate && FonteVisualizzata != null)
            {
                View.ScrollToFonte(FonteVisualizzata);
            }
            RaisePropertyChanged("FontiList");
        }

        /// <summary>
        /// Starts at index 1, so nothing happens when the current source is first or is not in the
        /// list. Example: keys [a, b, c] with current b loads a.
        /// </summary>
        public async void PrecedenteFonte()
        {
            for (int i = 1; i < _fontiList.Count(); i++)
            {
                if (_fontiList.ElementAt(i).Key == FonteAttuale)
                {
                    await VisualizzaNotizie(_fontiList.ElementAt(i - 1));
                    View.ScrollToFonte(FonteVisualizzata);
                    break;
                }
            }
        }

        public async void ProssimaFonte()
        {
            // Stops before the last index, so from the last source nothing happens. Example: keys
            // [a, b, c] with current b loads c.
            for (int i = 0; i < _fontiList.Count() - 1; i++)
            {
                if (_fontiList.ElementAt(i).Key == FonteAttuale)
                {
                    // The NewsEnt overload updates FonteVisualizzata, so the scroll that follows
                    // targets the new source.
                    await VisualizzaNotizie(_fontiList.ElementAt(i + 1));
                    View.ScrollToFonte(FonteVisualizzata);
                    break;
                }
            }
        }

        /// <summary>
        /// Only this setter raises "Url"; the loaders write _url directly, so bindings are not told
        /// about their changes.
        /// </summary>
        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                RaisePropertyChanged("Url");
            }
        }

        /// <summary>
        /// Makes the given source current and loads it. The argument must not be null, since its
        /// Url and Key are read at once. BusyRunning stays true for the whole load and is cleared
        /// afterwards, and the load itself never throws here because VisualizzaNotizie_run swallows
        /// its exceptions.
        /// </summary>
        public async Task VisualizzaNotizie(NewsEnt fonte)
        {
            BusyRunning = true;

            string url = fonte.Url;

            FonteVisualizzata = fonte;

            FonteAttuale = fonte.Key;
            Global.NoteRoutineAttuale = "[3]" + "Fonte:  " + fonte + " Url:  " + url;

            // Full opacity for the chosen source and 0.9 for the others, matched ignoring case.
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

            // These fields are what CaricaNotizieTwitter() reads, so they must be set before the
            // call below.
            _url = url;
            _fonteDefault = fonte.Default;

            await VisualizzaNotizie_run();
            // Records a "news"/"list" usage entry with the lowercased source key once loading has
            // finished.
            App.MainModel.AggiungiUtilizzoApp("news", "list", fonte.Key.ToLower());

            BusyRunning = false;
        }

        /// <summary>
        /// Clears CurrentNews and notifies before and after the load. Any exception from the load
        /// is caught and discarded, so no caller sees it.
        /// </summary>
        private async Task VisualizzaNotizie_run()
        {

            Global.RoutineAttuale = "VisualizzaNotizie_run";
            Global.NoteRoutineAttuale = "[4]" + " Url:  " + _url;

            _currentNews = null;
            RaisePropertyChanged("CurrentNews");
            try
            {
                await CaricaNotizieTwitter();
            }
            catch (Exception ex)
            {

            }
            RaisePropertyChanged("CurrentNews");
        }

        #endregion

        /// <summary>
        /// Drops the image link of every loaded item but keeps the items, then notifies
        /// NotizieList. It does nothing while no list has been loaded.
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
            set
            {
                _notizieRaggruppate = value;
                RaisePropertyChanged("NotizieRaggruppate");
            }
        }

        public bool RileggiNotizie
        {
            get { return _rileggiNotizie; }
            set
            {
                _rileggiNotizie = value;
                RaisePropertyChanged("RileggiNotizie");
            }
        }

        private List<string> currentFeeds;

        /// <summary>
        /// Main loader. In grouped mode it reads the first five sources in priority order, tagging
        /// each item with the source key; otherwise it reads only _url, with an empty tag. For each
        /// URL it uses cached text when caching is on, or otherwise fetches tweets, stores the text
        /// and parses it. Afterwards it checks for an empty result or sorts the list, then asks the
        /// page to redraw.
        /// </summary>
        public async Task CaricaNotizieTwitter()
        {
            if (caricamentoNotizieInCorso)
            {
                return;
            }

            caricamentoNotizieInCorso = true;
            try
            {
            Global.RoutineAttuale = "CaricaNotizie";
            Global.NoteRoutineAttuale = "[5]" + " Url:  " + _url;

            // Grouped loads use the shorter 3 s timeout and single loads use 10 s.
            if (_notizieRaggruppate)
            {
                newsTimeout = new TimeSpan(0, 0, 3);
            }
            else
            {
                newsTimeout = new TimeSpan(0, 0, 10);
            }

            ProblemaRicezioneDati(false);

            // The progress bar runs up to 340. Integer steps with five URLs are 68, 136, 204, 272
            // and 340; a single URL goes straight to 340.
            DownloadProgress = 0;
            DownloadProgressVisible = true;
            NumeroFasiProgress = 1;

            // The setter installs a new empty list and notifies. Items are then added to
            // _notizieList in place, so the page sees them only when AggiornaViewNotizie asks it
            // to redraw.
            NotizieList = new List<NotiziaEnt>();

            Stream streamData = null;
            List<NotiziaEnt> notiziaList = new List<NotiziaEnt>();
            List<CodiceDescr> urls = new List<CodiceDescr>();
            if (_notizieRaggruppate)
            {
                // Take(5) accepts shorter lists, so with two sources only two URLs are read.
                urls = _fontiList.Take(5).Select(f => new CodiceDescr
                    {
                        Codice = f.Key,
                        Url = f.Url
                    }).ToList();
            }
            else
            {
                urls.Add(new CodiceDescr
                {
                    Codice = "",
                    Url = _url
                });
            }

            int idx = 0;
            foreach (CodiceDescr cd in urls)
            {
                idx++;
                DownloadProgress = idx * 340 / urls.Count();
                // Overwrites the shared field so that the cache key and the parsing below refer to
                // this URL.
                _url = cd.Url;

                // The request takes the page name from the URL, and the ordering and tweet count
                // from the selected team's Twitter settings.
                TweetServicesEnt tweet = new TweetServicesEnt
                {
                    PageName = _url,
                    OrderBy = SquadraDaVisualizzare.Twitter.SearchOrderBy,
                    MaxTweets = SquadraDaVisualizzare.Twitter.MaxTweets
                };

                using (var httpClient = new HttpClient())
                {
                    try
                    {
                        App.CreateService.CloudService();

                        string notizia = "";
                        // The persisted copy is read whether or not caching is enabled; an empty
                        // string means nothing is stored.
                        string key = "urlcache_" + Global.TransformTextToNumber(_url);
                        notizia = CrossSettings.Current.GetValueOrDefault(key, "");

                        // When caching is on and either cache has text, the memory copy wins over
                        // the settings copy. Example: memory empty, settings text present, so the
                        // settings text is parsed and shown.
                        if (Global.OtherOptionsEnt.UtilizzaCacheNotizie)
                        {
                            if (notizieCacheDict.ContainsKey(_url) || notizia != "")
                            {
                                string st = "";
                                if (notizieCacheDict.ContainsKey(_url))
                                {
                                    st = notizieCacheDict[_url];
                                    streamData = StringToStream(st);
                                }
                                else
                                {
                                    st = notizia;
                                    streamData = StringToStream(notizia);
                                }
                                // A null parse result adds nothing to the list.
                                notiziaList = App.CreateService.TwitterServices().ElencoTweetsToList(st, _url);
                                if (notiziaList != null)
                                {
                                    _notizieList.AddRange(notiziaList);
                                }
                                // Cached content is used at once, and the feed is fetched again in
                                // a task that is started and not awaited. The task completes when
                                // the async work ends, and exceptions inside it stay in the task
                                // and are not observed here. Settings, memory cache and list
                                // are updated only when the response differs from the cached text.
                                Task.Run(async () =>
                                {
                                    if (await Global.InternetIsAvailable())
                                    {
                                        App.CreateService.TwitterServices().GetAccessToken(Global.SquadraSelezionata.Twitter.ConsumerApi, Global.SquadraSelezionata.Twitter.ConsumerKey);
                                        var result = await App.CreateService.TwitterServices().ElencoTweets(tweet);

                                        // The fresh text is compared with the exact text just
                                        // shown; an identical response leaves the caches, the list
                                        // and the view untouched.
                                        if (st != result)
                                        {
                                            CrossSettings.Current.AddOrUpdateValue(key, result);
                                            notizieCacheDict.Remove(cd.Url);
                                            notizieCacheDict.Add(cd.Url, result);
                                            notiziaList = App.CreateService.TwitterServices().ElencoTweetsToList(result, cd.Url);
                                            if (notiziaList != null)
                                            {
                                                // The fresh items are added to whatever _notizieList
                                                // holds when the task reaches this line; the cached
                                                // items already added stay in it.
                                                _notizieList.AddRange(notiziaList);
                                            }
                                            AggiornaViewNotizie();
                                        }
                                    }
                                });
                                // Moves on to the next URL without awaiting the network, so cached
                                // sources show immediately.
                                continue;
                            }
                        }

                        // Uncached path: a token is requested, the tweets are fetched and awaited,
                        // and the text is cached and parsed.
                        App.CreateService.TwitterServices().GetAccessToken(Global.SquadraSelezionata.Twitter.ConsumerApi, Global.SquadraSelezionata.Twitter.ConsumerKey);
                        var result2 = await App.CreateService.TwitterServices().ElencoTweets(tweet);

                        // The check keeps Add from throwing on a key already present; in that case
                        // the older memory copy is kept, while settings always receive the new
                        // text.
                        if (!notizieCacheDict.ContainsKey(_url))
                            notizieCacheDict.Add(_url, result2);

                        CrossSettings.Current.AddOrUpdateValue(key, result2);
                        notiziaList = App.CreateService.TwitterServices().ElencoTweetsToList(result2, _url);
                        if (notiziaList != null)
                        {
                            _notizieList.AddRange(notiziaList);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure for one URL is swallowed and the loop goes on to the next
                        // one, so a grouped load can show the other sources.
                        streamData = null;
                    }

                }
            }
            // An empty result flags a data-reception problem to the screen.
            if (NotizieList == null || NotizieList.Count() == 0)
            {
                ProblemaRicezioneDati(true);
            }
            else if (SquadraDaVisualizzare.Nome == App.SquadraApp)
            {
                // Only for the app's own team: items dated later than now are dropped and the rest
                // are sorted newest first. Items whose date failed to parse carry
                // DateTime.MinValue and sort last.
                _notizieList = _notizieList.Where(n => n.DateTimePubblicazione.CompareTo(DateTime.Now) <= 0).OrderByDescending(n => n.DateTimePubblicazione).ToList();
                if (FonteVisualizzata != null && FonteVisualizzata.Key != null && !_notizieRaggruppate)
                {
                    // Single-source mode stores the newest title under a per-source key built from
                    // the lowercased source key.
                    CrossSettings.Current.AddOrUpdateValue("UltimaNotiziaNotificata_" + FonteVisualizzata.Key.ToLower(), NotizieList.ElementAt(0).Titolo);
                }
                if (_fonteDefault && !_notizieRaggruppate)
                {
                    CrossSettings.Current.AddOrUpdateValue("UltimaNotiziaNotificata", NotizieList.ElementAt(0).Titolo);
                }
            }

            // Runs for both empty and non-empty results, so the page always redraws after a load.
            AggiornaViewNotizie();

            // The source strip, hidden by VisualizzaNotizie(string) at its start, is shown again
            // only in single-source mode.
            if (!_notizieRaggruppate)
            {
                FontiNotizieIsVisible = true;
            }

            }
            finally
            {
            // Runs on every exit, including the early exits of failing loads, so the guard never
            // stays set.
            caricamentoNotizieInCorso = false;
            DownloadProgressVisible = false;
            }
        }

        /// <summary>
        /// Asks the page to rebuild its news view when a list exists. The call is queued on the
        /// main thread because the background refresh tasks also call this. The try covers only the
        /// queuing; an exception thrown later inside CreaNotizie occurs on the main thread and is
        /// not caught here.
        /// </summary>
        private void AggiornaViewNotizie()
        {
            if (NotizieList != null)
            {
                try
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        View.CreaNotizie();
                    });
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Converte uno stream nella string corrispondente
        /// </summary>
        public static string StreamToString(Stream stream)
        {
            // Reads the whole stream as UTF-8. Disposing the reader also closes the stream passed
            // in, so that stream cannot be read again afterwards.
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Converte una stringa negli byte e quindi in uno Stream
        /// </summary>
        public static Stream StringToStream(string s)
        {
            // The new MemoryStream starts at position 0, so it can be parsed from its beginning.
            return new MemoryStream(Encoding.UTF8.GetBytes(s));
        }

        /// <summary>
        /// RSS loader for a single URL. It skips the re-entry guard and the progress visibility,
        /// and it replaces NotizieList and returns that same list object. It tries, in order: the
        /// cached text or an HttpClient download, a direct XElement load of the URL, and finally a
        /// WebRequest download; each step runs only if the previous one produced no items.
        /// </summary>
        public async Task<IList<NotiziaEnt>> CaricaNotizieTwitter(string url)
        {
            Global.RoutineAttuale = "CaricaNotizieByUrl";
            Global.NoteRoutineAttuale = "url: " + url;

            // Guards against a null dictionary before the ContainsKey calls below.
            if (notizieCacheDict == null)
            {
                notizieCacheDict = new Dictionary<string, string>();
            }
            newsTimeout = new TimeSpan(0, 0, 10);

            NotizieList = new List<NotiziaEnt>();

            Stream streamData = null;
            List<NotiziaEnt> notiziaList = new List<NotiziaEnt>();
            List<CodiceDescr> urls = new List<CodiceDescr>();

            urls.Add(new CodiceDescr
            {
                Codice = "",
                Url = url
            });

            int idx = 0;
            foreach (CodiceDescr cd in urls)
            {
                idx++;
                // With its one URL, the progress jumps straight to 340.
                DownloadProgress = idx * 340 / urls.Count();
                _url = cd.Url;

                using (var httpClient = new HttpClient())
                {
                    try
                    {
                        // Each new client gets the 10 s limit set above.
                        httpClient.Timeout = newsTimeout;

                        // A cached URL is parsed from its cached text at once, and a task started
                        // without awaiting fetches it again and replaces the cache entry only when
                        // the text changed.
                        if (notizieCacheDict.ContainsKey(_url))
                        {
                            var st = notizieCacheDict[_url];
                            streamData = StringToStream(st);

                            Task.Run(async () =>
                            {
                                if (await Global.InternetIsAvailable())
                                {
                                    HttpClient hc = new HttpClient();
                                    var stream = await hc.GetStreamAsync(cd.Url);
                                    streamData = stream;
                                    var result = StreamToString(streamData);
                                    if (st != result)
                                    {
                                        notizieCacheDict.Remove(cd.Url);
                                        notizieCacheDict.Add(cd.Url, result);
                                        notiziaList = GetBlogList(streamData, null, cd);
                                        if (notiziaList != null)
                                        {
                                            _notizieList.AddRange(notiziaList);
                                        }
                                        AggiornaViewNotizie();
                                    }
                                }
                            });
                        }
                        else
                        {
                            // ConfigureAwait(false) lets the rest of this method, including the
                            // list changes, continue on a thread-pool thread instead of the
                            // caller's context.
                            streamData = await httpClient.GetStreamAsync(_url).ConfigureAwait(false);
                            var result = StreamToString(streamData);
                            // The raw text is stored only if no entry exists yet, so an existing
                            // entry is never replaced here.
                            if (!notizieCacheDict.ContainsKey(_url))
                                notizieCacheDict.Add(_url, result);
                        }
                        notiziaList = GetBlogList(streamData, null, cd);
                    }
                    catch (Exception ex)
                    {
                        streamData = null;
                    }
                }

                // Second attempt: passing no streams makes GetBlogList skip to loading cd.Url
                // directly.
                if (notiziaList == null || notiziaList.Count() == 0)
                {
                    try
                    {
                        notiziaList = GetBlogList(null, null, cd);
                    }
                    catch (Exception ex)
                    {
                        streamData = null;
                    }
                }

                // Last attempt: the response stream from the WebRequest path, passed as the second
                // stream so that the strict mapping applies.
                if (notiziaList == null || notiziaList.Count() == 0)
                {
                    try
                    {
                        streamData = await GetStringAsync(_url);
                        notiziaList = GetBlogList(null, streamData, cd);
                    }
                    catch (Exception ex)
                    {
                        streamData = null;
                    }
                }

                try
                {
                    // A null result from every attempt adds nothing; the method still returns the
                    // possibly empty list.
                    if (notiziaList != null)
                    {
                        _notizieList.AddRange(notiziaList);
                    }
                }
                catch(Exception ex)
                {
                }
            }

            return NotizieList;
        }

        #endregion

        private bool _fontiNotizieIsVisible;
        public bool FontiNotizieIsVisible
        {
            get { return _fontiNotizieIsVisible; }
            set
            {
                // Notifies only on a real change, so repeated writes of the same value raise
                // nothing.
                if (_fontiNotizieIsVisible != value)
                {
                    _fontiNotizieIsVisible = value;
                    RaisePropertyChanged("FontiNotizieIsVisible");
                }
            }
        }

        /// <summary>
        /// Returns the response body as a Stream, despite its name. The request's Begin/End pair is
        /// wrapped into a Task with FromAsync, and reading t.Result in the continuation rethrows a
        /// failed request as an AggregateException. The continuation's task is then passed to
        /// WithTimeout with newsTimeout.
        /// </summary>
        public Task<Stream> GetStringAsync(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.UseDefaultCredentials = true;
            request.Method = "GET";
            return Task.Factory.FromAsync<WebResponse>(request.BeginGetResponse,
                asyncResult => request.EndGetResponse(asyncResult), null)
            .ContinueWith(t => ReadStreamFromResponse(t.Result)).WithTimeout(newsTimeout);
        }

        private Stream ReadStreamFromResponse(WebResponse wr)
        {
            var encode = new UTF8Encoding();
            // The stream belongs to the response, and the caller reads it.
            return wr.GetResponseStream();
        }


        /// <summary>
        /// Turns RSS data into items in up to three tries, each over the "item" elements, with
        /// Fonte set to cd.Codice. The first stream is mapped tolerantly: a missing element gives
        /// "" and an image is looked for in &lt;enclosure&gt; first. The second stream and then a
        /// direct load of cd.Url are mapped strictly. It returns null if the first try threw and
        /// nothing later succeeded, and otherwise a list that may be empty.
        /// </summary>
        private List<NotiziaEnt> GetBlogList(Stream blogRSSData1, Stream blogRSSData2, CodiceDescr cd)
        {
            List<NotiziaEnt> notizie = new List<NotiziaEnt>();
            try
            {
                if (blogRSSData1 != null)
                    notizie = (from blog in XElement.Load(blogRSSData1).Descendants("item")
                               select new NotiziaEnt
                               {
                                   Fonte = cd.Codice,
                                   Link = blog.Element("link") != null ? blog.Element("link").Value : "",
                                   Titolo = blog.Element("title") != null ? WebUtility.HtmlDecode(blog.Element("title").Value) : "",
                                   Descrizione = blog.Element("description") != null ? PulisciHtml(WebUtility.HtmlDecode(blog.Element("description").Value)) : "",
                                   DataPubblicazione = blog.Element("pubDate") != null ? blog.Element("pubDate").Value : "",
                                   DateTimePubblicazione = blog.Element("pubDate") != null ? CheckDate(blog.Element("pubDate").Value) : DateTime.MinValue,
                                   ImageLink = CercaImmagini(blog.Element("enclosure"), blog.ToString())
                               }).ToList();
            }
            catch (Exception ex)
            {
                // Null rather than empty marks the failed parse, and both cases trigger the next
                // attempt.
                notizie = null;
            }

            if (notizie == null || notizie.Count() == 0)
            {
                try
                {
                    // Strict mapping: an item lacking link, title, description or pubDate throws a
                    // NullReferenceException, the catch keeps the previous result, and the direct
                    // load comes next.
                    if (blogRSSData2 != null)
                        notizie = (from blog in XElement.Load(blogRSSData2).Descendants("item")
                                   select new NotiziaEnt
                                   {
                                       Fonte = cd.Codice,
                                       Link = blog.Element("link").Value,
                                       Titolo = WebUtility.HtmlDecode(blog.Element("title").Value),
                                       Descrizione = PulisciHtml(WebUtility.HtmlDecode(blog.Element("description").Value)),
                                       DataPubblicazione = blog.Element("pubDate").Value,
                                       DateTimePubblicazione = blog.Element("pubDate") != null ? CheckDate(blog.Element("pubDate").Value) : DateTime.MinValue,
                                       ImageLink = CercaImmagini(blog.ToString())
                                   }).ToList();
                }
                catch (Exception ex)
                {

                }
            }

            if (notizie == null || notizie.Count() == 0)
            {
                try
                {
                    // XElement.Load with a string argument fetches and parses the URL itself.
                    notizie = (from blog in XElement.Load(cd.Url).Descendants("item")
                               select new NotiziaEnt
                               {
                                   Fonte = cd.Codice,
                                   Link = blog.Element("link").Value,
                                   Titolo = WebUtility.HtmlDecode(blog.Element("title").Value),
                                   Descrizione = PulisciHtml(WebUtility.HtmlDecode(blog.Element("description").Value)),
                                   DataPubblicazione = blog.Element("pubDate").Value,
                                   DateTimePubblicazione = blog.Element("pubDate") != null ? CheckDate(blog.Element("pubDate").Value) : DateTime.MinValue,
                                   ImageLink = CercaImmagini(blog.ToString())
                               }).ToList();
                }
                catch (Exception ex)
                {

                }
            }

            return notizie;
        }

        /// <summary>
        /// Parses using the current culture; unparsable text gives DateTime.MinValue, which sorts
        /// last in the newest-first order.
        /// </summary>
        private DateTime CheckDate(string dateTime)
        {
            DateTime d = DateTime.MinValue;
            DateTime.TryParse(dateTime, out d);
            return d;
        }

        /// <summary>
        /// Overload with no enclosure element, which goes straight to the text scan.
        /// </summary>
        private string CercaImmagini(string blog)
        {
            return CercaImmagini(null, blog);
        }

        /// <summary>
        /// Returns the enclosure's url attribute when present and non-empty. Otherwise it scans the
        /// lowercased item text for "&lt;img", or "&lt;enclosure" if there is none, and returns the
        /// text from the first "https:" (or "http:") after it through the next ".jpg". Example:
        /// &lt;img src="https:…/a.jpg"&gt; yields "https:…/a.jpg", in lowercase. It returns "" when
        /// tags exist but none holds a match, and null when no tag exists or the scan throws.
        /// </summary>
        private string CercaImmagini(XElement xElem, string blog)
        {
            if (xElem != null)
            {
                string link = "";
                try
                {
                    // A missing attribute throws here, the empty catch swallows it, and the code
                    // falls back to the text scan.
                    link = xElem.Attribute("url").Value;
                }
                catch { }

                if (link != null && link != "")
                {
                    return link;
                }
            }

            string immagine = "";
            // The search works on the lowercased text, so tag matching ignores case and any
            // address found comes back lowercased.
            string cpt = blog.ToLower();
            int idx = cpt.IndexOf("<img");

            if (idx == -1)
            {
                idx = cpt.IndexOf("<enclosure");
            }

            try
            {
                if (idx > -1)
                {
                    do
                    {
                        int idxHttps = cpt.IndexOf("https:", idx);
                        if (idxHttps == -1)
                        {
                            idxHttps = cpt.IndexOf("http:", idx);
                        }
                        int idxChiudiTagImg = cpt.IndexOf(">", idx);
                        int idxJpg = cpt.IndexOf(".jpg", idx);

                        // Both the address start and ".jpg" are searched from the same tag
                        // position, so a match can extend past that tag's closing ">".
                        if (idxHttps > -1 && idxJpg > -1 && immagine == "")
                        {
                            immagine = cpt.Substring(idxHttps, (idxJpg - idxHttps) + 4);

                            return immagine;
                        }

                        // A tag without a match is cut from its "<" through its ">", so the next
                        // search finds the following tag.
                        if (idx > -1 && idxChiudiTagImg > -1)
                        {
                            cpt = cpt.Substring(0, idx) + cpt.Substring(idxChiudiTagImg + 1);
                        }

                        idx = cpt.IndexOf("<img");
                        if (idx == -1)
                        {
                            idx = cpt.IndexOf("<enclosure");
                        }
                    } while (idx > -1);

                    return immagine;
                }
            }
            catch
            {

            }

            // Reached when no "<img" or "<enclosure" was found, or when the scan threw.
            return null;
        }

        /// <summary>
        /// Strips elements of the given tag from notizia.Descrizione. The first occurrence is cut
        /// up to its closing tag when one follows, and later occurrences only up to their next
        /// "&gt;". Example with "a": "x&lt;a href&gt;y&lt;/a&gt;z" becomes "xz". Because "&lt;" +
        /// tipoTag is a prefix match, "a" also matches tags such as "&lt;abbr". Nothing is written
        /// back when the tag never occurs.
        /// </summary>
        private void RimuoviTag(string tipoTag)
        {
            string cpt = notizia.Descrizione;
            int indice1 = cpt.IndexOf("<" + tipoTag);
            int indice2 = -1;

            int chiusura = 0;

            if (indice1 > -1)
            {
                indice2 = cpt.IndexOf("</" + tipoTag + ">", indice1);
                if (indice2 == -1)
                {
                    indice2 = cpt.IndexOf(">", indice1);
                    chiusura = 1;
                }
                else
                {
                    chiusura = 4;
                }

                // The loop ends when no opening remains or an opening has no ">" after it.
                do
                {
                    if (indice1 > -1 && indice2 > -1)
                    {
                        if (indice1 == 0)
                        {
                            cpt = cpt.Substring(indice2 + chiusura);
                        }
                        else
                        {
                            cpt = cpt.Substring(0, indice1) + cpt.Substring(indice2 + chiusura);
                        }
                    }
                    indice1 = cpt.IndexOf("<" + tipoTag);
                    if (indice1 > -1)
                    {
                        indice2 = cpt.IndexOf(">", indice1);
                    }
                    else
                    {
                        indice2 = -1;
                    }
                }
                while (indice1 > -1 && indice2 > -1);

                notizia.Descrizione = cpt;
            }
        }

        /// <summary>
        /// Flattens a description to plain text. Everything up to the first "&gt;" after the first
        /// "img" is cut off, a fixed set of tags is removed, some numeric references become plain
        /// characters, and the text is cut at "&lt;a rel". Example: "&lt;img
        /// src=x&gt;Hello&lt;br&gt;" becomes "Hello".
        /// </summary>
        private string PulisciHtml(string paragrafo)
        {
            int indice1 = -1;
            int indice2 = 0;

            // "img" is matched anywhere, not only in tags. If no ">" follows it, indice2 is -1 and
            // Substring(0) leaves the text whole.
            indice1 = paragrafo.IndexOf("img");
            if (indice1 > -1)
            {
                indice2 = paragrafo.IndexOf(">", indice1);
                paragrafo = paragrafo.Substring(indice2 + 1);
            }

            // Only these exact spellings are removed; tags carrying attributes, such as "<p
            // class=…>", stay in the text.
            paragrafo = paragrafo.Replace("]]", "");
            paragrafo = paragrafo.Replace("<br>", "");
            paragrafo = paragrafo.Replace("<br/>", "");
            paragrafo = paragrafo.Replace("</br>", "");
            paragrafo = paragrafo.Replace("<a>", "");
            paragrafo = paragrafo.Replace("</a>", "");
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
            paragrafo = paragrafo.Replace("&#8211;", "–");
            paragrafo = paragrafo.Replace("&#8217;", "'");
            paragrafo = paragrafo.Replace("&#8220;", "\"");
            paragrafo = paragrafo.Replace("&#8221;", "\"");
            paragrafo = paragrafo.Replace("&#8230;", "…");
            paragrafo = paragrafo.Replace("&#8216;", "'");
            paragrafo = paragrafo.Replace("<>", "");
            paragrafo = paragrafo.Replace("[]", "");

            int idx = paragrafo.IndexOf("</a>");
            int idxFine = -1;
            if (idx > -1)
            {
                idx = idx + 4;
                idxFine = paragrafo.IndexOf("</p>", idx);
                if (idxFine > -1)
                {
                    paragrafo = paragrafo.Substring(idx, idxFine - idx);
                }
            }

            // Drops everything from the first "<a rel" to the end.
            idxFine = paragrafo.IndexOf("<a rel");
            if (idxFine > -1)
            {
                paragrafo = paragrafo.Substring(0, idxFine);
            }

            // Removes each remaining numeric entity from "&#" through the next ";", all copies at
            // once: "A&#999;B" becomes "AB". The loop stops at the first "&#" with no ";" after
            // it.
            bool esci = false;
            idx = 0;
            do
            {
                idx = paragrafo.IndexOf("&#", idx);
                if (idx > -1)
                {
                    idxFine = paragrafo.IndexOf(";", idx);
                    if (idxFine > -1)
                    {
                        string appo = paragrafo.Substring(idx, idxFine - idx + 1);
                        paragrafo = paragrafo.Replace(appo, "");
                    }
                    else
                    {
                        esci = true;
                    }
                }
                else
                {
                    esci = true;
                }
            }
            while (!esci);

            return paragrafo;
        }
        #region NotizieList
        /// <summary>
        /// Items shown on the page. The loaders append to this list in place rather than through
        /// the setter.
        /// </summary>
        private List<NotiziaEnt> _notizieList;
        public List<NotiziaEnt> NotizieList
        {
            get { return _notizieList; }
            set
            {
                _notizieList = value;
                RaisePropertyChanged("NotizieList");
            }
        }
        /// <summary>
        /// VisualizzaNotizie_run resets this to null, and the setter raises no notification.
        /// </summary>
        private List<NotiziaEnt> _currentNews;
        public List<NotiziaEnt> CurrentNews
        {
            get { return _currentNews; }
            set { _currentNews = value; }
        }

        private int _notizieIndex;
        /// <summary>
        /// A changed value also clears currentFeeds before notifying.
        /// </summary>
        public int NotizieIndex
        {
            get { return _notizieIndex; }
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
        #endregion

        /// <summary>
        /// Rebuilds the source list for the selected team. Each source whose key matches a user
        /// choice ignoring case takes that choice's priority, and is marked for push when the
        /// choice is selected; this never clears an existing push flag. Only enabled sources are
        /// kept, sorted by ascending priority with ties left in their original order. Example:
        /// a(2), b(1) gives [b, a].
        /// </summary>
        public async Task CaricaFontiList()
        {
            _fontiList = new FontiList(SquadraDaVisualizzare, true);
            // The choice list must be initialised before it is searched below.
            await App.SceltaNotizieModel.Inizializza();
            foreach (NewsEnt news in _fontiList)
            {
                SceltaNotiziaEnt idoneo = App.SceltaNotizieModel.SceltaNotizieList.Where(scelta => scelta.Descrizione.ToLower() == news.Key.ToLower()).
                                                            FirstOrDefault();
                if (idoneo != null)
                {
                    if (idoneo.Selezionato)
                    {
                        news.PushNotification = true;
                    }
                    news.Priorita = idoneo.Priorita;
                }
            }
            // This assigns the field, not the property, so no change is raised here;
            // VisualizzaNotizie(string) raises it afterwards.
            _fontiList = new List<NewsEnt>(_fontiList.Where(news => news.Abilitato).
                                                OrderBy(news => news.Priorita));
        }

        #region FontiList
        /// <summary>
        /// The field and FontiList share one list; code that writes the field directly must raise
        /// "FontiList" itself.
        /// </summary>
        public List<NewsEnt> _fontiList;
        public List<NewsEnt> FontiList
        {
            get { return _fontiList; }
            set
            {
                _fontiList = value;
                RaisePropertyChanged("FontiList");
            }
        }

        private int _fonteIndex;
        /// <summary>
        /// Setting the index forces a garbage collection and starts loading that source without
        /// awaiting it. The value must lie between 0 and the list count minus 1, or ElementAt
        /// throws. An empty list skips the load.
        /// </summary>
        public int FonteIndex
        {
            get { return _fonteIndex; }
            set
            {
                _fonteIndex = value;
                RaisePropertyChanged("FonteIndex");
                GC.Collect();
                GC.WaitForPendingFinalizers();
                if (_fontiList.Count() > 0) VisualizzaNotizie(_fontiList.ElementAt(_fonteIndex));
            }
        }

        private int _notiziaIndex;
        public int NotiziaIndex
        {
            get { return _notiziaIndex; }
            set
            {
                _notiziaIndex = value;
                RaisePropertyChanged("NotiziaIndex");
            }
        }
        #endregion
        #region DettaglioNotiziaCommand
        public RelayCommand DettaglioNotiziaCommand { get; private set; }
        private bool CanDettaglioNotizia()
        {
            return true;
        }

        #region Dettaglio Notizia

        /// <summary>
        /// Turns on BusyRunning and waits 100 ms; the flag is cleared later by the CurrentNewsSmall
        /// getter.
        /// </summary>
        private async void DettaglioNotizia()
        {
            BusyRunning = true;
            await Task.Delay(100);
        }
        #endregion
        #endregion
        #region NotiziaDettaglioIndex
        private int _notiziaDettaglioIndex = -1;
        public int NotiziaDettaglioIndex
        {
            get { return _notiziaDettaglioIndex; }
            set
            {
                _notiziaDettaglioIndex = value;
                RaisePropertyChanged("NotiziaDettaglioIndex");
            }
        }
        #endregion
        #region CurrentNewsSmall
        private List<NotiziaEnt> _currentNewsSmall;
        /// <summary>
        /// Each read builds a new list from a fixed 60-slot array holding up to the first 60 of
        /// CurrentNews. The result always has 60 entries, with null in unused slots: 25 items give
        /// 25 items followed by 35 nulls. A read also copies NotiziaIndex into
        /// NotiziaDettaglioIndex and clears BusyRunning. With no CurrentNews it returns an empty
        /// list.
        /// </summary>
        public List<NotiziaEnt> CurrentNewsSmall
        {
            get
            {
                _currentNewsSmall = new List<NotiziaEnt>();
                if (_currentNews != null)
                {
                    int dim = 60;

                    NotiziaEnt[] n = new NotiziaEnt[dim];

                    _currentNews.CopyTo(0, n, 0, Math.Min(_currentNews.Count, dim));
                    _currentNewsSmall = n.ToList<NotiziaEnt>();

                    NotiziaDettaglioIndex = _notiziaIndex;
                    BusyRunning = false;
                }

                return _currentNewsSmall;
            }
        }
        #endregion

        #region CurrentNewLink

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
        /// <summary>
        /// Downloads a page and returns the text from just after the first "src=" that follows
        /// "&lt;img alt=" through the next ".jpg", or "" when there is no "&lt;img alt=".
        /// </summary>
        private async Task<string> RecuperaHtml(string linkHtml)
        {
            var httpClient = new HttpClient();
            var html = await httpClient.GetStringAsync(linkHtml);

            var htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html);

            string immagine = "";
            int indice1 = html.IndexOf("<img alt=");
            int indice2 = -1;

            if (indice1 > -1)
            {
                immagine = html.Substring(indice1);
                indice1 = immagine.IndexOf("src=");
                indice2 = immagine.IndexOf(".jpg", indice1);

                // Start is past the 5 characters of src=", and the length ends the cut just after
                // ".jpg". Example: "src=" at 10 and ".jpg" at 30 give start 15 and length 19,
                // covering characters 15 to 33.
                immagine = immagine.Substring(indice1 + 5, indice2 - indice1 - 1);
            }

            return immagine;
        }

        #endregion

        #region ApriDettaglioNotiziaCommand
        public RelayCommand<string> ApriDettaglioNotiziaCommand { get; private set; }
        private bool CanApriDettaglioNotizia(string link)
        {
            return true;
        }
        /// <summary>
        /// Stores the link for the detail page to bind to, pushes a new detail page onto the
        /// screen's navigation stack without awaiting it, then logs a "news"/"dett" usage entry
        /// with the lowercased FonteAttuale.
        /// </summary>
        private void ApriDettaglioNotizia(string link)
        {
            DettaglioNotiziaLink = link;
            _dettaglioNotiziaPage = new DettaglioNotiziaPage();
            ((Xamarin.Forms.NavigableElement)View).Navigation.PushAsync((Xamarin.Forms.Page)_dettaglioNotiziaPage);

            App.MainModel.AggiungiUtilizzoApp("news", "dett", FonteAttuale.ToLower());
        }
        #region DettaglioNotiziaLinkCommand
        /// <summary>
        /// Holds the most recently pushed detail page.
        /// </summary>
        private DettaglioNotiziaPage _dettaglioNotiziaPage;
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
        #endregion
        #endregion

        #region ScegliNotizieCommand
        private SceltaNotiziePage _sceltaNotiziePage;

        public RelayCommand ScegliNotizieCommand { get; private set; }
        private bool CanScegliNotizie()
        {
            return true;
        }
        private async void ScegliNotizie()
        {
            _sceltaNotiziePage = new SceltaNotiziePage();
            // The choices are initialised before the page is pushed, so the page opens with them
            // loaded.
            await App.SceltaNotizieModel.Inizializza();
            await ((Xamarin.Forms.NavigableElement)View).Navigation.PushAsync((Xamarin.Forms.Page)_sceltaNotiziePage);

            App.MainModel.AggiungiUtilizzoApp("news", "fonti", "");
        }
        #endregion
        #region CambiaNotificaNotizieCommand
        public AsyncCommand<NewsEnt> CambiaNotificaNotizieCommand { get; private set; }
        private bool CanCambiaNotificaNotizie()
        {
            return true;
        }
        /// <summary>
        /// Toggles push notifications for one source after the user confirms. A source with no
        /// matching choice, compared ignoring case, returns without asking or saving. On the answer
        /// "No" nothing changes, but the choices are still saved.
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
                if (await ((Xamarin.Forms.Page)App.MainModel.View).DisplayAlert(
                    AppResources.appname.Replace("<team>", App.SquadraApp),
                    AppResources.notificanotizie_disattivare,
                    AppResources.si, "No"))
                {
                    news.PushNotification = false;
                    notiziaPush.Selezionato = false;
                }
            }
            else
            {
                if (await ((Xamarin.Forms.Page)App.MainModel.View).DisplayAlert(
                    AppResources.appname.Replace("<team>", App.SquadraApp),
                    AppResources.notificanotizie_attivare,
                    AppResources.si, "No"))
                {
                    news.PushNotification = true;
                    notiziaPush.Selezionato = true;
                }
            }

            App.SceltaNotizieModel.SalvaSceltaPushNotizie();
        }
        #endregion
        #region CondividiNotiziaCommand
        public AsyncCommand<string> CondividiNotiziaCommand { get; private set; }
        private bool CanCondividiNotizia()
        {
            return true;
        }
        /// <summary>
        /// The parameter is not used; the link shared is DettaglioNotiziaLink, set when the detail
        /// page was opened.
        /// </summary>
        private async Task CondividiNotizia(string news)
        {
            await App.CreateService.ShareService().Show(AppResources.appname.Replace("<team>", App.SquadraApp),
                                                        AppResources.notizie, DettaglioNotiziaLink);
        }

        private bool _inserisciFakeBanner = false;
        /// <summary>
        /// Plain flag that notifies on every set, even when the value is unchanged.
        /// </summary>
        public bool InserisciFakeBanner
        {
            get { return _inserisciFakeBanner; }
            set
            {
                _inserisciFakeBanner = value;
                RaisePropertyChanged("InserisciFakeBanner");
            }
        }
        #endregion
        #endregion

    }
}
