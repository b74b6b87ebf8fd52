/*
 * Shows a team's player roster and per-player detail pages with vote entry. VisualizzaRosaSquadra
 * loads the players of Global.SquadraSelezionata, then their votes, then asks View to build the
 * roster. DettaglioGiocatori pushes a detail page and selects a player by name, and the next and
 * previous commands move a wrapping index over the same RosaSquadraList. VotaGiocatore sends the
 * detail player's vote through a second service instance, then reloads the roster with forced
 * reading. View must be set before the roster is shown or a detail page is opened.
 */
using GalaSoft.MvvmLight.Command;
using ElneRen.Entities;
using ElneRen.Services;
using ElneRen.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ElneRen.Common;

namespace ElneRen.ViewModel
{
    public class RosaSquadraModel : ModelBase
    {
        /// <summary>
        /// Two service instances: this one reads players and votes, and the second is used only to
        /// send a vote.
        /// </summary>
        private ICloudService ParseServiceRosa;
        private ICloudService ParseServiceVoti;

        public RosaSquadraModel()
        {
            VisualizzaRosaSquadraCommand = new RelayCommand<bool>(VisualizzaRosaSquadra, CanVisualizzaRosaSquadra);
            DettaglioGiocatoriCommand = new RelayCommand<string>(DettaglioGiocatori, CanDettaglioGiocatori);
            GiocatoreSuccessivoCommand = new RelayCommand<string>(GiocatoreSuccessivo, CanGiocatoreSuccessivo);
            GiocatorePrecedenteCommand = new RelayCommand<string>(GiocatorePrecedente, CanGiocatorePrecedente);
            VotaGiocatoreCommand = new RelayCommand(VotaGiocatore, CanVotaGiocatore);
            ParseServiceRosa = App.CreateService.CloudService();
            ParseServiceVoti = App.CreateService.CloudService();
        }

        /// <summary>
        /// Page that builds the roster and supplies the Navigation used to push detail pages.
        /// </summary>
        public RosaSquadraPage View { get; set; }
        public DettaglioGiocatorePage DettaglioView { get; set; }

        /// <summary>
        /// Most recently pushed detail page; it is replaced each time a detail is opened.
        /// </summary>
        private DettaglioGiocatorePage _dettaglioGiocatorePage;
        /// <summary>
        /// Position in RosaSquadraList of the player shown in detail. The name search sets it, and
        /// the next and previous commands move it.
        /// </summary>
        private int _giocatoreIndex;
        private int _votoGiocatore;
        private bool _invioVotoInCorso;
        private List<VotoGiocatoriEnt> _votoGiocatoriList;

        private List<GiocatoreEnt> _rosaSquadraList;
        private GiocatoreEnt _dettaglioGiocatore;
        private GiocatoreEnt _dettaglioGiocatoreSucc;
        private GiocatoreEnt _dettaglioGiocatorePrec;
        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }
        /// <summary>
        /// Reads the global selection on every access, so a new Global.SquadraSelezionata is used
        /// on the next load without any change notification.
        /// </summary>
        public SquadraEnt SquadraDaVisualizzare
        {
            get { return Global.SquadraSelezionata;  }
        }

        public RelayCommand<bool> VisualizzaRosaSquadraCommand { get; private set; }
        private bool CanVisualizzaRosaSquadra(bool forzaLettura)
        {
            return true;
        }
        /// <summary>
        /// Stops early when the player fetch returns null, since GetGiocatori has already flagged
        /// the problem. Votes are loaded only into a non-null roster.
        /// </summary>
        public async void VisualizzaRosaSquadra(bool forzaLettura)
        {
            Global.ModuloAttuale = nameof(RosaSquadraModel);
            Global.RoutineAttuale = nameof(VisualizzaRosaSquadra);
            BusyRunning = true;
            await Global.AttendiInizizializzazione();
            ProblemaRicezioneDati(false);
            await GetGiocatori(SquadraDaVisualizzare);
            if (RosaSquadraList == null)
            {
                BusyRunning = false;
                return;
            }
            await GetVotiGiocatori(SquadraDaVisualizzare, forzaLettura);
            if (RosaSquadraList == null)
            {
                ProblemaRicezioneDati(true);
                BusyRunning = false;
                return;
            }
            // Reassigns a new List object with the same players, so the setter raises a change
            // with a distinct reference before the page builds the roster.
            RosaSquadraList = RosaSquadraList.ToList();
            View.CreaRosaSquadra();
            App.MainModel.AggiungiUtilizzoApp("rosa", "list", SquadraDaVisualizzare.Nome);
            BusyRunning = false;
        }

