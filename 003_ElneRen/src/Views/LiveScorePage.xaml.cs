/*
 * Drives the live score page. The constructor registers the shared LiveScoreModel and
 * ImpostazioniModel as resources, binds to the live score model, links the model to this page and
 * then calls Inizializza. Each appearance starts a refresh timer whose ticks run
 * UpdateLiveScoreTimerCommand on the UI thread, hooks orientation changes outside debug builds and
 * requests live sounds; disappearing stops the timer and unhooks orientation. Most click handlers
 * read a Tag or ClassId from the sender and forward it to a model command, often after a
 * CanExecute check. Public methods let the model show or hide the banner, rebuild the match list,
 * focus the comment box and scroll the comments.
 */
using System;
using System.Linq;
using ElneRen.UserControl;
using ElneRen.ViewModel;
using ElneRen.Common;
using Xamarin.Forms;
using ElneRen.Entities;
using ElneRen.Services;
using ElneRen.UserControl.ControlViews;

namespace ElneRen.Views
{
	public partial class LiveScorePage : PageBase
	{
        LiveScoreModel _model;
        ITimerService timerService;
        public LiveScorePage()
        {
            // Each key is added only when missing, since adding a duplicate key throws, and before
            // InitializeComponent so markup loaded there can resolve it.
            if (!Application.Current.Resources.ContainsKey("LiveScoreViewModel"))
            {
                Application.Current.Resources.Add("LiveScoreViewModel", App.LiveScoreModel);
            }
           
            if (!Application.Current.Resources.ContainsKey("ImpostazioniViewModel"))
            {
                Application.Current.Resources.Add("ImpostazioniViewModel", App.ImpostazioniModel);
            }

            InitializeComponent();
            _model = App.LiveScoreModel;
            _model.View = this;
            BindingContext = _model;
            this.Appearing += LiveScorePage_Appearing;
            this.Disappearing += LiveScorePage_Disappearing;

            // Inizializza runs after View and BindingContext are set, so the model already holds
            // this page when it starts.
            _model.Inizializza();

        }
        
        async void LiveScorePage_Appearing(object sender, EventArgs e)
        {
            // The timer and its Tick handler are created only on the first appearance; later
            // appearances reuse it, so the handler is never attached twice.
            if (timerService == null)
            {
                timerService = App.CreateService.TimerService("LiveScore");
                timerService.Tick += TimerService_Tick;
            }

            // Restarted on every appearance because Disappearing stops it.
            timerService.Start(50, 30000);

            Global.PaginaAttuale = Global.PagineAppEnum.LiveScore;
            Global.ControllaNavigationBack(this);
            App.MainModel.AggiornaFunzioneAttuale();

            // In debug builds no handler is attached; the unconditional removal in Disappearing is
            // still harmless, because removing a handler that was never added does nothing.
            if (!App.IsDebug)
            {
                Plugin.DeviceOrientation.CrossDeviceOrientation.Current.OrientationChanged += Current_OrientationChanged;
            }

            await _model.RichiesteLiveSound();
        }


        private void Current_OrientationChanged(object sender, Plugin.DeviceOrientation.Abstractions.OrientationChangedEventArgs e)
        {
            // Only Portrait shows the menu bar and options grid; every other orientation value
            // hides both.
            bool showMenuHorizontal = e.Orientation == Plugin.DeviceOrientation.Abstractions.DeviceOrientations.Portrait;
            mnuBarControl.IsVisible = showMenuHorizontal;
            grdOptionsLive.IsVisible = showMenuHorizontal;

        }

        public void AggiungiBanner()
        {
            if (!App.HideBannerForToday && App.ShowBanner && !ElneRen.Entities.Impostazioni.AdFreeVersion)
            {
                // The ad view is created only while relBanner is empty, so repeated calls never
                // stack several ads; later calls just show the existing one again.
                if (relBanner.Children.Count == 0)
                {

                    if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                    {
                        ad1 = new ElneRen.Common.CustomAdGMSView();
                    }
                    else
                    {
                        ad1 = new ElneRen.Common.CustomAdHMSView();
                    }
                    ad1.AdClicked += Ad_AdClicked;
                    relBanner.HeightRequest = Global.BannerSmallHeight;
                    relBanner.Children.Add((View)ad1);
                    
                }
                // Every call ends with the banner 60 high and visible, whether or not the ad was
                // just created.
                relBanner.HeightRequest = 60;
                relBanner.IsVisible = true;

            }
        }

