/*
 * Builds the team list page: the constructor makes the app-wide ListOfTeamModel available as a
 * resource, binds the page to it and links the model back to this page. When banners are allowed
 * and the app is not ad-free, it adds an AdMob or HMS ad view to relBanner. CreaListaSquadre
 * rebuilds the scroll content with one ListOfTeamView per team in the model's SquadreList.
 */
using System;
using ElneRen.Common;
using Xamarin.Forms;
using ElneRen.Entities;
using ElneRen.UserControl.ControlViews;
using ElneRen.ViewModel;

namespace ElneRen.Views
{
	public partial class ListOfTeamPage : PageBase
	{
        ListOfTeamModel _model;


        public ListOfTeamPage()
        {
            // The key is added only once, because adding an existing key to the resource
            // dictionary throws; it is added before InitializeComponent so markup loaded there can
            // resolve it.
            if (!Application.Current.Resources.ContainsKey("ListOfTeamModel"))
            {
                Application.Current.Resources.Add("ListOfTeamModel", App.ListOfTeamModel);
            }
            InitializeComponent();
            _model = App.ListOfTeamModel;
            // The model is shared app-wide, so each newly constructed page replaces the previous
            // page as the model's View.
            _model.View = this;
            BindingContext = _model;
            this.Appearing += ListOfTeamPage_Appearing;
            if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion)
            {
                if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                {
                    ad1 = new ElneRen.Common.CustomAdGMSView();
                }
                else
                {
                    ad1 = new ElneRen.Common.CustomAdHMSView();
                }
                ad1.AdClicked += Ad_AdClicked;
                relBanner.Children.Add((View)ad1);
            }
        }

        private void ListOfTeamPage_Appearing(object sender, EventArgs e)
        {
            Global.ControllaNavigationBack(this);
            Global.PaginaAttuale = Global.PagineAppEnum.AltreSquadre;
            App.MainModel.AggiornaFunzioneAttuale();

        }

        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            if (Global.VibrationService.CanVibrate)
            {
                Global.VibrationService.Vibrate();
            }
        }
        StackLayout slMainLayout;

        public void CreaListaSquadre()
        {
            // Both branches create a new StackLayout, so every call builds the list from scratch
            // and replaces the scroll view's content; an empty SquadreList leaves an empty layout.
            if (slMainLayout == null)
                slMainLayout = new StackLayout();
            else
                slMainLayout = new StackLayout();

            slMainLayout.BackgroundColor = Color.Transparent;
            foreach (SquadraEnt details in _model.SquadreList)
            {
                ListOfTeamView live = new ListOfTeamView();

                live.BindingContext = details;

                slMainLayout.Children.Add(live);
            }
            scrListOfTeamView.Content = slMainLayout;
        }
    }
}