        /// <summary>
        /// Casting both sides to object compares references, so the result is true only when the
        /// preferred and shown teams are the same instance; equal but distinct objects give false.
        /// </summary>
        public bool VotazioneGiocatoreIsVisible
        {
            get
            {
                return (object)Global.SquadraPreferita == (object)SquadraDaVisualizzare;
            }
        }

        public RelayCommand<string> GiocatoreSuccessivoCommand { get; private set; }
        private bool CanGiocatoreSuccessivo(string arg)
        {
            return true;
        }
        /// <summary>
        /// Wraps at the end. With 5 players, index 4 becomes 5 &gt; 4 and resets to 0. The name
        /// search that follows recomputes the index, so with duplicate names it lands on the first
        /// match.
        /// </summary>
        private void GiocatoreSuccessivo(string arg)
        {
            BusyRunning = true;
            ProblemaRicezioneDati(false);
            _giocatoreIndex++;
            if(_giocatoreIndex > _rosaSquadraList.Count - 1)
            {
                _giocatoreIndex = 0;
            }
            VisualizzaDettaglioGiocatori(_rosaSquadraList[_giocatoreIndex].Nome);
            BusyRunning = false;
        }
        public RelayCommand<string> GiocatorePrecedenteCommand { get; private set; }
        private bool CanGiocatorePrecedente(string arg)
        {
            return true;
        }
        /// <summary>
        /// Wraps at the start. With 5 players, index 0 becomes -1 and is set to Count - 1 = 4.
        /// </summary>
        private void GiocatorePrecedente(string arg)
        {
            BusyRunning = true;
            ProblemaRicezioneDati(false);
            _giocatoreIndex--;
            if (_giocatoreIndex < 0)
            {
                _giocatoreIndex = _rosaSquadraList.Count - 1;
            }
            VisualizzaDettaglioGiocatori(_rosaSquadraList[_giocatoreIndex].Nome);
            BusyRunning = false;
        }

        public RelayCommand<string> DettaglioGiocatoriCommand { get; private set; }
        private bool CanDettaglioGiocatori(string arg)
        {
            return true;
        }
        /// <summary>
        /// The detail page is pushed before the player is selected, so the detail properties are
        /// set after navigation completes.
        /// </summary>
        private async void DettaglioGiocatori(string arg)
        {
            BusyRunning = true;
            await Task.Delay(50);
            await Global.AttendiInizizializzazione();
            ProblemaRicezioneDati(false);
            _dettaglioGiocatorePage = new DettaglioGiocatorePage();
            await View.Navigation.PushAsync(_dettaglioGiocatorePage);
            VisualizzaDettaglioGiocatori(arg);
            BusyRunning = false;
        }
        /// <summary>
        /// Finds the player by Nome with a linear scan, counting the index as it goes, and picks
        /// wrapping neighbours. With 5 players: index 0 gives next 1 and previous 4; index 4 gives
        /// next 0 and previous 3; index 2 gives 3 and 1. If no name matches, the detail properties
        /// keep their old values and the index ends at Count. Usage is recorded in every case.
        /// </summary>
        private void VisualizzaDettaglioGiocatori(string arg)
        {
            _giocatoreIndex = 0;
            foreach (GiocatoreEnt item in _rosaSquadraList)
            {
                if (item.Nome == arg)
                {
                    DettaglioGiocatore = item;
                    if(_giocatoreIndex == RosaSquadraList.Count - 1)
                    {
                        DettaglioGiocatoreSucc = RosaSquadraList[0];
                        DettaglioGiocatorePrec = RosaSquadraList[_giocatoreIndex - 1];
                    }
                    else if(_giocatoreIndex == 0)
                    {
                        DettaglioGiocatoreSucc = RosaSquadraList[_giocatoreIndex + 1];
                        DettaglioGiocatorePrec = RosaSquadraList[RosaSquadraList.Count - 1];
                    }
                    else
                    {
                        DettaglioGiocatoreSucc = RosaSquadraList[_giocatoreIndex + 1];
                        DettaglioGiocatorePrec = RosaSquadraList[_giocatoreIndex - 1];
                    }
                    break;
                }
                _giocatoreIndex++;
            }
            App.MainModel.AggiungiUtilizzoApp("rosa", "dett", arg);
        }

