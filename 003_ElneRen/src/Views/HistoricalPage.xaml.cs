/*
 * Shows historical standings and top scorers by season for the page, keeping its state in the
 * app-wide App.HistoricalModel, which gets this page as its View. The constructor wires list
 * templates and binding, re-enables the standings view on every Appearing, and adds an ad banner
 * when allowed. Season buttons pass their Tag to the model as the chosen group. The public Crea
 * methods rebuild a scroll view's content from the model's lists, and the ScrollTo methods center
 * a group in a season list.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.UserControl.Storico;
using ElneRen.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoricalPage : PageBase
    {
        #region Variabili

        /// <summary>
        /// Shared model instance: each new page replaces the model's View with itself.
        /// </summary>
        private HistoricalModel _model;
        /// <summary>
        /// Used by both Crea methods; each call swaps in a new layout, so content already given to
        /// a scroll view is left alone.
        /// </summary>
        private StackLayout slMainLayout;

        #endregion Variabili

        public HistoricalPage()
        {
            InitializeComponent();
            lsvStagioniClassifica.ItemTemplate = TemplateStagioneClassifica();
            lsvStagioniTopScores.ItemTemplate = TemplateStagioneTopScores();
            this._model = App.HistoricalModel;
            _model.View = this;
            this.BindingContext = _model;
            // Runs on every appearance, so returning to the page always goes back to the standings
            // view.
            Appearing += HistoricalPage_Appearing;
            Global.ControllaNavigationBack(this);
            Global.PaginaAttuale = Global.PagineAppEnum.SitoUfficiale;

            // The banner needs all three: not hidden for today, banners enabled, and not the
            // ad-free version.
            if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion)
            {
                // Any TipoBanner other than AdMob gets the HMS view.
                if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                {
                    ad1 = new Common.CustomAdGMSView();
                }
                else
                {
                    ad1 = new Common.CustomAdHMSView();
                }
                ad1.AdClicked += Ad_AdClicked;
                this.relBanner.HeightRequest = Global.BannerSmallHeight;
                this.relBanner.Children.Add((View)ad1);
            }
        }

        private async void HistoricalPage_Appearing(object sender, EventArgs e)
        {
            await _model.AbilitaClassifica();
        }

        #region Eventi

        private void btnClassifica_Clicked(object sender, EventArgs e)
        {
            // The Task is not awaited, so the handler returns before enabling finishes.
            _model.AbilitaClassifica();
        }

        private void btnMarcatori_Clicked(object sender, EventArgs e)
        {
            _model.AbilitaMarcatori();
        }

        private void btnStagioneClassifica_Clicked(object sender, EventArgs e)
        {
            // The tapped control's Tag must hold a GruppoEnt, or the cast throws
            // InvalidCastException.
            var gruppoEnt = (GruppoEnt)((UserControl.MyBaseControl)sender).Tag;
            _model.CambiaStagioneClassifica(gruppoEnt);
        }

        private void btnStagioneTopScores_Clicked(object sender, EventArgs e)
        {
            var gruppoEnt = (GruppoEnt)((UserControl.MyBaseControl)sender).Tag;
            _model.CambiaStagioneTopScores(gruppoEnt);
        }

        #endregion Eventi

        public void CreaStoricoClassifica()
        {
            // Both branches build a new layout, so each rebuild starts empty.
            if (slMainLayout == null)
            {
                slMainLayout = new StackLayout();
            }
            else
            {
                slMainLayout = new StackLayout();
            }

            this.slMainLayout.BackgroundColor = Color.Transparent;

            // One view per entry, bound to that entry; an empty list leaves an empty layout.
            foreach (ClassificaEnt item in this._model.ClassificaList)
            {
                var csv = new ClassificaStoricoSingleView();
                csv.BindingContext = item;
                slMainLayout.Children.Add(csv);
            }

            this.scrClassificaStoricoView.Content = slMainLayout;
        }

        public void CreaStoricoTopScores()
        {
            if (slMainLayout == null)
            {
                slMainLayout = new StackLayout();
            }
            else
            {
                slMainLayout = new StackLayout();
            }

            this.slMainLayout.BackgroundColor = Color.Transparent;

            foreach (TopScoresEnt item in this._model.TopScoresList)
            {
                var csv = new TopScoresStoricoSingleView();
                csv.BindingContext = item;
                slMainLayout.Children.Add(csv);
            }

            this.scrTopScoresStoricoView.Content = slMainLayout;
        }

        public void ScrollToClassifica(GruppoEnt gruppoEnt)
        {
            try
            {
                // Any ScrollTo exception is swallowed, so the scroll only happens when it
                // succeeds.
                lsvStagioniClassifica.ScrollTo(gruppoEnt, ScrollToPosition.Center, true);
            }
            catch (Exception ex) { }
        }

        public void ScrollToTopScores(GruppoEnt gruppoEnt)
        {
            try
            {
                // Same silent handling as ScrollToClassifica, applied to the top-scores season
                // list.
                lsvStagioniTopScores.ScrollTo(gruppoEnt, ScrollToPosition.Center, true);
            }
            catch (Exception ex)
            { }
        }
    }
}
