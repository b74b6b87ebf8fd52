/*
 * Drives the live match detail page: it binds to the shared live-score detail model, keeps it
 * refreshed while the page is on screen, and forwards taps to the model's commands. The
 * constructor registers the shared view models as app resources, links the page and model to each
 * other, and initializes the model. Appearing starts or restarts a timer whose ticks run the
 * model's refresh command on the main thread, and subscribes to orientation changes. Disappearing
 * stops the timer and removes that subscription. Public methods rebuild the event and commentary
 * lists from the model's collections and show or hide the ad banner.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Services;
using ElneRen.UserControl;
using ElneRen.ViewModel;
using Xamarin;
using Xamarin.Forms;

namespace ElneRen.Views
{
    public partial class LiveScoreDetailPage : PageBase
    {
        /// <summary>
        /// This is the app-wide App.LiveScoreDetailModel instance, not a copy made for this page.
        /// </summary>
        private LiveScoreDetailModel _model;
        private DateTime lastSendSound = DateTime.MinValue;
        /// <summary>
        /// Created on the first Appearing and reused afterwards; Disappearing calls Stop on it, so
        /// it relies on Appearing having run first.
        /// </summary>
        private ITimerService timerService;
        /// <summary>
        /// Holds the event rows, and AggiungiBanner also appends the banner grid here, so
        /// CreaDettaglioPartite must have built it first.
        /// </summary>
        private StackLayout slMainLayout;
        private StackLayout slMainLayout2;

        public LiveScoreDetailPage()
        {
            // The keys are added only when missing, because adding an existing key to a
            // ResourceDictionary throws, and they are in place before InitializeComponent builds
            // the XAML tree.
            if (!App.Current.Resources.ContainsKey("LiveScoreDetailViewModel"))
                App.Current.Resources.Add("LiveScoreDetailViewModel", App.LiveScoreDetailModel);
            if (!App.Current.Resources.ContainsKey("ImpostazioniViewModel"))
                App.Current.Resources.Add("ImpostazioniViewModel", App.ImpostazioniModel);
            InitializeComponent();
            App.ConsentiNavigationBack = true;
            NavigationPage.SetHasBackButton(this, true);
            _model = App.LiveScoreDetailModel;
            // Gives the model a reference back to this page.
            _model.View = this;

            BindingContext = _model;
            this.Appearing += LiveScorePage_Appearing;
            this.Disappearing += LiveScorePage_Disappearing;
            _model.Inizializza();
        }

        private async void LiveScorePage_Appearing(object sender, EventArgs e)
        {
            Global.PaginaAttuale = Global.PagineAppEnum.DettaglioPartita;
            // The timer is created and its Tick handler attached only once, so showing the page
            // again does not stack handlers.
            if (timerService == null)
            {
                timerService = App.CreateService.TimerService("LiveScore");
                timerService.Tick += TimerService_Tick;
                timerService.NomeTimer = "tmrDettaglioLive";
            }

            // The timer is restarted with 30000 for both arguments on every appearance.
            timerService.Start(30000, 30000);
            // The handler is also called directly, so the data refreshes without waiting for the
            // first timer tick.
            TimerService_Tick(null, null);

            _model.AbilitaLiveMatchCommand.Execute("");

            // Debug builds skip this subscription, and Disappearing checks the same flag, so each
            // subscription is paired with one removal.
            if (!App.IsDebug)
                Plugin.DeviceOrientation.CrossDeviceOrientation.Current.OrientationChanged += Current_OrientationChanged;

            TimerService_Tick(null, null);
            await _model.RichiesteLiveSound();
        }

        private void Current_OrientationChanged(object sender, Plugin.DeviceOrientation.Abstractions.OrientationChangedEventArgs e)
        {
            // Only Portrait shows the option grid and section labels; any other reported
            // orientation hides them.
            var visualizza = e.Orientation == Plugin.DeviceOrientation.Abstractions.DeviceOrientations.Portrait;
            grdOptionsLive.IsVisible = visualizza;
            lblCommenti.IsVisible = visualizza;
            lblFormazioni.IsVisible = visualizza;
            lblLiveMatch.IsVisible = visualizza;
            lblSintesi.IsVisible = visualizza;
            lblCronaca.IsVisible = visualizza;
        }

        public void NascondiBanner()
        {
            // Collapses the banner area to height 1 as well as hiding it.
            relBanner.HeightRequest = 1;
            relBanner.IsVisible = false;
        }

        /// <summary>
        /// Sender and arguments are null when called directly. The refresh is queued on the main
        /// thread because ticks may arrive from the timer's thread.
        /// </summary>
        private async void TimerService_Tick(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _model.UpdateLiveScoreTimerCommand.Execute("");
            });
        }

        private void LiveScorePage_Disappearing(object sender, EventArgs e)
        {
            Global.PaginaAttuale = Global.PagineAppEnum.LiveScore;
            timerService.Stop();
            if (!App.IsDebug)
                Plugin.DeviceOrientation.CrossDeviceOrientation.Current.OrientationChanged -= Current_OrientationChanged;
        }

        #region Commenti

        public void SetFocusCommento()
        {
            txtCommento.Focus();
        }

        public void UpdateSourceBinding()
        {
            // Copies the entry's text into the model by hand.
            _model.TestoCommento = txtCommento.Text;
        }

        private void btnReplyComment_Click(object sender, EventArgs e)
        {
            // ClassId carries the comment number as text; int.Parse throws if it is not numeric.
            var v = (View)sender;
            _model.AggiungiReplicaCommand.Execute(int.Parse(v.ClassId));
            ControllaVibrazione();
        }

        private void avatar_Click(object sender, EventArgs e)
        {
            // When no comment has this Progr, FirstOrDefault returns null and null is passed to
            // the command.
            int progrPost = Int32.Parse(((View)sender).ClassId);
            var c = _model.CommentiList.Where(p => p.Progr == progrPost).FirstOrDefault();
            _model.ApriDettaglioAvatarCommand.Execute(c);
        }
        #endregion

        private void btnEventiVideo_Clicked(object sender, EventArgs e)
        {
            // The sender's Tag must hold an Evento, or the cast throws; a null Tag does nothing.
            var ue = (Evento)((MyBaseControl)sender).Tag;
            if (ue != null)
            {
                if (_model.MostraVideoEventoPartitaCommand.CanExecute(ue))
                    _model.MostraVideoEventoPartitaCommand.Execute(ue);
            }
        }

		public void NascontiBanner()
		{
			// ad1 stays null until AggiungiBanner creates it.
			if (ad1 != null) ad1.SetIsVisible = false;
		}

		public void VisualizzaBanner()
		{
			if (ad1 != null) ad1.SetIsVisible = true;
		}

		public void CreaDettaglioPartite()
        {
            // Both branches create a new layout, so each call rebuilds the list and drops earlier
            // rows and any banner.
            if (slMainLayout != null)
            {
                slMainLayout = new StackLayout();
            }
            else
            {
                slMainLayout = new StackLayout();
            }

            slMainLayout.BackgroundColor = Color.Transparent;

            // A null EventiPartita leaves an empty layout in the scroll view.
            if (_model.EventiPartita != null)
            {
                foreach (Entities.Evento u in _model.EventiPartita)
                {
                    var stackEvento = new Views.LiveScores.SingleMatchDetailView();
                    stackEvento.BindingContext = u;

                    slMainLayout.Children.Add(stackEvento);
                }
            }

            scrDettaglioLive.Content = slMainLayout;

            // The banner is added after all event rows, so it appears at the bottom.
            AggiungiBanner();
        }

        public void CreaDettaglioCommentary()
        {
            // Rebuilt from scratch on each call, like the events list, but without a banner.
            if (slMainLayout2 != null)
            {
                slMainLayout2 = new StackLayout();
            }
            else
            {
                slMainLayout2 = new StackLayout();
            }

            slMainLayout2.BackgroundColor = Color.Transparent;

            if (_model.CommentaryList != null)
            {
                foreach (CommentaryEnt u in _model.CommentaryList)
                {
                    var stackEvento = new Views.LiveScores.SingleLiveScoreCommentary();
                    stackEvento.BindingContext = u;

                    slMainLayout2.Children.Add(stackEvento);
                }
            }

            scrDettaglioComentary.Content = slMainLayout2;
        }
        public void AggiungiBanner()
        {
            // The banner is built only when none of the hide flags is set and relBanner has no
            // children. For example, an ad-free version never gets one.
            if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion && relBanner.Children.Count == 0)
            {
                // AdMob selects the GMS view; any other banner type uses the HMS view.
                if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                    ad1 = new CustomAdGMSView();
                else
                    ad1 = new CustomAdHMSView();

				ad1.AdClicked += Ad_AdClicked;
                ad1.AdUnitSize = "small";
                Grid gridAd = new Grid();
                gridAd.HeightRequest = Global.BannerSmallHeight_Normal;
                gridAd.Children.Add((View)ad1);
                // A fixed-height grid with a top margin of 20 separates the banner from the last
                // row.
                gridAd.Margin = new Thickness(0, 20, 0, 0);
                slMainLayout.Children.Add(gridAd);
            }
        }

        #region Click events

        private async void btnLveMatch_Clicked(object sender, EventArgs e)
        {
            // The button's box is shown pressed before the command runs and released after it.
            await PressButton(boxLiveMatch, true);
            _model.AbilitaLiveMatchCommand.Execute("");
            await PressButton(boxLiveMatch, false);
        }

        private async void btnCommenti_Clicked(object sender, EventArgs e)
        {
            await PressButton(boxCommenti, true);
            _model.AbilitaCommentiCommand.Execute("");
            await PressButton(boxCommenti, false);
        }

        private async void btnFormazioni_Clicked(object sender, EventArgs e)
        {
            await PressButton(boxFormazioni, true);
            _model.AbilitaFormazioniCommand.Execute("");
            await PressButton(boxFormazioni, false);
        }

        private void btnSintesi_Clicked(object sender, EventArgs e)
        {
            _model.AbilitaSintesiPartitaCommand.Execute("");
        }

        private void btnCronaca_Clicked(object sender, EventArgs e)
        {
            _model.AbilitaCronacaPartitaCommand.Execute("");
        }

        private void btnShowLiveSound_Clicked(object sender, EventArgs e)
        {
            _model.ShowSoundCommand.Execute("");
        }

        private void btnVideoMatch_Clicked(object sender, EventArgs e)
        {
            _model.MostraVideoPartitaCommand.Execute(_model.DettaglioPartitaLive);
        }

        private async void PlaySound_Click(object sender, EventArgs e)
        {
            var sound = (global::ElneRen.Entities.SoundEnt)((MyBaseControl)sender).Tag;
            // Index 2 is the play indicator's position in the sound cell; SendSound_Click uses
            // index 3.
            var boxSound = (BoxView)FindViewSoundList(sender, 2);

            // The indicator fades in over 300 ms while scaling to 1.5, then fades out over 200 ms
            // back to scale 1 after the command.
            await Task.WhenAll(
                boxSound.FadeTo(1, 300),
                boxSound.ScaleTo(1.5, 300));

            _model.CurrentSound = sound;
            _model.PlaySoundCommand.Execute("");

            await Task.WhenAll(
                boxSound.FadeTo(0, 200),
                boxSound.ScaleTo(1, 200)
            );
        }

        private async void SendSound_Click(object sender, EventArgs e)
        {
            var sound = (global::ElneRen.Entities.SoundEnt)((MyBaseControl)sender).Tag;
            var boxSound = (BoxView)FindViewSoundList(sender, 3);

            await Task.WhenAll(
                boxSound.FadeTo(1, 300),
                boxSound.ScaleTo(1.5, 300));

            _model.CurrentSound = sound;
            // The time of the send tap is recorded just before the send command runs.
            lastSendSound = DateTime.Now;
            _model.SendSoundCommand.Execute("");

            await Task.WhenAll(
                boxSound.FadeTo(0, 200),
                boxSound.ScaleTo(1, 200)
            );
        }

        private View FindViewSoundList(object sender, int numIndexGrid)
        {
            var sound = (global::ElneRen.Entities.SoundEnt)((MyBaseControl)sender).Tag;
            // TemplatedItems is indexed by sound.Id, so the Ids must equal list positions; for
            // example, the sound with Id 3 resolves to the fourth cell.
            var viewCellContainer = (Grid)((ViewCell)lstSundList.TemplatedItems[sound.Id]).View;

            // The child at numIndexGrid must be a CustomGrid whose first child is a BoxView, or
            // the casts throw.
            var viewSoundList = (CustomGrid)viewCellContainer.Children.ElementAt(numIndexGrid);
            return (BoxView)viewSoundList.Children.ElementAt(0);
        }

        private async void UpdateLiveScoreCommand_Click(object sender, EventArgs e)
        {
            if (_model.UpdateLiveScoreCommand.CanExecute("null"))
            {
                // The phone vibrates only when the command can run and the device supports
                // vibration, before the update is awaited.
                if (Global.VibrationService.CanVibrate)
                    Global.VibrationService.Vibrate();
                await _model.UpdateLiveScoreCommand.Execute(null);
            }
        }

        private async void btnAnnullaSendSound_Clicked(object sender, EventArgs e)
        {
            if (_model.AnnullaSendSoundCommand.CanExecute(""))
            {
                await _model.AnnullaSendSoundCommand.Execute("");
            }

            // Runs whether or not the cancel command could execute.
            ControllaVibrazione();
        }

        private void AggiungiCommento_Click(object sender, EventArgs e)
        {
            if (_model.AggiungiCommentoCommand.CanExecute(null))
                _model.AggiungiCommentoCommand.Execute(null);
        }

        #region Menu

        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            ControllaVibrazione();
        }

        private void visualizzaProfilo_Click(object sender, EventArgs e)
        {
        }
        #endregion
        #endregion

        private void txtCommento_TextChanged(object sender, TextChangedEventArgs e)
        {

            // Empty text shows the lblCommento label and dims the entry to half opacity; any text
            // hides the label and restores full opacity.
            if (txtCommento.Text.Length == 0)
            {
                lblCommento.IsVisible = true;
                txtCommento.Opacity = 0.5;
            }
            else
            {
                lblCommento.IsVisible = false;
                txtCommento.Opacity = 1;
            }
        }

        private void btnInviaCommento_Clicked(object sender, EventArgs e)
        {
            if (_model.ConfermaCommentoCommand.CanExecute(null))
                _model.ConfermaCommentoCommand.Execute(null);
        }

        public void ScrollToPrimoCommento(Commento notiziaEnt)
        {
            // Scrolls only for a non-null comment, but always focuses the list.
            if (notiziaEnt != null)
                lsvCommenti.ScrollTo(notiziaEnt, ScrollToPosition.Start, true);
            lsvCommenti.Focus();
        }
    }
}
