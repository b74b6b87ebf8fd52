/*
 * Shows one player's detail from the shared App.RosaSquadraModel, with an optional ad banner. The
 * constructor binds the page to that model and stores the page in the model's DettaglioView. The
 * next and previous buttons run the model's player commands, then call ControllaVibrazione.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DettaglioGiocatorePage : PageBase
    {
        private RosaSquadraModel _model;
        public DettaglioGiocatorePage()
        {
            InitializeComponent();
            _model = App.RosaSquadraModel;
            this.BindingContext = _model;
            this.Appearing += this.DettaglioGiocatorePage_Appearing;
            _model.DettaglioView = this;
            //V1.1117 Let's allow navigation back
            App.ConsentiNavigationBack = true;
            // This page always shows the back button and does not read App.ConsentiNavigationBack.
            NavigationPage.SetHasBackButton(this, true);
			if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion)
			{
				if (App.TipoBanner == App.TipoBannerEnum.AdMob)
					ad1 = new CustomAdGMSView();
				else
					ad1 = new CustomAdHMSView();
				ad1.AdClicked += Ad_AdClicked;
				relBanner.HeightRequest = Global.BannerSmallHeight;
				relBanner.Children.Add((View)ad1);
			}
        }

        private void DettaglioGiocatorePage_Appearing(object sender, EventArgs e)
        {
			Global.PaginaAttuale = Global.PagineAppEnum.DettaglioGiocatore;
			App.MainModel.AggiornaFunzioneAttuale();
		}

        /// <summary>
        /// The command runs before ControllaVibrazione, so the model moves to the next player
        /// before the vibration check.
        /// </summary>
        private void playerAvanti_Clicked(object sender, EventArgs e)
        {
            _model.GiocatoreSuccessivoCommand.Execute("");
            ControllaVibrazione();
        }
        private void playerIndietro_Clicked(object sender, EventArgs e)
        {
            _model.GiocatorePrecedenteCommand.Execute("");
            ControllaVibrazione();
        }
    }
}
