/*
 * Shows one poll and lets the user cast or change a vote. VisualizzaSondaggio loads the poll
 * through the cloud service when forced or not yet loaded, then reads the earlier answer from
 * device settings under "sondaggio_{Id}" and ticks it. SettaRisposta records a pick and
 * re-evaluates whether sending is allowed. InviaVoto removes the old vote if there is one, adds
 * the new one, updates local counts and the stored index, then closes the page. The fields
 * oldIndex and newIndex, where -1 means none, are shared by these three steps.
 */
using GalaSoft.MvvmLight.Command;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Resx;
using ElneRen.Services;
using ElneRen.Views;
using Plugin.Settings;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Forms;

namespace ElneRen.ViewModel
{
    public class DettaglioSondaggioModel : ModelBase
    {
        private ICloudService ParseServiceSondaggi;
        private SondaggioEnt.RisposteEnt rispostaEnt;

        private SondaggioEnt sondaggioEnt;
        /// <summary>
        /// oldIndex is the answer stored on the device, the vote already sent; newIndex is the one
        /// picked on screen.
        /// </summary>
        private int oldIndex = -1;
        private int newIndex = -1;
        public DettaglioSondaggioModel()
        {
            VisualizzaSondaggioCommand = new AsyncCommand<bool>(VisualizzaSondaggio, CanVisualizzaSondaggio);
            InviaVotoCommand = new RelayCommand(InviaVoto, CanInviaVotoCommand);
            ParseServiceSondaggi = App.CreateService.CloudService();
        }
        public void Inizializza()
        {
        }
        public AsyncCommand<bool> VisualizzaSondaggioCommand { get; private set; }

        private bool CanVisualizzaSondaggio()
        {
            return true;
        }

        /// <summary>
        /// Legge il singolo sondaggio
        /// </summary>
        public async Task VisualizzaSondaggio(bool forzaRilettura)
        {
            // BusyRunning stays true until the end, so CanInviaVotoCommand refuses sending while
            // the poll loads.
            BusyRunning = true;
            await Global.AttendiInizizializzazione();
            // Clears any earlier error state; it is set again only if reading throws.
            ProblemaRicezioneDati(false);
            try
            {
                if (forzaRilettura || sondaggioEnt == null)
                {
                    sondaggioEnt = await LeggiSondaggio(sondaggioEnt.Id);
                }
                RaisePropertyChanged("SondaggiList");
            }
            catch (Exception ex)
            {
                ProblemaRicezioneDati(true);
            }


            //leggo la risposta dall'utente
            oldIndex = CrossSettings.Current.GetValueOrDefault<int>($"sondaggio_{sondaggioEnt.Id}", -1);
            // FirstOrDefault gives null when there is no stored vote (-1) or no answer has that
            // index, so nothing is ticked.
            rispostaEnt = sondaggioEnt.RisposteList.Where(s => s.Index == oldIndex).FirstOrDefault();
            if (rispostaEnt != null)
            {
                rispostaEnt.IsChecked = true;
            }

            RaisePropertyChanged("SondaggioEnt");
            // The stored vote may now match or differ from the pick, so the send button's state is
            // recomputed.
            InviaVotoCommand.RaiseCanExecuteChanged();
            BusyRunning = false;
        }

