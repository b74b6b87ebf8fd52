/*
 * Drives a season screen that shows upcoming matches, matchdays, group and overall standings, top
 * scorers and a series list, all bound to the shared App.StagioneModel. The constructor registers
 * that model as an application resource, builds the list item templates, links the model back to
 * this page and, when allowed, adds a banner ad. Button and tap handlers mostly forward to model
 * methods or commands, calling Execute only after CanExecute returns true. Tap handlers read the
 * match id or team name from the tapped control's ClassId or Tag. The list's scroll offset feeds
 * the model's ScrollUpIsVisible.
 */
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ElneRen.ViewModel;
using ElneRen.Entities;
using ElneRen.UserControl;

namespace ElneRen.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class StagionePage : PageBase
    {
        /// <summary>
        /// Set from App.StagioneModel in the constructor; dettaglioSquadra_Tapped goes through
        /// App.StagioneModel directly instead of this field.
        /// </summary>
        private StagioneModel _model;

        public StagionePage()
        {
            // Added before InitializeComponent so the key already exists when the XAML loads; the
            // ContainsKey check stops a second page instance from adding the same key again, which
            // ResourceDictionary.Add rejects.
            if (!Application.Current.Resources.ContainsKey("StagioneViewModel"))
            {
                Application.Current.Resources.Add("StagioneViewModel", App.StagioneModel);
            }

            InitializeComponent();
            // Templates are assigned after InitializeComponent because the list views are created
            // by it.
            lstNextMatchList.ItemTemplate = CreateNextMatchTemplate();
            lstGiornataList.ItemTemplate = CreateGiornataTemplate();
            lstGruppiList.ItemTemplate = CreateClassificaGruppoTemplate();
            lstClassificaList.ItemTemplate = CreateClassificaTemplate();
            lstTopScoresList.ItemTemplate = CreateTopScoresTemplate();
            lstSerieList.ItemTemplate = new DataTemplate(new RichiestaSerieCellTemplate().LoadDataTemplate);

            _model = App.StagioneModel;
            // Gives the model a reference back to this page.
            _model.View = this;

            BindingContext = _model;

            this.Appearing += StagionePage_Appearing;

            // The banner is added only when it is not hidden for today, banners are enabled and
            // the ad-free version is off.
            if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion)
            {
                // AdMob selects the GMS view; any other banner type falls back to the HMS view.
                if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                {
                    ad1 = new Common.CustomAdGMSView();
                }
                else
                {
                    ad1 = new Common.CustomAdHMSView();
                }

                ad1.AdClicked += Ad_AdClicked;

                // The container height is set to the small banner height before the ad view is
                // inserted into it.
                this.relBanner.HeightRequest = Common.Global.BannerSmallHeight;
                this.relBanner.Children.Add((View)ad1);
            }
        }

        /// <summary>
        /// Runs on every Appearing, not just once, so the current-page marker is refreshed each
        /// time the user returns; PaginaAttuale is set before AggiornaFunzioneAttuale is called.
        /// </summary>
        private void StagionePage_Appearing(object sender, EventArgs e)
        {
            Common.Global.ControllaNavigationBack(this);
            Common.Global.PaginaAttuale = Common.Global.PagineAppEnum.Stagione;
            App.MainModel.AggiornaFunzioneAttuale();
        }

        /// <summary>
        /// The section box is shown pressed, the model switches the visible section, then the box
        /// is released; the other three section buttons follow the same order.
        /// </summary>
        async void btnProssimePartite_Clicked(System.Object sender, System.EventArgs e)
        {
            await PageBase.PressButton(this.boxNextMatches, true);

            _model.AbilitaProssimePartite();

            await PageBase.PressButton(this.boxNextMatches, false);
        }

        async void btnClassifica_Clicked(System.Object sender, System.EventArgs e)
        {
            await PageBase.PressButton(this.boxClassifica, true);

            _model.AbilitaClassifica();
            await PageBase.PressButton(this.boxClassifica, false);
        }

        async void btnMarcatori_Clicked(System.Object sender, System.EventArgs e)
        {
            await PageBase.PressButton(this.boxTopScores, true);

            _model.AbilitaMarcatori();

            await PageBase.PressButton(this.boxTopScores, false);
        }

        async void btnGiornate_Clicked(System.Object sender, System.EventArgs e)
        {
            await PageBase.PressButton(this.boxGiornata, true);

            _model.AbilitaGiornata();

            await PageBase.PressButton(this.boxGiornata, false);
        }

        /// <summary>
        /// The tapped cell's ClassId carries the match id; null or empty ids do nothing. PartitaId
        /// is assigned before the command runs, and the command gets null as its parameter.
        /// </summary>
        private void cellCalendario_Tapped(object sender, System.EventArgs e)
        {
            string partitaId = ((Element)sender).ClassId;
            if (partitaId != null && partitaId != "")
            {
                _model.PartitaId = partitaId;
                if (_model.DettaglioPartitaCommand.CanExecute(null))
                {
                    _model.DettaglioPartitaCommand.Execute(null);
                }
            }
        }

        private void dettaglioSquadra_Tapped(object sender, System.EventArgs e)
        {
            // Tag?.ToString() yields null when the control has no Tag, which the check below
            // treats like an empty name.
            string squadra = ((MyBaseControl)sender).Tag?.ToString();
            if (squadra != null && squadra != "")
            {
                App.StagioneModel.SquadraSelezionataByName = squadra;
                if (App.StagioneModel.VisualizzaDettaglioSquadraCommand.CanExecute(""))
                {
                    App.StagioneModel.VisualizzaDettaglioSquadraCommand.Execute("");
                }
            }
        }

        async void btnClassificaGruppo_Clicked(System.Object sender, System.EventArgs e)
        {
            // The control's Tag must hold a GruppoEnt, or the cast throws InvalidCastException.
            GruppoEnt gruppo = (GruppoEnt)((MyBaseControl)sender).Tag;

            _model.CambiaGruppo(gruppo);
        }

        private void calendario_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Each navigation handler from here on passes an empty string to both CanExecute and
        /// Execute, so a command that reports it cannot run is silently skipped.
        /// </summary>
        private void btnGiornataPrecedente_Clicked(object sender, System.EventArgs e)
        {
            if (_model.GiornataPrecedenteCommand.CanExecute(""))
            {
                _model.GiornataPrecedenteCommand.Execute("");
            }
        }

        private void btnGiornataSuccessiva_Clicked(object sender, System.EventArgs e)
        {
            if (_model.GiornataSuccessivaCommand.CanExecute(""))
            {
                _model.GiornataSuccessivaCommand.Execute("");
            }
        }

        private void btnGiornataIniziale_Clicked(object sender, System.EventArgs e)
        {
            if (_model.GiornataInizialeCommand.CanExecute(""))
            {
                _model.GiornataInizialeCommand.Execute("");
            }
        }

        private void btnGiornataFinale_Clicked(object sender, System.EventArgs e)
        {
            if (_model.GiornataFinaleCommand.CanExecute(""))
            {
                _model.GiornataFinaleCommand.Execute("");
            }
        }

        private void btnGiornataSeriePrecedente_Clicked(object sender, System.EventArgs e)
        {
            if (_model.GiornataSeriePrecedenteCommand.CanExecute(""))
            {
                _model.GiornataSeriePrecedenteCommand.Execute("");
            }
        }

        private void btnGiornataSerieSuccessiva_Clicked(object sender, System.EventArgs e)
        {
            if (_model.GiornataSerieSuccessivaCommand.CanExecute(""))
            {
                _model.GiornataSerieSuccessivaCommand.Execute("");
            }
        }

        private void btnClassificaSeriePrecedente_Clicked(object sender, System.EventArgs e)
        {
            if (_model.ClassificaSeriePrecedenteCommand.CanExecute(""))
            {
                _model.ClassificaSeriePrecedenteCommand.Execute("");
            }
        }

        private void btnClassificaSerieSuccessiva_Clicked(object sender, System.EventArgs e)
        {
            if (_model.ClassificaSerieSuccessivaCommand.CanExecute(""))
            {
                _model.ClassificaSerieSuccessivaCommand.Execute("");
            }
        }

        private void btnTopScoresSeriePrecedente_Clicked(object sender, System.EventArgs e)
        {
            if (_model.TopScoresSeriePrecedenteCommand.CanExecute(""))
            {
                _model.TopScoresSeriePrecedenteCommand.Execute("");
            }
        }

        private void btnTopScoresSerieSuccessiva_Clicked(object sender, System.EventArgs e)
        {
            if (_model.TopScoresSerieSuccessivaCommand.CanExecute(""))
            {
                _model.TopScoresSerieSuccessivaCommand.Execute("");
            }
        }

        private void vibrazioneButton_Click(object sender, System.EventArgs e)
        {
            ControllaVibrazione();
        }

        private void chkSelezione_Click(object sender, System.EventArgs e)
        {
            // IsChecked is read after the click, so checking selects every series and unchecking
            // clears them all.
            if (((CheckBoxControl)sender).IsChecked)
            {
                _model.SelezionaSerieTutte();
            }
            else
            {
                _model.SelezionaSerieNessuna();
            }
        }

        private void btnScrollUpNextMatches_Clicked(object sender, System.EventArgs e)
        {
            // The list must be non-empty. Selecting its first item and scrolling it to Start with
            // animation brings the list back to the top.
            if (_model.NextMatches != null && _model.NextMatches.Count > 0)
            {
                this.lstNextMatchList.SelectedItem = _model.NextMatchesList.ElementAt(0);
                this.lstNextMatchList.ScrollTo(this.lstNextMatchList.SelectedItem, ScrollToPosition.Start, true);
            }
        }

        private void ListView_Scrolled(object sender, ScrolledEventArgs e)
        {
            // Any positive vertical offset shows the scroll-up button; only at offset 0 is it
            // hidden.
            _model.ScrollUpIsVisible = e.ScrollY > 0;
        }
    }
}
