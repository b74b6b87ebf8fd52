/*
 * View model behind a page with four tabs: team videos, other videos, team matches and other
 * matches. Each tab's loader waits for global initialisation, switches the tab's visibility and
 * button opacity, loads its list and raises a change notification so bindings refresh. The two
 * video loaders ask the cloud service first and fall back to a YouTube search built from
 * Global.SquadraEvent settings. The two match loaders make a first cloud call and, if it returns
 * items, show them at once and repeat the call in the background. Tapping an item fills
 * App.DettaglioVideoModel and pushes a DettaglioVideoPage through View.Navigation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ElneRen.Entities;
using ElneRen.Services;
using Xamarin.Auth;
using Xamarin.Forms;
using ElneRen.Common;
using ElneRen.ViewModel;
using ElneRen.Views;
using GalaSoft.MvvmLight.Command;

namespace ElneRen.ViewModel
{
    /// <summary>
    /// Each loader sets BusyRunning while it works and calls ProblemaRicezioneDati(true) when a
    /// load throws or returns no usable list.
    /// </summary>
    public class StoricoVideoModel : ModelBase
    {
        /// <summary>
        /// YouTube search service, used only when the cloud service returns no team or channel
        /// videos.
        /// </summary>
        readonly IYouTubeServices eventiVideoService = App.CreateService.YouTubeServices();
        IList<DettaglioEventiYouTube> videoList;
        /// <summary>
        /// Cloud service, created in the constructor; it is the first source for every list on this
        /// page.
        /// </summary>
        private ICloudService ParseServiceVideo;
        private SquadraEnt _squadra;
        private IList<Video> _videoSquadraList;
        private IList<Video> _altriVideoList;
        private IList<Video> _partiteSquadraList;
        private IList<Video> _altrePartiteList;

        private bool aggiornando = false;
        /// <summary>
        /// All four flags start true, and AggiornaPartite picks the first true flag in fixed order.
        /// So a refresh before any tab has been chosen reloads team videos.
        /// </summary>
        private bool _videoSquadraIsVisible = true;
        private bool _altriVideoIsVisible = true;
        private bool _partiteSquadraIsVisible = true;
        private bool _altrePartiteIsVisible = true;
        /// <summary>
        /// Opacities stay 0 until one of the Abilita methods runs.
        /// </summary>
        private double _videoSquadraButtonOpacity;
        private double _altriVideoButtonOpacity;
        private double _partiteSquadraButtonOpacity;
        private double _altrePartiteButtonOpacity;

        /// <summary>
        /// Every Can method returns true, so all seven commands are always enabled. The commands
        /// only run after construction, so creating the cloud service after them is enough.
        /// </summary>
        public StoricoVideoModel()
        {
            VideoSquadraCommand = new Common.AsyncCommand(VideoSquadra, CanVideoSquadra);
            AltriVideoCommand = new Common.AsyncCommand(AltriVideo, CanAltriVideo);
            PartiteSquadraCommand = new RelayCommand(() => PartiteSquadra(), CanPartiteSquadra);
            AltrePartiteCommand = new RelayCommand(() => AltrePartite(), CanAltrePartite);
            MostraVideoCommand = new RelayCommand<Entities.Video>(hl => MostraVideo(hl), CanMostraVideo);
            MostraPartiteCommand = new RelayCommand<Entities.Video>(hl => MostraPartite(hl), CanMostraPartite);
            AggiornaPartiteCommand = new RelayCommand(() => AggiornaPartite(), CanAggiornaPartite);
            
            ParseServiceVideo = App.CreateService.CloudService();
        }

        /// <summary>
        /// Resets the four backing fields to empty lists without raising notifications, so bound
        /// views keep showing the old lists until the next notification.
        /// </summary>
        public async void Inizializza()
        {
            _videoSquadraList = new List<Video>();
            _altriVideoList = new List<Video>();
            _partiteSquadraList = new List<Video>();
            _altrePartiteList = new List<Video>();
        }
        /// <summary>
        /// Set by the page. MostraVideo and MostraPartite navigate through it, so it must be
        /// assigned before an item is tapped.
        /// </summary>
        public StoricoVideoPage View { get; set; }

        #region VideoSquadra
        public Common.AsyncCommand VideoSquadraCommand { get; private set; }
        bool CanVideoSquadra()
        {
            return true;
        }
        /// <summary>
        /// Order matters: initialisation must finish before Global.SquadraPreferita is read, and
        /// the tab is switched before loading so it changes even if the load fails. The catch
        /// ensures BusyRunning is always cleared.
        /// </summary>
        async Task VideoSquadra()
        {
            await Global.AttendiInizizializzazione();

            _videoSquadraList = new List<Video>();

            AbilitaVideoSquadra();
            BusyRunning = true;
            ProblemaRicezioneDati(false);
            try
            {
                // Setting Squadra through the property also notifies the view of the current team.
                Squadra = Global.SquadraPreferita;

                await CercaVideoSquadra(false);
                // CercaVideoSquadra can fill the list with Add after its setter has already
                // notified. Assigning a fresh copy raises a notification that carries the filled
                // list.
                VideoSquadraList = VideoSquadraList.ToList();
                RaisePropertyChanged("VideoSquadraList");
            }
            catch (Exception ec)
            {
                ProblemaRicezioneDati(true);
            }

            BusyRunning = false;
        }

        #endregion
        #region AltriVideo
        public Common.AsyncCommand AltriVideoCommand { get; private set; }
        bool CanAltriVideo()
        {
            return true;
        }
        /// <summary>
        /// Same sequence as VideoSquadra, but for channel videos loaded by CercaAltriVideo.
        /// </summary>
        async Task AltriVideo()
        {
            await Global.AttendiInizizializzazione();

            _altriVideoList = new List<Video>();

            AbilitaAltriVideo();
            BusyRunning = true;
            ProblemaRicezioneDati(false);
            try
            {
                Squadra = Global.SquadraPreferita;
                await CercaAltriVideo(false);
                AltriVideoList = AltriVideoList.ToList();
                RaisePropertyChanged("VideoSquadraList");
            }
            catch (Exception ec)
            {
                ProblemaRicezioneDati(true);
            }
            BusyRunning = false;
        }


        /// <summary>
        /// Asks the cloud service for "team" videos. If it returns items, only their banner flags
        /// are set. If it returns null or an empty list, a YouTube search is built and its results
        /// are mapped into new Video items. soloEventiCache becomes UtilizzaSoloCache, and both
        /// callers pass false.
        /// </summary>
        private async Task CercaVideoSquadra(bool soloEventiCache)
        {
            int videoIndex = 0;
            

            VideoSquadraList = await ParseServiceVideo.GetVideoSquadra(App.SquadraApp, "team");
            if (VideoSquadraList != null && VideoSquadraList.Count > 0)
            {

                foreach (Entities.Video video in VideoSquadraList)
                {
                    videoIndex++;

                    // Only the first 12 items get banner flags, and every third one shows a
                    // banner: indexes 3, 6, 9 and 12. App.TipoBanner decides whether the GMS flag
                    // or the HMS flag is used; the other one is set to false. Items after the 12th
                    // keep the flags they already had.
                    if (videoIndex <= 12)
                    {
                            if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                            {
                                video.BannerGMSIsVisible = (videoIndex % 3 == 0);
                                video.BannerHMSIsVisible = false;
                            }
                            else
                            {
                                video.BannerHMSIsVisible = (videoIndex % 3 == 0);
                                video.BannerGMSIsVisible = false;
                            }
                    }

                }
            }
            else
            {
                // The search window ends now and starts SearchTimeOffset minutes earlier. For
                // example, an offset of 1440 covers the last 24 hours.
                int searchTimeOffset = Global.SquadraEvent.SearchTimeOffset;
                RicercaEventiYouTube match = new RicercaEventiYouTube
                {
                    TpoEvento = TipoEventoEnum.Squadra,
                    UtilizzaSoloCache = soloEventiCache,
                    EventoGuid = "",
                    DataDa = DateTime.Now.AddMinutes(-Global.SquadraEvent.SearchTimeOffset),
                    DataA = DateTime.Now,
                    MaxResults = Global.SquadraEvent.MaxVideo,
                    OffsetTime = searchTimeOffset,
                    OrderBy = Global.SquadraEvent.SearchOrderBy,
                    VideoLenght = Global.SquadraEvent.VideoLenght,
                    Ricerca = Global.SquadraEvent.Query.Replace("<team>", Global.SquadraPreferita?.Nome)
                };

                // With no favourite team, or a multi-team one, the query built just above is
                // replaced by one that puts "Serie A" in place of "<team>".
                if (Global.SquadraPreferita == null || Global.SquadraPreferita.MultiTeam)
                {
                    match.Ricerca = Global.SquadraEvent.Query.Replace("<team>", "Serie A");
                }



                IList<DettaglioEventiYouTube> _videos = await eventiVideoService.CercaVideo(match);

                // The new list is assigned, and its setter notifies, before the items are added.
                // That is why VideoSquadra reassigns a copy afterwards.
                VideoSquadraList = new List<Video>();

                if (_videos != null && _videos.Count > 0)
                {
                    foreach (DettaglioEventiYouTube _video in _videos)
                    {
                        videoIndex++;
                        Video video = new Video();
                        // Url stores only the video id; MostraVideo adds
                        // Global.SquadraEvent.VideoBaseUrl in front of it.
                        video.Url = _video.VideoId;
                        video.DataMatch = _video.PublishedAt.ToString();
                        video.Title = _video.Title;
                        video.Description = _video.Description;
                        video.Thumbnail = _video.ThumbnailMedium;

                        if (videoIndex <= 12)
                        {
                                if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                                {
                                    video.BannerGMSIsVisible = (videoIndex % 3 == 0);
                                    video.BannerHMSIsVisible = false;
                                }
                                else
                                {
                                    video.BannerHMSIsVisible = (videoIndex % 3 == 0);
                                    video.BannerGMSIsVisible = false;
                                }
                        }

                        VideoSquadraList.Add(video);
                    }
                }
            }

        }
        /// <summary>
        /// Returns early when the cloud service has "channel" videos. Otherwise it searches by
        /// ChannelId_1 over the same time window. Unlike CercaVideoSquadra, it sets no banner flags
        /// on either path.
        /// </summary>
        private async Task CercaAltriVideo(bool soloEventiCache)
        {
            AltriVideoList = await ParseServiceVideo.GetVideoSquadra(App.SquadraApp, "channel");
            if (AltriVideoList != null && AltriVideoList.Count>0)
            {
                return;
            }
            int searchTimeOffset = Global.SquadraEvent.SearchTimeOffset;
            RicercaEventiYouTube match = new RicercaEventiYouTube
            {
                TpoEvento = TipoEventoEnum.Canale,
                UtilizzaSoloCache = soloEventiCache,
                EventoGuid = "",

                DataDa = DateTime.Now.AddMinutes(-Global.SquadraEvent.SearchTimeOffset),
                DataA = DateTime.Now,
                MaxResults = Global.SquadraEvent.MaxVideo,
                OffsetTime = searchTimeOffset,
                OrderBy = Global.SquadraEvent.SearchOrderBy,
                VideoLenght = Global.SquadraEvent.VideoLenght,
                Ricerca = Global.SquadraEvent.ChannelId_1
            };


            IList<DettaglioEventiYouTube> _videos = await eventiVideoService.CercaVideo(match);
            // As in CercaVideoSquadra, the empty list is published first and filled afterwards;
            // AltriVideo then reassigns a copy.
            AltriVideoList = new List<Video>();

            if (_videos != null && _videos.Count > 0)
            {
                foreach (DettaglioEventiYouTube _video in _videos)
                {

                    Video video = new Video();
                    video.Url = _video.VideoId;
                    video.DataMatch = _video.PublishedAt.ToString();
                    video.Title = _video.Title;
                    video.Description = _video.Description;
                    video.Thumbnail = _video.ThumbnailMedium;
                    AltriVideoList.Add(video);
                }
            }

           
        }


        /// <summary>
        /// Both thumbnail sizes read Global.SquadraEvent on every get and never raise change
        /// notifications.
        /// </summary>
        public double ThumbnailSizeWidth
        {
            get { return Global.SquadraEvent.ThumbnailSizeWidth; }

        }
        public double ThumbnailSizeHeight
        {
            get { return Global.SquadraEvent.ThumbnailSizeHeight; }
        }
        #endregion
        #region PartiteSquadra
        public RelayCommand PartiteSquadraCommand { get; private set; }
        bool CanPartiteSquadra()
        {
            return true;
        }
        /// <summary>
        /// Declared async void because RelayCommand takes an Action. The try/catch is the only
        /// place that catches exceptions from GetPartiteSquadra.
        /// </summary>
        async void PartiteSquadra()
        {
            await Global.AttendiInizizializzazione();

            _partiteSquadraList = new List<Video>();

            AbilitaPartiteSquadra();
            BusyRunning = true;
            ProblemaRicezioneDati(false);
            try
            {
                Squadra = Global.SquadraPreferita;
                // GetPartiteSquadra can return while its background refresh is still running.
                // BusyRunning is therefore cleared before a second list may replace the first.
                await GetPartiteSquadra(Squadra);
            }
            catch (Exception ec)
            {
                ProblemaRicezioneDati(true);
            }

            BusyRunning = false;
        }
        #endregion
        #region AltrePartite
        public RelayCommand AltrePartiteCommand { get; private set; }
        bool CanAltrePartite()
        {
            return true;
        }
        /// <summary>
        /// Same sequence as PartiteSquadra, but for the other-matches list.
        /// </summary>
        async void AltrePartite()
        {
            await Global.AttendiInizizializzazione();

            _altrePartiteList = new List<Video>();

            AbilitaAltrePartite();
            BusyRunning = true;
            ProblemaRicezioneDati(false);
            try
            {
                Squadra = Global.SquadraPreferita;
                await GetAltrePartite(Squadra);
            }
            catch (Exception ec)
            {
                ProblemaRicezioneDati(true);
            }
            BusyRunning = false;
        }
        #endregion 
        #region Properties
        /// <summary>
        /// Each setter raises PropertyChanged on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public SquadraEnt Squadra
        {
            get { return _squadra; }
            set
            {
                _squadra = value;
                RaisePropertyChanged("Squadra");
            }
        }

        public IList<Video> VideoSquadraList
        {
            get { return _videoSquadraList; }
            set
            {
                _videoSquadraList = value;
                RaisePropertyChanged("VideoSquadraList");
            }
        }

        public IList<Video> AltriVideoList
        {
            get { return _altriVideoList; }
            set
            {
                _altriVideoList = value;
                RaisePropertyChanged("AltriVideoList");
            }
        }
        public IList<Video> PartiteSquadraList
        {
            get { return _partiteSquadraList; }
            set
            {
                _partiteSquadraList = value;
                RaisePropertyChanged("PartiteSquadraList");
            }
        }

        public IList<Video> AltrePartiteList
        {
            get { return _altrePartiteList; }
            set
            {
                _altrePartiteList = value;
                RaisePropertyChanged("AltrePartiteList");
            }
        }
        #endregion 
        #region AggiornaPartite
        public RelayCommand AggiornaPartiteCommand { get; private set; }

        bool CanAggiornaPartite()
        {
            return true;
        }
        /// <summary>
        /// Ignored while a load is running. For the video tabs it reuses the full loaders, which
        /// also switch the tab and record usage again. For the match tabs it calls the Get methods
        /// directly, so BusyRunning is not set during that reload.
        /// </summary>
        async void AggiornaPartite()
        {
            if (BusyRunning) { return; }
            ProblemaRicezioneDati(false);
            await Task.Delay(50);
            
            // Only the two video lists are cleared, and without notification. The match lists stay
            // in place until their reload replaces them.
            _videoSquadraList = null;
            _altriVideoList = null;

            try
            { 

                if (_videoSquadraIsVisible == true)
                {
                    await VideoSquadra();
                }
                else if (_altriVideoIsVisible == true)
                {
                    await AltriVideo();
                }
                else if (_partiteSquadraIsVisible == true)
                {
                    await GetPartiteSquadra(_squadra);
                }
                else
                {
                    await GetAltrePartite(_squadra);
                }
            }
            catch(Exception)
            {
                ProblemaRicezioneDati(true);
            }
            BusyRunning = false;
        }
        #endregion 


        /// <summary>
        /// Exactly one visibility flag ends true. The chosen tab's button gets opacity 1.0 and the
        /// others get Global.OpacityValue. A usage event is recorded with the tab's key ("vid_team"
        /// here).
        /// </summary>
        public void AbilitaVideoSquadra()
        {
            VideoSquadraIsVisible = true;
            AltriVideoIsVisible = false;
            PartiteSquadraIsVisible = false;
            AltrePartiteIsVisible = false;
            VideoSquadraButtonOpacity = 1.0;
            AltriVideoButtonOpacity = Global.OpacityValue;
            PartiteSquadraButtonOpacity = Global.OpacityValue;
            AltrePartiteButtonOpacity = Global.OpacityValue;
            App.MainModel.AggiungiUtilizzoApp("video", "vid_team", "");
        }
        /// <summary>
        /// Same switch for the other-videos tab, recorded as "vid_more".
        /// </summary>
        public void AbilitaAltriVideo()
        {
            VideoSquadraIsVisible = false;
            AltriVideoIsVisible = true;
            PartiteSquadraIsVisible = false;
            AltrePartiteIsVisible = false;
            VideoSquadraButtonOpacity = Global.OpacityValue;
            AltriVideoButtonOpacity = 1.0;
            PartiteSquadraButtonOpacity = Global.OpacityValue;
            AltrePartiteButtonOpacity = Global.OpacityValue;
            App.MainModel.AggiungiUtilizzoApp("video", "vid_more", "");
        }
        /// <summary>
        /// Same switch for the team-matches tab, recorded as "part_team".
        /// </summary>
        public void AbilitaPartiteSquadra()
        {
            VideoSquadraIsVisible = false;
            AltriVideoIsVisible = false;
            PartiteSquadraIsVisible = true;
            AltrePartiteIsVisible = false;
            VideoSquadraButtonOpacity = Global.OpacityValue;
            AltriVideoButtonOpacity = Global.OpacityValue;
            PartiteSquadraButtonOpacity = 1.0;
            AltrePartiteButtonOpacity = Global.OpacityValue;
            App.MainModel.AggiungiUtilizzoApp("video", "part_team", "");
        }
        /// <summary>
        /// Same switch for the other-matches tab, recorded as "part_more".
        /// </summary>
        public void AbilitaAltrePartite()
        {
            VideoSquadraIsVisible = false;
            AltriVideoIsVisible = false;
            PartiteSquadraIsVisible = false;
            AltrePartiteIsVisible = true;
            VideoSquadraButtonOpacity = Global.OpacityValue;
            AltriVideoButtonOpacity = Global.OpacityValue;
            PartiteSquadraButtonOpacity = Global.OpacityValue;
            AltrePartiteButtonOpacity = 1.0;
            App.MainModel.AggiungiUtilizzoApp("video", "part_more", "");
        }



        /// <summary>
        /// The visibility flags are set only in groups by the Abilita methods, and AggiornaPartite
        /// reads them to choose what to reload.
        /// </summary>
        public bool VideoSquadraIsVisible
        {
            get { return _videoSquadraIsVisible; }
            set
            {
                _videoSquadraIsVisible = value;
                RaisePropertyChanged("VideoSquadraIsVisible");
            }
        }
        public bool AltriVideoIsVisible
        {
            get { return _altriVideoIsVisible; }
            set
            {
                _altriVideoIsVisible = value;
                RaisePropertyChanged("AltriVideoIsVisible");
            }
        }
        public bool PartiteSquadraIsVisible
        {
            get { return _partiteSquadraIsVisible; }
            set
            {
                _partiteSquadraIsVisible = value;
                RaisePropertyChanged("PartiteSquadraIsVisible");
            }
        }
        public bool AltrePartiteIsVisible
        {
            get { return _altrePartiteIsVisible; }
            set
            {
                _altrePartiteIsVisible = value;
                RaisePropertyChanged("AltrePartiteIsVisible");
            }
        }


        /// <summary>
        /// Button opacities: the selected tab uses 1.0 and the others use Global.OpacityValue.
        /// </summary>
        public double VideoSquadraButtonOpacity
        {
            get { return _videoSquadraButtonOpacity; }
            set
            {
                _videoSquadraButtonOpacity = value;
                RaisePropertyChanged("VideoSquadraButtonOpacity");
            }
        }
        public double AltriVideoButtonOpacity
        {
            get { return _altriVideoButtonOpacity; }
            set
            {
                _altriVideoButtonOpacity = value;
                RaisePropertyChanged("AltriVideoButtonOpacity");
            }
        }
        public double PartiteSquadraButtonOpacity
        {
            get { return _partiteSquadraButtonOpacity; }
            set
            {
                _partiteSquadraButtonOpacity = value;
                RaisePropertyChanged("PartiteSquadraButtonOpacity");
            }
        }
        public double AltrePartiteButtonOpacity
        {
            get { return _altrePartiteButtonOpacity; }
            set
            {
                _altrePartiteButtonOpacity = value;
                RaisePropertyChanged("AltrePartiteButtonOpacity");
            }
        }
        
        /// <summary>
        /// With no favourite team or a multi-team one, it asks for the "Serie A" series and ignores
        /// squadra; otherwise it asks for squadra. The first call passes true as the last argument.
        /// If that returns null or nothing, a call with false decides the list; if it returns
        /// items, they are shown and the false call repeats in the background. The second argument
        /// is false here and true in GetAltrePartite.
        /// </summary>
        public async Task GetPartiteSquadra(SquadraEnt squadra)
        {
            IList<Video> _videos;

            if(Global.SquadraPreferita == null || Global.SquadraPreferita.MultiTeam)
            {
                _videos = await ParseServiceVideo.GetStoricoVideoPerSerie("Serie A", false, true);
            }
            else
            {
                _videos = await ParseServiceVideo.GetStoricoVideo(squadra, false, true);
            }
            // If the retry also returns null, the old list stays and the data problem is flagged.
            // An empty list is shown as it is.
            if (_videos == null || _videos.Count() == 0)
            {

                if (Global.SquadraPreferita == null || Global.SquadraPreferita.MultiTeam)
                {
                    _videos = await ParseServiceVideo.GetStoricoVideoPerSerie("Serie A", false, false);
                }
                else
                {
                    _videos = await ParseServiceVideo.GetStoricoVideo(squadra, false, false);
                }
                if (_videos != null)
                {
                    // Writes the backing field and raises the notification by hand, which has the
                    // same effect as the setter.
                    _partiteSquadraList = _videos;
                    RaisePropertyChanged("PartiteSquadraList");
                }
                else
                {
                    ProblemaRicezioneDati(true);
                }
                    
            }
            else
            {
                _partiteSquadraList = _videos;
                RaisePropertyChanged("PartiteSquadraList");


                // This task is not awaited, so the method returns after the first result. A
                // failure inside it does not reach the caller's catch block, and the first list
                // stays on screen.
                Task.Run(async () =>
                {

                    if (Global.SquadraPreferita == null || Global.SquadraPreferita.MultiTeam)
                    {
                        _videos = await ParseServiceVideo.GetStoricoVideoPerSerie("Serie A", false, false);
                    }
                    else
                    {
                        _videos = await ParseServiceVideo.GetStoricoVideo(squadra, false, false);
                    }
                    if (_videos != null)
                    {
                        // PropertyChanged drives bindings, so the swap is sent to the main thread
                        // instead of running on the pool thread used by Task.Run.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _partiteSquadraList = _videos;
                            RaisePropertyChanged("PartiteSquadraList");
                        });
                    }
                });

            }
        }
        
        /// <summary>
        /// Same two-stage load as GetPartiteSquadra, with true as the second argument in every
        /// call; results go to the other-matches list.
        /// </summary>
        public async Task GetAltrePartite(SquadraEnt squadra)
        {
            IList<Video> _videos;

            if (Global.SquadraPreferita == null || Global.SquadraPreferita.MultiTeam)
            {
                _videos = await ParseServiceVideo.GetStoricoVideoPerSerie("Serie A", true, true);
            }
            else
            {
                _videos = await ParseServiceVideo.GetStoricoVideo(squadra, true, true);
            }
            if (_videos == null || _videos.Count == 0)
            {
                if (Global.SquadraPreferita == null || Global.SquadraPreferita.MultiTeam)
                {
                    _videos = await ParseServiceVideo.GetStoricoVideoPerSerie("Serie A", true, false);
                }
                else
                {
                    _videos = await ParseServiceVideo.GetStoricoVideo(squadra, true, false);
                }
                if (_videos != null)
                {
                    _altrePartiteList = _videos;
                    RaisePropertyChanged("AltrePartiteList");
                }
                else
                {
                    ProblemaRicezioneDati(true);


                }
            }
            else
            {
                _altrePartiteList = _videos;
                RaisePropertyChanged("AltrePartiteList");

                // Background refresh that is not awaited. Its result replaces the first list on
                // the main thread only when it is not null.
                Task.Run(async () =>
                {
                    if (Global.SquadraPreferita == null || Global.SquadraPreferita.MultiTeam)
                    {
                        _videos = await ParseServiceVideo.GetStoricoVideoPerSerie("Serie A", true, false);
                    }
                    else
                    {
                        _videos = await ParseServiceVideo.GetStoricoVideo(squadra, true, false);
                    }
                    if (_videos != null)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _altrePartiteList = _videos;
                            RaisePropertyChanged("AltrePartiteList");
                        });
                    }
                });


            }
        }

        public RelayCommand<ElneRen.Entities.Video> MostraPartiteCommand { get; private set; }
        bool CanMostraPartite(ElneRen.Entities.Video matchId)
        {
            return true;
        }
        /// <summary>
        /// Url holds entries separated by ';', each in the form "base*url". For example,
        /// "A*x;B*y*z" becomes Base "A", Url "x" and Base "B", Url "y*z", because only the first
        /// '*' splits an entry. An entry with no '*' gets an empty Base and Url. Url must contain
        /// at least one non-empty entry, or ElementAt(0) throws.
        /// </summary>
        public async void MostraPartite(ElneRen.Entities.Video match)
        {
            if (match != null && !string.IsNullOrEmpty(match.Url))
            {
                List<Video> deserialized = new List<ElneRen.Entities.Video>();
                deserialized = match.Url.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select((string g) => new Video
                {
                    Base = ((g.IndexOf("*") > -1) ? g.Substring(0, g.IndexOf("*")) : ""),
                    Url = ((g.IndexOf("*") > -1) ? g.Substring(g.IndexOf("*") + 1) : "")
                }).ToList();

                
                // The detail model is filled before the page is created, so the new page sees the
                // list and the starting URL from the start.
                App.DettaglioVideoModel.VideoList = deserialized;
                App.DettaglioVideoModel.VideoUrl = deserialized.ElementAt(0).Url;
                _dettaglioVideoPage = new DettaglioVideoPage();
                await View.Navigation.PushAsync(_dettaglioVideoPage);
                // Recorded only after navigation completes, using the URL the detail page opened
                // with.
                App.MainModel.AggiungiUtilizzoApp("video", "dett", App.DettaglioVideoModel.VideoUrl);
            }

        }

        public RelayCommand<ElneRen.Entities.Video> MostraVideoCommand { get; private set; }
        bool CanMostraVideo(ElneRen.Entities.Video video)
        {
            return true;
        }
        /// <summary>
        /// A single video opens with an empty VideoList, and its URL is the configured base
        /// followed by the stored id.
        /// </summary>
        public async void MostraVideo(ElneRen.Entities.Video video)
        {
            if (video != null && video.Url != "")
            {
                App.DettaglioVideoModel.VideoList = new List<Video>();
                App.DettaglioVideoModel.VideoUrl = Global.SquadraEvent.VideoBaseUrl + video.Url;
                _dettaglioVideoPage = new DettaglioVideoPage();
                await View.Navigation.PushAsync(_dettaglioVideoPage);
                App.MainModel.AggiungiUtilizzoApp("video", "dett", video.Url);
            }

        }

        /// <summary>
        /// Holds the most recently pushed detail page; each tap creates a new one.
        /// </summary>
        DettaglioVideoPage _dettaglioVideoPage;

    }
}