        public async void NascondiBanner()
        {
            // Collapses the banner area but keeps the ad view inside it, so a later AggiungiBanner
            // finds a child and only restores height and visibility.
            relBanner.HeightRequest = 1;
            relBanner.IsVisible = false;
            await relBanner.FadeTo(1, 200, Easing.BounceIn);
        }

        private void TimerService_Tick(object sender, EventArgs e)
        {
            // The tick is forwarded to the UI thread before the command runs, so any bound state
            // or views it touches are updated there whichever thread raised the tick.
            Device.BeginInvokeOnMainThread(new Action(async () =>
            {
                _model.UpdateLiveScoreTimerCommand.Execute("");
            }));
        }

        private void LiveScorePage_Disappearing(object sender, EventArgs e)
        {
            // Appearing always creates timerService before the page can disappear, so it is
            // non-null here.
            timerService.Stop();
            Plugin.DeviceOrientation.CrossDeviceOrientation.Current.OrientationChanged -= Current_OrientationChanged;
        }

        public void SetFocusCommento()
        {
            txtCommento.Focus();
        }

        public void UpdateSourceBinding()
        {
            // Copies the entry's current text straight into TestoCommento instead of relying on
            // the binding having pushed it.
            _model.TestoCommento = txtCommento.Text;
        }

        private void btnPushAltrePartite_Clicked(object sender, EventArgs e)
        {
            if (Global.VibrationService.CanVibrate)
            {
                Global.VibrationService.Vibrate();
            }
            // Tag must be a string holding the match guid; null or empty tags are ignored, and a
            // non-string Tag makes the cast throw.
            string guid=(string)((MyBaseControl)sender).Tag;
            if (guid != null && guid != "")
            {
                _model.PushAltraPartita(guid);
            }
        }

        StackLayout slMainLayout;
        
        public void CreaListaPartite()
        {
            // Both branches allocate a fresh layout, so each call replaces the previous list; an
            // empty ElencoLiveScoreList leaves an empty layout.
            if (slMainLayout == null)
                slMainLayout = new StackLayout();
            else
                slMainLayout = new StackLayout();

            slMainLayout.BackgroundColor = Color.Transparent;
            foreach (DetailMatchEnt details in _model.ElencoLiveScoreList)
            {
                SingleMatchListView live = new SingleMatchListView();

                live.BindingContext = details;

                slMainLayout.Children.Add(live);
            }
            scrLiveMatchesView.Content = slMainLayout;
        }

        private void pushAltraPartita_Click(object sender, EventArgs e)
        {
            string guid = (string)((MyBaseControl)sender).Tag;
            if (guid != null && guid != "")
            {
                _model.PushAltraPartita(guid);
            }
        }

        private async void pushAltraPartita_Toggled(object sender, ToggledEventArgs e)
        {
           

        }

        private void altrePartite_Click(object sender, EventArgs e)
        {
            // The match id and pivot index are set first because the detail command runs next and
            // reads them; AbilitaLiveMatchCommand runs even when the detail command cannot
            // execute.
            _model.PartitaLiveId = ((Grid)sender).ClassId;
            _model.DettaglioPivotIndex = 1; //Forzo l'apertura della pagina dei commenti
            if (_model.DettaglioAltrePartiteCommand.CanExecute(null))
            {
                _model.DettaglioAltrePartiteCommand.Execute(null);
            }
            _model.AbilitaLiveMatchCommand.Execute("");
        }

        private void btnReplyComment_Click(object sender, EventArgs e)
        {
            View v = (View)sender;
            // ClassId holds the comment number; int.Parse throws FormatException if it is empty or
            // not numeric.
            _model.AggiungiReplicaCommand.Execute(int.Parse(v.ClassId));
            ControllaVibrazione();
        }

        private void avatar_Click(object sender, EventArgs e)
        {
            int progrPost = int.Parse(((View)sender).ClassId);
            // FirstOrDefault returns null when no comment has that Progr, so the command can
            // receive null.
            Commento c = _model.CommentiList.Where(p => p.Progr == progrPost).FirstOrDefault();
            _model.ApriDettaglioAvatarCommand.Execute(c);
        }

        private void btnVideo_Clicked(object sender, EventArgs e)
        {
            // Tag holds the match; a null Tag is skipped, and the command runs only if CanExecute
            // accepts that match.
            DetailMatchEnt mt = (DetailMatchEnt)((CustomImage)sender).Tag;
            if (mt != null)
            {
                if (_model.MostraVideoPartitaCommand.CanExecute(mt))
                {
                    _model.MostraVideoPartitaCommand.Execute(mt);
                }
            }
        }


