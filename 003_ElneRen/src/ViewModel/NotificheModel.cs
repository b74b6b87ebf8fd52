namespace ElneRen.ViewModel
{
    using ElneRen.Common;
    using ElneRen.Entities;
    using ElneRen.Resx;
    using ElneRen.Services;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    /// <summary>
    /// View model for the notification list: loads it, counts unread items for the toolbar badge,
    /// opens a notification and deletes one or all. Every cloud call passes
    /// init: false.
    /// </summary>
    public class NotificheModel : ModelBase
    {
        #region Proprietà
        private ICloudService ParseServiceNotifiche = null;

        private int numeroNotifiche;
        private IList<NotificheEnt> notificheList;
        private bool nessunaNotificaIsVisible;
        #endregion

        /// <summary>
        /// Classe per la gestione delle notifiche
        /// </summary>
        public NotificheModel()
        {
            #region Inizializzazione commands
            this.ContaNotificheCommand = new AsyncCommand(ContaNotifiche, canExecute: CanContaNotifiche);
            this.ElencoNotificheCommand = new AsyncCommand<bool>(ElencoNotifiche, canExecute: CanElencoNotifiche);
            this.VisualizzaNotificaCommand = new AsyncCommand<NotificheEnt>(VisualizzaNotifica, canExecute: CanVisualizzaNotifica);
            this.EliminaNotificaCommand = new AsyncCommand<NotificheEnt>(EliminaNotifica, canExecute: CanEliminaNotifica);
            this.EliminaTutteLeNotificheCommand = new AsyncCommand(EliminaTutteLeNotifiche, canExecute: CanEliminaTutteLeNotifiche);
            #endregion

            // Inizializzazione properties
            if (ParseServiceNotifiche == null)
            {
                // The service is obtained once per instance, and every command uses it.
                ParseServiceNotifiche = App.CreateService.CloudService();
            }
        }

        #region Properties
        /// <summary>
        /// Imposta o restituisce il numero delle notifiche (indipendentemente dal fatto che siano state visualizzate o meno)
        /// </summary>
        public int NumeroNotifiche
        {
            get { return this.numeroNotifiche;  }
            // The setter raises no PropertyChanged, so bindings to NumeroNotifiche do not refresh
            // when it changes.
            set { this.numeroNotifiche = value; }
        }

        /// <summary>
        /// Imposta o restituisce l'elenco delle notifiche
        /// </summary>
        public IList<NotificheEnt> NotificheList
        {
            get { return this.notificheList; }
            set
            {
                this.notificheList = value;
                this.RaisePropertyChanged("NotificheList");
            }
        }

        /// <summary>
        /// Imposta o restituisce se deve essere visualizzato o meno un messaggio indicante che non vi sono notifiche
        /// </summary>
        public bool NessunaNotificaIsVisible
        {
            get { return this.nessunaNotificaIsVisible; }
            set
            {
                this.nessunaNotificaIsVisible = value;
                this.RaisePropertyChanged("NessunaNotificaIsVisible");
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Restituisce il comando per la gestione del conta notifiche
        /// </summary>
        public AsyncCommand ContaNotificheCommand { get; private set; }

        /// <summary>
        /// Restituisce se il comando ContaNotifiche può essere eseguito
        /// </summary>
        /// <returns>Vero se il comando può essere eseguito</returns>
        private bool CanContaNotifiche()
        {
            // per il momento lo lascio sempre eseguibile
            return true;
        }

        /// <summary>
        /// Comando per il recupero e la valorizzazione del numero di notifiche
        /// </summary>
        private async Task ContaNotifiche()
        {
            // Writes the backing field directly, so no change notification is raised for the
            // count.
            this.numeroNotifiche = await this.ParseServiceNotifiche.ContaNotifiche(init: false);
        }

        /// <summary>
        /// Restituisce il comando per la gestione dell'elenco notifiche
        /// </summary>
        public AsyncCommand<bool> ElencoNotificheCommand { get; private set; }

        /// <summary>
        /// Restituisce se il comando ElencoNotifiche può essere eseguito
        /// </summary>
        /// <returns>Vero se il comando può essere eseguito</returns>
        private bool CanElencoNotifiche()
        {
            // per il momento lo lascio sempre eseguibile
            return true;
        }

        /// <summary>
        /// Comando per l'elenco delle notifiche disponibili
        /// </summary>
        private async Task ElencoNotifiche(bool eseguiElenco)
        {
            // With false the list becomes an empty list rather than null, so the Count check at
            // the end still works.
            if( eseguiElenco)
            {
                // Waits 100 ms before the remote call, so control returns to the caller before the
                // fetch starts.
                await Task.Delay(100);
                // Assigned to the field, not the property, so the view is notified only once,
                // after the descriptions below are filled in.
                this.notificheList = await this.ParseServiceNotifiche.GetListNotifiche(init: false);

                foreach (NotificheEnt notificaEnt in this.NotificheList)
                {
                    // Categories other than post, news and match keep the Descrizione values they
                    // arrived with. For news and match, TipoEvento "reply" selects the reply text
                    // and any other value selects the followed-item text. In both cases Data1
                    // becomes the second line.
                    switch (notificaEnt.Category)
                    {
                        case "post":
                            notificaEnt.Descrizione1 = AppResources.replicatoaltuopost;
                            // Post notifications have no second description line.
                            notificaEnt.Descrizione2 = "";

                            break;
                        case "news":
                            if (notificaEnt.TipoEvento == "reply")
                            {
                                notificaEnt.Descrizione1 = AppResources.replicaaltuocommentonotizia;
                                notificaEnt.Descrizione2 = notificaEnt.Data1;
                            }
                            else
                            {
                                notificaEnt.Descrizione1 = AppResources.commentonotiziaseguita; // 'Commento notizia seguita'
                                notificaEnt.Descrizione2 = notificaEnt.Data1;
                            }
                            break;
                        case "match":
                            if (notificaEnt.TipoEvento == "reply")
                            {
                                notificaEnt.Descrizione1 = AppResources.replicacommentopartita;
                                notificaEnt.Descrizione2 = notificaEnt.Data1;
                            }
                            else
                            {
                                notificaEnt.Descrizione1 = AppResources.commentopartitaseguita; // 'Commento partita seguita'
                                notificaEnt.Descrizione2 = notificaEnt.Data1;
                            }
                            break;
                    }
                }

                // Single notification after all descriptions are set, so the list shows the final
                // texts.
                this.RaisePropertyChanged("NotificheList");

                // Recomputes the unread badge from the freshly loaded items.
                this.AggiornaContatoreNotifiche();
            }
            else
            {
                this.NotificheList = new List<NotificheEnt>();
            }
            
            // Runs on both branches. It is true when the fetch returned no items or when the list
            // was cleared.
            this.NessunaNotificaIsVisible = (this.NotificheList.Count == 0);
        }

        /// <summary>
        /// Metodo per il ricalcolo dell'icona delle notifiche
        /// </summary>
        public void AggiornaContatoreNotifiche()
        {
            // Only unread items count toward the badge. The total count is not touched here.
            int numeroNonVisualizzate = 0;
            // Expects the list to have been loaded or assigned first.
            foreach (NotificheEnt notificaEnt in this.notificheList)
            {
                if( !notificaEnt.Visualizzata)
                {
                    numeroNonVisualizzate++;
                }
            }

            // Aggiornamento della toolbar con il numero di notifiche aggiornato
            App.NotizieModel.View.CreaToolbar(numeroNonVisualizzate);

            // The empty message follows the list count, whether the items are read or not.
            this.NessunaNotificaIsVisible = (this.notificheList.Count == 0);
        }

        public AsyncCommand<NotificheEnt> VisualizzaNotificaCommand { get; private set; }

        /// <summary>
        /// Metodo per la verifica se il comando <see cref="VisualizzaNotificaCommand"/> può essere eseguito
        /// </summary>
        /// <returns>Vero se il comando può essere eseguito</returns>
        private bool CanVisualizzaNotifica()
        {
            return true;
        }

        /// <summary>
        /// Gestore del comando <see cref="VisualizzaNotificaCommand"/>
        /// </summary>
        private async Task VisualizzaNotifica(NotificheEnt notificaEnt)
        {
            // Busy is set before the delay, so the indicator is up while navigation runs.
            this.BusyRunning = true;
            await Task.Delay(100);

            // An unknown category skips navigation, but the notification is still marked as seen
            // and the list is still closed.
            switch (notificaEnt.Category)
            {
                case "post": // notifiche di risposta per i propri post
                    {
                        // Data1 is passed to PostCommand as its parameter.
                        App.MainModel.PostCommand.Execute(notificaEnt.Data1);
                    }
                    break;
                case "news": // notifiche di risposta per i propri commenti
                    {
                        // Id is left empty. Data1 goes to Fonte and Data2 to DataId.
                        CommentiEventArgs datiEvento = new CommentiEventArgs();
                        datiEvento.Id = "";
                        datiEvento.Tipo = "news";
                        datiEvento.Fonte = notificaEnt.Data1;
                        datiEvento.DataId = notificaEnt.Data2;

                        App.MainModel.CommentiCommand.Execute(datiEvento);
                    }
                    break;
                case "match": // notifiche per i commenti delle partite
                    {
                        // Both steps are awaited in order, so comments are enabled only after the
                        // live score for Data2 has loaded.
                        await App.MainModel.LiveScore_task(notificaEnt.Data2);
                        await App.LiveScoreModel.AbilitaCommentiCommand.Execute("");
                    }
                    break;
            }
            

            // Marks the notification as seen on the cloud side. The local flag and badge below are
            // set after this call, not from its result.
            this.ParseServiceNotifiche.AggiornaNotifica(notificaEnt, true, init: false);

            notificaEnt.Visualizzata = true;
            this.AggiornaContatoreNotifiche();

            this.BusyRunning = false;
            // The list is closed last, after the badge has been updated.
            App.NotizieModel.ChiudiElencoNotificheCommand.Execute("");
        }

        public AsyncCommand<NotificheEnt> EliminaNotificaCommand { get; private set; }

        /// <summary>
        /// Metodo per la verifica se il comando <see cref="EliminaNotificaCommand"/> può essere eseguito
        /// </summary>
        /// <returns>Vero se il comando può essere eseguito</returns>
        private bool CanEliminaNotifica()
        {
            return true;
        }

        /// <summary>
        /// Gestore del comando <see cref="EliminaNotificaCommand"/>
        /// </summary>
        private async Task EliminaNotifica(NotificheEnt notificaEnt)
        {
            this.BusyRunning = true;
            await Task.Delay(100);

            // creazione dell'array su cui effettuare la cancellazione
            List<NotificheEnt> notificheList = new List<NotificheEnt>();
            // DisabilitaNotifiche takes a List, so the single item is wrapped in a list of one.
            notificheList.Add(notificaEnt);

            await this.ParseServiceNotifiche.DisabilitaNotifiche(notificheList, init: false);

            // Remove changes the list in place without any notification.
            this.NotificheList.Remove(notificaEnt);
            // ToList makes a new instance, so the setter raises PropertyChanged with a different
            // reference and the view rebinds.
            this.NotificheList = this.NotificheList.ToList();
            this.AggiornaContatoreNotifiche();

            this.BusyRunning = false;
        }

        /// <summary>
        /// Restituisce il comando per la gestione dell'eliminazione di tutte le notifiche
        /// </summary>
        public AsyncCommand EliminaTutteLeNotificheCommand { get; private set; }

        /// <summary>
        /// Restituisce se il comando EliminaTutteLeNotifiche può essere eseguito
        /// </summary>
        /// <returns>Vero se il comando può essere eseguito</returns>
        private bool CanEliminaTutteLeNotifiche()
        {
            // per il momento lo lascio sempre eseguibile
            return true;
        }

        /// <summary>
        /// Comando per l'eliminazione di tutte le notifiche
        /// </summary>
        private async Task EliminaTutteLeNotifiche()
        {
            // A null or empty list returns at once, with no busy indicator and no cloud call.
            if (this.notificheList == null || this.notificheList.Count == 0)
            {
                return;
            }

            this.BusyRunning = true;
            await Task.Delay(100);

            // The cast requires the stored list to be a List<NotificheEnt>; any other IList
            // implementation throws InvalidCastException here.
            await this.ParseServiceNotifiche.DisabilitaNotifiche((List<NotificheEnt>)this.notificheList, init: false);

            this.NotificheList.Clear();
            // Reassigning an empty copy raises PropertyChanged. The badge update that follows then
            // counts zero unread and shows the empty message.
            this.NotificheList = this.notificheList.ToList();
            this.AggiornaContatoreNotifiche();
             
            this.BusyRunning = false;
        }
        #endregion
    }
}
