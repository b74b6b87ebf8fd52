/*
 * Holds the video URL being played for a match, plus the list of that match's videos with
 * duplicate URLs removed. Setting a new URL, directly or through MostraVideoPartitaCommand, first
 * sends a log entry to the cloud service and then notifies the view. VisualizzaVideoCommand and
 * VideoCaricatoCommand set and clear the busy flag, so they are meant to run in that order around
 * each load. The list is shown only when more than one distinct video remains.
 */
namespace ElneRen.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GalaSoft.MvvmLight.Command;
    using ElneRen.Common;
    using Xamarin.Forms;
    using ElneRen.Entities;

    public class DettaglioVideoModel : ModelBase
    {
        public ElneRen.Views.SitoUfficialePage View;

        private List<Video> _videoList;

        private string _videoUrl = "";

        public DettaglioVideoModel()
        {
            this.AggiornaVideoPartitaCommand = new RelayCommand(this.AggiornaVideoPartita, this.CanAggiornaVideoPartita);
            this.VisualizzaVideoCommand = new RelayCommand(this.VisualizzaVideo, this.CanVisualizzaVideo);
            this.VideoCaricatoCommand = new RelayCommand(this.VideoCaricato, this.CanVideoCaricato);
            this.MostraVideoPartitaCommand = new RelayCommand<string>(this.MostraVideoPartita, this.CanMostraVideoPartita);

            // Starting from an empty string means the first non-empty URL counts as a change and
            // is logged.
            this._videoUrl = "";
        }

        #region Object Property

        public RelayCommand AggiornaVideoPartitaCommand { get; private set; }
        private bool CanAggiornaVideoPartita()
        {
            return true;
        }
        private void AggiornaVideoPartita()
        {
        }

        /// <summary>
        /// Comando eseguito quando si visualizza il video
        /// </summary>
        public RelayCommand VisualizzaVideoCommand { get; private set; }
        private bool CanVisualizzaVideo()
        {
            return true;
        }
        private void VisualizzaVideo()
        {
            // BusyRunning stays true until VideoCaricatoCommand runs.
            this.BusyRunning = true;
        }

        /// <summary>
        /// Comando eseguito quando il video è stato caricato
        /// </summary>
        public RelayCommand VideoCaricatoCommand { get; private set; }
        private bool CanVideoCaricato()
        {
            return true;
        }
        private void VideoCaricato()
        {
            this.BusyRunning = false;
        }

        /// <summary>
        /// URL del video in visualizzazione
        /// </summary>
        public string VideoUrl
        {
            get
            {
                return _videoUrl;
            }
            set
            {
                // Only a different URL writes a log entry. Setting the same URL again skips
                // logging but still raises PropertyChanged below.
                if (value != _videoUrl)
                {
                    string log = "Video visualizzato: " + App.SquadraApp + " - Url: " + value;
                    Log newLog = new Log
                    {
                        AppVersion = App.CurrentAppVersion.ToString(),
                        DataEvento = DateTime.Now,
                        TipoLog = "Show video match",
                        NoteLog = log,
                    };

                    // The log entry is built and handed to the cloud service before the field is
                    // updated.
                    App.CreateService.CloudService().InserisciLog(newLog);
                }
                _videoUrl = value;
                this.RaisePropertyChanged("VideoUrl");
            }
        }

        /// <summary>
        /// Lista dei video relativi ad una partita
        /// </summary>
        public List<Video> VideoList
        {
            get
            {
                return _videoList;
            }
            set
            {
                // This is a reference comparison, and the incoming list must not be null because
                // it is grouped straight away.
                if (_videoList != value)
                {
                    // GroupBy keeps groups in order of first appearance, and First keeps the
                    // earliest video for each URL. For example, URLs A, B, A become two entries, A
                    // and B, with the first A kept.
                    _videoList = value.GroupBy(v => v.Url).Select(v => v.First()).ToList();
                    this.RaisePropertyChanged("VideoList");
                    // VideoListIsVisible is computed from VideoList, so it is notified together
                    // with it.
                    this.RaisePropertyChanged("VideoListIsVisible");
                }
            }
        }

        /// <summary>
        /// Visibilità della lista dei video
        /// </summary>
        public bool VideoListIsVisible
        {
            get
            {
                // More than one entry is required, so a single video hides the list. A, B, A
                // becomes 2 entries and is shown; A, A becomes 1 entry and is hidden.
                return this.VideoList != null && this.VideoList.Count > 1;
            }
        }

        #region MostraVideoPartita

        /// <summary>
        /// Mostra il video associato ad una partita
        /// </summary>
        public RelayCommand<string> MostraVideoPartitaCommand { get; private set; }
        private bool CanMostraVideoPartita(string matchId)
        {
            return true;
        }
        public void MostraVideoPartita(string url)
        {
            // A null URL is ignored, but an empty string still goes through the VideoUrl setter.
            if (url != null)
            {
                this.VideoUrl = url;
            }
        }

        #endregion


        #endregion

    }
}
