/*
 * Page for choosing a favourite team from a list, bound to the app-wide SquadraPreferitaModel,
 * which also gets a back-reference to the page. Selecting a row writes the team into the model,
 * and each time the page appears the model's team is pushed back into the list selection. A banner
 * is added only when banners are enabled for today and the version is not ad-free.
 */
using System;
using ElneRen.Common;
using ElneRen.Entities;

using ElneRen.ViewModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class SquadraPreferitaPage
    {
        SquadraPreferitaModel _model;

        public SquadraPreferitaPage()
        {
            // Both models are registered before InitializeComponent so the XAML can reference
            // them, and the key check avoids adding a duplicate when the page is built again.
            if (!Application.Current.Resources.ContainsKey("ImpostazioniViewModel"))
            {
                Application.Current.Resources.Add("ImpostazioniViewModel", App.ImpostazioniModel);
            }
            if (!Application.Current.Resources.ContainsKey("SquadraPreferitaModel"))
            {
                Application.Current.Resources.Add("SquadraPreferitaModel", App.SquadraPreferitaModel);
            }
            InitializeComponent();

            _model = App.SquadraPreferitaModel;
            _model.View = this;
            Appearing += SquadraPreferitaPage_Appearing;

            lstTeam.ItemSelected += lstTeam_ItemSelected;

            BindingContext = _model;

            if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion)
            {
                if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                {
                    ad1 = new Common.CustomAdGMSView();
                }
                else
                {
                    ad1 = new Common.CustomAdHMSView();
                }
                ad1.AdClicked += Ad_AdClicked;
                
                relBanner.Children.Add((View)ad1);
            }
        }

       

        void lstTeam_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A cleared selection gives a null SelectedItem, so the favourite becomes null.
            _model.SquadraPreferita = (SquadraEnt)e.SelectedItem;
            _model.AggiornaButtonSquadraPreferita();
        }

        private void SquadraPreferitaPage_Appearing(object sender, EventArgs e)
        {
            Global.ControllaNavigationBack(this);
            Global.PaginaAttuale = Global.PagineAppEnum.SquadraPreferita;
          
            // Restores the highlighted row from the model's stored team.
            lstTeam.SelectedItem = _model.SquadraPreferita;
            App.MainModel.AggiornaFunzioneAttuale();
        }

        private void vibrazioneButton_Click(object sender, EventArgs e)
        {   
            ControllaVibrazione();
        }
    }
}