        private void btnEventiVideo_Clicked(object sender, EventArgs e)
        {
            Evento ev = (Evento)((MyBaseControl)sender).Tag;
            if (ev != null)
            {
                if (_model.MostraVideoEventoPartitaCommand.CanExecute(ev))
                {
                    _model.MostraVideoEventoPartitaCommand.Execute(ev);
                }
            }
        }

        public void NascontiBanner()
        {
            // Unlike NascondiBanner, toggles only the ad view itself and leaves relBanner's size
            // alone; nothing happens before an ad exists.
            if (ad1 != null)
                ad1.SetIsVisible = false;
        }

        public void VisualizzaBanner()
        {
            if (ad1 != null)
                ad1.SetIsVisible = true;
        }

        private void btnAllLives_Clicked(object sender, EventArgs e)
        {
            _model.AbilitaAllLivesCommand.Execute("");
        }

        private void btnLveMatch_Clicked(object sender, EventArgs e)
        {
            _model.AbilitaLiveMatchCommand.Execute("");
        }

        private void btnCommenti_Clicked(object sender, EventArgs e)
        {
            _model.AbilitaCommentiCommand.Execute("");
        }

        private void btnFormazioni_Clicked(object sender, EventArgs e)
        {
            _model.AbilitaFormazioniCommand.Execute("");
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
            // Uses the match currently open in the detail, not a Tag from the sender.
            _model.MostraVideoPartitaCommand.Execute(_model.DettaglioPartitaLive);
        }

        private void PlaySound_Click(object sender, EventArgs e)
        {
            SoundEnt sound = (SoundEnt)((MyBaseControl)sender).Tag;
            _model.CurrentSound = sound;
            _model.PlaySoundCommand.Execute("");
        }

        /// <summary>
        /// MinValue means no sound has been sent yet; each send overwrites it with local time.
        /// </summary>
        DateTime lastSendSound = DateTime.MinValue;

        private void SendSound_Click(object sender, EventArgs e)
        {
            SoundEnt sound = (SoundEnt)((MyBaseControl)sender).Tag;
            _model.CurrentSound = sound;
            _model.SendSoundCommand.Execute("");
            lastSendSound = DateTime.Now;
        }

        private async void UpdateLiveScoreCommand_Click(object sender, EventArgs e)
        {
            // Vibration and BusyRunning happen only when the update can run; BusyRunning is set
            // before awaiting so the busy state covers the whole refresh.
            if (_model.UpdateLiveScoreCommand.CanExecute("null"))
            {
                if (Global.VibrationService.CanVibrate)
                {
                    Global.VibrationService.Vibrate();
                }
                _model.BusyRunning = true;
                
                await _model.UpdateLiveScoreCommand.Execute(null);
            }
        }

        private async void btnAnnullaSendSound_Clicked(object sender, EventArgs e)
        {
            if (_model.AnnullaSendSoundCommand.CanExecute(""))
            {
                // Awaited so the vibration check runs after the cancel finishes;
                // ControllaVibrazione runs even when the command cannot execute.
                await _model.AnnullaSendSoundCommand.Execute("");
            }
            ControllaVibrazione();
        }

        private void AggiungiCommento_Click(object sender, EventArgs e)
        {
            if (_model.AggiungiCommentoCommand.CanExecute(null))
            {
                _model.AggiungiCommentoCommand.Execute(null);
            }
        }

        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            ControllaVibrazione();
        }

        private void visualizzaProfilo_Click(object sender, EventArgs e)
        {

        }

        private void txtCommento_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text shows the placeholder label and dims the entry to 0.5 opacity; any text
            // hides the label and restores full opacity.
            if (txtCommento.Text.Length == 0)
            {
                lblCommento.IsVisible = true;
                txtCommento.Opacity = 0.5;
            }
            else
            {
                lblCommento.IsVisible = false;
                txtCommento.Opacity = 1d;

            }
        }

        private void btnInviaCommento_Clicked(object sender, EventArgs e)
        {
            if (_model.ConfermaCommentoCommand.CanExecute(null))
            {
                _model.ConfermaCommentoCommand.Execute(null);
            }
        }

        public void ScrollToPrimoCommento(Commento notiziaEnt)
        {
            // A null comment skips scrolling but the list still receives focus; otherwise the
            // comment is scrolled to the top with animation.
            if (notiziaEnt != null)
                lsvCommenti.ScrollTo(notiziaEnt, ScrollToPosition.Start, true);
            lsvCommenti.Focus();
        }
    }
}
