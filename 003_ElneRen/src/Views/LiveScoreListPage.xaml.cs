/*
 * Runs a live score list page bound to the app-wide live score model, and registers the shared
 * view models as app resources the first time the page is built. While the page is visible, a
 * timer service fires the model's timer update command every 30 seconds on the main thread.
 * Appearing also runs one update at once and subscribes to orientation changes; disappearing stops
 * the timer and unsubscribes. CreaListaPartite rebuilds the match list as one view per match and
 * shows the ad banner, which is added only once. A static counter goes up on each construction and
 * down on each back press.
 */
using Plugin.DeviceOrientation.Abstractions;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Services;
using ElneRen.UserControl;
using ElneRen.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    public partial class LiveScoreListPage : PageBase
    {
        #region Bindable Properties

        /// <summary>
        /// Shared app-wide model, not one per page: every instance binds the same object and
        /// overwrites its View reference with itself.
        /// </summary>
        private LiveScoreListModel _model;
        /// <summary>
        /// Created lazily on the first Appearing and reused afterwards, so the Tick handler is
        /// attached only once.
        /// </summary>
        private ITimerService timerService = null;
        private StackLayout slMainLayout;
        /// <summary>
        /// Static, so it is shared by every instance of the page.
        /// </summary>
        public static int NumPagine { get; set; }
        #endregion

        #region Costruttore
        public LiveScoreListPage()
        {
            // The key check keeps a second construction from adding the same key to the resource
            // dictionary again.
            if (!App.Current.Resources.ContainsKey("LiveScoreListViewModel"))
            {
                App.Current.Resources.Add("LiveScoreListViewModel", App.LiveScoreListModel);
            }
            if (!App.Current.Resources.ContainsKey("ImpostazioniViewModel"))
            {
                App.Current.Resources.Add("ImpostazioniViewModel", App.ImpostazioniModel);
            }

            // The resources are registered before InitializeComponent, so XAML that refers to
            // these keys finds them when it loads.
            InitializeComponent();
            this._model = App.LiveScoreListModel;
            this._model.View = this;
            this.BindingContext = this._model;
            this.Appearing += LiveScorePage_Appearing;
            this.Disappearing += LiveScorePage_Disappearing;
            _model.Inizializza();
            NumPagine++;

            //Controllo se devo visualizzare il banner
            if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion)
            {
                // Only reserves the banner area here; the ad view itself is created later by
                // AggiungiBanner.
                this.relBanner.HeightRequest = Global.BannerSmallHeight;
                this.relBanner.IsVisible = true;
            }
            else
            {
                this.relBanner.IsVisible = false;
            }
        }
        protected override bool OnBackButtonPressed()
        {
            NumPagine--;
            return base.OnBackButtonPressed();

        }
        private async void LiveScorePage_Appearing(object sender, EventArgs e)
        {
            if (this.timerService == null)
            {
                this.timerService = App.CreateService.TimerService("LiveScore");
                this.timerService.Tick += this.TimerService_Tick;
            }
            // Restarted on every appearance with both arguments set to 30 000, matching the
            // 30-second refresh.
            this.timerService.Start(30 * 1000, 30 * 1000);
            this._model.dettaglioPartitaStringOld = "";
            // Runs one update right away instead of waiting for the first timer interval; the
            // handler ignores its null arguments.
            this.TimerService_Tick(null, null);

            Global.PaginaAttuale = Global.PagineAppEnum.LiveScore;
            Global.ControllaNavigationBack(this);
            App.MainModel.AggiornaFunzioneAttuale();

            if (!App.IsDebug)
            {
                // Subscribed on each Appearing and removed on Disappearing, which keeps a single
                // handler at a time.
                Plugin.DeviceOrientation.CrossDeviceOrientation.Current.OrientationChanged += Current_OrientationChanged;
            }
        }

        private void Current_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            try
            {
                // The menu bar is shown only in portrait. Any exception while setting it is
                // swallowed.
                Boolean isVisible = e.Orientation == Plugin.DeviceOrientation.Abstractions.DeviceOrientations.Portrait;
                this.mnuBarControl.IsVisible = isVisible;
            }
            catch
            {
            }

        }

        public void AggiungiBanner()
        {
            if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion)
            {
                // The ad view is created only when the container is empty. Later calls just make
                // the banner visible again, and the click handler is never attached twice.
                if (this.relBanner.Children.Count == 0)
                {
                    if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                    {
                        ad1 = new CustomAdGMSView();
                    }
                    else
                    {
                        ad1 = new CustomAdHMSView();
                    }

                    ad1.AdClicked += Ad_AdClicked;
                    this.relBanner.HeightRequest = Global.BannerSmallHeight;
                    this.relBanner.Children.Add((View)ad1);
                }

                this.relBanner.IsVisible = true;
            }
        }

        public void NascondiBanner()
        {
        }
        #endregion

        #region Aggiorna dati
        private void TimerService_Tick(object sender, EventArgs e)
        {
            // Runs the command on the main thread, whatever thread raised the tick.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await this._model.UpdateLiveScoreTimerCommand.Execute("");
            });
        }

        #endregion
        private void LiveScorePage_Disappearing(object sender, System.EventArgs e)
        {
            // timerService is set here only if Appearing has already run at least once.
            this.timerService.Stop();
            try
            {
                if (!App.IsDebug)
                {
                    Plugin.DeviceOrientation.CrossDeviceOrientation.Current.OrientationChanged -= Current_OrientationChanged;
                }

            }
            catch {  }
        }

        #region Costruisco lista partite
        public void CreaListaPartite()
        {
            // Both branches build a new layout, so each call replaces the whole list rather than
            // adding to it.
            if (this.slMainLayout != null)
            {
                this.slMainLayout = new StackLayout();
            }
            else
            {
                this.slMainLayout = new StackLayout();
            }
            slMainLayout.BackgroundColor = Color.Transparent;
            SingleMatchListView msc;

            // One SingleMatchListView is made per entry, bound to that entry, in list order.
            foreach (DetailMatchEnt _dettaglioMatchEnt in this._model.ElencoLiveScoreList)
            {
                msc = new SingleMatchListView();
                msc.BindingContext = _dettaglioMatchEnt;
                this.slMainLayout.Children.Add(msc);
            }
            this.scrLiveMatchesView.Content = this.slMainLayout;
            // When there are matches the ad is added. For an empty list only the reserved banner
            // space is shown, with no ad created.
            if (this._model.ElencoLiveScoreList.Count > 0)
            {
                this.AggiungiBanner();
            }
            else
            {
                this.relBanner.HeightRequest = Global.BannerSmallHeight;
                this.relBanner.IsVisible = true;
            }

        }
        private void btnPushAltrePartite_Clicked(object sender, EventArgs e)
        {
            if (Global.VibrationService.CanVibrate)
            {
                Global.VibrationService.Vibrate();
            }

            // The tapped control's Tag carries the match id. A null or empty id does nothing
            // beyond the vibration.
            string Id = (string)((MyBaseControl)sender).Tag;
            if (Id != null && Id != "")
            {
                this._model.PushAltraPartita(Id);
            }
        }
        private async void visulizzaDettaglioPartite_Click(object sender, EventArgs e)
        {
            this.vibrazioneButton_Click(null, null);
            // Unlike the push handler, there is no empty check: the id is stored on the model
            // before the detail command runs.
            string Id = (string)((MyBaseControl)sender).Tag;
            this._model.PartitaId = Id;
            await this._model.VisualizzaDettaglioLiveScoreCommand.Execute("");
        }
        public void NascontiBanner()
        {
            if (ad1 != null)
            {
                ad1.SetIsVisible = false;
            }
        }
        public void VisualizzaBanner()
        {
            if (ad1 != null)
            {
                ad1.SetIsVisible = true;
            }
        }
        private async void UpdateLiveScoreCommand_Click(object sender, EventArgs e)
        {
            if (this._model.UpdateLiveScoreCommand.CanExecute("null"))
            {
                if (Global.VibrationService.CanVibrate)
                {
                    Global.VibrationService.Vibrate();
                }
                // Busy is set only when the command can run, before awaiting it.
                this._model.BusyRunning = true;
                await this._model.UpdateLiveScoreCommand.Execute(null);
            }
        }

        private void btnVideo_Clicked(object sender, EventArgs e)
        {
            // Here the Tag holds the whole match entity, not an id.
            DetailMatchEnt partita = (DetailMatchEnt)((MyBaseControl)sender).Tag;
            if (partita != null && _model.MostraVideoPartitaCommand.CanExecute(partita))
            {
                _model.MostraVideoPartitaCommand.Execute(partita);
            }
        }

        #endregion

        #region Vibrazione
        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            this.ControllaVibrazione();
        }
        #endregion

        private async void liveMatchesView_Refreshing(object sender, EventArgs e)
        {
            await this._model.UpdateLiveScoreCommand.Execute("");
        }

        private async void btnScrollUpNotizie_Clicked(object sender, EventArgs e)
        {
            await scrLiveMatchesView.ScrollToAsync(0, 0, true);
        }

        private void scrLiveMatchesView_Scrolled(object sender, ScrolledEventArgs e)
        {
            // The scroll-up button shows only once the list has scrolled below its top, so ScrollY
            // of 0 hides it.
            this._model.ScrollUpIsVisible = e.ScrollY > 0;
        }
    }
}
