/*
 * Loads a user's events from the cloud service in pages, hands them to a page to render, and lets
 * the user delete an event or change its visibility. VisualizzaProfilo sets the shown profile and
 * loads the first page. CaricaAltriEventi appends the next page. Both go through ElencoEventi,
 * which fills the shared eventiUserList and passes it to ProfilePage.CreaProfileList. ProfilePage
 * must therefore be set before any load. EventoAttuale is the event that the delete and visibility
 * commands act on; the options panel setter checks it and dims the list while the panel is open.
 */
namespace ElneRen.ViewModel
{
    using GalaSoft.MvvmLight.Command;
    using Newtonsoft.Json;
    using ElneRen.Common;
    using ElneRen.Entities;
    using ElneRen.Resx;
    using ElneRen.Services;
    using ElneRen.Views;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class ProfileModel : ModelBase
    {
        /// <summary>
        /// Page that renders the event list; it is set from outside and used by MostraEventiUser on
        /// every load.
        /// </summary>
        public ProfilePage ProfilePage;
        /// <summary>
        /// Events shown on the profile, in load order. A first-page load replaces it with a new
        /// list, and later pages grow it in place, so its Count is also the offset for the next
        /// page request.
        /// </summary>
        private List<UserEvent> eventiUserList;
        /// <summary>
        /// Profile currently shown. Its InstallationId picks whose events are loaded and which
        /// header text is used.
        /// </summary>
        public ProfiloEnt ProfiloEnt { get; set; }
        /// <summary>
        /// Single service instance created in the constructor. This model subscribes to its
        /// DownloadProgress event only for the duration of each progress-reporting fetch.
        /// </summary>
        ICloudService eventiCloud;

        /// <summary>
        /// Page size: each request asks for this many events, and after an append the load-more
        /// button stays visible only while the list length is a multiple of it.
        /// </summary>
        private int numeroMaxEventiPerPagina = 10;

        private double _elencoEventiOpacity = 1;
        private bool _elencoEventiIsEnabled = true;
        private bool _caricaEventiPostIsVisible = true;
        private bool _editUserImageIsVisible = true;
        private double _immaginePostWidth = 192;
        private double _immaginePostHeight = 192;

        public ProfileModel()
        {
            VisualizzaProfiloCommand = new RelayCommand<ProfiloEnt>(VisualizzaProfilo);
            CaricaAltriEventiCommand = new RelayCommand(CaricaAltriEventi);
            CambiaVisibilitaEventoCommand = new RelayCommand<string>(CambiaVisibilitaEvento);
            EliminaEventoCommand = new RelayCommand(EliminaEvento);
            PrivacyEventiCommand = new RelayCommand(PrivacyEventi);
            CambiaPrivacyEventiCommand = new RelayCommand<string>(CambiaPrivacyEventi);
            AggiornaDatiCommand = new RelayCommand(AggiornaDati);
            eventiCloud = App.CreateService.CloudService();
        }

        /// <summary>
        /// Resets panel state. Closing the options panel through its setter also re-enables the
        /// list, restores full opacity and unchecks EventoAttuale if there is one.
        /// </summary>
        public void Inizializza(string installationId)
        {
            OpzioniEventoIsVisible = false;
            ElencoEventiOpacity = 1;
            PrivacyEventiIsVisible = false;
            EditUserImageIsVisible = true;
        }
        public RelayCommand AggiornaDatiCommand { get; private set; }
        /// <summary>
        /// Reloads by running the profile command again with the current profile, so the first page
        /// is fetched again and the list is replaced.
        /// </summary>
        private async void AggiornaDati()
        {
            VisualizzaProfiloCommand.Execute(ProfiloEnt);
        }

        public RelayCommand PrivacyEventiCommand { get; private set; }
        private async void PrivacyEventi()
        {

        }
        private bool _privacyEventiIsVisible;
        public bool PrivacyEventiIsVisible
        {
            set
            {
                _privacyEventiIsVisible = value;
                RaisePropertyChanged(nameof(PrivacyEventiIsVisible));
            }
            get
            {
                return _privacyEventiIsVisible;
            }
        }
        public RelayCommand<string> CambiaPrivacyEventiCommand { get; private set; }
        private async void CambiaPrivacyEventi(string arg)
        {
        }

        private UserEvent _eventoAttuale;
        public UserEvent EventoAttuale
        {
            set
            {
                _eventoAttuale = value;
                RaisePropertyChanged(nameof(EventoAttuale));
            }
            get
            {
                return _eventoAttuale;
            }
        }
        public RelayCommand<ProfiloEnt> VisualizzaProfiloCommand { get; private set; }
        /// <summary>
        /// ProfiloEnt is set before the header change is raised, so the binding reads the new
        /// profile. The busy flag covers both the wait for global initialization and the first-page
        /// load.
        /// </summary>
        private async void VisualizzaProfilo(ProfiloEnt profiloEnt)
        {
            // Records the running module and routine in shared globals before any await.
            Global.ModuloAttuale = "ProfiloModel";
            Global.RoutineAttuale = nameof(VisualizzaProfilo);
            ProfiloEnt = profiloEnt;
            RaisePropertyChanged(nameof(ProfiloPageHeader));
            BusyRunning = true;
            await Global.AttendiInizizializzazione();
            ProblemaRicezioneDati(false);
            // Passing false starts from the first page and replaces eventiUserList rather than
            // appending to it.
            await ElencoEventi(profiloEnt.InstallationId, false);
            BusyRunning = false;
        }
        /// <summary>
        /// Returns the localized own-profile title when the shown profile's InstallationId equals
        /// this device's setting, and the profile's user name otherwise. It reads ProfiloEnt
        /// without a null check, so VisualizzaProfilo assigns it before raising this property.
        /// </summary>
        public string ProfiloPageHeader
        {
            get
            {
                if (ProfiloEnt.InstallationId == Impostazioni.InstallationId)
                {
                    return AppResources.profilouser;
                }
                else
                {
                    return ProfiloEnt.UserName;
                }
            }
        }

        public RelayCommand CaricaAltriEventiCommand { get; private set; }
        /// <summary>
        /// Appends the next page of the current profile's events to the existing list.
        /// </summary>
        private async void CaricaAltriEventi()
        {
            Global.ModuloAttuale = "ProfiloModel";
            Global.RoutineAttuale = nameof(CaricaAltriEventi);
            BusyRunning = true;
            await Global.AttendiInizizializzazione();
            ProblemaRicezioneDati(false);
            await ElencoEventi(ProfiloEnt.InstallationId, true);
            // This overrides the visibility MostraEventiUser took from the service result. For
            // example, 20 events gives 20 % 10 == 0, so the button stays; 23 events gives 3, so it
            // hides.
            CaricaAltriEventiIsVisible = eventiUserList.Count() % numeroMaxEventiPerPagina == 0;           
            BusyRunning = false;
        }
        /// <summary>
        /// The load-more button follows the service's boolean result, then the page rebuilds from
        /// the whole list.
        /// </summary>
        private void MostraEventiUser(bool ret)
        {
            CaricaAltriEventiIsVisible = ret;
            ProfilePage.CreaProfileList(eventiUserList);
        }
        /// <summary>
        /// For a first-page load, the first call (last argument true) fills the list without
        /// progress reporting. If that yields nothing, a second call with false runs while progress
        /// is shown, and only its result is displayed. Otherwise the first result is shown at once
        /// and a second call with false refreshes it in the background.
        /// </summary>
        private async Task ElencoEventi(string installationId, bool aggiungiEventi)
        {
            bool ret = false;
            if (!aggiungiEventi)
            {
                eventiUserList = new List<UserEvent>();
                ret = await eventiCloud.ElencoEventiUser(installationId, "", 0, eventiUserList, numeroMaxEventiPerPagina, true);
                // When the first call left the list empty, the user waits for the
                // progress-reporting call into that same list before anything is shown.
                if (eventiUserList == null || eventiUserList.Count() == 0)
                {
                    DownloadProgress = 0;
                    DownloadProgressVisible = true;
                    // The handler is attached just before the call and removed right after it, so
                    // progress values come only from this fetch.
                    eventiCloud.DownloadProgress += eventiUserList_DownloadProgress;
                    ret = await eventiCloud.ElencoEventiUser(installationId, "", 0, eventiUserList, numeroMaxEventiPerPagina, false);
                    eventiCloud.DownloadProgress -= eventiUserList_DownloadProgress;
                    DownloadProgressVisible = false;
                    MostraEventiUser(ret);
                }
                else
                {
                    MostraEventiUser(ret);
                    // Not awaited, so ElencoEventi returns and the busy flag clears while this
                    // refresh is still running. It runs on the main thread, so the page and the
                    // shown list change one step after another with the page's own loads.
                    List<UserEvent> eventiMostrati = eventiUserList;
                    Device.InvokeOnMainThreadAsync(async () =>
                    {
                        // Filling a separate list keeps the shown events in place while loading.
                        // They are replaced only when the refresh returns at least one event, so
                        // an empty or null result never clears them. The fresh first page takes
                        // the cached one's place in the same list, so a page loaded meanwhile
                        // stays after it; a list that a later open or refresh has put in its
                        // place is left alone.
                        List<UserEvent> eventiUserListTmp = new List<UserEvent>();
                        DownloadProgressVisible = true;
                        eventiCloud.DownloadProgress += eventiUserList_DownloadProgress;
                        ret = await eventiCloud.ElencoEventiUser(installationId, "", 0, eventiUserListTmp, numeroMaxEventiPerPagina, false);
                        eventiCloud.DownloadProgress -= eventiUserList_DownloadProgress;
                        DownloadProgressVisible = false;
                        if(eventiUserListTmp != null && eventiUserListTmp.Count > 0 && eventiUserList == eventiMostrati)
                        {
                            // Example: the shown list holds 10 events from the first call plus 10
                            // appended by a load-more, and the refresh returns 10. The code
                            // removes the first min(20, 10) = 10 and inserts the fresh 10, leaving
                            // the fresh 10 followed by the appended 10. With only 4 shown events,
                            // it removes all 4.
                            eventiUserList.RemoveRange(0, System.Math.Min(eventiUserList.Count, numeroMaxEventiPerPagina));
                            eventiUserList.InsertRange(0, eventiUserListTmp);
                            MostraEventiUser(ret);
                        }
                    });                    
                }                
            }
            else
            {
                // The offset is the current Count. With 20 events loaded, the request starts at 20
                // and the next page is appended to the same list.
                DownloadProgress = 0;
                DownloadProgressVisible = true;
                eventiCloud.DownloadProgress += eventiUserList_DownloadProgress;
                ret = await eventiCloud.ElencoEventiUser(installationId, "", eventiUserList.Count(), eventiUserList, numeroMaxEventiPerPagina, false);
                eventiCloud.DownloadProgress -= eventiUserList_DownloadProgress;
                DownloadProgressVisible = false;
                MostraEventiUser(ret);
            }
            // Usage is recorded as "add" for appended pages and "start" for first-page loads. On
            // the background-refresh path this happens when ElencoEventi returns, not when the
            // refresh finishes.
            if (aggiungiEventi)
            {
                App.MainModel.AggiungiUtilizzoApp("prof", "list", "add");
            }
            else
            {
                App.MainModel.AggiungiUtilizzoApp("prof", "list", "start");
            }
        }
        public double ElencoEventiOpacity
        {
            set
            {
                _elencoEventiOpacity = value;
                RaisePropertyChanged(nameof(ElencoEventiOpacity));
            }
            get
            {
                return _elencoEventiOpacity;
            }
        }
        public bool ElencoEventiIsEnabled
        {
            set
            {
                _elencoEventiIsEnabled = value;
                RaisePropertyChanged(nameof(ElencoEventiIsEnabled));
            }
            get
            {
                return _elencoEventiIsEnabled;
            }
        }

        public bool CaricaAltriEventiIsVisible
        {
            set
            {
                _caricaEventiPostIsVisible = value;
                RaisePropertyChanged(nameof(CaricaAltriEventiIsVisible));
            }
            get
            {
                return _caricaEventiPostIsVisible;
            }
        }
        public bool EditUserImageIsVisible
        {
            set
            {
                _editUserImageIsVisible = value;
                RaisePropertyChanged(nameof(EditUserImageIsVisible));
            }
            get
            {
                return _editUserImageIsVisible;
            }
        }        

        public RelayCommand EliminaEventoCommand { get; private set; }
        /// <summary>
        /// Asks for confirmation on the main view, with the app name as title after "&lt;team&gt;"
        /// is replaced by App.SquadraApp. Declining changes nothing. After a confirmed attempt the
        /// options panel closes whether or not the delete succeeded.
        /// </summary>
        private async void EliminaEvento()
        {
            Global.ModuloAttuale = "ProfiloModel";
            Global.RoutineAttuale = nameof(EliminaEvento);
            if (await ((Page)App.MainModel.View).DisplayAlert(AppResources.appname.Replace("<team>", App.SquadraApp), 
                AppResources.richiestaeliminaevento, AppResources.si, "No"))
            {
                BusyRunning = true;
                await Global.AttendiInizizializzazione();
                // Uses a new service instance from the factory, not the eventiCloud field.
                bool ret = await App.CreateService.CloudService().DeleteEventoUser(EventoAttuale);
                if (ret)
                {
                    // The event stays in eventiUserList and is only marked IsEnabled false.
                    EventoAttuale.IsEnabled = false;
                    App.MainModel.AggiungiUtilizzoApp("prof", "delete", EventoAttuale.ObjectId);
                }
                BusyRunning = false;
                OpzioniEventoIsVisible = false;
            }
        }

        public RelayCommand<string> CambiaVisibilitaEventoCommand { get; private set; }
        /// <summary>
        /// Sends a new UserEvent carrying only the object id, reference id and category, along with
        /// the new visibility string. The local EventoAttuale changes only when the service reports
        /// success.
        /// </summary>
        private async void CambiaVisibilitaEvento(string nuovaVisibilita)
        {
            Global.ModuloAttuale = "ProfiloModel";
            Global.RoutineAttuale = nameof(CambiaVisibilitaEvento);
            BusyRunning = true;
            await Global.AttendiInizizializzazione();
            // This local shadows the eventiCloud field for the rest of the method.
            ICloudService eventiCloud = App.CreateService.CloudService();
            UserEvent eventoUser = new UserEvent
            {
                ObjectId = EventoAttuale.ObjectId,
                Ref_ObjectId = EventoAttuale.Ref_ObjectId,
                CategoriaEvento = EventoAttuale.CategoriaEvento
            };
            bool ret = await eventiCloud.UpdateVisibilityEventoUser(eventoUser, nuovaVisibilita);
            if (ret)
            {
                EventoAttuale.Visibilita = nuovaVisibilita;
                App.MainModel.AggiungiUtilizzoApp("prof", "change", EventoAttuale.ObjectId);
            }
            BusyRunning = false;
            OpzioniEventoIsVisible = false;
        }       

        /// <summary>
        /// Falls back to the bundled "avatar.png" when no avatar link is set. Either string becomes
        /// an ImageSource through the implicit string conversion, and no change notification is
        /// raised for this property.
        /// </summary>
        public ImageSource Avatar
        {
            get
            {
                if (Impostazioni.AvatarLink == null)
                {
                    return "avatar.png";
                }
                else
                {
                    return Impostazioni.AvatarLink;
                }
            }
        }

        public double ImmaginePostWidth
        {
            set
            {
                _immaginePostWidth = value;
                RaisePropertyChanged(nameof(ImmaginePostWidth));
            }
            get
            {
                return _immaginePostWidth;
            }
        }
        public double ImmaginePostHeight
        {
            set
            {
                _immaginePostHeight = value;
                RaisePropertyChanged(nameof(ImmaginePostHeight));
            }
            get
            {
                return _immaginePostHeight;
            }
        }

        private bool _opzioniEventoIsVisible;
        /// <summary>
        /// The setter marks EventoAttuale, so EventoAttuale must be assigned before the panel is
        /// opened for the check mark to land on the right event.
        /// </summary>
        public bool OpzioniEventoIsVisible
        {
            set
            {
                _opzioniEventoIsVisible = value;
                RaisePropertyChanged(nameof(OpzioniEventoIsVisible));
                // The list stays enabled either way. Only the opacity and the current event's
                // checked mark follow the panel state: dimmed while the panel is open.
                if (!_opzioniEventoIsVisible)
                {
                    ElencoEventiIsEnabled = true;
                    ElencoEventiOpacity = 1;
                    if (EventoAttuale != null)
                    {
                        EventoAttuale.IsChecked = false;
                    }
                }
                else
                {
                    ElencoEventiIsEnabled = true;
                    ElencoEventiOpacity = 0.7;
                    if (EventoAttuale != null)
                    {
                        EventoAttuale.IsChecked = true;
                    }
                }
            }
            get
            {
                return _opzioniEventoIsVisible;
            }
        }

        /// <summary>
        /// Scales progress as Progr * 340 / Totale. For example, Progr 5 of Totale 10 gives 5 * 340
        /// / 10 = 170.
        /// </summary>
        private void eventiUserList_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            DownloadProgress = e.Progr * 340 / e.Totale;
        }
    }
}
