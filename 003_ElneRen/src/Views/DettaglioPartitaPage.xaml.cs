/*
 * Shows one match's detail from the shared App.DettaglioPartitaModel, with an optional ad banner.
 * The constructor registers the model as an application resource before InitializeComponent. It
 * then stores the page in the model's View and binds to it. Each section button runs the matching
 * Abilita command on the model with an empty string as its parameter.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.UserControl;
using ElneRen.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DettaglioPartitaPage : PageBase
    {
        private DettaglioPartitaModel _model;
        public DettaglioPartitaPage()
        {
            // XAML compilation is skipped, so the resource must exist before InitializeComponent
            // resolves it. The ContainsKey check keeps a second instance from adding the same key
            // twice.
            if (!Application.Current.Resources.ContainsKey("DettaglioPartitaViewModel"))
                Application.Current.Resources.Add("DettaglioPartitaViewModel", App.DettaglioPartitaModel);
            InitializeComponent();
            _model = App.DettaglioPartitaModel;
            _model.View = this;
            this.BindingContext = _model;
            this.Appearing += this.DettaglioPartitaPage_Appearing;
            //V11117 Let's allow navigation back
            App.ConsentiNavigationBack = true;
            NavigationPage.SetHasBackButton(this, true);
            // When any of the three conditions blocks the banner, relBanner gets no child and
            // keeps its declared height.
            if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion)
            {
                // AdMob selects the GMS view, and every other banner type gets the HMS view.
                if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                    ad1 = new CustomAdGMSView();
                else
                    ad1 = new CustomAdHMSView();
                ad1.AdClicked += Ad_AdClicked;
                relBanner.HeightRequest = Global.BannerSmallHeight;
                relBanner.Children.Add((View)ad1);
            }
        }
        private void DettaglioPartitaPage_Appearing(object sender, EventArgs e)
        {
			Global.PaginaAttuale = Global.PagineAppEnum.DettaglioPartita;
			App.MainModel.AggiornaFunzioneAttuale();
        }

        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            ControllaVibrazione();
        }

        /// <summary>
        /// The section buttons only forward to the model, so any switching between live match,
        /// comments, events, lineups and best-player voting happens inside these commands.
        /// </summary>
        private void btnLveMatch_Clicked(object sender, EventArgs e)
        {
            _model.AbilitaLiveMatchCommand.Execute("");
        }

        private void btnCommenti_Clicked(object sender, EventArgs e)
        {
            _model.AbilitaCommentiCommand.Execute("");
        }

        private void btnEventi_Clicked(object sender, EventArgs e)
        {
            _model.AbilitaEventiCommand.Execute("");
        }

        private void btnFormazioni_Clicked(object sender, EventArgs e)
        {
            _model.AbilitaFormazioniCommand.Execute("");
        }

        private void btnVotazione_Clicked(object sender, EventArgs e)
        {
            _model.AbilitaBestPlayerCommand.Execute("");
        }
    }
}
