/*
 * Tracks loading of the favourite team's official website: VisualizzaSitoUfficialeCommand marks
 * the page busy and logs a "website" usage entry, and SitoCaricatoCommand clears the busy flag
 * once loading ends. HomePageUrl is read from the favourite team on each access, and WebViewSource
 * wraps the html field in a new source on every read.
 */
using GalaSoft.MvvmLight.Command;
using ElneRen.Common;
using ElneRen.Views;
using System.Net.Http;
using Xamarin.Forms;

namespace ElneRen.ViewModel
{
    public class SitoUfficialeModel : ModelBase
    {
        public SitoUfficialePage View;

        private string html;

        public SitoUfficialeModel()
        {
            VisualizzaSitoUfficialeCommand = new RelayCommand(VisualizzaSitoUfficiale, CanVisualizzaSitoUfficiale);
            SitoCaricatoCommand = new RelayCommand(SitoCaricato, CanSitoCaricato);
        }
        public RelayCommand VisualizzaSitoUfficialeCommand { get; private set; }

        private bool CanVisualizzaSitoUfficiale()
        {
            return true;
        }

        private void VisualizzaSitoUfficiale()
        {
            // Busy stays on until SitoCaricatoCommand runs.
            BusyRunning = true;
            App.MainModel.AggiungiUtilizzoApp("website", "", "");
        }
        public RelayCommand SitoCaricatoCommand { get; private set; }

        private bool CanSitoCaricato()
        {
            return true;
        }

        private void SitoCaricato()
        {
            BusyRunning = false;
        }
        public string HomePageUrl
        {
            get
            {
                return Global.SquadraPreferita.HomePageUrl;
            }
        }
        public HtmlWebViewSource WebViewSource
        {
            get
            {
                return new HtmlWebViewSource
                {
                    Html = html
                };
            }
        }
    }
}
