/*
 * Code-behind for the squad page: it binds to the app-wide RosaSquadraModel, registers it as an
 * application resource, and lets the model reach the page through its View property.
 * CreaRosaSquadra renders the model's player list into the scroll view, and tapping a squad entry
 * passes its ClassId to the detail command. A banner is added unless ads are disabled.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.UserControl;
using ElneRen.ViewModel;
using System;
using Xamarin.Forms;

namespace ElneRen.Views
{
    public partial class RosaSquadraPage : PageBase
    {
        private RosaSquadraModel _model;
        private StackLayout slMainLayout;

        public RosaSquadraPage()
        {
            if (!Application.Current.Resources.ContainsKey("RosaSquadraViewModel"))
            {
                Application.Current.Resources.Add("RosaSquadraViewModel", App.RosaSquadraModel);
            }

            InitializeComponent();

            _model = App.RosaSquadraModel;
            _model.View = this;
            this.BindingContext = _model;

            if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion)
            {
                if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                {
                    ad1 = new CustomAdGMSView();
                }
                else
                {
                    ad1 = new CustomAdHMSView();
                }

                ad1.AdClicked += Ad_AdClicked;

                relBanner.HeightRequest = Common.Global.BannerSmallHeight;
                relBanner.Children.Add((View)ad1);
            }

            this.Appearing += RosaSquadraPage_Appearing;
        }

        private void RosaSquadraPage_Appearing(object sender, EventArgs e)
        {
            // The shared model is pointed back at this page on each appearance.
            _model.View = this;
            Common.Global.ControllaNavigationBack(this);
            Common.Global.PaginaAttuale = Common.Global.PagineAppEnum.RosaSquadra;
            App.MainModel.AggiornaFunzioneAttuale();
        }

        private void rosaSquadra_Click(object sender, EventArgs e)
        {
            // The squad name comes from the tapped view's ClassId, not from a binding context.
            string nomeSquadra = ((View)sender).ClassId;
            _model.DettaglioGiocatoriCommand.Execute(nomeSquadra);
        }

        public void CreaRosaSquadra()
        {
            // Both branches create a new layout, so each call builds the list from scratch and
            // replaces the scroll view's content; an empty player list gives an empty layout.
            if (slMainLayout != null)
            {
                slMainLayout = new StackLayout();
            }
            else
            {
                slMainLayout = new StackLayout();
            }
            slMainLayout.BackgroundColor = Color.Transparent;
            RosaSquadraView rosaSquadraViewItem;
            foreach (GiocatoreEnt item in _model.RosaSquadraList)
            {
                rosaSquadraViewItem = new RosaSquadraView();
                rosaSquadraViewItem.BindingContext = item;
                slMainLayout.Children.Add(rosaSquadraViewItem);
            }
            scrRosaSquadraView.Content = slMainLayout;
        }
    }
}
