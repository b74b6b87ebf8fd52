/*
 * Drives a paged list of surveys. It fetches pages of ten from the cloud service, keeps the
 * accumulated results in sondaggiAllList, and hands each batch to the bound SondaggiPage, which
 * also supplies the navigation stack for opening a survey's detail. A full reload resets the page
 * index to zero; it runs through VisualizzaSondaggi, the refresh command and toggling the
 * closed-survey filter. CaricaAltriSondaggi advances the index and appends. Both load paths go
 * through ElencoSondaggi, which listens to the service's progress event only while a fetch is
 * running. Loads and navigation call into View, so it has to be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Settings;
using Xamarin.Forms;
using ElneRen.Entities;
using ElneRen.Views;
using GalaSoft.MvvmLight.Command;
using ElneRen.Common;
using ElneRen.Services;

namespace ElneRen.ViewModel
{
    public class SondaggiModel : ModelBase
    {        
        private ICloudService ParseServiceSondaggi;

        /// <summary>
        /// Page size sent to the service. A returned batch of this size or more is what turns on
        /// the load-more flag.
        /// </summary>
        private int numSondaggiPerPagina = 10;
        /// <summary>
        /// Zero-based page index. A full reload resets it, and each load-more increments it. A
        /// failed load-more rolls it back so a retry asks for the same page.
        /// </summary>
        private int pageNumber = 0;

        public SondaggiModel() : base()
        {
            VisualizzaSondaggiCommand = new AsyncCommand(VisualizzaSondaggi);
            AggiornaSondaggiCommand = new RelayCommand(AggiornaSondaggi);
            ParticipaSondaggioCommand = new AsyncCommand<SondaggioEnt>(ParticipaSondaggio, CanParticipaSondaggio);

            CaricaAltriSondaggiCommand = new AsyncCommand(CaricaAltriSondaggi);

            ParseServiceSondaggi = App.CreateService.CloudService();
        }

        /// <summary>
        /// Fa partire la view
        /// </summary>
        public void Inizializza()
        {
            BusyRunning = false;
        }

        /// <summary>
        /// PAGINA SondaggiPage
        /// </summary>

        private SondaggiPage _view;
        public SondaggiPage View
        {
            get { return _view; }
            set
            {
                _view = value;
                RaisePropertyChanged("View");
            }
        }

        public AsyncCommand VisualizzaSondaggiCommand { get; private set; }
        public async Task VisualizzaSondaggi()
        {
            pageNumber = 0;

            BusyRunning = true;

            await Global.AttendiInizizializzazione();

            ProblemaRicezioneDati(false);

            // Records in the settings store that the surveys list has been shown. The value is
            // written even if the fetch below fails.
            CrossSettings.Current.AddOrUpdateValue("avvisosondaggi", true);

            try
            {
                sondaggiAllList = await ElencoSondaggi(_noSondaggiChiusi);

                // A full page suggests more may exist: 10 results turn the flag on and 7 turn it
                // off. If the total is an exact multiple of 10, the flag stays on after the last
                // page even when nothing remains.
                if (sondaggiAllList.Count() >= numSondaggiPerPagina)                
                    mostrCaricaAltriSondaggi = true;
                else
                    mostrCaricaAltriSondaggi = false;                

                // This call passes null, whereas load-more passes only the new batch. The flag
                // reaches the page as an argument because the backing field is set directly,
                // without a change notification.
                View.CreaListaSondaggi(null, mostrCaricaAltriSondaggi);                
            }
            catch (Exception)
            {
                ProblemaRicezioneDati(true);
            }
            
            BusyRunning = false;

            App.MainModel.AggiungiUtilizzoApp("sondaggi", "elenco", "");            
        }

        public RelayCommand AggiornaSondaggiCommand { get; private set; }
        public async void AggiornaSondaggi()
        {
            // Ignores refreshes while a load is in progress, so a second reload does not start on
            // top of the first.
            if (BusyRunning)
                return;

            await VisualizzaSondaggi();        
        }

        private IList<SondaggioEnt> sondaggiAllList;
        private IList<SondaggioEnt> sondaggiList;
        /// <summary>
        /// Recomputed on every read. It applies the closed-survey filter to the accumulated list
        /// and caches the result in sondaggiList. The id-based ParticipaSondaggio searches that
        /// cache, so it only sees surveys as of the last read of this property.
        /// </summary>
        public IList<SondaggioEnt> SondaggiList
        {
            get
            {
                if (sondaggiAllList == null)
                    sondaggiAllList = new List<SondaggioEnt>();

                if (_noSondaggiChiusi)
                    sondaggiList = sondaggiAllList.Where(s => !s.SondaggioChiuso).ToList();
                else
                    sondaggiList = sondaggiAllList.ToList();

                return sondaggiList;
            }        
        }
                
        private bool _noSondaggiChiusi = false;

        public bool NoSondaggiChiusi
        {
            get { return _noSondaggiChiusi; }
            set
            {
                _noSondaggiChiusi = value;

                RaisePropertyChanged("NoSondaggiChiusi");

                // Changing the filter reloads from page zero. The call is not awaited, so the
                // setter returns while the fetch is still running.
                VisualizzaSondaggi();
            }
        }

        public AsyncCommand CaricaAltriSondaggiCommand { get; private set; }

        private bool CanCaricaAltriSondaggi()
        {
            return true;                
        }

        public async Task CaricaAltriSondaggi()
        {
            pageNumber += 1;

            BusyRunning = true;

            await Global.AttendiInizizializzazione();

            ProblemaRicezioneDati(false);

            try
            {
                // Captured before the fetch because ElencoSondaggi overwrites sondaggiAllList with
                // just the new page. The concatenation below puts the earlier pages back in front
                // of it.
                IList<SondaggioEnt> sondaggiPrecedenti = sondaggiAllList;
                IList<SondaggioEnt> listSondaggi = await ElencoSondaggi(_noSondaggiChiusi);
                
                sondaggiAllList = sondaggiPrecedenti.Concat(listSondaggi).ToList();

                // Decided on the new batch alone, not on the accumulated total.
                if (listSondaggi.Count() >= numSondaggiPerPagina)
                    mostrCaricaAltriSondaggi = true;
                else
                    mostrCaricaAltriSondaggi = false;

                View.CreaListaSondaggi(listSondaggi, mostrCaricaAltriSondaggi);
            }
            catch (Exception)
            {
                // Undoes the increment so the next attempt requests the same page again.
                pageNumber -= 1;
                ProblemaRicezioneDati(true);
            }

            BusyRunning = false;

            App.MainModel.AggiungiUtilizzoApp("sondaggi", "elenco", "");
        }

        private bool mostrCaricaAltriSondaggi = false;
        public bool MostrCaricaAltriSondaggi
        {
            get { return mostrCaricaAltriSondaggi; }
            set
            {
                mostrCaricaAltriSondaggi = value;
                RaisePropertyChanged("MostrCaricaAltriSondaggi");
            }
        }

        public AsyncCommand<SondaggioEnt> ParticipaSondaggioCommand { get; private set; }

        private bool CanParticipaSondaggio()
        {
            return true;                
        }

        /// <summary>
        /// Opens the detail page for a survey object; a null survey does nothing. Surveys flagged
        /// DaNotizie are pushed onto the news page's navigation stack instead of this one. The
        /// detail model is filled and told to load only after the push completes.
        /// </summary>
        public async Task ParticipaSondaggio(SondaggioEnt sondaggioEnt)
        {
            if (sondaggioEnt != null)
            {
                if (Global.VibrationService.CanVibrate)
                    Global.VibrationService.Vibrate();

                DettaglioSondaggioPage page = new DettaglioSondaggioPage();
                if (!sondaggioEnt.DaNotizie)
                    await View.Navigation.PushAsync(page);
                else
                    await App.NotizieModel.View.Navigation.PushAsync(page);

                App.DettaglioSondaggiModel.SondaggioEnt = sondaggioEnt;                
                App.DettaglioSondaggiModel.VisualizzaSondaggioCommand.Execute(true);

                App.MainModel.AggiungiUtilizzoApp("sondaggi", "dettaglio", sondaggioEnt.Id);
            }
        }

        /// <summary>
        /// Finds the survey by id in the last filtered snapshot, sondaggiList. It marks the current
        /// page in Global and always pushes onto this view's stack; an unknown id does nothing.
        /// </summary>
        public async Task ParticipaSondaggio(string sondaggioId)
        {
            SondaggioEnt sondaggioEnt = sondaggiList.Where(s => s.Id == sondaggioId).FirstOrDefault();

            if (sondaggioEnt != null)
            {                
                Global.PaginaAttuale = Global.PagineAppEnum.DettaglioSondaggi;

                DettaglioSondaggioPage page = new DettaglioSondaggioPage();
                await View.Navigation.PushAsync(page);

                App.DettaglioSondaggiModel.SondaggioEnt = sondaggioEnt;                
                App.DettaglioSondaggiModel.VisualizzaSondaggioCommand.Execute(true);

                App.MainModel.AggiungiUtilizzoApp("sondaggi", "dettaglio", sondaggioEnt.Id);
            }            
        }

        /// <summary>
        /// Fetches page pageNumber, numSondaggiPerPagina surveys long. The progress handler is
        /// attached only around the await and detached afterwards, so repeated loads do not stack
        /// handlers. It also replaces sondaggiAllList with the fetched page, which callers that
        /// append must account for.
        /// </summary>
        public async Task<IList<SondaggioEnt>> ElencoSondaggi(bool noSondaggiChiusi)
        {
            IList<SondaggioEnt> listaSondaggi = null;

            DownloadProgress = 0;
            DownloadProgressVisible = true;
            ParseServiceSondaggi.DownloadProgress += ParseServiceSondaggi_DownloadProgress;

            listaSondaggi = await ParseServiceSondaggi.GetListSondaggi(noSondaggiChiusi, numSondaggiPerPagina, pageNumber, false);

            DownloadProgressVisible = false;
            ParseServiceSondaggi.DownloadProgress -= ParseServiceSondaggi_DownloadProgress;

            sondaggiAllList = listaSondaggi;

            return listaSondaggi;
        }

        /// <summary>
        /// Uses the service overload without a page size and leaves the progress display and
        /// sondaggiAllList untouched.
        /// </summary>
        public async Task<IList<SondaggioEnt>> ElencoSondaggiHomePage(bool noSondaggiChiusi)
        {
            IList<SondaggioEnt> listaSondaggi = null;

            listaSondaggi = await ParseServiceSondaggi.GetListSondaggi(noSondaggiChiusi, pageNumber, false);

            return listaSondaggi;
        }

        private void ParseServiceSondaggi_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            // Progress events are moved to the UI thread before the bound value is updated.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Scales progress onto a range ending at 340. For example, 50 of 200 gives 50 *
                // 340 / 200 = 85.
                DownloadProgress = e.Progr * 340 / e.Totale;
                RaisePropertyChanged("DownloadProgress");

                await Task.Delay(30);
            });            
        }

    }
}
