/*
 * Drives a post list page and a post detail page. It loads posts a page at a time through a cloud
 * service, opens one thread, builds new posts or replies with image attachments, and saves them.
 * ShowList and ElencoPost fill _postList: they show what the service returns first and refresh it
 * in a background task, and MostraPost then sets the "load more" and "no posts" flags.
 * DettaglioPost and NuovoPost push a DetailOfPostPage. ConfermaPost checks the draft with
 * ControlloPost, adds it to _singlePostList at once, then saves it and notifies other participants
 * in the background. View and DetailView must be set before commands that navigate or call into
 * the detail page run.
 */
using GalaSoft.MvvmLight.Command;
using ElneRen.Common;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ElneRen.Services;
using ElneRen.Entities;
using System.Collections.ObjectModel;
using ElneRen.Resx;
using FFImageLoading.Forms;

#nullable enable
namespace ElneRen.ViewModel
{
    public class PostViewModel : ModelBase
    {
        /// <summary>
        /// Set by NuovoPost from the fresh draft's UserName and UserId.
        /// </summary>
        private string _replyToId = "";
        private string _replyToUser = "";
        /// <summary>
        /// Page size for every ElencoPost request; MostraPost also uses it to decide whether
        /// another page may exist.
        /// </summary>
        private int _maxResults = 10;

        /// <summary>
        /// View di riferimento
        /// </summary>
        public Views.ListOfPostPage? View;

        /// <summary>
        /// Id of the thread open in the detail page. An empty string means a new top-level post is
        /// being written, and ConfermaPost branches on this.
        /// </summary>
        private string _currentPostId = "";
        /// <summary>
        /// Raw count from ContaUserOnline. ShowList writes it directly, so it raises
        /// "NumeroUserOnLine" itself instead of going through the string setter.
        /// </summary>
        private int _numeroUserOnLine;
        /// <summary>
        /// Service used for loading, saving, reporting and notifications; obtained once in the
        /// constructor.
        /// </summary>
        private readonly ICloudService ParseServicePost;
        private bool _opzioniPostIsVisible;

        /// <summary>
        /// Starts true so the report button shows; SegnalaImmagine sets it false after a report and
        /// the detail openers set it back to true.
        /// </summary>
        bool segnalaImmagineIsVisible = true;
        private bool postListIsEnabled;
        private double postListOpacity;

        /// <summary>
        /// Creates one command per user action and gets the cloud service; nothing is loaded until
        /// ShowList, ShowPost or DettaglioPost runs.
        /// </summary>
        public PostViewModel()
        {
            ConfermaPostCommand = new RelayCommand(ConfermaPost);
            AnnullaPostCommand = new RelayCommand(AnnullaPost);
            CaricaAltriPostCommand = new RelayCommand(CaricaAltriPost);
            EliminaRispostaCommand = new RelayCommand<string>(EliminaRisposta);
            NuovoPostCommand = new RelayCommand(NuovoPost);
            AggiornaPostListCommand = new RelayCommand(AggiornaPostList);
            ReplicaPostCommand = new RelayCommand(ReplicaPost);
            AggiornaPostCommand = new RelayCommand(AggiornaPost);
            DettaglioPostCommand = new RelayCommand<string>(DettaglioPost);
            ChiudiIntroBlogCommand = new RelayCommand(ChiudiIntroBlog);
            ApriDettaglioAvatarCommand = new RelayCommand<object>(ApriDettaglioAvatar);
            ChiudiDettaglioAvatarCommand = new RelayCommand<object>(ChiudiDettaglioAvatar);
            AllegaImmaginePostCommand = new RelayCommand<object>(AllegaImmaginePost);
            RimuoviImmaginePostCommand = new RelayCommand<object>(RimuoviImmaginePost);
            ApriDettaglioImmaginePostCommand = new RelayCommand<Allegato>(ApriDettaglioImmaginePost);
            ChiudiDettaglioImmaginePostCommand = new RelayCommand<object>(ChiudiDettaglioImmaginePost);
            // The two report commands are AsyncCommand with a can-execute that always returns
            // true; the others are plain RelayCommands.
            SegnalaPostCommand = new AsyncCommand<object>(SegnalaPost, CanSegnalaPost);
            SegnalaImmagineCommand = new AsyncCommand<object>(SegnalaImmagine, CanSegnalaImmagine);
            ParseServicePost = App.CreateService.CloudService();
        }

        /// <summary>
        /// Ricarica l'elenco dei post (reset ed aggiornamento)
        /// </summary>
        /// <param name="aggiungiPost">True = aggiunta di un nuovo gruppo di news all'elenco</param>
        public async Task ShowList(bool aggiungiPost)
        {
            // Records the current module and routine names in Global before the first await.
            ElneRen.Common.Global.ModuloAttuale = "PostViewModel";
            ElneRen.Common.Global.RoutineAttuale = "ShowList";

            // Waits for app initialisation so that the settings and the Global values read below
            // are ready.
            await Global.AttendiInizizializzazione();
            // Goes through the property setter. If the saved value differs from the field, the
            // setter saves it again and starts a second ShowList. For example, the field starts
            // true and the setting holds false: the first ShowList switches it to false and starts
            // another ShowList, which reads false again, finds no change and stops.
            MostraPostIniziali = CrossSettings.Current.GetValueOrDefault("MostraPostIniziali", true);
            Global.VisualizzaIntroBlog = CrossSettings.Current.GetValueOrDefault("IntroBlogVisualizzato", false);
            // When the blog intro has not been shown yet and the terms must be displayed, shows
            // the terms overlay as not yet accepted.
            if (!Global.VisualizzaIntroBlog && TermsOfUseDaVisualizzare)
            {
                TermsOfUseAccepted = false;
                Global.VisualizzaIntroBlog = false;
                TermsOfUseIsVisible = true;
            }
            // BusyRunning also stops AggiornaPostList from starting a second reload while this one
            // runs.
            this.BusyRunning = true;
            this.CaricaAltriPostIsVisible = false;
            _numeroUserOnLine = await ParseServicePost.ContaUserOnline();
            RaisePropertyChanged("NumeroUserOnLine");
            this.OpzioniPostIsVisible = false;
            // Any exception from ElencoPost is swallowed here, so PostList is still raised and
            // BusyRunning is always cleared afterwards.
            try
            {
                await ElencoPost(aggiungiPost);
            }
            catch { }
            RaisePropertyChanged("PostList");
            this.BusyRunning = false;
        }

