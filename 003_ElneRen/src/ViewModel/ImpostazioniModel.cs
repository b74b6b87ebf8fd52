/*
 * Backs the settings screen: bound properties mirror values held in the static Impostazioni
 * object, and most setters copy the new value there. They then persist it through CrossSettings
 * with SalvaImpostazioniInLocale and, where needed, call the cloud service for push channels, the
 * device record or sound delivery. CaricaImpostazioni must run first to fill Impostazioni from
 * stored settings, create the installation and device ids and apply the theme.
 * VisualizzaImpostazioni later copies Impostazioni into the backing fields so the screen shows
 * current values without running the setters' save logic. Themes go through SettaTema, which
 * updates Impostazioni, shared colour resources and the custom background on the main thread,
 * while user name changes are checked by ControllaUtente before reaching the cloud.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Plugin.Settings;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Services;
using ElneRen.Resx;
using ElneRen.Views;

using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Auth.Presenters;
using Xamarin.Essentials;

namespace ElneRen.ViewModel
{
    public class ImpostazioniModel:ModelBase
    {
        /// <summary>
        /// Page used for the alerts in ControllaUtente and for navigation in ScegliNotizie; it has
        /// to be assigned before those run.
        /// </summary>
        public PageBase View;
        /// <summary>
        /// Used only by the ShowLiveSound setter to report whether live sounds are on;
        /// DownloadSound declares its own local instance with the same name.
        /// </summary>
        ICloudService ParseServiceSound = App.CreateService.CloudService();
        /// <summary>
        /// Created in the constructor and shared by the push channel, user name, device and avatar
        /// calls.
        /// </summary>
        ICloudService ParseServiceSettings;
        private bool _pushNotification;
        private bool _soloEventiPrincipali;
        private bool _visualizzaNotizieAvvio;
        private bool _visualizzaNotizieAvvioWelcomePage = true;
        private bool _showLiveSound;
        private bool _fermaDownloadSound;
        private bool _downloadSoundIsVisible;
        private string _downloadSundText = "";
        private bool _busyRunningDownload;
        private bool _immersiveView;
        private bool _notificaNuoveNotizie = true;
        private bool _noNotificheNotizieDiNotte = true;
        private bool _notificaNuoveNotizieIsVisible = true;
        private bool _risposteAiCommenti;
        private bool _vibrazionePulsanti;
        private string _userName = "";
        /// <summary>
        /// Name counted as already confirmed (loaded, generated or last sent to the cloud);
        /// ControllaUtente skips every check while the current name still equals it.
        /// </summary>
        private string _userNameIniziale = "";
        private bool _googleLogin;
        private bool _salvaPushNotification;
        /// <summary>
        /// Created on first use and then reused, so the news choice page keeps its state between
        /// visits.
        /// </summary>
        private SceltaNotiziePage _sceltaNotiziePage;
        private MemoryStream _avatarMemopryStream;
        private ImageSource _avatar;
        private TemiList temiList;
        /// <summary>
        /// Theme last passed to SettaTema; its Progr is what SalvaImpostazioniInLocale stores as
        /// TemaSfondo, and the ScritteBianche setter applies it again.
        /// </summary>
        private TemaEnt TemaAttuale = new TemaEnt();
        private TemaEnt _temaChiaro;
        private TemaEnt _temaScuro;
        private TemaEnt _temaDefault;
        private TemaEnt _temaCustom;
        /// <summary>
        /// Kept on a 0 to 100 scale while Impostazioni.SfondoOpacita uses 0 to 1; 50 here matches
        /// 0.5 there.
        /// </summary>
        private double _valoreOpacita = 50;
        private bool _scritteBianche;
        private bool _impostazioniGeneraliIsVisible;
        private bool _impostazioniUtenteIsVisible;
        private bool _impostazioniSfondoIsVisible;
        private double _impostazioniGeneraliOpacity;
        private double _impostazioniUtenteOpacity;
        private double _impostazionSfondoOpacity;
        /// <summary>
        /// Account found for this service in Authenticate and replaced in OnAuthCompleted after a
        /// successful login.
        /// </summary>
        Account account;
        AccountStore store;

        public ImpostazioniModel()
        {
            VisualizzaImpostazioniCommand = new RelayCommand(VisualizzaImpostazioni, CanVisualizzaImpostazioni);
            ScegliImmagineCommand = new RelayCommand(ScegliImmagine, CanScegliImmagine);
            ScegliNotizieCommand = new RelayCommand(ScegliNotizie, CanScegliNotizie);
            ParseServiceSettings = App.CreateService.CloudService();
            VisualizzaImpostazioniGeneraliCommand = new RelayCommand(VisualizzaImpostazioniGenerali, CanVisualizzaImpostazioniGenerali);
            VisualizzaImpostazioniUtenteCommand = new RelayCommand(VisualizzaImpostazioniUtente, CanVisualizzaImpostazioniUtente);
            VisualizzaImpostazioniSfondoCommand = new RelayCommand(VisualizzaImpostazioniSfondo, CanVisualizzaImpostazioniSfondo);
            AnnullaDownloadSoundCommand = new RelayCommand(AnnullaDownloadSound);

            // Runs the general-settings command at once, so the first panel starts visible and the
            // other two dimmed before the view binds.
            VisualizzaImpostazioniGeneraliCommand.Execute(null);

            ScegliSfondoCommand = new RelayCommand(ScegliSfondo, CanScegliSfondo);
            RimuoviSfondoCommand = new RelayCommand(RimuoviSfondo, CanRimuoviSfondo);

            AuthenticateCommand = new RelayCommand(Authenticate, CanAuthenticate);
            DisconnettiCommand = new RelayCommand(Disconnetti, CanDisconnetti);

            // The theme list is built last; until then the Tema getters fall back to a new empty
            // TemaEnt.
            temiList = new TemiList();
        }

        //Parte relativa all'impostazione dei context
        public RelayCommand VisualizzaImpostazioniCommand { get; private set; }

        private bool CanVisualizzaImpostazioni()
        {
            return true;
        }

        /// <summary>
        /// Refreshes the screen from Impostazioni by writing the backing fields directly and
        /// raising change notifications. This bypasses the setters, so no save and no cloud call
        /// happens here.
        /// </summary>
        private void VisualizzaImpostazioni()
        {
            Global.ModuloAttuale = "ImpostazioniModel";
            Global.RoutineAttuale = "VisualizzaImpostazioni";

            ProblemaRicezioneDati(false);

            _userName = Impostazioni.UserName;
            RaisePropertyChanged("UserName");
            _userName = Impostazioni.UserName;
            _pushNotification = Impostazioni.PushNotification;
            RaisePropertyChanged("PushNotification");
            _risposteAiCommenti = Impostazioni.RisposteAiCommenti;
            RaisePropertyChanged("RisposteAiCommenti");
            _vibrazionePulsanti = Impostazioni.VibrazionePulsanti.IsEnabled;
            RaisePropertyChanged("VibrazionePulsanti");
            _visualizzaNotizieAvvio = Impostazioni.VisualizzaNotizieAvvio;
            RaisePropertyChanged("VisualizzaNotizieAvvio");
            _notificaNuoveNotizie = Impostazioni.NotificaNuoveNotizie;
            RaisePropertyChanged("NotificaNuoveNotizie");
            _noNotificheNotizieDiNotte = Impostazioni.NoNotificheNotizieDiNotte;
            RaisePropertyChanged("NoNotificheNotizieDiNotte");
            _showLiveSound = Impostazioni.ShowLiveSound;
            RaisePropertyChanged("ShowLiveSound");
            // Stored opacity is 0 to 1 and the slider uses 0 to 100, so a stored 0.8 shows as 80.
            _valoreOpacita = Impostazioni.SfondoOpacita * 100;
            RaisePropertyChanged("ValoreOpacita");
            _scritteBianche = Impostazioni.ScritteBianche;
            RaisePropertyChanged("ScritteBianche");
            _immersiveView = Impostazioni.ImmersiveView;
            RaisePropertyChanged("ImmersiveView");

            //Sfondo
            temiList.ElementAt(Impostazioni.TemaSfondo).IsChecked = true;
            // The line above picks the theme by its position in the list, while SettaTema looks
            // themes up by Progr. Clearing the cached fields makes the next read of each Tema
            // property resolve it again, so the checked flag just set is reflected.
            _temaChiaro = null;
            _temaScuro = null;
            _temaCustom = null;
            _temaDefault = null;
            RaisePropertyChanged("TemaChiaro");
            RaisePropertyChanged("TemaScuro");
            RaisePropertyChanged("TemaDefault");
            RaisePropertyChanged("TemaCustom");

            //Intro blog
            Global.VisualizzaIntroBlog = CrossSettings.Current.GetValueOrDefault("IntroBlogVisualizzato", false);
            // When the intro has not been shown yet and the terms still need showing, acceptance
            // is reset and the terms panel is made visible.
            if (Global.VisualizzaIntroBlog == false && TermsOfUseDaVisualizzare)
            {
                TermsOfUseAccepted = false;
                Global.VisualizzaIntroBlog = false;
                TermsOfUseIsVisible = true;
            }
        }

        /// <summary>
        /// The inner comparison with Impostazioni skips the cloud and save calls when the value
        /// only returns to what is already stored. Turning notifications off also turns
        /// SoloEventiPrincipali off, which saves the settings a second time.
        /// </summary>
        public bool PushNotification
        {
            get { return _pushNotification; }
            set
            {
                if (_pushNotification != value)
                {
                    _pushNotification = value;
                    RaisePropertyChanged("PushNotification");
                    if (_pushNotification != Impostazioni.PushNotification)
                    {
                        // The new value goes into Impostazioni before the channel, the local
                        // settings and the device record are updated, because each of them reads
                        // it from there.
                        Impostazioni.PushNotification = _pushNotification;
                        SalvaCanalePush();
                        SalvaImpostazioniInLocale();
                        SalvaUserName();
                        if (!_pushNotification)
                        {
                            SoloEventiPrincipali = false;
                        }
                    }
                }
            }
        }

        public bool SoloEventiPrincipali
        {
            get { return _soloEventiPrincipali; }
            set
            {
                if (_soloEventiPrincipali != value)
                {
                    _soloEventiPrincipali = value;
                    Impostazioni.SoloEventiPrincipali = _soloEventiPrincipali;
                    RaisePropertyChanged("SoloEventiPrincipali");
                    SalvaImpostazioniInLocale();
                }
            }
        }

        /// <summary>
        /// Writes only the _New field, which is the one SalvaImpostazioniInLocale stores under the
        /// VisualizzaNotizieAvvio key. The push channel is then initialised again.
        /// </summary>
        public bool VisualizzaNotizieAvvio
        {
            get { return _visualizzaNotizieAvvio; }
            set
            {
                if (_visualizzaNotizieAvvio != value)
                {
                    _visualizzaNotizieAvvio = value;
                    Impostazioni.VisualizzaNotizieAvvio_New = _visualizzaNotizieAvvio;
                    RaisePropertyChanged("VisualizzaNotizieAvvio");
                    SalvaImpostazioniInLocale();
                    SalvaCanalePush();
                }
            }
        }

        /// <summary>
        /// Variant for the welcome page that updates both the plain field and the _New field, so
        /// the two agree from this point on.
        /// </summary>
        public bool VisualizzaNotizieAvvioWelcomePage
        {
            get { return _visualizzaNotizieAvvioWelcomePage; }
            set
            {
                if (_visualizzaNotizieAvvioWelcomePage != value)
                {
                    _visualizzaNotizieAvvioWelcomePage = value;
                    Impostazioni.VisualizzaNotizieAvvio = _visualizzaNotizieAvvioWelcomePage;
                    Impostazioni.VisualizzaNotizieAvvio_New = _visualizzaNotizieAvvioWelcomePage;
                    RaisePropertyChanged("VisualizzaNotizieAvvioWelcomePage");
                    SalvaImpostazioniInLocale();
                }
            }
        }

        /// <summary>
        /// Read-only; the option is shown only while the home page option in Global.OtherOptionsEnt
        /// is on.
        /// </summary>
        public bool VisualizzaNotizieAvvioIsVisible
        {
            get
            {
                return Global.OtherOptionsEnt.HomePage;
            }
        }

        /// <summary>
        /// Turning the option off is immediate, because Impostazioni, the cloud flag and the local
        /// settings are updated synchronously. Turning it on starts DownloadSound on a thread pool
        /// task and the setter returns at once. Impostazioni.ShowLiveSound becomes true only when
        /// DownloadSound reports success; otherwise false is stored and sent to the cloud.
        /// </summary>
        public bool ShowLiveSound
        {
            get
            {
                return _showLiveSound;
            }
            set
            {
                if (_showLiveSound != value)
                {
                    _showLiveSound = value;
                    RaisePropertyChanged("ShowLiveSound");

                    if (_showLiveSound == false)
                    {
                        Impostazioni.ShowLiveSound = false;

                        ParseServiceSound.SalvaPushLiveSound(false);
                        SalvaImpostazioniInLocale();
                        return;
                    }

                    // The bound field already reads true while the download runs. A cancel between
                    // two items puts it back to false through this same setter.
                    Task.Run(async () =>
                    {
                        if (await DownloadSound())
                        {
                            Impostazioni.ShowLiveSound = true;

                            ParseServiceSound.SalvaPushLiveSound(true);
                            SalvaImpostazioniInLocale();
                        }
                        else
                        {
                            Impostazioni.ShowLiveSound = false;

                            ParseServiceSound.SalvaPushLiveSound(false);
                            SalvaImpostazioniInLocale();
                        }
                    });
                }
            }
        }






        /// <summary>
        /// Read-only, taken from Global.SoundSettingEnt.
        /// </summary>
        public bool ShowLiveSoundIsVisible
        {
            get
            {
                return Global.SoundSettingEnt.LiveSoundIsEnabled;
            }
        }

        /// <summary>
        /// Downloads Global.SoundList one sound per call, so cancellation is checked between items
        /// and progress can be shown; with three sounds the text shows 0, 33, 66 and then 100
        /// percent. An empty list skips the loop, so the division is never reached and the method
        /// goes straight to the success steps.
        /// </summary>
        private async Task<bool> DownloadSound()
        {
            _fermaDownloadSound = false;

            // This local instance hides the field of the same name for the rest of the method.
            ICloudService ParseServiceSound = App.CreateService.CloudService();

            int c = 0;
            int soundIndex = 0;

            BusyRunningDownload = true;
            DownloadSoundIsVisible = true;
            DownloadSoundText = AppResources.downloadsoudstatus.Replace("<perc>", "0");

            foreach (SoundEnt soundEnt in Global.SoundList)
            {
                // A cancel from AnnullaDownloadSound takes effect only here, before the next item;
                // the sound in progress finishes first. Setting ShowLiveSound to false runs that
                // setter's off path, which stores false and informs the cloud.
                if (_fermaDownloadSound)
                {
                    BusyRunningDownload = false;
                    DownloadSoundIsVisible = false;
                    ShowLiveSound = false;
                    return false;
                }
                await ParseServiceSound.DownloadLiveSound(new List<SoundEnt>() { soundEnt });
                soundIndex = soundIndex + 1;
                // Integer arithmetic truncates the percentage: item 2 of 3 gives 200 / 3 = 66.
                c = (soundIndex * 100) / Global.SoundList.Count;

                DownloadSoundText = AppResources.downloadsoudstatus.Replace("<perc>", c.ToString());
            }

            // Catches a cancel that arrived during the last download. Here the ShowLiveSound
            // property is left as it is, and only the false return value reports the cancel.
            if (_fermaDownloadSound)
            {
                BusyRunningDownload = false;
                DownloadSoundIsVisible = false;
                return false;
            }

            // SalvaImpostazioniInLocale then writes SendLiveSound again from
            // Impostazioni.ShowLiveSound. The caller sets that to true only after this method
            // returns, and then saves again.
            CrossSettings.Current.AddOrUpdateValue("SendLiveSound", "S");
            CrossSettings.Current.AddOrUpdateValue("LiveSoundRequest", true);
            SalvaImpostazioniInLocale();

            Log log = new Log()
            {
                TipoLog = "Install audio",
                NoteLog = "Installazione suoni completata da impostazioni"
            };

            // The finished install is written to the audio log before the busy indicators are
            // cleared.
            await ParseServiceSound.InserisciLogAudio(log);

            BusyRunningDownload = false;
            DownloadSoundIsVisible = false;
            return true;
        }

        public RelayCommand AnnullaDownloadSoundCommand { get; private set; }
        /// <summary>
        /// Only raises the flag that DownloadSound reads between items; it does not interrupt a
        /// transfer already running.
        /// </summary>
        public async void AnnullaDownloadSound()
        {
            _fermaDownloadSound = true;
        }


        /// <summary>
        /// Like DownloadSoundText and BusyRunningDownload, this notifies on every assignment, even
        /// when the value does not change.
        /// </summary>
        public bool DownloadSoundIsVisible
        {
            get
            {
                return _downloadSoundIsVisible;
            }
            set
            {
                _downloadSoundIsVisible = value;
                RaisePropertyChanged("DownloadSoundIsVisible");
            }
        }

        public string DownloadSoundText
        {
            get
            {
                return _downloadSundText;
            }
            set
            {
                _downloadSundText = value;
                RaisePropertyChanged("DownloadSoundText");
            }
        }


        public bool BusyRunningDownload
        {
            get
            {
                return _busyRunningDownload;
            }
            set
            {
                _busyRunningDownload = value;
                RaisePropertyChanged("BusyRunningDownload");
            }
        }

        /// <summary>
        /// Also raises NoNotificheNotizieDiNotteIsVisible, because the night option is shown only
        /// while notifications for new news are on.
        /// </summary>
        public bool NotificaNuoveNotizie
        {
            get { return _notificaNuoveNotizie; }
            set
            {
                if (_notificaNuoveNotizie != value)
                {
                    _notificaNuoveNotizie = value;
                    Impostazioni.NotificaNuoveNotizie = _notificaNuoveNotizie;
                    RaisePropertyChanged("NotificaNuoveNotizie");
                    RaisePropertyChanged("NoNotificheNotizieDiNotteIsVisible");
                    SalvaImpostazioniInLocale();
                }
            }
        }

        /// <summary>
        /// Applies the mode right away through the platform service, as well as storing it.
        /// CaricaImpostazioni applies the stored value at startup.
        /// </summary>
        public bool ImmersiveView
        {
            get { return _immersiveView; }
            set
            {
                if (_immersiveView != value)
                {
                    _immersiveView = value;
                    Impostazioni.ImmersiveView = _immersiveView;
                    App.CreateService.AndroidServices().ImmersiveView(value);
                    RaisePropertyChanged("ImmersiveView");
                    SalvaImpostazioniInLocale();
                }
            }
        }

        public bool NoNotificheNotizieDiNotte
        {
            get { return _noNotificheNotizieDiNotte; }
            set
            {
                if (_noNotificheNotizieDiNotte != value)
                {
                    _noNotificheNotizieDiNotte = value;
                    Impostazioni.NoNotificheNotizieDiNotte = _noNotificheNotizieDiNotte;
                    RaisePropertyChanged("NoNotificheNotizieDiNotte");
                    SalvaImpostazioniInLocale();
                }
            }
        }

        /// <summary>
        /// Read-only, taken from Global.AlertNotizie.
        /// </summary>
        public bool NotificaNuoveNotizieIsVisible
        {
            get
            {
                return Global.AlertNotizie;
            }
        }

        /// <summary>
        /// Follows the backing field rather than Impostazioni, so it changes as soon as the toggle
        /// does.
        /// </summary>
        public bool NoNotificheNotizieDiNotteIsVisible
        {
            get
            {
                return _notificaNuoveNotizie;
            }
        }


        /// <summary>
        /// Any change clears Global.RichiediRispostaAiCommenti. As with PushNotification, the cloud
        /// and save work runs only when the value differs from Impostazioni. The channel is
        /// initialised again through SalvaReplicheAiCommenti, and the device record through
        /// SalvaUserName.
        /// </summary>
        public bool RisposteAiCommenti
        {
            get { return _risposteAiCommenti; }
            set
            {
                if (_risposteAiCommenti != value)
                {
                    _risposteAiCommenti = value;
                    RaisePropertyChanged("RisposteAiCommenti");
                    Global.RichiediRispostaAiCommenti = false;
                    if (_risposteAiCommenti != Impostazioni.RisposteAiCommenti)
                    {
                        Impostazioni.RisposteAiCommenti = _risposteAiCommenti;
                        SalvaReplicheAiCommenti();
                        SalvaImpostazioniInLocale();
                        SalvaUserName();
                    }
                }
            }
        }

        /// <summary>
        /// Stored in the IsEnabled flag of the shared VibrationEnt and saved locally only; there is
        /// no cloud call.
        /// </summary>
        public bool VibrazionePulsanti
        {
            get { return _vibrazionePulsanti; }
            set
            {
                if (_vibrazionePulsanti != value)
                {
                    _vibrazionePulsanti = value;
                    RaisePropertyChanged("VibrazionePulsanti");
                    if (_vibrazionePulsanti != Impostazioni.VibrazionePulsanti.IsEnabled)
                    {
                        Impostazioni.VibrazionePulsanti.IsEnabled = _vibrazionePulsanti;
                        SalvaImpostazioniInLocale();
                    }
                }
            }
        }

        /// <summary>
        /// The stored name is trimmed, but the comparison runs before trimming, so assigning "abc "
        /// over "abc" still raises a change. A name equal to the live-test user, ignoring case,
        /// turns App.IsLiveTest on, and any other name turns it off. The setter does not save the
        /// name; SalvaUserName does.
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value.Trim();

                    RaisePropertyChanged("UserName");

                    if (_userName.ToLower() == App.UserForLiveTesting.ToLower())
                        App.IsLiveTest = true;
                    else
                        App.IsLiveTest = false;
                }
            }
        }

        public bool GoogleLoginAvailable
        {
            get
            {
                return true;
            }
        }

        public bool GoogleLogin
        {
            get { return _googleLogin; }
            set
            {
                _googleLogin = value;
                RaisePropertyChanged("GoogleLogin");
            }
        }

        /// <summary>
        /// The name can be edited only while online and not signed in with the external account.
        /// Callers raise UserNameEnabled themselves after changing either condition.
        /// </summary>
        public bool UserNameEnabled
        {
            get
            {
                if (!Global.InternetAvailable)
                {
                    return false;
                }
                if (GoogleLogin)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }




        /// <summary>
        /// Startup load that fills Impostazioni from CrossSettings, using the defaults shown, and
        /// then derives the ids, user name, avatar and background. It has to run before any setter
        /// saves, because SalvaImpostazioniInLocale writes every key back from Impostazioni.
        /// </summary>
        public async Task CaricaImpostazioni()
        {
            string _userNameSettingsCloud = CrossSettings.Current.GetValueOrDefault("UserName", "");
            // The stored name counts as already confirmed, so ControllaUtente will not check it
            // again until it changes.
            _userNameIniziale = _userNameSettingsCloud;

            // Impostazioni di base
            Impostazioni.RefreshTime = 30;
            Impostazioni.GoogleLogin = CrossSettings.Current.GetValueOrDefault("googlelogin", false);
            Impostazioni.PushNotification = CrossSettings.Current.GetValueOrDefault("PushNotification", true);
            Impostazioni.SoloEventiPrincipali = CrossSettings.Current.GetValueOrDefault("SoloEventiPrincipali", false);
            Impostazioni.RisposteAiCommenti = CrossSettings.Current.GetValueOrDefault("RisposteAiCommenti", true);
            // A new VibrationEnt supplies its own IsEnabled as the default when the key is
            // missing.
            Impostazioni.VibrazionePulsanti = new VibrationEnt();
            Impostazioni.VibrazionePulsanti.IsEnabled = CrossSettings.Current.GetValueOrDefault("VibrazionePulsantiEnabled", Impostazioni.VibrazionePulsanti.IsEnabled); ;
            Impostazioni.VisualizzaNotizieAvvio = CrossSettings.Current.GetValueOrDefault("VisualizzaNotizieAvvio", true);
            // Both fields start equal; later only the _New field is saved.
            Impostazioni.VisualizzaNotizieAvvio_New = Impostazioni.VisualizzaNotizieAvvio;
            Impostazioni.NotificaNuoveNotizie = CrossSettings.Current.GetValueOrDefault("NotificaNuoveNotizie", true);
            Impostazioni.NoNotificheNotizieDiNotte = CrossSettings.Current.GetValueOrDefault("NoNotificheNotizieDiNotte", true);
            Impostazioni.InstallationId = CrossSettings.Current.GetValueOrDefault("InstallationId", "");
            Impostazioni.AdFreeVersion = CrossSettings.Current.GetValueOrDefault("FullVersion", false);
            Impostazioni.ShowLiveSound = CrossSettings.Current.GetValueOrDefault("SendLiveSound", false);

            Impostazioni.SfondoOpacita = CrossSettings.Current.GetValueOrDefault("SfondoOpacita", Impostazioni.SfondoOpacita);
            Impostazioni.ScritteBianche = CrossSettings.Current.GetValueOrDefault("ScritteBianche", Impostazioni.ScritteBianche);
            Impostazioni.SfondoPersonalizzato = CrossSettings.Current.GetValueOrDefault("SfondoPersonalizzato", false);
            Impostazioni.ImmersiveView = CrossSettings.Current.GetValueOrDefault("ImmersiveView", false);
            Impostazioni.TemaSfondo = CrossSettings.Current.GetValueOrDefault("TemaSfondo", 1);

            // A stored custom flag is turned into theme 3 and cleared, and the next check maps 3
            // to 1, so after these lines TemaSfondo is never 3.
            if (Impostazioni.SfondoPersonalizzato)
            {
                Impostazioni.TemaSfondo = 3;
                Impostazioni.SfondoPersonalizzato = false;
            }
            if (Impostazioni.TemaSfondo == 3)
            {
                Impostazioni.TemaSfondo = 1;
            }
            Impostazioni.SfondoOpacita = 100;


            // SettaTema does its work later on the main thread, so opacity and text colour in
            // Impostazioni may still change after this method moves on.
            SettaTema(Impostazioni.TemaSfondo);

            // An empty installation id marks the first launch: a new GUID is made and
            // Global.PrimoAccesso is set. This has to happen before GetDeviceID, which falls back
            // to the installation id.
            if (Impostazioni.InstallationId == "")
            {
                // Primo accesso dell'utente all app
                Global.PrimoAccesso = true;
                Impostazioni.InstallationId = Guid.NewGuid().ToString();

            }
            else
                Global.PrimoAccesso = false;


            Impostazioni.OneSignalId = CrossSettings.Current.GetValueOrDefault("OneSignalId", "");
            Impostazioni.DeviceId = CrossSettings.Current.GetValueOrDefault("DeviceId", "");

            //Aggiorna Devide Id in base ai dispositivi.
            if (Impostazioni.DeviceId == "")
                Impostazioni.DeviceId = GetDeviceID();


            // Generates and stores a guest name when none is stored.
            CaricaUserName();
            Impostazioni.AvatarLink = CrossSettings.Current.GetValueOrDefault("AvatarLink", "");
            // A null or empty link falls back to the avatar.png file name.
            if (Impostazioni.AvatarLink == null || Impostazioni.AvatarLink == "")
                Impostazioni.AvatarLink = "avatar.png";

            RaisePropertyChanged("Avatar");
            RaisePropertyChanged("UserNameEnabled");

            // Errors while reading the background file are ignored so that startup continues; the
            // immersive mode below is applied either way.
            try
            {
                await CaricaImmagineSfondo();
            }
            catch (Exception)
            {
            }

            App.CreateService.AndroidServices().ImmersiveView(Impostazioni.ImmersiveView);
        }

        /// <summary>
        /// Loads the background image when the custom theme is checked or the custom flag is set. A
        /// non-empty file becomes the background string and the use is logged. An empty or missing
        /// file clears both the flag and the string, so no custom background is shown.
        /// </summary>
        private async Task CaricaImmagineSfondo()
        {
            if (TemaCustom.IsChecked)
                Impostazioni.SfondoPersonalizzato = true;


            if (Impostazioni.SfondoPersonalizzato)
            {
                string fileContent = await App.CreateService.CloudService().ReadTextFile("@imagefolder", "appbackground");

                if (fileContent != null && fileContent.Length > 0)
                {
                    Impostazioni.SfondoImmagineString = fileContent;

                    RaisePropertyChanged("SfondoImmagine");
                    App.MainModel.AggiungiUtilizzoApp("impost", "setback", "");
                }
                else
                {
                    Impostazioni.SfondoPersonalizzato = false;
                    Impostazioni.SfondoImmagineString = "";
                }
            }
        }

        //Impostazioni Preferenze
        public void ImpostaSeriePreferitaSeNull()
        {
            // The selected series and the configured series both receive the same object from
            // App.ImpostaSerie, whatever they held before.
            Global.SerieSelezionata = App.ImpostaSerie("seriea");
            Global.SerieImpostata = Global.SerieSelezionata;
        }

        public void LetturaSquadraPreferita()
        {
        }

        /// <summary>
        /// Returns true only when a guest name had to be generated. An error while reading the
        /// setting is ignored, leaving the previous Impostazioni.UserName for the empty check
        /// below.
        /// </summary>
        public bool CaricaUserName()
        {
            bool cambiato = false;
            try
            {
                Impostazioni.UserName = CrossSettings.Current.GetValueOrDefault("UserName", "");
            }
            catch
            {

            }
            if (Impostazioni.UserName == null || Impostazioni.UserName == "")
            {
                //Se muore inizializzare lo user alla GUEST
                Impostazioni.UserName = "Guest_" + new Random().Next(100000000, 999999999);
                // The guest name is stored at once and counted as confirmed, so it is never
                // checked against the cloud.
                CrossSettings.Current.AddOrUpdateValue("UserName", Impostazioni.UserName);
                cambiato = true;
                _userNameIniziale = Impostazioni.UserName;
            }

            return cambiato;
        }

        private string GetInstallationID()
        {
            return Impostazioni.InstallationId;
        }

        /// <summary>
        /// Uses the platform device id. When that is empty, the installation id is used instead,
        /// which is why CaricaImpostazioni creates the installation id first.
        /// </summary>
        private string GetDeviceID()
        {
            string ris = App.CreateService.AndroidServices().GetDeviceId();
            if (ris == "")
                return Impostazioni.InstallationId;

            return ris;
        }

        /// <summary>
        /// Wrapper that the setters do not wait for. Every settings key and the avatar refresh run
        /// before the first await, so those are done when it returns, while the background file
        /// write may still be running.
        /// </summary>
        public async void SalvaImpostazioniInLocale()
        {
            await SalvaImpostazioniInLocale(false);
        }

        /// <summary>
        /// Writes all settings from Impostazioni, not only the one that changed, so Impostazioni
        /// must already hold the loaded values. Passing true skips the avatar refresh and the
        /// rewrite of the background file.
        /// </summary>
        public async Task SalvaImpostazioniInLocale(bool daCaricaImpostazioni)
        {
            CrossSettings.Current.AddOrUpdateValue("PushNotification", Impostazioni.PushNotification);
            CrossSettings.Current.AddOrUpdateValue("SoloEventiPrincipali", Impostazioni.SoloEventiPrincipali);
            CrossSettings.Current.AddOrUpdateValue("RisposteAiCommenti", Impostazioni.RisposteAiCommenti);
            CrossSettings.Current.AddOrUpdateValue("VibrazionePulsantiEnabled", Impostazioni.VibrazionePulsanti.IsEnabled);
            // The _New field is stored under the plain key, and the next startup loads it into
            // both fields.
            CrossSettings.Current.AddOrUpdateValue("VisualizzaNotizieAvvio", Impostazioni.VisualizzaNotizieAvvio_New);
            CrossSettings.Current.AddOrUpdateValue("NotificaNuoveNotizie", Impostazioni.NotificaNuoveNotizie);
            CrossSettings.Current.AddOrUpdateValue("ImmersiveView", Impostazioni.ImmersiveView);
            CrossSettings.Current.AddOrUpdateValue("NoNotificheNotizieDiNotte", Impostazioni.NoNotificheNotizieDiNotte);
            CrossSettings.Current.AddOrUpdateValue("DeviceId", Impostazioni.DeviceId);
            CrossSettings.Current.AddOrUpdateValue("InstallationId", Impostazioni.InstallationId);
            CrossSettings.Current.AddOrUpdateValue("OneSignalId", App.OneSignalKey_AppId);
            var avatarLink = Impostazioni.AvatarLink;
            CrossSettings.Current.AddOrUpdateValue("AvatarLink", avatarLink);

            CrossSettings.Current.AddOrUpdateValue("FullVersion", Impostazioni.AdFreeVersion);

            CrossSettings.Current.AddOrUpdateValue("SendLiveSound", Impostazioni.ShowLiveSound);

            CrossSettings.Current.AddOrUpdateValue("SfondoOpacita", Impostazioni.SfondoOpacita);
            CrossSettings.Current.AddOrUpdateValue("ScritteBianche", Impostazioni.ScritteBianche);
            CrossSettings.Current.AddOrUpdateValue("SfondoPersonalizzato", Impostazioni.SfondoPersonalizzato);
            // The theme comes from TemaAttuale, which SettaTema sets, rather than from
            // Impostazioni.TemaSfondo.
            CrossSettings.Current.AddOrUpdateValue("TemaSfondo", TemaAttuale.Progr);


            if (!daCaricaImpostazioni)
            {
                App.MainModel.AggiornaAvatar();

                ICloudService cloudService = App.CreateService.CloudService();
                try
                {
                    // Writes the current background string, so an empty string clears the stored
                    // image; write errors are ignored.
                    await cloudService.WriteTextFile("@imagefolder", "appbackground", Impostazioni.SfondoImmagineString);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Initialises the push channel again with a fixed channel argument. The busy indicator
        /// covers the call, and a false result switches on the data-problem state.
        /// </summary>
        public async void SalvaCanalePush()
        {
            BusyRunning = true;
            ProblemaRicezioneDati(false);

            bool esito = await ParseServiceSettings.InizializzaCanalePush("team-115");
            BusyRunning = false;
            if (!esito)
                ProblemaRicezioneDati(true);
        }

        /// <summary>
        /// Same call and the same handling as SalvaCanalePush.
        /// </summary>
        public async void SalvaReplicheAiCommenti()
        {
            BusyRunning = true;
            ProblemaRicezioneDati(false);

            bool esito = await ParseServiceSettings.InizializzaCanalePush("team-115");
            BusyRunning = false;
            if (!esito)
                ProblemaRicezioneDati(true);
        }

        /// <summary>
        /// Shows the wait status and checks the name with ControllaUtente; only a valid name is
        /// saved locally and in the cloud. The old Impostazioni.UserName is passed before it is
        /// overwritten, so the service receives both the old and the new name. When the check
        /// fails, the field keeps the rejected name and Impostazioni keeps the old one.
        /// </summary>
        public async void SalvaUserName()
        {
            BusyRunning = true;
            StatusBarText = AppResources.attendereaggiornamento;
            StatusBarVisible = true;

            if (await ControllaUtente() == true)
            {
                CrossSettings.Current.AddOrUpdateValue("UserName", _userName);
                await SalvaUserNameAsync(Impostazioni.UserName, _userName, false);
                Impostazioni.UserName = _userName;
                App.MainModel.AggiornaAvatar();
            }
            BusyRunning = false;
            StatusBarText = "";
            StatusBarVisible = false;
        }

        /// <summary>
        /// With controlli false every check is skipped, as on the sign-in paths that pass the same
        /// name twice. _userNameIniziale is updated first, so later ControllaUtente calls accept
        /// this name without checking it again. Once past the checks the method returns true.
        /// </summary>
        private async Task<bool> SalvaUserNameAsync(string oldUseName, string newUserName, bool controlli)
        {
            if (controlli)
                if (!await ControllaUtente())
                    return false;

            ProblemaRicezioneDati(false);

            _userNameIniziale = newUserName;
            await ParseServiceSettings.SalvaDeviceAsync(oldUseName, newUserName, "online");
            await Task.Delay(200);

            return true;
        }

        public async Task<bool> ControllaUtente()
        {
            // Se lo user è cambiato rispetto all'iniziale allora controlla che non coincida con un utente esistente
            if (_userNameIniziale != "" && _userNameIniziale == _userName)
                return true;

            // The checks run in order: a name shorter than six characters, a name containing a
            // blocked word, or a name already taken each show an alert and fail. A confirmed
            // Guest_123456789 returns true above without any call, while a new name abcde fails on
            // length.
            string ris = "";
            BusyRunning = true;
            if (UserName.Length < 6)
            {
                ris = AppResources.user_small;
                BusyRunning = false;
                await View.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), ris, "Ok");
                return false;
            }

            if (Global.ParoleBloccate.ParolaCorretta(UserName) == false)
            {
                ris = AppResources.user_nonconsentito;
                BusyRunning = false;
                await View.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), ris, "Ok");
                return false;
            }

            // This exact name is replaced with Administrator through the property, before the
            // availability check.
            if (UserName == "owner_admin01")
            {
                UserName = "Administrator";
            }
            // The live-test user skips the availability query; the comparison ignores case.
            if (App.UserForLiveTesting.ToLower() != UserName.ToLower())  //Per lo user di live test il controllo del nome viene bypassato
            {
                bool disponibile = await ParseServiceSettings.ControlloUserNameAsync(UserName);
                if (disponibile == false)
                {
                    ris = AppResources.user_esistente;
                    BusyRunning = false;
                    await View.DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), ris, "Ok");
                    return false;
                }
            }
            BusyRunning = false;
            return true;
        }

        public RelayCommand ScegliNotizieCommand { get; private set; }

        private bool CanScegliNotizie()
        {
            return true;
        }

        /// <summary>
        /// The cached page is pushed before its model is initialised, so the page is already shown
        /// while its data loads.
        /// </summary>
        private async void ScegliNotizie()
        {
            if (_sceltaNotiziePage == null)
                _sceltaNotiziePage = new SceltaNotiziePage();

            await View.Navigation.PushAsync(_sceltaNotiziePage);
            await App.SceltaNotizieModel.Inizializza();
        }

        public RelayCommand ScegliImmagineCommand { get; private set; }

        private bool CanScegliImmagine()
        {
            return true;
        }

        /// <summary>
        /// Opens the platform gallery picker obtained through DependencyService; each call adds
        /// another handler to the service's ImageSelected event.
        /// </summary>
        private void ScegliImmagine()
        {
            Image image = new Image();

            IGalleryImageService galleryImageService = DependencyService.Get<IGalleryImageService>();


            galleryImageService.ImageSelected += (object o, ImageSourceEventArgs imageSourceEventArgs) =>
            {
                image.Source = imageSourceEventArgs.ImageSource;

            };

            galleryImageService.SelectImage();
        }

        /// <summary>
        /// Keeps the stream and encodes it, and stops when the encoding is empty. Otherwise it
        /// writes the encoded image to the image folder, uploads the stream and stores the returned
        /// link, which Avatar then exposes.
        /// </summary>
        public async Task AggiornaAvatar(ImageSource imageSource, MemoryStream ms)
        {
            _avatarMemopryStream = ms;
            string imageString = StreamToBase64(ms);
            if (imageString == null || imageString == "")
                return;

            BusyRunning = true;
            StatusBarText = AppResources.attendereaggiornamento;
            StatusBarVisible = true;

            await ParseServiceSettings.WriteTextFile("@imagefolder", "avatar", imageString);


            // The returned link replaces AvatarLink before the save below persists it.
            Impostazioni.AvatarLink = await ParseServiceSettings.SalvaAvatar(Impostazioni.UserName, ms);
            RaisePropertyChanged("Avatar");

            SalvaImpostazioniInLocale();

            BusyRunning = false;
            StatusBarText = "";
            StatusBarVisible = false;

            App.MainModel.AggiungiUtilizzoApp("impost", "setavatar", "");
        }

        /// <summary>
        /// Relies on the implicit conversion from string to ImageSource: a link such as avatar.png
        /// loads as a file, and an absolute http link loads from the network.
        /// </summary>
        public ImageSource Avatar
        {
            get
            {
                return Impostazioni.AvatarLink;
            }
        }


        /// <summary>
        /// With a MaxAvatarSize of 200, the placeholder becomes 200x200.
        /// </summary>
        public string NotaAvatar
        {
            get
            {
                return AppResources.avatarnota.Replace("<max>", Global.MaxAvatarSize.ToString() + "x" + Global.MaxAvatarSize.ToString());
            }
        }

        public TemiList TemiList
        {
            get
            {
                return temiList;
            }
        }

        /// <summary>
        /// Unlike the other theme getters, this one looks the theme up again on every read while
        /// the list has entries. A null or empty list, or a missing name, gives a new empty
        /// TemaEnt.
        /// </summary>
        public TemaEnt TemaChiaro
        {
            get
            {
                if (_temaChiaro == null)
                    _temaChiaro = new TemaEnt();

                if (temiList != null && temiList.Count() > 0)
                {
                    _temaChiaro = temiList.Where(t => t.Nome == "temachiaro").FirstOrDefault();
                    if (_temaChiaro == null)
                        _temaChiaro = new TemaEnt();
                }
                return _temaChiaro;
            }
        }

        /// <summary>
        /// Resolved once by name and cached until VisualizzaImpostazioni clears the field; a
        /// missing entry gives a new empty TemaEnt. TemaDefault and TemaCustom work the same way.
        /// </summary>
        public TemaEnt TemaScuro
        {
            get
            {
                if (_temaScuro == null)
                {
                    _temaScuro = new TemaEnt();
                    if (temiList != null && temiList.Count() > 0)
                    {
                        _temaScuro = temiList.Where(t => t.Nome == "temascuro").FirstOrDefault();
                        if (_temaScuro == null)
                            _temaScuro = new TemaEnt();
                    }
                }
                return _temaScuro;
            }
        }

        public TemaEnt TemaDefault
        {
            get
            {
                if (_temaDefault == null)
                {
                    _temaDefault = new TemaEnt();
                    if (temiList != null && temiList.Count() > 0)
                    {
                        _temaDefault = temiList.Where(t => t.Nome == "temadefault").FirstOrDefault();
                        if (_temaDefault == null)
                            _temaDefault = new TemaEnt();
                    }
                }
                return _temaDefault;
            }
        }

        /// <summary>
        /// CaricaImmagineSfondo reads IsChecked on this entry to decide whether to load the custom
        /// background.
        /// </summary>
        public TemaEnt TemaCustom
        {
            get
            {
                if (_temaCustom == null)
                {
                    _temaCustom = new TemaEnt();
                    if (temiList != null && temiList.Count() > 0)
                    {
                        _temaCustom = temiList.Where(t => t.Nome == "temacustom").FirstOrDefault();
                        if (_temaCustom == null)
                            _temaCustom = new TemaEnt();
                    }
                }
                return _temaCustom;
            }
        }

        public void SettaTema(int temaProgr)
        {
            SettaTema(temaProgr, false, false);
        }

        /// <summary>
        /// Looks the theme up by Progr; an unknown number falls back to the entry marked IsDefault.
        /// </summary>
        public void SettaTema(int temaProgr, bool forzaResetDaImpostazioni, bool forzaResetDaWelcome)
        {
            TemaEnt temaDefault = TemiList.Where(t => t.IsDefault == true).FirstOrDefault();
            TemaEnt temaDaApplciare = TemiList.Where(t => t.Progr == temaProgr).FirstOrDefault();
            if (temaDaApplciare == null)
                temaDaApplciare = temaDefault;

            SettaTema(temaDaApplciare, forzaResetDaImpostazioni, forzaResetDaWelcome);
        }

        public void SettaTema(TemaEnt tema)
        {
            SettaTema(tema, false, false);
        }

        /// <summary>
        /// All the work is posted to the main thread, so callers return before TemaAttuale,
        /// Impostazioni and the colour resources change. A forced reset, or any theme other than
        /// the custom one, takes opacity and text colour from the theme and drops any custom
        /// background image. The custom theme without a reset keeps the stored opacity and colour.
        /// </summary>
        public async void SettaTema(TemaEnt tema, bool forzaResetDaImpostazioni, bool forzaResetDaWelcome)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                TemaAttuale = tema;

                if (forzaResetDaWelcome || forzaResetDaImpostazioni || tema.Nome != "temacustom")
                {
                    _valoreOpacita = tema.OpacityValue;
                    _scritteBianche = tema.ScritteBianche;

                    // Theme opacity uses 0 to 100, so 80 becomes 0.8 in Impostazioni.
                    Impostazioni.SfondoOpacita = _valoreOpacita / 100;
                    Impostazioni.ScritteBianche = _scritteBianche;
                    Impostazioni.SfondoImmagineString = "";
                    Impostazioni.SfondoPersonalizzato = false;
                    SalvaImpostazioniInLocale();
                }
                else
                {
                    _valoreOpacita = Impostazioni.SfondoOpacita * 100;
                    _scritteBianche = Impostazioni.ScritteBianche;
                }

                RaisePropertyChanged("ScritteBianche");
                RaisePropertyChanged("ValoreOpacita");
                RaisePropertyChanged("SfondoTema");
                RaisePropertyChanged("SfondoPersonalizzato");

                // Only themes without a resource name carry the two content background colours;
                // these are copied to App and to the shared resources read by the pages.
                if (tema.ResourceName == "")
                {
                    App.FirstBackContentColor = tema.FirstBackColor;
                    App.SecondBackContentColor = tema.SecondBackColor;
                    Application.Current.Resources["firstbackcontentcolor"] = App.FirstBackContentColor;
                    Application.Current.Resources["secondbackcontentcolor"] = App.SecondBackContentColor;

                    RaisePropertyChanged("FirstBackContentColor");
                    RaisePropertyChanged("SecondBackContentColor");
                }

                Impostazioni.TemaSfondo = tema.Progr;
                // The custom background is shown only for the custom theme with a non-empty image
                // string; any other theme turns it off.
                if (tema.Nome == "temacustom" && Impostazioni.SfondoImmagineString != "")
                    SfondoPersonalizzato = true;
                else
                    SfondoPersonalizzato = false;

                ApplicaColoreScritte(_scritteBianche);

                // A forced reset rebuilds the navigation and pushes a fresh page. If both flags
                // are set, the settings page is pushed first and the navigation is then reset
                // again for the welcome page.
                if (forzaResetDaImpostazioni)
                {
                    App.ResetPagine();
                    Page impostazioni = new ImpostazioniPage();
                    await ((Xamarin.Forms.FlyoutPage)App.MainModel.View).Detail.Navigation.PushAsync(impostazioni);
                }

                if (forzaResetDaWelcome)
                {
                    App.ResetPagine();
                    Page welComePage = new WelcomePage();
                    await ((Xamarin.Forms.FlyoutPage)App.MainModel.View).Detail.Navigation.PushAsync(welComePage);
                }
            });
        }

        /// <summary>
        /// Derived from Impostazioni rather than the backing field; SettaTema raises its change
        /// after updating Impostazioni.
        /// </summary>
        public ThemeEnum SfondoTema
        {
            get
            {
                if (Impostazioni.ScritteBianche)
                    return ThemeEnum.White;

                return ThemeEnum.Black;
            }
        }

        public Color FirstBackContentColor
        {
            get
            {
                return App.FirstBackContentColor;
            }
        }

        public Color SecondBackContentColor
        {
            get
            {
                return App.SecondBackContentColor;
            }
        }

        /// <summary>
        /// The setter has no equality check, so every value the binding pushes is converted and
        /// saved; 50 becomes 0.5.
        /// </summary>
        public double ValoreOpacita
        {
            get
            {
                return _valoreOpacita;
            }
            set
            {
                _valoreOpacita = value;
                RaisePropertyChanged("ValoreOpacita");
                Impostazioni.SfondoOpacita = _valoreOpacita / 100;
                SalvaImpostazioniInLocale();
                RaisePropertyChanged("SfondoOpacita");
            }
        }

        public RelayCommand ScegliSfondoCommand { get; private set; }

        private bool CanScegliSfondo()
        {
            return true;
        }

        /// <summary>
        /// Same pattern as ScegliImmagine, using the background picker and its own event.
        /// </summary>
        private async void ScegliSfondo()
        {
            Image image = new Image();

            IGalleryImageService galleryImageService = DependencyService.Get<IGalleryImageService>();
            galleryImageService.ImageSfondoSelected += (object o, ImageSfondoSourceEventArgs imageSourceEventArgs) =>
            {
                image.Source = imageSourceEventArgs.ImageSource;

            };
            galleryImageService.SelectSfondoImage();
        }

        public RelayCommand RimuoviSfondoCommand { get; private set; }

        private bool CanRimuoviSfondo()
        {
            return true;
        }
        /// <summary>
        /// The string is cleared before saving, so SalvaImpostazioniInLocale overwrites the
        /// background file with an empty string. CaricaImmagineSfondo then turns the custom
        /// background off at the next start.
        /// </summary>
        private async void RimuoviSfondo()
        {
            Impostazioni.SfondoPersonalizzato = false;
            Impostazioni.SfondoImmagineString = "";
            SfondoPersonalizzato = false;
            RaisePropertyChanged("SfondoImmagine");

            SalvaImpostazioniInLocale();
        }


        /// <summary>
        /// The encoded image is stored before the empty check, so an empty encoding leaves the
        /// string empty while the custom flag stays as it was. A non-empty encoding turns the
        /// custom background on and is written to the image folder by the save.
        /// </summary>
        public async Task AggiornaImmagineSfondo(ImageSource imageSource, MemoryStream ms)
        {
            Impostazioni.SfondoImmagineString = StreamToBase64(ms);
            if (Impostazioni.SfondoImmagineString == null || Impostazioni.SfondoImmagineString == "")
                return;

            Impostazioni.SfondoPersonalizzato = true;
            SfondoPersonalizzato = true;
            RaisePropertyChanged("SfondoImmagine");

            SalvaImpostazioniInLocale();
        }

        /// <summary>
        /// After the new value is stored, SettaTema applies TemaAttuale again. For any theme other
        /// than the custom one, that step takes the text colour from the theme, so the choice is
        /// kept only with the custom theme.
        /// </summary>
        public bool ScritteBianche
        {
            get { return _scritteBianche; }
            set
            {
                if (_scritteBianche != value)
                {
                    _scritteBianche = value;
                    Impostazioni.ScritteBianche = _scritteBianche;
                    RaisePropertyChanged("ScritteBianche");

                    SettaTema(TemaAttuale);
                    SalvaImpostazioniInLocale();
                    RaisePropertyChanged("TemaSfondo");
                }
            }
        }

        /// <summary>
        /// Swaps the shared colour resources as pairs: white text goes with a black default
        /// background, the contrast pair is the reverse, and the highlight, middle and notification
        /// colours change along with them.
        /// </summary>
        private void ApplicaColoreScritte(bool scritteBianche)
        {
            if (scritteBianche)
            {
                Application.Current.Resources["defaulttextcolor"] = System.Drawing.Color.White;
                Application.Current.Resources["defaultbackcolor"] = System.Drawing.Color.Black;
                Application.Current.Resources["contrasttextcolor"] = System.Drawing.Color.Black;
                Application.Current.Resources["contrastbackcolor"] = System.Drawing.Color.White;
                Application.Current.Resources["highlightcolor"] = System.Drawing.Color.Green;
                Application.Current.Resources["middlecolor"] = System.Drawing.Color.Gray;
                Application.Current.Resources["notificationbackcolor"] = System.Drawing.Color.FromArgb(48, 48, 48);

            }
            else
            {
                Application.Current.Resources["defaulttextcolor"] = System.Drawing.Color.Black;
                Application.Current.Resources["defaultbackcolor"] = System.Drawing.Color.White;
                Application.Current.Resources["contrasttextcolor"] = System.Drawing.Color.White;
                Application.Current.Resources["contrastbackcolor"] = System.Drawing.Color.Black;
                Application.Current.Resources["highlightcolor"] = System.Drawing.Color.Yellow;
                Application.Current.Resources["middlecolor"] = System.Drawing.Color.LightGray;
                Application.Current.Resources["notificationbackcolor"] = System.Drawing.Color.LightGray;
            }
        }

        //Parte relativa all'impostazione dei context
        public RelayCommand VisualizzaImpostazioniGeneraliCommand { get; private set; }

        private bool CanVisualizzaImpostazioniGenerali()
        {
            return true;
        }

        /// <summary>
        /// Shows one of the three panels at full opacity and dims the other two to
        /// Global.OpacityValue, then logs the visit.
        /// </summary>
        private async void VisualizzaImpostazioniGenerali()
        {
            ImpostazioniUtenteIsVisible = false;
            ImpostazioniGeneraliIsVisible = true;
            ImpostazioniSfondoIsVisible = false;

            ImpostazioniGeneraliOpacity = 1;
            ImpostazioniUtenteOpacity = Global.OpacityValue;
            ImpostazioniSfondoOpacity = Global.OpacityValue;

            App.MainModel.AggiungiUtilizzoApp("impost", "gen", "");
        }

        public RelayCommand VisualizzaImpostazioniUtenteCommand { get; private set; }

        private bool CanVisualizzaImpostazioniUtente()
        {
            return true;
        }

        /// <summary>
        /// Same scheme as the general panel, for the user panel.
        /// </summary>
        private async void VisualizzaImpostazioniUtente()
        {
            ImpostazioniUtenteIsVisible = true;
            ImpostazioniGeneraliIsVisible = false;
            ImpostazioniSfondoIsVisible = false;

            ImpostazioniUtenteOpacity = 1;
            ImpostazioniGeneraliOpacity = Global.OpacityValue;
            ImpostazioniSfondoOpacity = Global.OpacityValue;

            App.MainModel.AggiungiUtilizzoApp("impost", "user", "");
        }

        public RelayCommand VisualizzaImpostazioniSfondoCommand { get; private set; }

        private bool CanVisualizzaImpostazioniSfondo()
        {
            return true;
        }

        /// <summary>
        /// Same scheme again, for the background panel.
        /// </summary>
        private async void VisualizzaImpostazioniSfondo()
        {
            ImpostazioniSfondoIsVisible = true;
            ImpostazioniUtenteIsVisible = false;
            ImpostazioniGeneraliIsVisible = false;

            ImpostazioniSfondoOpacity = 1;
            ImpostazioniGeneraliOpacity = Global.OpacityValue;
            ImpostazioniUtenteOpacity = Global.OpacityValue;

            App.MainModel.AggiungiUtilizzoApp("impost", "back", "");
        }

        /// <summary>
        /// These tab-state properties raise a change on every assignment, like the opacity
        /// properties below.
        /// </summary>
        public bool ImpostazioniGeneraliIsVisible
        {
            get { return _impostazioniGeneraliIsVisible; }
            set
            {
                _impostazioniGeneraliIsVisible = value;
                RaisePropertyChanged("ImpostazioniGeneraliIsVisible");
            }
        }

        public bool ImpostazioniUtenteIsVisible
        {
            get { return _impostazioniUtenteIsVisible; }
            set
            {
                _impostazioniUtenteIsVisible = value;
                RaisePropertyChanged("ImpostazioniUtenteIsVisible");
            }
        }

        public bool ImpostazioniSfondoIsVisible
        {
            get { return _impostazioniSfondoIsVisible; }
            set
            {
                _impostazioniSfondoIsVisible = value;
                RaisePropertyChanged("ImpostazioniSfondoIsVisible");
            }
        }

        public double ImpostazioniGeneraliOpacity
        {
            get
            {
                return _impostazioniGeneraliOpacity;
            }
            set
            {
                _impostazioniGeneraliOpacity = value;
                RaisePropertyChanged("ImpostazioniGeneraliOpacity");
            }
        }

        public double ImpostazioniUtenteOpacity
        {
            get
            {
                return _impostazioniUtenteOpacity;
            }
            set
            {
                _impostazioniUtenteOpacity = value;
                RaisePropertyChanged("ImpostazioniUtenteOpacity");
            }
        }

        public double ImpostazioniSfondoOpacity
        {
            get
            {
                return _impostazionSfondoOpacity;
            }
            set
            {
                _impostazionSfondoOpacity = value;
                RaisePropertyChanged("ImpostazioniSfondoOpacity");
            }
        }


        public RelayCommand AuthenticateCommand { get; private set; }

        private bool CanAuthenticate()
        {
            return true;
        }

        /// <summary>
        /// Builds an OAuth2 authenticator with the native browser UI and no client secret, taking
        /// the scope and endpoints from Global, and starts the login. The stored account for this
        /// service is looked up first, so OnAuthCompleted can replace it.
        /// </summary>
        public void Authenticate()
        {
            var clientId = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
            var redirectUrl = "com.googleusercontent.apps.YOUR-GOOGLE-CLIENT-ID:/oauth2redirect";

            store = AccountStore.Create();
            account = store.FindAccountsForService("Passion for Sassuolo").FirstOrDefault();
            var authenticator = new OAuth2Authenticator(clientId: clientId, clientSecret: null, scope: Global.Scope,
                authorizeUrl: new Uri(Global.AuthorizeUrl), redirectUrl: new Uri(redirectUrl),
                accessTokenUrl: new Uri(Global.AccessTokenUrl), getUsernameAsync: null, isUsingNativeUI: true);
            authenticator.Completed += OnAuthCompleted;
            authenticator.Error += OnAuthError;

            authenticator.BrowsingCompleted += Authenticator_BrowsingCompleted;
            // The static AuthenticationState keeps the authenticator reachable while the native
            // browser is open and the redirect comes back.
            AuthenticationState.Authenticator = authenticator;

            var presenter = new OAuthLoginPresenter();
            presenter.Login(authenticator);
        }

        private void Authenticator_BrowsingCompleted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Detaches both handlers so they do not run again for this authenticator. After a
        /// successful login it fetches the user info JSON, replaces the stored account and records
        /// the id, name and sign-in flag in Impostazioni and CrossSettings. It then loads the
        /// picture as the avatar and registers the device under the same old and new name, skipping
        /// the checks. A login that is not authenticated changes nothing else.
        /// </summary>
        async void OnAuthCompleted(object sender, AuthenticatorCompletedEventArgs e)
        {
            var authenticator = sender as OAuth2Authenticator;
            if (authenticator != null)
            {
                authenticator.Completed -= OnAuthCompleted;
                authenticator.Error -= OnAuthError;
            }

            User user = null;
            if (e.IsAuthenticated)
            {
                // If the user is authenticated, request their basic user data from Google
                var request = new OAuth2Request("GET", new Uri(Global.UserInfoUrl), null, e.Account);
                var response = await request.GetResponseAsync();
                if (response != null)
                {
                    // Deserialize the data and store it in the account store
                    string userJson = await response.GetResponseTextAsync();
                    user = JsonConvert.DeserializeObject<User>(userJson);
                }

                if (account != null)
                {
                    store.Delete(account, "Passion for Sassuolo");
                }

                await store.SaveAsync(account = e.Account, "Passion for Sassuolo");

                GoogleLogin = true;
                Impostazioni.UserId = user.Id;
                Impostazioni.UserName = user.Name;
                Impostazioni.GoogleLogin = GoogleLogin;
                CrossSettings.Current.AddOrUpdateValue("userid", Impostazioni.UserId);
                CrossSettings.Current.AddOrUpdateValue("username", Impostazioni.UserName);
                // The name is stored under both username and UserName; CaricaUserName reads
                // UserName at startup.
                CrossSettings.Current.AddOrUpdateValue("UserName", Impostazioni.UserName);
                CrossSettings.Current.AddOrUpdateValue("googlelogin", true);
                // Set through the property so that trimming and the live-test check apply.
                UserName = Impostazioni.UserName;

                RaisePropertyChanged("UserNameEnabled");
                if (user.Picture != null)
                    await DownloadUserImage(user.Picture);

                await SalvaUserNameAsync(_userName, _userName, false);
            }

        }

        /// <summary>
        /// Starts an event-based download and returns without waiting for it. When the transfer
        /// ends, a cancel or error is ignored; otherwise the bytes become the new avatar through
        /// AggiornaAvatar.
        /// </summary>
        private async Task DownloadUserImage(string URL)
        {
            var webClient = new WebClient();
            webClient.DownloadDataCompleted += async (s, e) =>
            {
                if (e.Cancelled || e.Error != null)
                    return;
                var ms = new MemoryStream(e.Result);

                await AggiornaAvatar(null, ms);
            };

            var url = new Uri(URL);
            webClient.DownloadDataAsync(url);
        }

        /// <summary>
        /// Only detaches the handlers; no state changes and no message is shown.
        /// </summary>
        void OnAuthError(object sender, AuthenticatorErrorEventArgs e)
        {
            var authenticator = sender as OAuth2Authenticator;
            if (authenticator != null)
            {
                authenticator.Completed -= OnAuthCompleted;
                authenticator.Error -= OnAuthError;
            }
        }

        public RelayCommand DisconnettiCommand { get; private set; }

        private bool CanDisconnetti()
        {
            return true;
        }

        /// <summary>
        /// Clears the sign-in flag and the user id but keeps the current name, and persists them.
        /// It then assigns UserName again so the live-test check runs, refreshes the dependent
        /// bindings and registers the device again under the unchanged name.
        /// </summary>
        public async void Disconnetti()
        {
            GoogleLogin = false;
            Impostazioni.UserId = "";
            Impostazioni.GoogleLogin = false;
            CrossSettings.Current.AddOrUpdateValue("userid", Impostazioni.UserId);
            CrossSettings.Current.AddOrUpdateValue("username", Impostazioni.UserName);
            CrossSettings.Current.AddOrUpdateValue("googlelogin", false);
            UserName = Impostazioni.UserName;

            RaisePropertyChanged("AccediAbilitato");
            RaisePropertyChanged("UserNameEnabled");

            await SalvaUserNameAsync(_userName, _userName, false);
        }
    }
}