        public int VotoGiocatore
        {
            set
            {
                _votoGiocatore = value;
            }
            get
            {
                return _votoGiocatore;
            }
        }
        public RelayCommand VotaGiocatoreCommand { get; private set; }
        private bool CanVotaGiocatore()
        {
            return true;
        }
        /// <summary>
        /// IsEnabled acts as a re-entry guard: a second invocation while a vote is being handled
        /// returns at once. A vote is sent only when PlayerId is non-empty and TuoVoto has a value
        /// above 0; a null or 0 vote just re-enables the command.
        /// </summary>
        private async void VotaGiocatore()
        {
            ProblemaRicezioneDati(false);
            if (!IsEnabled)
            {
                return;
            }
            this.IsEnabled = false;

            var playerId = DettaglioGiocatore.PlayerId;
            var tuoVoto = DettaglioGiocatore.TuoVoto;
            this.IsEnabled = false;
            if ((playerId != null && playerId != "") && tuoVoto.HasValue)
            {
                if (tuoVoto > 0)
                {
                    BusyRunning = true;
                    // The vote is filed under Global.SquadraPreferita, the same reference
                    // VotazioneGiocatoreIsVisible compares against.
                    if (!(await InviaVotoGiocatoreSuCloud(Global.SquadraPreferita, DettaglioGiocatore.PlayerId, DettaglioGiocatore.Nome, DettaglioGiocatore.TuoVoto.Value)))
                    {
                        ProblemaRicezioneDati(true);
                    }
                    else
                    {
                        // Reloads the roster with forced reading so the votes are fetched again.
                        // The command is async void, so IsEnabled returns to true before that
                        // reload finishes.
                        VisualizzaRosaSquadraCommand.Execute(true);
                    }
                    BusyRunning = false;
                }
            }
            IsEnabled = true;
        }

        public List<VotoGiocatoriEnt> VotoGiocatoriList
        {
            set
            {
                _votoGiocatoriList = value;
                RaisePropertyChanged(nameof(VotoGiocatoriList));
            }
            get
            {
                return _votoGiocatoriList;
            }
        }
        public List<GiocatoreEnt> RosaSquadraList
        {
            set
            {
                _rosaSquadraList = value;
                RaisePropertyChanged(nameof(RosaSquadraList));
            }
            get
            {
                return _rosaSquadraList;
            }
        }
        public GiocatoreEnt DettaglioGiocatore
        {
            set
            {
                _dettaglioGiocatore = value;
                RaisePropertyChanged(nameof(DettaglioGiocatore));
            }
            get
            {
                return _dettaglioGiocatore;
            }
        }
        public GiocatoreEnt DettaglioGiocatoreSucc
        {
            set
            {
                _dettaglioGiocatoreSucc = value;
                RaisePropertyChanged(nameof(DettaglioGiocatoreSucc));
            }
            get
            {
                return _dettaglioGiocatoreSucc;
            }
        }
        public GiocatoreEnt DettaglioGiocatorePrec
        {
            set
            {
                _dettaglioGiocatorePrec = value;
                RaisePropertyChanged(nameof(DettaglioGiocatorePrec));
            }
            get
            {
                return _dettaglioGiocatorePrec;
            }
        }

        /// <summary>
        /// A null result flags the data problem here, and VisualizzaRosaSquadra then checks
        /// RosaSquadraList for null and stops.
        /// </summary>
        public async Task GetGiocatori(SquadraEnt squadra)
        {
            RosaSquadraList = await ParseServiceRosa.GetGiocatori(squadra, false);
            if (RosaSquadraList == null)
            {
                ProblemaRicezioneDati(true);
            }
        }
        /// <summary>
        /// Uses Global.SquadraSelezionata for both calls. The first call passes true. If it returns
        /// null or nothing, or reading is forced, a second call with false is awaited and replaces
        /// the roster. Otherwise that second call runs on a thread-pool task that is not awaited.
        /// </summary>
        private async Task GetVotiGiocatori(SquadraEnt squadra, bool forzaLettura)
        {
            List<GiocatoreEnt> ret = await ParseServiceRosa.GetVotiGiocatori(Global.SquadraSelezionata, 
                RosaSquadraList, true, forzaLettura);
            if ((ret == null || ret.Count == 0) || forzaLettura)
            {
                List<GiocatoreEnt> rosaFinale = await ParseServiceRosa.GetVotiGiocatori(Global.SquadraSelezionata, 
                    RosaSquadraList, false, forzaLettura);
                RosaSquadraList = rosaFinale;
            }
            else
            {
                // The background result replaces whatever roster is current when it arrives, and
                // the setter raises its change notification from that task.
                Task.Run(async () =>
                {
                    List<GiocatoreEnt> rosaFinale = await ParseServiceRosa.GetVotiGiocatori(Global.SquadraSelezionata, 
                        RosaSquadraList, false, forzaLettura);
                    RosaSquadraList = rosaFinale;
                });
            }

        }
        /// <summary>
        /// Passes the vote straight to the vote service and returns its success flag.
        /// </summary>
        private async Task<bool> InviaVotoGiocatoreSuCloud(SquadraEnt squadra, string playerId, string playerName, double voto)
        {
            return await ParseServiceVoti.InviaVotoGiocatoreSuCloud(squadra, playerId, playerName, voto);
        }
    }
}
