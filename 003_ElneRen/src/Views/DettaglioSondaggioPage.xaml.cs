/*
 * Shows the detail of a survey bound to the shared App.DettaglioSondaggiModel, and passes the
 * answer the user taps to that model. The constructor registers the settings model as an app
 * resource, binds the page, gives the model a reference back to the page, enables back navigation
 * and may add a banner ad.
 */
using System;
using ElneRen.Common;
using ElneRen.UserControl;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DettaglioSondaggioPage : PageBase
	{
	    private ViewModel.DettaglioSondaggioModel model;

	    public DettaglioSondaggioPage ()
	    {
	        // Checked first so that building this page again does not add the same key twice.
	        if (!Application.Current.Resources.ContainsKey("ImpostazioniViewModel"))
	        {
	            Application.Current.Resources.Add("ImpostazioniViewModel", App.ImpostazioniModel);
	        }


            InitializeComponent();
            
            model = App.DettaglioSondaggiModel;        
            BindingContext = model;

            // The model keeps this page as its view.
            App.DettaglioSondaggiModel.View = this;

            App.ConsentiNavigationBack = true;
            NavigationPage.SetHasBackButton(this, true);

            if (!App.HideBannerForToday && App.ShowBanner && !Entities.Impostazioni.AdFreeVersion)
            {
                // The banner view type follows the configured ad provider.
                if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                    ad1 = new Common.CustomAdGMSView();
                else
                    ad1 = new Common.CustomAdHMSView();
                ad1.AdClicked += Ad_AdClicked;

                relBanner.HeightRequest = Common.Global.BannerSmallHeight;
                relBanner.Children.Add((View)ad1);
            }
                
        }

        private void risposta_Clicked(object sender, EventArgs e)
        {
            var cmd = sender as MyBaseControl;
            // Each answer control carries its answer entity in Tag.
            Entities.SondaggioEnt.RisposteEnt risposta = (Entities.SondaggioEnt.RisposteEnt)cmd.Tag;
            
            App.DettaglioSondaggiModel.SettaRisposta(risposta);
        }
    }
}
