/*
 * Code-behind for a team detail page that binds to the model held by App, registers itself as that
 * model's view and enables back navigation. When the banner settings allow, it adds a large banner
 * ad built for the configured ad provider. Button taps run the model's commands, and each
 * appearance updates the global current-page marker.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DettaglioSquadraPage : PageBase
    {
        private DettaglioSquadraModel _model;

        public DettaglioSquadraPage()
        {
            InitializeComponent();
            // The model must be assigned first, because the binding context and the View
            // registration below both use it.
            _model = App.DettaglioSquadraModel;
            BindingContext = _model;

            Appearing += DettaglioSquadraPage_Appearing;
            _model.View = this;

            App.ConsentiNavigationBack = true;

            NavigationPage.SetHasBackButton(this, true);
            //Controlla impostazioni banner
            if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion)
            {
                //Crero' l'adView a secondo del dispositivo utilizzato
                if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                {
                    ad1 = new CustomAdGMSView();
                }
                else
                {
                    // Every provider other than AdMob gets the HMS view.
                    ad1 = new CustomAdHMSView();
                }
                ad1.AdUnitSize = "largebanner";
                ad1.AdClicked += Ad_AdClicked;
                // The cast only succeeds if both ad view types derive from View.
                this.relBanner.Children.Add((View)ad1);
            }
        }

        private void DettaglioSquadraPage_Appearing(object sender, EventArgs e)
        {
            // This runs on every appearance, so returning to this page sets the marker again.
            Global.PaginaAttuale = Global.PagineAppEnum.DettaglioSquadra;
            App.MainModel.AggiornaFunzioneAttuale();
        }

        private void Notizie_Click(object sender, EventArgs e)
        {
            _model.VisualizzaNotizieSquadraCommand.Execute("");
        }

        private void Calendario_Click(object sender, EventArgs e)
        {
            _model.VisualizzaCalendarioCommand.Execute("");
        }

        private void RosaSquadra_Click(object sender, EventArgs e)
        {
            _model.VisualizzaRosaSquadraCommand.Execute("");
        }

        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            //Controllo la vibrazione
            ControllaVibrazione();
        }
    }
}