        public PostItem? PostAttuale { get; set; }

        /// <summary>
        /// Opening the options panel disables the list and dims it to 0.6 opacity; closing it
        /// restores full opacity and input.
        /// </summary>
        public bool OpzioniPostIsVisible
        {
            get => _opzioniPostIsVisible;
            set
            {
                _opzioniPostIsVisible = value;
                RaisePropertyChanged("OpzioniPostIsVisible");
                if (_opzioniPostIsVisible)
                {
                    PostListIsEnabled = false;
                    PostListOpacity = 0.6;
                }
                else
                {
                    PostListIsEnabled = true;
                    PostListOpacity = 1;
                }
            }
        }

        public AsyncCommand<object> SegnalaImmagineCommand { get; private set; }

        bool CanSegnalaImmagine()
        {
            return true;
        }

        /// <summary>
        /// Reports PostAttuale, the post chosen in ApriDettaglioAvatar or DettaglioPost, with the
        /// same service call as SegnalaPost. It then shows a confirmation whose title is the app
        /// name with "&lt;team&gt;" replaced by App.SquadraApp, and hides the report button.
        /// </summary>
        public async Task SegnalaImmagine(object o)
        {
            ParseServicePost.SegnalaPost(PostAttuale);
            await ((Page)App.MainModel.View).DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), AppResources.segnalafoto_msg, AppResources.ok);
            SegnalaImmagineIsVisible = false;

        }

        public bool SegnalaImmagineIsVisible
        {
            get => segnalaImmagineIsVisible;
            set
            {
                segnalaImmagineIsVisible = value;
                RaisePropertyChanged("SegnalaImmagineIsVisible");
            }
        }



        public AsyncCommand<object> SegnalaPostCommand { get; private set; }

        bool CanSegnalaPost()
        {
            return true;
        }

        /// <summary>
        /// Reports PostAttuale, confirms with an alert, and closes the options panel, which
        /// re-enables and undims the list.
        /// </summary>
        public async Task SegnalaPost(object o)
        {
            ParseServicePost.SegnalaPost(PostAttuale);
            await ((Page)App.MainModel.View).DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), AppResources.postsegnalato, AppResources.ok);
            OpzioniPostIsVisible = false;

        }

        public bool PostListIsEnabled
        {
            get
            {
                return postListIsEnabled;
            }

            set
            {
                postListIsEnabled = value;
                RaisePropertyChanged("PostListIsEnabled");
            }
        }

        public double PostListOpacity
        {
            get
            {
                return postListOpacity;
            }

            set
            {
                postListOpacity = value;
                RaisePropertyChanged("PostListOpacity");
            }
        }


        /// <summary>
        /// The setter raises no change notification; the field is also written directly by
        /// ShowPost, DettaglioPost and the save task.
        /// </summary>
        public string CurrentPostId
        {
            get
            {
                return _currentPostId;
            }
            set
            {
                _currentPostId = value;
            }
        }

        /// <summary>
        /// Reloads the open thread; does nothing while no thread id is set.
        /// </summary>
        public void ShowPost()
        {
            if (_currentPostId != "")
            {
                ShowPost(_currentPostId);
            }
        }
        /// <summary>
        /// Ricarica il dettaglio di un post
        /// </summary>
        /// <param name="postId">Identificativo del post da visualizzare</param>
        public async void ShowPost(string postId)
        {
            // Waits for initialisation, hides the avatar overlay and the draft, records the id,
            // then replaces the thread with a fresh copy from the service.
            await Global.AttendiInizizializzazione();
            BusyRunning = true;
            DettaglioAvatarIsVisible = false;
            _currentPostId = postId;
            NewPostItemIsVisible = false;
            await ElencoSingoloPost(postId);
            RaisePropertyChanged("SinglePostList");

            BusyRunning = false;
        }
        private bool _mostraPostIniziali = true;
        /// <summary>
        /// Only a real change is saved to settings and triggers a reload from the first page. The
        /// reload runs in a new task that nobody awaits.
        /// </summary>
        public bool MostraPostIniziali
        {
            get => _mostraPostIniziali;
            set
            {
                if (_mostraPostIniziali != value)
                {
                    _mostraPostIniziali = value;
                    RaisePropertyChanged("MostraPostIniziali");
                    CrossSettings.Current.AddOrUpdateValue("MostraPostIniziali", _mostraPostIniziali);
                    // ShowList(false) resets _postList and asks again from offset 0, so the new
                    // filter applies to the whole list.
                    Task tp = new Task( async () => await ShowList(false));
                    tp.Start();
                }
            }
        }

        private PostItem? _newPostItem;
        /// <summary>
        /// The setter raises nothing; NuovoPost, ReplicaPost and AggiornaImmaginePost raise
        /// "NewPostItem" by hand after changing the draft.
        /// </summary>
        public PostItem? NewPostItem
        {
            get => _newPostItem;
            set
            {
                _newPostItem = value;
            }
        }

        private bool _caricaAltriPostIsVisible = true;
        /// <summary>
        /// True se deve essere visibile il pulsante che carica altri post
        /// </summary>
        public bool CaricaAltriPostIsVisible
        {
            get => _caricaAltriPostIsVisible;
            set
            {
                _caricaAltriPostIsVisible = value;
                RaisePropertyChanged("CaricaAltriPostIsVisible");
            }
        }

        /// <summary>
        /// Each read builds a new list holding only items with IsEnabled true, and null passes
        /// through. ConfermaPost's PostList.First() therefore means the first enabled post, while
        /// _postList keeps disabled ones too.
        /// </summary>
        public List<PostItem>? PostList
        {
            get
            {
                if (_postList != null)
                {
                    return _postList.Where(p => p.IsEnabled).ToList();
                }
                else
                {
                    return _postList;
                }
            }
            set
            {
                _postList = value;
                RaisePropertyChanged("PostList");
            }
        }

        /// <summary>
        /// Same IsEnabled filter as PostList. Code that changes _singlePostList directly has to
        /// raise "SinglePostList" itself.
        /// </summary>
        public List<PostItem>? SinglePostList
        {
            get
            {
                if (_singlePostList != null)
                {
                    return _singlePostList.Where(p => p.IsEnabled).ToList();
                }
                else
                {
                    return _singlePostList;
                }
            }
            set
            {
                _singlePostList = value;
                RaisePropertyChanged("SinglePostList");
            }
        }

        private List<PostItem>? _postList;
        private List<PostItem>? _singlePostList;

        private bool _newPostItemIsVisible;
        public RelayCommand AggiornaPostListCommand { get; private set; }
        /// <summary>
        /// Riporta la pagina all'inizio equivale ad eseguire l'inizializzazione come all'avvio dell'applicazione
        /// </summary>
        public async void AggiornaPostList()
        {
            if (!BusyRunning)
            {
                await ShowList(false);
            }
        }

        public RelayCommand AggiornaPostCommand { get; private set; }
        /// <summary>
        /// Reloads the open thread through ShowPost, which does nothing when no thread id is set.
        /// </summary>
        public void AggiornaPost()
        {
            ShowPost();
        }


        public RelayCommand NuovoPostCommand { get; private set; }

        private int returnRows = 0;

        /// <summary>
        /// Opens an empty detail page and prepares a blank top-level draft: PostId "", ReplyId "0",
        /// no votes, IsEnabled taken from Global.CommentiAbilitati. CurrentPostId is cleared so
        /// that ConfermaPost takes the new-post branch.
        /// </summary>
        private async void NuovoPost()
        {
            if (IntroBlogIsVisible)
            {
                IntroBlogIsVisible = false;
            }
            BusyRunning = true;
            ProblemaRicezioneDati(false);

            // The page is kept in _dettaglioPostPage. DetailView is a separate property, and it is
            // the one that ConfermaPost, ReplicaPost and NewPostItemIsVisible call into.
            _dettaglioPostPage = new Views.DetailOfPostPage();

            await ((Page)View).Navigation.PushAsync((Page)_dettaglioPostPage);

            CurrentPostId = "";
            // Clears the thread so that ConfermaPost's new-post branch adds the draft to an empty
            // list.
            SinglePostList = new List<PostItem>();
            RaisePropertyChanged("SinglePostList");
            NewPostItem = new PostItem();
            NewPostItem.InstallationId = Impostazioni.InstallationId;
            NewPostItem.DeviceId = Impostazioni.DeviceId;
            NewPostItem.UserName = Impostazioni.UserName;
            NewPostItem.UserId = "";
            NewPostItem.ReplyId = "0";
            NewPostItem.ReplyUser = "";
            NewPostItem.IsEnabled = Global.CommentiAbilitati;
            NewPostItem.PostId = "";
            NewPostItem.ReplyId = "0";
            NewPostItem.VoteDown = 0;
            NewPostItem.VoteUp = 0;
            NewPostItem.Warning = false;
            NewPostItem.DataOraIns = DateTime.Now;
            NewPostItem.DataOraInsShort = AppResources.adesso;
            CambioNomeUtenteIsVisible = true;
            NewPostItemIsVisible = true;
            NewPostItem.Avatar = Impostazioni.AvatarLink;

            RaisePropertyChanged("NewPostItemIsVisible");
            RaisePropertyChanged("NewPostItem");
            RaisePropertyChanged( "CambioNomeUtenteIsVisible");
            RaisePropertyChanged("AggiungiImmagineIsVisible");

            // Starts a fresh attachment set; lastIdAllegato restarts at 0 on the next image
            // because the draft has no attachments.
            Allegati = new ObservableCollection<Allegato>();
            Allegato = new Allegato();
            _replyToUser = _newPostItem.UserName;
            _replyToId = _newPostItem.UserId;

            // Image size depends on NewPostItem.Allegati; the method returns early if that
            // collection is null.
            ImpostaDimensioniImmagineNuovoPost();
            // The name-change field stays visible only when the user name contains "guest" in any
            // case, for example "MyGuest1"; otherwise it is hidden.
            if (Impostazioni.UserName.ToLower().Trim().IndexOf("guest") > -1)
            {
                CambioNomeUtenteIsVisible = true;
            }
            else
            {
                CambioNomeUtenteIsVisible = false;
            }
            BusyRunning = false;
        }

        public RelayCommand ReplicaPostCommand { get; private set; }

        /// <summary>
        /// Builds a reply draft for the open thread; it needs a loaded, non-empty thread and
        /// returns silently otherwise.
        /// </summary>
        private void ReplicaPost()
        {
            if (_singlePostList == null || _singlePostList.Count() == 0)
            {
                return;
            }
            DettaglioAvatarIsVisible = false;
            NewPostItem = new PostItem();
            NewPostItem.InstallationId = Impostazioni.InstallationId;
            NewPostItem.DeviceId = Impostazioni.DeviceId;
            NewPostItem.UserName = Impostazioni.UserName;
            NewPostItem.UserId = "";
            // With a single item the reply target is that post's author; otherwise it is the first
            // item's author.
            if (SinglePostList.Count == 1)
            {
                NewPostItem.ReplyId = SinglePostList.Last().UserId;
                NewPostItem.ReplyUser = SinglePostList.Last().UserName;
                NewPostItem.ReplyInstallationIdUser = SinglePostList.Last().InstallationId;
            }
            else
            {
                NewPostItem.ReplyId = SinglePostList.First().UserId;
                NewPostItem.ReplyUser = SinglePostList.First().UserName;
                NewPostItem.ReplyInstallationIdUser = SinglePostList.First().InstallationId;

            }
            NewPostItem.IsEnabled = Global.CommentiAbilitati;
            NewPostItem.PostId = _currentPostId;
            // Overwrites the ReplyId set above, so ReplyId always ends as the thread id. Only
            // ReplyUser and ReplyInstallationIdUser keep the author chosen above.
            NewPostItem.ReplyId = _currentPostId;
            NewPostItem.VoteDown = 0;
            NewPostItem.VoteUp = 0;
            NewPostItem.Warning = false;
            NewPostItem.DataOraIns = DateTime.Now;
            NewPostItem.DataOraInsShort = AppResources.adesso;
            NewPostItem.Avatar = Impostazioni.AvatarLink;
            CambioNomeUtenteIsVisible = true;
            NewPostItemIsVisible = true;

            RaisePropertyChanged("NewPostItemIsVisible");
            RaisePropertyChanged("NewPostItem");
            RaisePropertyChanged("CambioNomeUtenteIsVisible");
            RaisePropertyChanged("AggiungiImmagineIsVisible");
            Allegati = new ObservableCollection<Allegato>();
            Allegato = new Allegato();

            if (Impostazioni.UserName.ToLower().Trim().IndexOf("guest") > -1)
            {
                CambioNomeUtenteIsVisible = true;
            }
            else
            {
                CambioNomeUtenteIsVisible = false;
            }
            // Moves input focus to the comment entry on the detail page; DetailView must already
            // be set.
            DetailView.SetFocusCommento();
        }

        /// <summary>
        /// While the draft is visible the detail page hides its banner, and it shows the banner
        /// again when the draft closes. This only happens if DetailView is set.
        /// </summary>
        public bool NewPostItemIsVisible
        {
            get => _newPostItemIsVisible;
            set
            {
                _newPostItemIsVisible = value;
                RaisePropertyChanged("NewPostItemIsVisible");
                if (_detailView != null)
                {
                    if (_newPostItemIsVisible)
                    {
                        _detailView.NascontiBanner();
                    }
                    else
                    {
                        _detailView.VisualizzaBanner();
                    }
                }
            }
        }


        public RelayCommand ConfermaPostCommand { get; private set; }
        /// <summary>
        /// Conferma il post
        /// </summary>
        private async void ConfermaPost()
        {
            _detailView.UpdateSourceBinding();
            if (Global.VibrationService.CanVibrate) { Global.VibrationService.Vibrate(); }
            if ((await ControlloPost(_newPostItem.Text, _newPostItem.Allegati)))
            {
                BusyRunning = true;
                StatusBarVisible = true;
                StatusBarText = AppResources.salvataggiopost;
                NewPostItemIsVisible = false;
                _newPostItem.DataOraIns = DateTime.Now;
                _newPostItem.DataOraInsShort = DateTime.Now.ToString("t");
                _newPostItem.IsEnabled = true;
                _newPostItem.PostIdSort = _newPostItem.PostId;
                _newPostItem.Progr = 0;
                _newPostItem.UltimoPost = false;
                // No open thread, so this is a new top-level post. Until the server answers it
                // gets a temporary id: the first visible post's numeric id plus one ("41" becomes
                // "42"). This needs numeric ids, and with an empty list PostId stays "".
                if (_currentPostId == "")
                {
                    _newPostItem.IsReply = false;
                    if (PostList.Count() > 0)
                    {
                        _newPostItem.PostId = (int.Parse(PostList.First().PostId) + 1).ToString();
                    }

                    _newPostItem.ReplyId = "<no reply>";
                    _singlePostList.Add(_newPostItem);
                }
                else
                {
                    _newPostItem.PostId = _currentPostId;
                    _newPostItem.ReplyId = _currentPostId;
                    _newPostItem.IsReply = true;

                    _singlePostList.Add(_newPostItem);

                    // Replies are ordered by ReplyId and then newest first, before the detail page
                    // scrolls to the new item.
                    _singlePostList = (from r in _singlePostList orderby r.ReplyId, r.DataOraIns descending select r).ToList();
                }
                RaisePropertyChanged("SinglePostList");
                _detailView.GotoLastItem(_newPostItem);

                // The save runs in a background task that is not awaited, so BusyRunning and the
                // status bar are cleared below straight away. The image-save event updates
                // StatusBarText meanwhile.
                Task.Run(async () =>
                {

                    string postId = await SalvaPost(_newPostItem);
                    // SalvaPost returns the stored post's id; an empty string means the save
                    // failed.
                    if (postId != "")
                    {
                        // E' andato a buon fine
                        _currentPostId = postId;
                        // Writes the server id onto the first visible item of the thread,
                        // replacing the temporary id.
                        SinglePostList.ElementAt(0).PostId = postId;
                        // Records the push key "post-<team id>-<post id>" once, so the same post
                        // is not added twice.
                        string pushPostKey = "post-" + App.SquadraId + "-" + _currentPostId;
                        if (!Common.Global.PushPost.ContainsKey(pushPostKey))
                        {
                            Common.Global.PushPost.Add(pushPostKey, pushPostKey);
                        }

                        // For a new top-level post the first page of the list is reloaded so that
                        // it appears with its server id.
                        if (!_newPostItem.IsReply)
                        {
                            await ElencoPost(false);
                            RaisePropertyChanged("PostList");
                        }

                        Dictionary<string, string> check = new Dictionary<string, string>();
                        // For replies, Progr is renumbered in thread order and each other
                        // installation gets at most one notification. For example, authors A, B, A
                        // and the current device notify A and B once each. AggiungiNotifica is not
                        // awaited.
                        if (_newPostItem.IsReply)
                        {
                            int progr = 0;
                            foreach(var posta in _singlePostList.ToList()){
                                posta.Progr = progr;
                                progr++;
                                // Non ripeto ... per commenti ed il replyToId
                                if (!check.ContainsKey(posta.InstallationId) &&
                                   posta.InstallationId != Impostazioni.InstallationId)
                                {
                                    check.Add(posta.InstallationId, posta.InstallationId);
                                    AggiungiNotifica(posta, _newPostItem.Avatar);
                                }
                            }
                        }
                    }
                    else
                    {
                        // On failure the alert runs on the main thread. A failed reply drops the
                        // last entry of the thread list; a failed new post leaves the detail page.
                        Device.BeginInvokeOnMainThread(
                        async () =>
                        {
                            await ((Page)App.MainModel.View).DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), AppResources.inserimentoposterrato, AppResources.ok);
                            if (_newPostItem.IsReply)
                            {
                                _singlePostList.RemoveAt(_singlePostList.Count() - 1);
                                RaisePropertyChanged("SinglePostList");
                            }
                            else
                            {
                                RaisePropertyChanged("PostList");
                                await ((Page)View).Navigation.PopAsync();
                            }
                        });
                    }

                });

                StatusBarText = "";
                StatusBarVisible = false;

                BusyRunning = false;
            }
        }

        /// <summary>
        /// Attachments with empty text pass. Empty text without attachments fails with
        /// "testovuoto". Non-empty text fails with "testobloccato" if Global.ParoleBloccate rejects
        /// it. Any failure shows an alert and returns false.
        /// </summary>
        private async Task<bool> ControlloPost(string testoPost, ObservableCollection<ElneRen.Entities.Allegato> allegati)
        {
            string msg = "";
            if (allegati != null && allegati.Count > 0)
            {
                if (testoPost == null || testoPost == "")
                {
                    return true;
                }
            }

            if (testoPost == null || testoPost == "")
            {
                msg = AppResources.testovuoto;
            }

            if (msg == "" && !ElneRen.Common.Global.ParoleBloccate.ParolaCorretta(testoPost))
            {
                msg = AppResources.testobloccato;
            }

            if (msg != "")
            {
                await ((Page)View).DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), msg, "Ok");
                return false;
            }
            return true;
        }

        public RelayCommand AnnullaPostCommand { get; private set; }
        /// <summary>
        /// Drops the draft and leaves the detail page; the PopAsync is not awaited.
        /// </summary>
        private void AnnullaPost()
        {
            if (Global.VibrationService.CanVibrate) { Global.VibrationService.Vibrate(); }
            NewPostItemIsVisible = false;
            NewPostItem = null;
            ((Page)View).Navigation.PopAsync();
        }

        /// <summary>
        /// Fresh load (aggiungiPost false) asks for the first page with the last argument true. If
        /// that gives nothing, it repeats with false while showing download progress. If it gives
        /// posts, they are shown at once and the false call is repeated in the background,
        /// replacing _postList only when it returns posts.
        /// </summary>
        public async Task ElencoPost(bool aggiungiPost)
        {
            numeroFasiProgress = 1;
            faseProgress = 1;
            if (!aggiungiPost)
            {
                _postList = new List<PostItem>();
                returnRows = 0;
                _postList = await ParseServicePost.ElencoPost(0, _maxResults, _postList, _mostraPostIniziali, true);
                if (_postList == null || _postList.Count() == 0)
                {

                    DownloadProgress = 0;
                    DownloadProgressVisible = true;
                    ParseServicePost.DownloadProgress += ParseServicePost_DownloadProgress;

                    _postList = await ParseServicePost.ElencoPost(0, _maxResults, _postList, _mostraPostIniziali, false);

                    ParseServicePost.DownloadProgress -= ParseServicePost_DownloadProgress;
                    DownloadProgressVisible = false;

                    MostraPost();
                }
                else
                {
                    MostraPost();
                    Task.Run(async () =>
                    {
                        List<PostItem> PostListFresh = new List<PostItem>();
                        DownloadProgressVisible = true;
                        ParseServicePost.DownloadProgress += ParseServicePost_DownloadProgress;

                        PostListFresh = await ParseServicePost.ElencoPost(0, _maxResults, PostListFresh, _mostraPostIniziali, false);

                        ParseServicePost.DownloadProgress -= ParseServicePost_DownloadProgress;
                        DownloadProgressVisible = false;

                        if (PostListFresh != null && PostListFresh.Count > 0)
                        {
                            _postList = PostListFresh.ToList();
                            MostraPost();
                        }
                    });

                }
            }
            else
            {
                // Append mode: the old last item loses its "more" marker, and the next _maxResults
                // posts are requested from offset _postList.Count into the existing list.
                _postList.Last().UltimoPost = false;
                ParseServicePost.DownloadProgress += ParseServicePost_DownloadProgress;
                DownloadProgressVisible = false;
                _postList = await ParseServicePost.ElencoPost(_postList.Count, _maxResults, _postList, _mostraPostIniziali, false);
                ParseServicePost.DownloadProgress -= ParseServicePost_DownloadProgress;
                DownloadProgressVisible = false;
                MostraPost();
            }
            // Logs list usage as "add" for appended pages and "start" for fresh loads.
            if (aggiungiPost)
            {

                App.MainModel.AggiungiUtilizzoApp("post", "list", "add");
            }
            else
            {

                App.MainModel.AggiungiUtilizzoApp("post", "list", "start");
            }

        }

        /// <summary>
        /// Scales progress to 0..340; for example Progr 5 of Totale 20 gives 85.
        /// </summary>
        private void ParseServicePost_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            DownloadProgress = (e.Progr * 340) / e.Totale;
        }

        /// <summary>
        /// Uses the unfiltered _postList. A count that is an exact multiple of _maxResults means
        /// the last page came back full, so more may exist. With page size 10, 20 posts mark the
        /// last item and show the button, while 23 hide it.
        /// </summary>
        private void MostraPost()
        {
            if (_postList != null && _postList.Count > 0)
            {
                NessunPostIsVisible = false;
                if (_postList.Count() % _maxResults == 0)
                {
                    _postList.Last().UltimoPost = true;
                    this.CaricaAltriPostIsVisible = true;
                }
                else
                {
                    this.CaricaAltriPostIsVisible = false;
                }
            }
            else
            {
                // An empty or null list hides the button and shows the "no posts" message.
                this.CaricaAltriPostIsVisible = false;
                NessunPostIsVisible = true;
            }
            RaisePropertyChanged("PostList");

        }

        public RelayCommand CaricaAltriPostCommand { get; private set; }
        /// <summary>
        /// Carica altri post
        /// </summary>
        public async void CaricaAltriPost()
        {
            // ShowList(true) appends the next page instead of resetting.
            await ShowList(true);
        }

        private bool _nessunPostIsVisible;
        public bool NessunPostIsVisible
        {
            get => _nessunPostIsVisible;
            set
            {
                _nessunPostIsVisible = value;
                RaisePropertyChanged("NessunPostIsVisible");
            }
        }

        /// <summary>
        /// Thumbnail size shrinks with the number of draft attachments: 0–1 gives 192, 2 gives 160,
        /// 3 or more give 110.
        /// </summary>
        private void ImpostaDimensioniImmagineNuovoPost()
        {
            if (NewPostItem == null || NewPostItem.Allegati == null)
            {
                return;
            }

            if (NewPostItem.Allegati.Count < 2)
            {
                ImmaginePostWidth = 192;
                ImmaginePostHeight = 192;

            }
            else if (NewPostItem.Allegati.Count == 2)
            {
                ImmaginePostWidth = 160;
                ImmaginePostHeight = 160;
            }
            else
            {
                ImmaginePostWidth = 110;
                ImmaginePostHeight = 110;
            }
        }

        /// <summary>
        /// Same size rule as for the draft, applied to the attachments of the thread's first
        /// visible item.
        /// </summary>
        private void ImpostaDimensioniImmagineShowPost()
        {
            if (SinglePostList == null || SinglePostList.Count == 0)
            {
                return;
            }

            if (SinglePostList.ElementAt(0).Allegati.Count < 2)
            {
                ImmaginePostWidth = 192;
                ImmaginePostHeight = 192;

            }
            else if (SinglePostList.ElementAt(0).Allegati.Count == 2)
            {
                ImmaginePostWidth = 160;
                ImmaginePostHeight = 160;
            }
            else
            {
                ImmaginePostWidth = 110;
                ImmaginePostHeight = 110;
            }
        }

        private double _immaginePostWidth = 192;
        public double ImmaginePostWidth
        {
            get => _immaginePostWidth;
            set
            {
                _immaginePostWidth = value;
                RaisePropertyChanged("ImmaginePostWidth");
            }
        }

        private double _immaginePostHeight = 192;
        public double ImmaginePostHeight
        {
            get => _immaginePostHeight;
            set
            {
                _immaginePostHeight = value;
                RaisePropertyChanged("ImmaginePostHeight");
            }
        }

        private bool _dettaglioAvatarIsVisible;
        public bool DettaglioAvatarIsVisible
        {
            get => _dettaglioAvatarIsVisible;
            set
            {
                _dettaglioAvatarIsVisible = value;
                RaisePropertyChanged("DettaglioAvatarIsVisible");
            }
        }

        public RelayCommand<object> ApriDettaglioAvatarCommand { get; private set; }
        /// <summary>
        /// The argument must be a PostItem, or the cast throws. It becomes PostAttuale, so a report
        /// from this overlay targets that post.
        /// </summary>
        public void ApriDettaglioAvatar(object arg)
        {
            PostItem post = (PostItem)arg;
            PostAttuale = post;
            Avatar = new DettaglioAvatarUser { UserName = post.UserName, AvatarLink = post.Avatar };
            // Avatar's setter raises nothing, so the change is raised here by hand.
            RaisePropertyChanged("Avatar");
            DettaglioAvatarIsVisible = true;
            SegnalaImmagineIsVisible = true;
        }

        public RelayCommand<object> ChiudiDettaglioAvatarCommand { get; private set; }
        public void ChiudiDettaglioAvatar(object arg)
        {
            DettaglioAvatarIsVisible = false;
        }

        private DettaglioAvatarUser _avatar;
        public DettaglioAvatarUser Avatar
        {
            get => _avatar;
            set
            {
                _avatar = value;
            }
        }

        public RelayCommand ChiudiIntroBlogCommand { get; private set; }
        public void ChiudiIntroBlog()
        {
            IntroBlogIsVisible = false;
        }

        private bool _introBlogIsVisible = false;
        public bool IntroBlogIsVisible
        {
            get => _introBlogIsVisible;
            set
            {
                _introBlogIsVisible = value;
                RaisePropertyChanged("IntroBlogIsVisible");
            }
        }

        public RelayCommand<string> DettaglioPostCommand { get; private set; }

        bool CanDettaglioPost(string arg)
        {
            return true;
        }

        Views.DetailOfPostPage _dettaglioPostPage;
        /// <summary>
        /// Opens a thread: pushes a new detail page, loads the thread, then takes PostAttuale from
        /// the visible list by id. PostAttuale is null if that post is not among the enabled items.
        /// </summary>
        private async void DettaglioPost(string arg)
        {
            BusyRunning = true;

            await Global.AttendiInizizializzazione();
            NewPostItemIsVisible = false;
            _currentPostId = arg;
            ProblemaRicezioneDati(false);

            _dettaglioPostPage = new Views.DetailOfPostPage();

            await ((Page)View).Navigation.PushAsync((Page)_dettaglioPostPage);

            await ElencoSingoloPost(arg);

            PostAttuale = PostList.Where(p => p.PostId == arg).FirstOrDefault();
            RaisePropertyChanged("SinglePostList");
            ImpostaDimensioniImmagineShowPost();

            BusyRunning = false;

        }

        /// <summary>
        /// The SinglePostList setter already raises the change; the usage log records the post id.
        /// </summary>
        public async Task ElencoSingoloPost(string postId)
        {

            SinglePostList = await ParseServicePost.ElencoSingoloPost(postId);
            RaisePropertyChanged("SinglePostList");

            App.MainModel.AggiungiUtilizzoApp("post", "dett", postId);
        }

        public RelayCommand<string> EliminaRispostaCommand { get; private set; }
        public async void EliminaRisposta(string objectId)
        {
        }

        private bool _cambioNomeUtenteIsVisible;
        public bool CambioNomeUtenteIsVisible
        {
            get => _cambioNomeUtenteIsVisible;
            set
            {
                _cambioNomeUtenteIsVisible = value;
                RaisePropertyChanged("CambioNomeUtenteIsVisible");
            }
        }


        public RelayCommand<object> AllegaImmaginePostCommand { get; private set; }
        /// <summary>
        /// Asks the gallery service, resolved through DependencyService, to let the user pick an
        /// image. The handler only sets a local Image's source; attachments enter the draft only
        /// through AggiornaImmaginePost.
        /// </summary>
        public void AllegaImmaginePost(object arg)
        {
            Image image = new Image();
            IGalleryImageService _galleryImageService = DependencyService.Get<IGalleryImageService>();
            _galleryImageService.ImagePostSelected += (object o, ImagePostSourceEventArgs imagePostSourceEventArgs) =>
            {
                image.Source = imagePostSourceEventArgs.ImageSource;
            };
            _galleryImageService.SelectPostImage();

        }

        MemoryStream _immaginePostMemopryStream;
        /// <summary>
        /// Attachment ids: reset to 0 when the draft has none, otherwise incremented. Adding three
        /// gives 0, 1, 2; removing 1 and adding again gives 3.
        /// </summary>
        int lastIdAllegato = 0;
        /// <summary>
        /// Aggiorna l'immagine e lo stream relativo al post che si sta salvando
        /// </summary>
        /// <param name="imageSource"></param>
        /// <param name="ms"></param>
        public async Task AggiornaImmaginePost(ImageSource imageSource, MemoryStream ms)
        {
            // The stream is converted to Base64 only to check that it yields content; an empty
            // result adds nothing.
            _immaginePostMemopryStream = ms;
            string temp = StreamToBase64(ms);
            if (temp == null || temp == "")
            {
                return;
            }
            BusyRunning = true;
            StatusBarText = AppResources.attendereaggiornamento;
            StatusBarVisible = true;
            if (NewPostItem.Allegati.Count == 0)
            {
                lastIdAllegato = 0;
            }
            else
            {
                lastIdAllegato++;
            }
            // ImmagineLink "link" marks a local image with no remote address;
            // ApriDettaglioImmaginePost then shows the ImageSource instead.
            Allegato = new Allegato { Immagine = imageSource, ImmagineStream = ms, ImmagineLink = "link", Id = lastIdAllegato };
            Allegati.Add(Allegato);
            // Added both to the Allegati collection and to the draft's own list; only the draft's
            // list counts for sizing and the attachment limit.
            NewPostItem.Allegati.Add(Allegato);
            RaisePropertyChanged("NewPostItem");
            RaisePropertyChanged("AggiungiImmagineIsVisible");
            ImpostaDimensioniImmagineNuovoPost();
            BusyRunning = false;
            StatusBarText = "";
            StatusBarVisible = false;
        }

        /// <summary>
        /// Allocates a buffer the size of the whole stream and reads into it from the stream's
        /// current position.
        /// </summary>
        public string StreamToBase64(MemoryStream ms)
        {
            Byte[] bytes = new Byte[ms.Length];
            ms.Read(bytes, 0, Convert.ToInt32(ms.Length));
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Convert.FromBase64String throws FormatException on text that is not valid Base64.
        /// </summary>
        public MemoryStream Base64toStream(string data)
        {
            byte[] bytes = Convert.FromBase64String(data);
            MemoryStream ms = new MemoryStream(bytes);
            return ms;
        }

        public RelayCommand<object> RimuoviImmaginePostCommand { get; private set; }
        public void RimuoviImmaginePost(object arg)
        {
            // The argument must be a boxed int holding an Allegato Id. Only NewPostItem.Allegati
            // is changed; the Allegati collection keeps its entry.
            int argomento = (int)arg;
            if (NewPostItem.Allegati != null && NewPostItem.Allegati.Count > 0)
            {
                for (int i = 0; i < NewPostItem.Allegati.Count; i++)
                {
                    if (NewPostItem.Allegati.ElementAt(i).Id == argomento)
                    {
                        NewPostItem.Allegati.RemoveAt(i);
                    }
                }
            }
            ImpostaDimensioniImmagineNuovoPost();
            RaisePropertyChanged("AggiungiImmagineIsVisible");
        }

        /// <summary>
        /// Computed on each read, so callers raise "AggiungiImmagineIsVisible" after changing
        /// attachments. It stays true while the draft has fewer than Global.NumMaxImmaginiPost
        /// images or none at all.
        /// </summary>
        public bool AggiungiImmagineIsVisible
        {
            get
            {
                if ((NewPostItem == null)
                || (NewPostItem.Allegati == null)
                || NewPostItem.Allegati.Count < Global.NumMaxImmaginiPost)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private ObservableCollection<Allegato> _allegati = new ObservableCollection<Allegato>();
        public ObservableCollection<Allegato> Allegati
        {
            get => _allegati;
            set
            {
                _allegati = value;
                RaisePropertyChanged("Allegati");
            }
        }

        private Allegato _allegato = new Allegato();
        public Allegato Allegato
        {
            get => _allegato;
            set
            {
                _allegato = value;
                RaisePropertyChanged("Allegato");
            }
        }

        private bool _dettaglioImmaginePostIsVisible;
        public bool DettaglioImmaginePostIsVisible
        {
            get => _dettaglioImmaginePostIsVisible;
            set
            {
                _dettaglioImmaginePostIsVisible = value;
                RaisePropertyChanged("DettaglioImmaginePostIsVisible");
            }
        }

        public RelayCommand<Allegato> ApriDettaglioImmaginePostCommand { get; private set; }
        /// <summary>
        /// A real remote link is shown directly; otherwise the local ImageSource is used, which is
        /// why DettaglioImmagineLink is typed object.
        /// </summary>
        public void ApriDettaglioImmaginePost(Allegato allegato)
        {
            if (allegato.ImmagineLink != null && allegato.ImmagineLink != "link")
            {
                DettaglioImmagineLink = allegato.ImmagineLink;
            }
            else
            {
                DettaglioImmagineLink = allegato.Immagine;
            }
            DettaglioImmaginePostIsVisible = true;
            SegnalaImmagineIsVisible = true;
        }

        public RelayCommand<object> ChiudiDettaglioImmaginePostCommand { get; private set; }
        public void ChiudiDettaglioImmaginePost(object arg)
        {
            DettaglioImmaginePostIsVisible = false;
        }

        private object _dettaglioImmagineLink = "";
        public object DettaglioImmagineLink
        {
            get => _dettaglioImmagineLink;
            set
            {
                _dettaglioImmagineLink = value;
                RaisePropertyChanged("DettaglioImmagineLink");
            }
        }

        private static void PostLog(string s)
        {
        }
        string _statusBarText = "";
        private bool _statusBarVisible;
        private bool _progressBarVisible;

        /// <summary>
        /// Subscribes to image-save progress, then inserts the post. The returned id is empty on
        /// failure, as ConfermaPost checks.
        /// </summary>
        private async Task<string> SalvaPost(PostItem post)
        {
            ParseServicePost.OnImmagineSalvata += ParseServicePost_OnImmagineSalvata;
            return await ParseServicePost.InserisciPost(post);
        }

        private void ParseServicePost_OnImmagineSalvata(object sender, ImmagineSalvataEventArgs e)
        {
            // Formats the percentage with two decimals, for example 42.5 becomes "42.50 %".
            StatusBarText = AppResources.salvataggioimmagini + e.Percentuale.ToString("#0.00") + " %";
        }

        private void d_OnDraw(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Aggiunge la notifica alla lista notifiche per quello specifico utente
        /// </summary>
        /// <param name="postItem"></param>
        /// <param name="avatarLink"></param>
        /// <returns>TRUE  = aggiunto; FALSE = non aggiunto</returns>
        public async Task<bool> AggiungiNotifica(PostItem postItem, string avatarLink)
        {
            // Any exception from the service is swallowed and reported as false (not added).
            bool ret = false;
            try
            {
                ret = await ParseServicePost.AddPostNotify(postItem, avatarLink);
            }
            catch (Exception)
            {
            }

            return ret;
        }

        public string NumeroUserOnLine
        {
            get
            {
                // Nessuna randomizzazione se la tipologia di visualizzazione è quella amministrativa
                if (Common.Global.OnlineUserCount != null 
                    && Common.Global.OnlineUserCount.VisibilityType != null
                    && Common.Global.OnlineUserCount.VisibilityType.ToLower() == "admin")
                {
                    return _numeroUserOnLine.ToString();
                }
                // A zero count shows "..." instead of a number.
                if (_numeroUserOnLine == 0)
                {
                    return "...";
                }
                
                int chiacchierati;
                // User names starting with "admin" see the raw count. Everyone else gets a new
                // random value on each read, from count+MinNumberAddUser up to but not including
                // count+MaxNumberAddUser. For example, 12 with 3 and 8 gives 15 to 19.
                if (Impostazioni.UserName.ToLower().StartsWith("admin"))
                {
                    chiacchierati = _numeroUserOnLine;
                }
                else
                {
                    Random r = new Random();
                    chiacchierati = r.Next(_numeroUserOnLine + Common.Global.OnlineUserCount.MinNumberAddUser, _numeroUserOnLine + Common.Global.OnlineUserCount.MaxNumberAddUser);
                }

                return chiacchierati.ToString();
            }
            set
            {
                // int.Parse throws on text that is not a whole number.
                _numeroUserOnLine = int.Parse(value);
                RaisePropertyChanged("NumeroUserOnLine");
            }
        }

        public bool ContaUserOnLineIsVisible
        {
            get
            {
                // Hidden when counting is off. Visibility "all" shows it to everyone, "admin"
                // shows it only to user names starting with "admin", and any other type hides it.
                if (!Common.Global.OnlineUserCount.Activated)
                {
                    return false;
                }
                switch (Common.Global.OnlineUserCount.VisibilityType.ToLower())
                {
                    case "admin":
                        if (Impostazioni.UserName.ToLower().StartsWith("admin"))
                        {
                            return true;
                        }
                        break;
                    case "all":
                        return true;
                    default:
                        return false;
                }
                return false;

            }
        }

        private Views.DetailOfPostPage? _detailView;

        /// <summary>
        /// The open detail page, used by ConfermaPost, ReplicaPost and NewPostItemIsVisible; it
        /// must be set before those run.
        /// </summary>
        public Views.DetailOfPostPage? DetailView
        {
            get => _detailView;
            set { _detailView = value; }
        }

        private Views.ListOfPostPage? _elencoView;

        public Views.ListOfPostPage? ElencoView
        {
            get => _elencoView;
            set { _elencoView = value; }
        }
    }
}
