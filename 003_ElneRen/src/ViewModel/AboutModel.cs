namespace ElneRen.ViewModel
{
    using Plugin.Settings;
    using Xamarin.Forms;
    using GalaSoft.MvvmLight.Command;
    using ElneRen.Views;
    using ElneRen.Common;
    using Xamarin.Essentials;
    using System;
    using ElneRen.Resx;
    using ElneRen.Entities;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Classe con la gestione delle proprietà relative all'About dell'applicazione
    /// </summary>
    public class AboutModel:ModelBase
    {
        #region Private properties
        private ImageSource _avatar;
        private string _policyUrl;
        private bool _policyPrivacyIsVisible;
        /// <summary>
        /// Chooses which log file DebugTextList reads. Changing the field alone raises no
        /// notification.
        /// </summary>
        private bool _visualizzaVecchioLog;
        private bool _debugTextListIsVisible;
        #endregion
       
        #region Constructor
        public AboutModel()
        {
            this.VisualizzaAboutCommand = new RelayCommand(VisualizzaAbout, canExecute:CanVisualizzaAbout);
            this.VisualizzaPolicyCommand = new RelayCommand(VisualizzaPolicy, canExecute: CanVisualizzaPolicy);
            this.AcquistaVersioneAdFreeCommand = new RelayCommand(AcquistaVersioneAdFree, canExecute: CanAcquistaVersioneAdFree);
            this.VisualizzaLogCommand = new RelayCommand(VisualizzaLog, canExecute: CanVisualizzaLog);
            this.InviaLogSuCloudCommand = new RelayCommand(InviaLogSuCloud, canExecute: CanInviaLogSuCloud);
            this.ChiudiLogCommand = new RelayCommand(ChiudiLog, canExecute: CanChiudiLog);
            this.PulisciLogCommand = new RelayCommand(PulisciLog, canExecute: CanPulisciLog);
            this.VecchioLogCommand = new RelayCommand(VecchioLog, canExecute: CanVecchioLog);
            this.ValutaAppCommand = new RelayCommand(ValutaApp, canExecute: CanValutaApp);
        }
        #endregion

        #region Gestione delle proprietà    

        /// <summary>
        /// Set only: other classes can assign the page, but they cannot read it back.
        /// </summary>
        public AboutPage View { private get; set; }

        /// <summary>
        /// Restituisce il testo di About
        /// </summary>
        public string AboutText1
        {
            get
            {
                if (App.TwoLetterLanguage == "it")
                {
                    // Italian needs the preposition and article before the team name, so a fixed
                    // phrase is inserted. Other languages insert App.SquadraApp as it is.
                    return AppResources.abouttext1.Replace("<team>", "del Sassuolo"); // NON TRADURRE
                }
                else
                {
                    return AppResources.abouttext1.Replace("<team>", App.SquadraApp);
                }
            }
        }

        /// <summary>
        /// Restituisce il numero di Versione dell'applicazione
        /// </summary>
        public string AppVersion
        {
            get {
                return App.CurrentAppVersion.ToString();
            }
        }

        /// <summary>
        /// Restituisce il numero di Versione del Db In sue
        /// </summary>
        public string DbVersion
        {
            get
            {
                // The suffix is always " v1", and only TipoDb varies. For example, TipoDb "X"
                // gives "X v1".
                return Global.DbMigrationEnt.TipoDb + " v" + "1";
            }
        }
        #endregion

        #region Comandi
        /// <summary>
        /// Comando per la visualizzazione di AbouttPage
        /// </summary>
        public RelayCommand VisualizzaAboutCommand { get; private set; }

        /// <summary>
        /// Abilitazione del comando VisualizzaAbout
        /// </summary>
        /// <returns></returns>
        private bool CanVisualizzaAbout()
        {
            return true;
        }

        /// <summary>
        /// Gestore del comando <see cref="VisualizzaAboutCommand"/>
        /// </summary> 
        private void VisualizzaAbout()
        {
            Global.ModuloAttuale = "AboutModel";
            Global.RoutineAttuale = "VisualizzaAbout";
            
            this.ProblemaRicezioneDati(false);

            // Opening About always starts with the policy and log panels hidden.
            this.PolicyPrivacyIsVisible = false;
            this.DebugTextListIsVisible = false;
        }
            

        /// <summary>
        /// Comando per la visualizzazione della policy privacy
        /// </summary>
        public RelayCommand VisualizzaPolicyCommand { get; private set; }

        /// <summary>
        /// Abilitazione del comando VisualizzaPolicy
        /// </summary>
        /// <returns></returns>
        private bool CanVisualizzaPolicy()
        {
            return true;
        }

        /// <summary>
        /// Gestore del comando <see cref="VisualizzaPolicyCommand"/>
        /// </summary> 
        private async void VisualizzaPolicy()
        {
            // PolicyPrivacy must be an absolute URI string; otherwise the Uri constructor throws
            // before Launcher is reached.
            await Launcher.OpenAsync(new Uri(Global.OtherOptionsEnt.PolicyPrivacy));
        }

        /// <summary>
        /// Restituisce l'Avatar della squadra
        /// </summary>
        public ImageSource Avatar
        {
            get { return _avatar; }
            set
            {
                _avatar = value;
                this.RaisePropertyChanged("Avatar");
            }
        }

        /// <summary>
        /// Restituisce la policy di riferimento
        /// </summary>
        public string PolicyUrl
        {
            get { return _policyUrl; }
            set
            {
                _policyUrl = value;
                this.RaisePropertyChanged("PolicyUrl");
            }
        }

        /// <summary>
        /// Restituisce o imposta la visibilità della finestra della policy dell'applicazione
        /// </summary>
        public bool PolicyPrivacyIsVisible
        {
            get { return _policyPrivacyIsVisible; }
            set
            {
                _policyPrivacyIsVisible = value;
                this.RaisePropertyChanged("PolicyPrivacyIsVisible");
            }
        }

        /// <summary>
        /// Comando per l'acquisto della versione ad-free
        /// </summary>
        public RelayCommand AcquistaVersioneAdFreeCommand { get; private set; }

        /// <summary>
        /// Metodo per l'abilitazione del comando AcquistaVersioneAdFree
        /// </summary>
        /// <returns></returns>
        private bool CanAcquistaVersioneAdFree()
        {
            // Enabled only while the ad-free flag is off.
            if (!Impostazioni.AdFreeVersion)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Gestore del comando <see cref="AcquistaVersioneAdFreeCommand"/>
        /// </summary> 
        private void AcquistaVersioneAdFree()
        {
            Device.BeginInvokeOnMainThread(() => {
                // The async lambda becomes an Action, so the Task ends at its first await and does
                // not track the purchase. Start schedules it on the current scheduler, which here
                // is the default thread pool.
                Task _task = new Task(async () => {
                    if(App.IsPlayServiceAvailable)
                    {
                        // An empty product name means there is nothing to buy, so the purchase is
                        // skipped.
                        if (App.FullVersion_Name != "")
                        {
                            await App.MainModel.EseguiAcquistoFullVersion(App.FullVersion_Name);
                        }
                    }
                    
                    // Forzatura aggiornamento flag per visualizzazione comando
                    this.RaisePropertyChanged("AcquistaVersioneAdFreeIsVisible");

                    return;
                });

                _task.Start();
            });
        }

        /// <summary>
        /// Restituisce o imposta se devoe essere visualizzato o meno il comando AcquistaVersioneAdFree
        /// </summary>
        public bool AcquistaVersioneAdFreeIsVisible
        {
            get
            {
                // Visible only when all three hold, while the command's CanExecute checks only the
                // ad-free flag.
                return (App.IsPlayServiceAvailable && !Entities.Impostazioni.AdFreeVersion && App.FullVersion_Name != "");
            }
        }

        /// <summary>
        /// Comando per la valutazione di app
        /// </summary>
        public RelayCommand ValutaAppCommand { get; private set; }

        /// <summary>
        /// Metodo per l'abilitazione del comando ValutaApp
        /// </summary>
        /// <returns></returns>
        private bool CanValutaApp()
        {
            return true;
        }

        /// <summary>
        /// Gestore del comando <see cref="ValutaAppCommand"/>
        /// </summary> 
        private async void ValutaApp()
        {
            // The review flag is saved before any review opens, even when the mode matches neither
            // value below.
            CrossSettings.Current.AddOrUpdateValue("reviewapp", true);

            // Only "inapp" and "store" act. Any other mode does nothing beyond saving the flag.
            if( Global.OtherOptionsEnt.ModalitaAppReview == "inapp")
            {
                App.CreateService.AndroidServices().ShowInAppReview();
            }
            else if(Global.OtherOptionsEnt.ModalitaAppReview == "store")
            {
                Device.OpenUri(new System.Uri(App.StoreName));
            }
        }
       
        /// <summary>
        /// Restituisce o imposta se deve essere mostrato o meno il testo di log
        /// </summary>
        public bool VisualizzaLogIsVisible
        {
            get
            {
                // The log view and its commands are exposed only to test users.
                return Global.IsTestUser();
            }
        }

        /// <summary>
        /// Comando per la visualizzazione del log di programma
        /// </summary>
        public RelayCommand VisualizzaLogCommand { get; private set; }

        /// <summary>
        /// Abilitazione del comando VisualizzaLog
        /// </summary>
        /// <returns></returns>
        private bool CanVisualizzaLog()
        {
            return true;
        }

        /// <summary>
        /// Gestore del comando <see cref="VisualizzaLog"/>
        /// </summary> 
        private void VisualizzaLog()
        {
            this.PolicyPrivacyIsVisible = false;
            // Each call toggles the panel and hides the policy.
            this.DebugTextListIsVisible = !this.DebugTextListIsVisible;
            // The next read starts from the current file. DebugTextList is not re-notified here.
            _visualizzaVecchioLog = false;
        }
        
        /// <summary>
        /// Imposta o restituisce i dati del log
        /// </summary>
        public IList<string> DebugTextList
        {
            get
            {
                if (Global.IsTestUser())
                {
                    if (_visualizzaVecchioLog)
                    {
                        // The old file is one string split on both '\r' and '\n', so every CRLF
                        // leaves an empty entry. For example, "a\r\nb" gives "a", "", "b".
                        return Global.LogService.ReadOldFile().Split("\r\n".ToCharArray());
                    }
                    else
                    {
                        return Global.LogService.ReadCurrentFile();
                    }
                }
                else
                {
                    // Non-test users get an empty list, so an upload from them carries empty text.
                    return new List<string>();
                }
            }
        }

        /// <summary>
        /// Imposta o restituisce se deve essere visualizzato o meno il debug di programma
        /// </summary>
        public bool DebugTextListIsVisible 
        {
            get
            {
                return _debugTextListIsVisible;
            }
            set
            {
                _debugTextListIsVisible = value;
                this.RaisePropertyChanged("DebugTextListIsVisible");
            }
        }

        /// <summary>
        /// Comando per la visualizzazione del vecchio file di log
        /// </summary>
        public RelayCommand VecchioLogCommand { get; private set; }

        /// <summary>
        /// Abilitazione del comando VecchioLog
        /// </summary>
        /// <returns></returns>
        private bool CanVecchioLog()
        {
            return true;
        }

        /// <summary>
        /// Gestore del comando <see cref="VecchioLog"/>
        /// </summary>
        private async void VecchioLog()
        {
            _visualizzaVecchioLog = !_visualizzaVecchioLog;
            // Notifying makes the binding re-read the selected file from disk.
            this.RaisePropertyChanged("DebugTextList");
        }

        /// <summary>
        /// Comando per l'invio dei dati del log al Cloud
        /// </summary>
        public RelayCommand InviaLogSuCloudCommand { get; private set; }

        /// <summary>
        /// Abilitazione del comando InviaLogSuCloud
        /// </summary>
        /// <returns></returns>
        private bool CanInviaLogSuCloud()
        {
            return true;
        }

        /// <summary>
        /// Gestore del comando <see cref="InviaLogSuCloud"/>
        /// </summary> 
        private async void InviaLogSuCloud()
        {
            string notaLog = "";
            // Every line, including the last, is followed by CRLF. For example, "a","b" gives
            // "a\r\nb\r\n". Old-file mode also carries its empty entries.
            foreach (string _riga in this.DebugTextList)
            {
                notaLog += _riga + "\r\n";
            }

            Log logEnt = new Log();
            logEnt.AppVersion = App.CurrentAppVersion.ToString();
            // Local device time, not UTC.
            logEnt.DataEvento = DateTime.Now;
            logEnt.TipoLog = "DebugLogFile";
            logEnt.NoteLog = notaLog;

            // A new cloud service instance is created for each upload.
            await App.CreateService.CloudService().InserisciLog(logEnt);

            // Chiusura del log e azzeramento delle informazioni presenti
            DebugTextListIsVisible = false;
        }

        /// <summary>
        /// Comando per la chiusura del file di log
        /// </summary>
        public RelayCommand ChiudiLogCommand { get; private set; }

        /// <summary>
        /// Abilitazione del comando ChiudiLog
        /// </summary>
        /// <returns></returns>
        private bool CanChiudiLog()
        {
            return true;
        }

        /// <summary>
        /// Gestore del comando <see cref="ChiudiLog"/>
        /// </summary> 
        private async void ChiudiLog()
        {
            DebugTextListIsVisible = false;
        }

        /// <summary>
        /// Comando per la pulizia dei messaggi di log
        /// </summary>
        public RelayCommand PulisciLogCommand { get; private set; }

        /// <summary>
        /// Abilitazione del comando PulisciLog
        /// </summary>
        /// <returns></returns>
        private bool CanPulisciLog()
        {
            return true;
        }

        /// <summary>
        /// Gestore del comando <see cref="PulisciLog"/>
        /// </summary>
        private async void PulisciLog()
        {
            Global.CreateDebugInformation();
            // Forces the list to be re-read after the log has been reset.
            this.RaisePropertyChanged("DebugTextList");
        }
        #endregion
    }
}