        public void SettaRisposta(SondaggioEnt.RisposteEnt risposteEnt)
        {
            newIndex = risposteEnt.Index;
            // Exactly one answer ends up ticked: the one whose Index matches the pick.
            foreach (var risposta in sondaggioEnt.RisposteList)
            {
                if (risposta.Index == risposteEnt.Index)
                {
                    risposta.IsChecked = true;
                }
                else
                {
                    risposta.IsChecked = false;
                }
            }
            this.rispostaEnt = risposteEnt;
            RaisePropertyChanged("SondaggioEnt");
            InviaVotoCommand.RaiseCanExecuteChanged();
        }
        public RelayCommand InviaVotoCommand { get; private set; }
        public bool CanInviaVotoCommand()
        {
            // Sending is allowed only for a real pick that differs from the stored vote while
            // nothing is running; e.g. stored 2 and picked 2 gives false, picked 3 gives true.
            if (newIndex != -1 && oldIndex != newIndex && !BusyRunning)
            {
                return true;
            }
            return false;
        }
        public async void InviaVoto()
        {
            BusyRunning = true;
            // Raised right after setting BusyRunning so the button disables before the first
            // await.
            InviaVotoCommand.RaiseCanExecuteChanged();
            await Global.AttendiInizizializzazione();
            ProblemaRicezioneDati(false);
            //controllo se è stata selezionata qualche risposta
            var ris = sondaggioEnt.RisposteList.Where(s => s.IsChecked).FirstOrDefault();
            if (ris != null)
            {
                if (Global.VibrationService.CanVibrate)
                {
                    Global.VibrationService.Vibrate();
                }
                try
                {
                    // The first vote only adds. A change removes the old vote and then adds the
                    // new one. Local state is adjusted after each call returns without throwing.
                    if (oldIndex == -1)
                    {
                        await InviaVoto(sondaggioEnt, newIndex);
                        // Index is used as a list position here, so an answer's Index must equal
                        // its place in RisposteList.
                        sondaggioEnt.RisposteList[newIndex].NumeroVoti++;
                    }
                    else
                    {
                        await RimuoviVoto(sondaggioEnt, oldIndex);
                        sondaggioEnt.RisposteList[oldIndex].NumeroVoti--;
                        // The stored vote is cleared before the new one is sent, so if that send
                        // throws the device holds no vote and the next attempt takes the
                        // first-vote path.
                        CrossSettings.Current.AddOrUpdateValue($"sondaggio_{sondaggioEnt.Id}", -1);
                        oldIndex = -1;
                        await InviaVoto(sondaggioEnt, newIndex);
                        sondaggioEnt.RisposteList[newIndex].NumeroVoti++;
                    }
                    sondaggioEnt.TuoVoto = sondaggioEnt.RisposteList.ElementAt(newIndex).Testo;

                    App.NotizieModel.SondaggioEnt = sondaggioEnt;

                    // Saved only after the server calls return without throwing, so reopening the
                    // poll ticks this answer.
                    CrossSettings.Current.AddOrUpdateValue($"sondaggio_{sondaggioEnt.Id}", newIndex);
                    oldIndex = newIndex;
                    App.SondaggiModel.AggiornaSondaggiCommand.Execute("");

                    // Records the user's vote on a background task that is not awaited; failures
                    // there are swallowed and the page closes without waiting. It reads oldIndex,
                    // which already equals newIndex.
                    var action = new Task(async () =>
                    {
                        try
                        {
                            await InserisciVotoUser(sondaggioEnt, oldIndex);
                        }
                        catch (Exception)
                        {
                        }
                    });
                    action.Start();

                    await View.Navigation.PopAsync();

                }
                catch (Exception ex)
                {
                    // A failure in the server calls or in navigation shows the data-error state;
                    // counts changed before the failure stay changed.
                    ProblemaRicezioneDati(true);
                }
            }
            BusyRunning = false;
            InviaVotoCommand.RaiseCanExecuteChanged();
        }

        public SondaggioEnt SondaggioEnt
        {
            get { return sondaggioEnt; }
            set
            {
                sondaggioEnt = value;
                RaisePropertyChanged("SondaggioEnt");
            }
        }


        public async Task<SondaggioEnt> LeggiSondaggio(string idSondaggio)
        {
            DownloadProgress = 0;
            DownloadProgressVisible = true;
            // The progress handler is attached for the download and detached after it, so repeated
            // reloads don't stack handlers.
            ParseServiceSondaggi.DownloadProgress += ParseServiceSondaggi_DownloadProgress;
            var sondaggi = await ParseServiceSondaggi.GetSondaggio(idSondaggio, false);
            DownloadProgressVisible = false;
            ParseServiceSondaggi.DownloadProgress -= ParseServiceSondaggi_DownloadProgress;
            return sondaggi;
        }

        public async Task<bool> InviaVoto(SondaggioEnt sondaggioEnt, int indexRisposta)
        {
            return await ParseServiceSondaggi.InviaVotoSondaggio(sondaggioEnt, indexRisposta);
        }
        public async Task<bool> RimuoviVoto(SondaggioEnt sondaggioEnt, int indexRisposta)
        {
            return await ParseServiceSondaggi.RimuoviVotoSondaggio(sondaggioEnt, indexRisposta);
        }
        public async Task<bool> InserisciVotoUser(SondaggioEnt sondaggioEnt, int indexRisposta)
        {
            return await ParseServiceSondaggi.InserisciVotoUserSondaggio(sondaggioEnt, indexRisposta);
        }
        private void ParseServiceSondaggi_DownloadProgress(object sender, Services.DownloadProgressEventArgs e)
        {
            // Scales progress to a 0–340 range: 50 of 100 gives 170.
            DownloadProgress = e.Progr * 340 / e.Totale;
        }
    }
}
