/*
 * Builds a home screen from trimmed previews of seven shared App models (NotizieModel,
 * LiveScoreModel, CalendarioModel, PostViewModel, StagioneModel, StoricoVideoModel,
 * SondaggiModel). It also offers commands that open the full page for each section. Inizializza
 * starts the NotizieModel load at once; the other six sections start when a one-shot timer first
 * ticks, and they run on the main thread in a fixed order. Each section has its own busy flag and
 * bound list. Each loader returns early when Global.InternetIsAvailable reports no connection, and
 * waits on Global.AttendiInizizializzazione before reading data. Navigation commands write shared
 * state on Global and App, push the target page through ChangeDetail, then hand the selection to
 * the target model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Views;
using Xamarin.Forms;
using ElneRen.Services;
using ElneRen.Resx;

namespace ElneRen.ViewModel
{
    /// <summary>
    /// Bindable view model: each property raises RaisePropertyChanged with its own name as a quoted
    /// string, so renaming a property needs that string changed too, or bound views stop updating.
    /// </summary>
    public class HomePageModel : ModelBase
    {
        public bool ConsentiNavigationBack = false;

        /// <summary>
        /// Reentrancy guard for RiempimentoDatiPrincipali_Notizie: while it is true, a second call
        /// returns at once, so overlapping refreshes cannot run two loads. It is kept apart from
        /// the bindable Notizie_BusyRunning, which drives the view.
        /// </summary>
        private bool notizieBusy;
        /// <summary>
        /// Created by Inizializza and set to null by TimerService_Tick after its first tick, so
        /// each timer gives at most one pass of the deferred loaders.
        /// </summary>
        ITimerService timerService;

        private bool _notizie_BusyRunning;
        /// <summary>
        /// Bindable busy flag for the news section; it is set and cleared together with
        /// notizieBusy.
        /// </summary>
        public bool Notizie_BusyRunning
        {
            get
            {
                return _notizie_BusyRunning;
            }
            set
            {
                _notizie_BusyRunning = value;
                RaisePropertyChanged("Notizie_BusyRunning");
            }
        }

        /// <summary>
        /// Holds at most ten items from the chosen source. It keeps its previous contents when a
        /// refresh finds no usable source URL or throws.
        /// </summary>
        IList<NotiziaEnt> notizieList;
        public IList<NotiziaEnt> NotizieList
        {
            get
            {
                return notizieList;
            }
            set
            {
                notizieList = value;
                RaisePropertyChanged("NotizieList");
            }
        }

        /// <summary>
        /// Wires each command to its handler and to a CanExecute that always returns true, so the
        /// commands are never disabled. Everything the handlers need is read at execution time from
        /// App and Global.
        /// </summary>
        public HomePageModel()
        {
            DettaglioNotiziaCommand = new RelayCommand<string>(DettaglioNotizia, CanDettaglioNotizia);
            DettaglioLiveCommand = new RelayCommand<string>(DettaglioLive, CanDettaglioLive);
            DettaglioPostCommand = new RelayCommand<string>(DettaglioPost, CanDettaglioPost);
            DettaglioVideoCommand = new RelayCommand<Video>(DettaglioVideo, CanDettaglioVideo);
            DettaglioSondaggioCommand = new AsyncCommand<SondaggioEnt>(DettaglioSondaggio, CanDettaglioSondaggio);
            TutteLeNotizieCommand = new RelayCommand(TutteLeNotizie, CanTutteLeNotizie);
            TuttiILiveCommand = new RelayCommand(TuttiILive, CanTuttiILive);
            TuttiIPostCommand = new RelayCommand(TuttiIPost, CanTuttiIPost);
            TuttiIVideoCommand = new RelayCommand(TuttiIVideo, CanTuttiIVideo);
            TutteLePartiteCommand = new RelayCommand(TutteLePartite, CanTutteLePartite);
            TuttiISondaggiCommand = new RelayCommand(TuttiISondaggi, CanTuttiISondaggi);
            TuttaLaClassificaCommand = new RelayCommand(TuttaLaClassifica, CanTuttaLaClassifica);
            ImpostaHomePageCommand = new RelayCommand(ImpostaHomePage, CanImpostaHomePage);
            AggiornaHomePageCommand = new RelayCommand(AggiornaHomePage, CanAggiornaHomePage);
        }

        /// <summary>
        /// The news load is started but not awaited, so the timer is created while it runs. The
        /// other six sections start only at the timer's first Tick. Calling this again, as
        /// AggiornaHomePage does, creates a fresh timer, because the previous one was set to null
        /// on its tick.
        /// </summary>
        public async Task Inizializza()
        {
            RiempimentoDatiPrincipali_Notizie();
            timerService = App.CreateService.TimerService("HomePage");
            timerService.Start(0, 250);

            timerService.Tick += TimerService_Tick;
        }

        /// <summary>
        /// Stopping and dropping the timer first makes this a one-shot handler; a later tick from
        /// the same timer would otherwise rerun every loader.
        /// </summary>
        private void TimerService_Tick(object sender, EventArgs e)
        {
            timerService.Stop();
            timerService = null;

            // The loaders update bound properties, so they are started on the main thread. Each
            // loader is started but not awaited and runs until its first pending await. The
            // awaited Task.Delay(10) then hands control back to the UI loop before the next one
            // starts, so the six loads overlap rather than run strictly one after another.
            Device.BeginInvokeOnMainThread(async () =>
            {
                RiempimentoDatiPrincipali_LiveScore();

                await Task.Delay(10);

                RiempimentoDatiPrincipali_CalendarioHomePage();

                await Task.Delay(10);

                RiempimentoDatiPrincipali_Post();

                await Task.Delay(10);

                RiempimentoDatiPrincipali_ClassificaHomePage();

                await Task.Delay(10);

                RiempimentoDatiPrincipali_Video();

                await Task.Delay(10);

                RiempimentoDatiPrincipali_SondaggiHomePage();

                await Task.Delay(10);

            });
        }

        /// <summary>
        /// Loads the preview list from one source picked from NotizieModel.FontiList, trimmed to
        /// ten items.
        /// </summary>
        public async Task RiempimentoDatiPrincipali_Notizie()
        {
            // Returns before touching any flag when offline or when a load is already running, so
            // a skipped call leaves the current list and both flags as they were.
            if (!await Global.InternetIsAvailable() || notizieBusy) return;
            Notizie_BusyRunning = true;
            notizieBusy = true;            

            await Global.AttendiInizizializzazione();

            try
            {
                App.NotizieModel.NotizieRaggruppate = false;
                // CaricaFontiList is awaited so that FontiList is filled before a source is picked
                // from it.
                await App.NotizieModel.CaricaFontiList();
                string url = "";
                NewsEnt news = null;

                if (App.NotizieModel.FontiList.Count > 0)
                {
                    // Among enabled sources, a default one with the lowest Priorita wins; failing
                    // that, the enabled one with the lowest Priorita. Example: A (enabled,
                    // default, Priorita 3) and B (enabled, not default, Priorita 1) gives A; if A
                    // were not default, it gives B. With no enabled source, url stays empty and
                    // nothing loads.
                    news = App.NotizieModel.FontiList.Where(f => f.Abilitato && f.Default).OrderBy(f => f.Priorita).FirstOrDefault();

                    if (news == null)
                    {
                        news = App.NotizieModel.FontiList.Where(f => f.Abilitato).OrderBy(f => f.Priorita).FirstOrDefault();
                    }

                    if (news != null)
                    {
                        url = news.Url;
                    }
                }

                // A null Url on the chosen source and an empty string both skip the load.
                if (url != null && url != "")
                {
                    var notizieListTemp = await App.NotizieModel.CaricaNotizie(url);
                    // Take(10) keeps the first ten loaded items; a shorter result is kept whole.
                    NotizieList = notizieListTemp.Take(10).ToList();
                }
            }
            catch
            {
            }

            // Both flags are cleared after the try block, so an exception from loading sources or
            // news is swallowed and still frees the guard for the next call.
            notizieBusy = false;
            Notizie_BusyRunning = false;
        }

        public RelayCommand TutteLeNotizieCommand { get; private set; }
        private bool CanTutteLeNotizie()
        {
            return true;
        }

        private async void TutteLeNotizie()
        {
            if (!await Global.InternetIsAvailable()) return;

            BusyRunning = true;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "NotizieSquadra";

            //PASSAGGIO NECESSARIO
            App.ConsentiNavigationBack = true;
            Global.PaginaAttuale = Global.PagineAppEnum.Notizie;

            await Global.AttendiInizizializzazione();
            // ChangeDetail is async void, so the push is started but not awaited;
            // NotiziePropriaSquadra is set and the display command runs while the page is still
            // being pushed.
            ChangeDetail(App.NotiziePage);
            App.NotizieModel.NotiziePropriaSquadra = true;
            App.NotizieModel.VisualizzaNotizieCommand.Execute("");

            BusyRunning = false;
        }

        public RelayCommand<string> DettaglioNotiziaCommand { get; private set; }
        private bool CanDettaglioNotizia(string notiziaUrl)
        {
            return true;
        }

        /// <summary>
        /// The selected link reaches the detail page only through DettaglioNotiziaLink on the
        /// shared NotizieModel, which is assigned after the push has started.
        /// </summary>
        private async void DettaglioNotizia(string notiziaUrl)
        {
            if (!await Global.InternetIsAvailable()) return;

            BusyRunning = true;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "DettaglioNotizieSquadra";

            //PASSAGGIO NECESSARIO
            App.ConsentiNavigationBack = true;
            Global.PaginaAttuale = Global.PagineAppEnum.Notizie;

            await Global.AttendiInizizializzazione();
            Global.PaginaAttuale = Global.PagineAppEnum.Notizie;
            ChangeDetail(App.DettaglioNotiziaPage);
            App.NotizieModel.DettaglioNotiziaLink = notiziaUrl;

            BusyRunning = false;
        }

        private bool _liveScore_BusyRunning;
        public bool LiveScore_BusyRunning
        {
            get
            {
                return _liveScore_BusyRunning;
            }
            set
            {
                _liveScore_BusyRunning = value;
                RaisePropertyChanged("LiveScore_BusyRunning");
            }
        }

        List<DetailMatchEnt> _elencoLiveScoreList;
        public List<DetailMatchEnt> ElencoLiveScoreList
        {
            get
            {
                return _elencoLiveScoreList;
            }
            set
            {
                _elencoLiveScoreList = value;
                RaisePropertyChanged("ElencoLiveScoreList");
            }
        }

        /// <summary>
        /// Copies at most ten entries from LiveScoreModel.ElencoLiveScoreList once GetLiveScore has
        /// completed.
        /// </summary>
        public async Task RiempimentoDatiPrincipali_LiveScore()
        {
            if (!await Global.InternetIsAvailable()) return;

            await Global.AttendiInizizializzazione();

            LiveScore_BusyRunning = true;

            await App.LiveScoreModel.GetLiveScore();
            ElencoLiveScoreList = App.LiveScoreModel.ElencoLiveScoreList.Take(10).ToList();
            // _elencoLiveScoreList is the list the setter just stored, so the count is taken on
            // the trimmed copy: 25 source entries give 10 and LivePresenti true, while an empty
            // source gives false.
            LivePresenti = _elencoLiveScoreList.Count > 0;

            LiveScore_BusyRunning = false;
        }

        bool livePresenti;
        public bool LivePresenti
        {
            get
            {
                return livePresenti;
            }
            set
            {
                livePresenti = value;
                RaisePropertyChanged("LivePresenti");
            }
        }

        public RelayCommand TuttiILiveCommand { get; private set; }
        private bool CanTuttiILive()
        {
            return true;
        }

        private async void TuttiILive()
        {
            if (!await Global.InternetIsAvailable()) return;

            BusyRunning = true;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "LiveScore";

            //PASSAGGIO NECESSARIO
            App.PaginaCambiata = true;
            App.ConsentiNavigationBack = true;

            // The selected team and series are reset to the preferred ones, so the target page
            // starts from the preferred team even if another was selected before.
            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;

            await Global.AttendiInizizializzazione();
            Global.PaginaAttuale = Global.PagineAppEnum.LiveScore;
            ChangeDetail(App.LiveScorePage);
            // The display command is awaited, so BusyRunning stays true until it completes.
            await App.LiveScoreModel.VisualizzaDettaglioLiveScoreCommand.Execute("");

            BusyRunning = false;
        }

        public RelayCommand<string> DettaglioLiveCommand { get; private set; }
        private bool CanDettaglioLive(string matchId)
        {
            return true;
        }

        private async void DettaglioLive(string matchId)
        {
            if (!await Global.InternetIsAvailable()) return;

            BusyRunning = true;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "LiveScore";

            //PASSAGGIO NECESSARIO
            App.PaginaCambiata = true;
            App.ConsentiNavigationBack = true;

            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;

            await Global.AttendiInizizializzazione();
            Global.PaginaAttuale = Global.PagineAppEnum.LiveScore;
            ChangeDetail(App.LiveScorePage);
            // PartitaLiveId is set before the display command runs, so the command executes with
            // the chosen match id in place; TuttiILive runs the same command without setting it.
            App.LiveScoreModel.PartitaLiveId = matchId;
            await App.LiveScoreModel.VisualizzaDettaglioLiveScoreCommand.Execute("");

            BusyRunning = false;
        }

        private bool _postHomePage_BusyRunning;
        public bool PostHomePage_BusyRunning
        {
            get
            {
                return _postHomePage_BusyRunning;
            }
            set
            {
                _postHomePage_BusyRunning = value;
                RaisePropertyChanged("PostHomePage_BusyRunning");
            }
        }

        List<PostItem> _postList;
        public List<PostItem> PostList
        {
            get
            {
                // Each read filters the stored list to items with IsEnabled and returns a new
                // list, while the stored list keeps disabled items. When nothing has been loaded,
                // the null is returned unchanged.
                if (_postList != null)
                {
                    return _postList.Where(p => p.IsEnabled).ToList();
                }

                return _postList;
            }
            set
            {
                _postList = value;
                RaisePropertyChanged("PostList");
            }
        }

        public async Task RiempimentoDatiPrincipali_Post()
        {
            if (!await Global.InternetIsAvailable()) return;

            PostHomePage_BusyRunning = true;

            await Global.AttendiInizizializzazione();

            await App.PostViewModel.ElencoPost(false);
            // Take(5) is applied before the getter's filter, so the home screen shows up to five
            // posts minus any disabled among them: 5 taken with 2 disabled shows 3.
            PostList = App.PostViewModel.PostList.Take(5).ToList();

            PostHomePage_BusyRunning = false;
        }

        public RelayCommand TuttiIPostCommand { get; private set; }
        private bool CanTuttiIPost()
        {
            return true;
        }

        private async void TuttiIPost()
        {
            if (!await Global.InternetIsAvailable()) return;

            BusyRunning = true;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "Post";

            //PASSAGGIO NECESSARIO
            App.PaginaCambiata = true;
            App.ConsentiNavigationBack = true;

            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;

            await Global.AttendiInizizializzazione();
            Global.PaginaAttuale = Global.PagineAppEnum.Post;
            ChangeDetail(App.PostListPage);
            // ShowList(false) is awaited, so BusyRunning stays set until the list page's model has
            // finished it.
            await App.PostViewModel.ShowList(false);

            BusyRunning = false;
        }

        public RelayCommand<string> DettaglioPostCommand { get; private set; }
        private bool CanDettaglioPost(string matchId)
        {
            return true;
        }

        private async void DettaglioPost(string postId)
        {
            if (!await Global.InternetIsAvailable()) return;

            BusyRunning = true;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "DettaglioPost";

            //PASSAGGIO NECESSARIO
            App.PaginaCambiata = true;
            App.ConsentiNavigationBack = true;

            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;

            await Global.AttendiInizizializzazione();
            Global.PaginaAttuale = Global.PagineAppEnum.Post;
            ChangeDetail(App.DettaglioPostPage);

            // CurrentPostId is set and then the single post is loaded by the same id, both on the
            // shared PostViewModel.
            App.PostViewModel.CurrentPostId = postId;
            await App.PostViewModel.ElencoSingoloPost(postId);

            BusyRunning = false;
        }

        private bool _video_BusyRunning;
        public bool Video_BusyRunning
        {
            get
            {
                return _video_BusyRunning;
            }
            set
            {
                _video_BusyRunning = value;
                RaisePropertyChanged("Video_BusyRunning");
            }
        }

        IList<Video> _videoSquadraList;
        public IList<Video> VideoSquadraList
        {
            get { return _videoSquadraList; }
            set
            {
                _videoSquadraList = value;
                RaisePropertyChanged("VideoSquadraList");
            }
        }

        public async Task RiempimentoDatiPrincipali_Video()
        {
            if (!await Global.InternetIsAvailable()) return;

            Video_BusyRunning = true;

            await Global.AttendiInizizializzazione();

            // The command is awaited, so StoricoVideoModel.VideoSquadraList is read only after it
            // has finished.
            await App.StoricoVideoModel.VideoSquadraCommand.Execute("");
            // Writes the backing field and raises both notifications by hand, keeping at most six
            // videos. VideoMatchIsEnabled is not declared in this class; its notification lets
            // bound views re-read it after the list changes.
            _videoSquadraList = App.StoricoVideoModel.VideoSquadraList.Take(6).ToList();
            RaisePropertyChanged("VideoSquadraList");
            RaisePropertyChanged("VideoMatchIsEnabled");

            Video_BusyRunning = false;
        }

        public RelayCommand TuttiIVideoCommand { get; private set; }
        private bool CanTuttiIVideo()
        {
            return true;
        }
        private async void TuttiIVideo()
        {
            if (!await Global.InternetIsAvailable()) return;

            BusyRunning = true;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "Video";

            //PASSAGGIO NECESSARIO
            App.PaginaCambiata = true;
            App.ConsentiNavigationBack = true;

            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;

            await Global.AttendiInizizializzazione();
            Global.PaginaAttuale = Global.PagineAppEnum.Post;
            ChangeDetail(App.StoricoVideoPage);
            App.StoricoVideoModel.Inizializza();
            // Here the command receives Global.SquadraPreferita as its parameter, while the home
            // loader passes an empty string.
            await App.StoricoVideoModel.VideoSquadraCommand.Execute(Global.SquadraPreferita);
            BusyRunning = false;
        }

        public RelayCommand<Video> DettaglioVideoCommand { get; private set; }
        private bool CanDettaglioVideo(Video video)
        {
            return true;
        }

        private async void DettaglioVideo(Video video)
        {
            if (!await Global.InternetIsAvailable()) return;

            BusyRunning = true;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "DettaglioVideo";

            //PASSAGGIO NECESSARIO
            App.PaginaCambiata = true;
            App.ConsentiNavigationBack = true;

            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            Global.PaginaAttuale = Global.PagineAppEnum.Video;

            await Global.AttendiInizizializzazione();
            // The full URL is a plain concatenation of the event's VideoBaseUrl and the video's
            // relative Url: base "B/" and Url "c.mp4" give "B/c.mp4". It is set on
            // DettaglioVideoModel before the page is pushed.
            App.DettaglioVideoModel.VideoUrl = Global.SquadraEvent.VideoBaseUrl + video.Url;
            ChangeDetail(App.DettaglioVideoPage);

            BusyRunning = false;
        }

        private bool _calendarioHomePage_BusyRunning;
        public bool CalendarioHomePage_BusyRunning
        {
            get
            {
                return _calendarioHomePage_BusyRunning;
            }
            set
            {
                _calendarioHomePage_BusyRunning = value;
                RaisePropertyChanged("CalendarioHomePage_BusyRunning");
            }
        }

        List<CalendarioEnt> _calendarioHomePageList;
        public List<CalendarioEnt> CalendarioHomePageList
        {
            get
            {
                return _calendarioHomePageList;
            }
            set
            {
                _calendarioHomePageList = value;
                RaisePropertyChanged("CalendarioHomePageList");
            }
        }

        public async Task RiempimentoDatiPrincipali_CalendarioHomePage()
        {
            if (!await Global.InternetIsAvailable()) return;

            CalendarioHomePage_BusyRunning = true;

            await Global.AttendiInizizializzazione();

            var lista = await App.CalendarioModel.GetCalendarioCompletoSquadra();
            // Keeps the first ten entries of the list returned by GetCalendarioCompletoSquadra, in
            // that list's order.
            _calendarioHomePageList = lista.Take(10).ToList();
            RaisePropertyChanged("CalendarioHomePageList");

            CalendarioHomePage_BusyRunning = false;
        }

        public RelayCommand TutteLePartiteCommand { get; private set; }
        private bool CanTutteLePartite()
        {
            return true;
        }

        private async void TutteLePartite()
        {
            if (!await Global.InternetIsAvailable()) return;

            BusyRunning = true;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "Calendario";

            //PASSAGGIO NECESSARIO
            App.PaginaCambiata = true;
            App.ConsentiNavigationBack = true;

            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;

            await Global.AttendiInizizializzazione();
            Global.PaginaAttuale = Global.PagineAppEnum.Calendario;
            ChangeDetail(App.CalendarioPage);
            await App.CalendarioModel.VisualizzaStagioneSquadraCommand.Execute("");

            BusyRunning = false;
        }

        private bool _classificaHomePage_BusyRunning;
        public bool ClassificaHomePage_BusyRunning
        {
            get
            {
                return _classificaHomePage_BusyRunning;
            }
            set
            {
                _classificaHomePage_BusyRunning = value;
                RaisePropertyChanged("ClassificaHomePage_BusyRunning");
            }
        }

        List<ClassificaEnt> _classificaHomePageList;
        public List<ClassificaEnt> ClassificaHomePageList
        {
            get
            {
                return _classificaHomePageList;
            }
            set
            {
                _classificaHomePageList = value;
                RaisePropertyChanged("ClassificaHomePageList");
            }
        }

        public async Task RiempimentoDatiPrincipali_ClassificaHomePage()
        {
            if (!await Global.InternetIsAvailable()) return;

            ClassificaHomePage_BusyRunning = true;

            await Global.AttendiInizizializzazione();

            // Team and series are set on StagioneModel before Inizializza and the leaderboard
            // fetch, so both work on the preferred team; the series is derived from the team's
            // Serie through App.ImpostaSerie.
            App.StagioneModel.SquadraDaVisualizzare = Global.SquadraPreferita;
            App.StagioneModel.SerieSelezionata = App.ImpostaSerie(Global.SquadraPreferita.Serie);
            App.StagioneModel.Inizializza(StagioneModel.TipoStagioneEnum.Completa);
            // The returned list is stored whole, with no Take as in the other sections.
            _classificaHomePageList = await App.StagioneModel.GetLeaderBoardPerHomePage();
            RaisePropertyChanged("ClassificaHomePageList");

            ClassificaHomePage_BusyRunning = false;
        }

        public RelayCommand TuttaLaClassificaCommand { get; private set; }
        private bool CanTuttaLaClassifica()
        {
            return true;
        }

        private async void TuttaLaClassifica()
        {
            if (!await Global.InternetIsAvailable()) return;

            BusyRunning = true;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "Classifica";

            //PASSAGGIO NECESSARIO
            App.PaginaCambiata = true;
            App.ConsentiNavigationBack = true;

            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;

            await Global.AttendiInizizializzazione();
            Global.PaginaAttuale = Global.PagineAppEnum.Stagione;
            ChangeDetail(App.StagionePage);
            App.StagioneModel.Inizializza(StagioneModel.TipoStagioneEnum.Completa);
            App.StagioneModel.SquadraDaVisualizzare = Global.SquadraPreferita;
            App.StagioneModel.SerieSelezionata = App.ImpostaSerie(Global.SquadraPreferita.Serie);
            // The command is started with "classifica", and BusyRunning is reset as soon as
            // Execute returns.
            App.StagioneModel.AggiornaDatiCommand.Execute("classifica");

            BusyRunning = false;
        }

        /// <summary>
        /// Read-only passthrough to App.SondaggiAbilitati with no change event of its own;
        /// RiempimentoDatiPrincipali_SondaggiHomePage raises this name so bindings pick up the
        /// current value.
        /// </summary>
        public bool SondaggiIsVisible
        {
            get
            {
                return App.SondaggiAbilitati;
            }
        }

        private bool _sondaggiHomePage_BusyRunning;
        public bool SondaggiHomePage_BusyRunning
        {
            get
            {
                return _sondaggiHomePage_BusyRunning;
            }
            set
            {
                _sondaggiHomePage_BusyRunning = value;
                RaisePropertyChanged("SondaggiHomePage_BusyRunning");
            }
        }

        List<SondaggioEnt> _sondaggiHomePageList;
        public List<SondaggioEnt> SondaggiHomePageList
        {
            get
            {
                return _sondaggiHomePageList;
            }
            set
            {
                _sondaggiHomePageList = value;
                RaisePropertyChanged("SondaggiHomePageList");
            }
        }

        public async Task RiempimentoDatiPrincipali_SondaggiHomePage()
        {
            if (!await Global.InternetIsAvailable()) return;

            SondaggiHomePage_BusyRunning = true;

            await Global.AttendiInizizializzazione();

            var lista = await App.SondaggiModel.ElencoSondaggiHomePage(true);
            // Keeps at most five items from ElencoSondaggiHomePage(true).
            _sondaggiHomePageList = lista.Take(5).ToList();
            RaisePropertyChanged("SondaggiHomePageList");
            RaisePropertyChanged("SondaggiIsVisible");

            SondaggiHomePage_BusyRunning = false;
        }

        public RelayCommand TuttiISondaggiCommand { get; private set; }
        private bool CanTuttiISondaggi()
        {
            return true;
        }

        private async void TuttiISondaggi()
        {
            if (!await Global.InternetIsAvailable()) return;

            BusyRunning = true;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "Sondaggi";

            //PASSAGGIO NECESSARIO
            App.PaginaCambiata = true;
            App.ConsentiNavigationBack = true;

            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;

            await Global.AttendiInizizializzazione();
            Global.PaginaAttuale = Global.PagineAppEnum.Sondaggi;
            ChangeDetail(App.SondaggiPage);
            App.StoricoVideoModel.Inizializza();
            await App.SondaggiModel.VisualizzaSondaggiCommand.Execute("");

            BusyRunning = false;
        }

        /// <summary>
        /// Unlike the other commands, this one is an AsyncCommand over a Task-returning handler, so
        /// the command can await DettaglioSondaggio; its CanExecute takes no argument.
        /// </summary>
        public AsyncCommand<SondaggioEnt> DettaglioSondaggioCommand { get; private set; }
        private bool CanDettaglioSondaggio()
        {
            return true;
        }

        private async Task DettaglioSondaggio(SondaggioEnt sondaggioEnt)
        {
            if (!await Global.InternetIsAvailable()) return;

            BusyRunning = true;
            Global.ModuloAttuale = "MainModel";
            Global.RoutineAttuale = "DettaglioVideo";

            //PASSAGGIO NECESSARIO
            App.PaginaCambiata = true;
            App.ConsentiNavigationBack = true;

            Global.SquadraSelezionata = Global.SquadraPreferita;
            Global.SerieSelezionata = Global.SeriePreferita;
            Global.PaginaAttuale = Global.PagineAppEnum.Video;

            await Global.AttendiInizizializzazione();
            ChangeDetail(App.DettaglioSondaggioPage);
            // The chosen poll is handed over by assigning it to
            // DettaglioSondaggiModel.SondaggioEnt before that model's display command runs.
            App.DettaglioSondaggiModel.SondaggioEnt = sondaggioEnt;
            App.DettaglioSondaggiModel.VisualizzaSondaggioCommand.Execute("");

            BusyRunning = false;
        }

        /// <summary>
        /// Pushes the page onto the navigation stack of this model's View, which must be a
        /// NavigableElement or the cast throws. Because the method is async void, callers cannot
        /// await the push and carry on at once.
        /// </summary>
        public async void ChangeDetail(Page page)
        {
            await ((NavigableElement)View).Navigation.PushAsync(page);
        }

        public RelayCommand ImpostaHomePageCommand { get; private set; }
        private bool CanImpostaHomePage()
        {
            return true;
        }

        /// <summary>
        /// Turns off both start-up news settings and saves them locally. It then removes the home
        /// page menu entry from MainPage and resets the App pages before confirming with an alert.
        /// View must be a MainPage here or the cast throws.
        /// </summary>
        private async void ImpostaHomePage()
        {
            Entities.Impostazioni.VisualizzaNotizieAvvio = false;
            Entities.Impostazioni.VisualizzaNotizieAvvio_New = false;
            App.ImpostazioniModel.SalvaImpostazioniInLocale(false);
            ((MainPage)View).RimuoviHomePageMenu();
            App.ResetPagine();

            // The title is AppResources.appname with the "<team>" token replaced by
            // App.SquadraApp. The alert is shown on App.MainModel's View, not on this model's.
            await ((Page)App.MainModel.View).DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), AppResources.homepageimpostata, AppResources.ok);
        }

        /// <summary>
        /// Raises change events for four property names that are not declared in this class, so
        /// bound views re-read them; no value is changed here.
        /// </summary>
        public void SettaTema()
        {
            RaisePropertyChanged("ScritteBianche");
            RaisePropertyChanged("ValoreOpacita");
            RaisePropertyChanged("SfondoTema");
            RaisePropertyChanged("SfondoPersonalizzato");
        }

        public RelayCommand AggiornaHomePageCommand { get; private set; }
        private bool CanAggiornaHomePage()
        {
            return true;
        }

        /// <summary>
        /// Reruns Inizializza: the news reloads unless a load is still running, and a new one-shot
        /// timer reloads the other six sections.
        /// </summary>
        private async void AggiornaHomePage()
        {
            await Inizializza();
        }

        List<ContentView> homePageViewList;
        /// <summary>
        /// Built lazily on first read and reused afterwards; with no setter, the same list instance
        /// is returned for the life of this model.
        /// </summary>
        public List<ContentView> HomePageViewList
        {
            get
            {
                if (homePageViewList == null)
                {
                    CreaHomePage();
                }

                return homePageViewList;
            }
        }

        private void CreaHomePage()
        {
            // Adds four views in a fixed order, Main_NotiziePage, Main_Classifica, Main_LiveScore,
            // Main_Calendario, and the list keeps that order.
            homePageViewList = new List<ContentView>();
            ViewCell cella = new ViewCell();

            ContentView content = new Main_NotiziePage();
            homePageViewList.Add(content);

            content = new Main_Classifica();
            homePageViewList.Add(content);

            content = new Main_LiveScore();
            homePageViewList.Add(content);

            content = new Main_Calendario();
            homePageViewList.Add(content);
        }

    }
}
