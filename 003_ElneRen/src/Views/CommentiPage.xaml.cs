/*
 * Code-behind for the comments page: it binds to the app-wide CommentiViewModel and registers it,
 * along with the settings model, as application resources. The model reaches the page through its
 * View property to focus the input, copy its text, show or hide the banner and scroll the list.
 * Tap handlers pass the comment stored in the tapped control's Tag to the model's commands. Back
 * navigation is enabled with a back button.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.UserControl;
using ElneRen.ViewModel;
using System;
using Xamarin.Forms;

namespace ElneRen.Views
{
    public partial class CommentiPage : PageBase
    {
        private CommentiViewModel _model;
        public CommentiPage()
        {
            // Both models are registered before InitializeComponent, each only if its key is
            // absent, so the XAML can look them up and a repeat construction adds nothing.
            if (!Application.Current.Resources.ContainsKey("ImpostazioniViewModel"))
            {
                Application.Current.Resources.Add("ImpostazioniViewModel", App.ImpostazioniModel);
            }

            if (!Application.Current.Resources.ContainsKey("CommentiViewModel"))
            {
                Application.Current.Resources.Add("CommentiViewModel", App.CommentiViewModel);
            }

            InitializeComponent();
            _model = App.CommentiViewModel;
            _model.View = this;
            this.Appearing += CommentiPage_Appearing;
            this.BindingContext = _model;
            // This page allows back navigation without forcing it, and shows the navigation bar's
            // back button.
            App.ConsentiNavigationBack = true;
            App.ForzaNavigationBack = false;

            NavigationPage.SetHasBackButton(this, true);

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

                relBanner.HeightRequest = Global.BannerSmallHeight;
                relBanner.Children.Add((View)ad1);

            }
        }

        private void CommentiPage_Appearing(object sender, EventArgs e)
        {
            Common.Global.PaginaAttuale = Global.PagineAppEnum.Commenti;
            App.MainModel.AggiornaFunzioneAttuale();
        }

        public void SetFocusCommento()
        {
            txtCommento.Focus();
        }

        public void UpdateSourceBinding()
        {
            // Copies the entry's current text into TestoCommento directly rather than relying on
            // the binding.
            _model.TestoCommento = txtCommento.Text;
        }

        public void NascontiBanner()
        {
            // Does nothing when no banner was created in the constructor.
            if (ad1 != null)
            {
                ad1.SetIsVisible = false;
            }
        }
        public void VisualizzaBanner()
        {
            if (ad1 != null)
            {
                ad1.SetIsVisible = true;
            }
        }

        private void AggiungiCommento_Click(object sender, EventArgs e)
        {
            if (_model.AggiungiCommentoCommand.CanExecute(null))
            {
                _model.AggiungiCommentoCommand.Execute(null);
            }
        }

        private void btnReplyComment_Click(object sender, EventArgs e)
        {
            Commento item = (Commento)((UserControl.MyBaseControl)sender).Tag;
            // Unlike AggiungiCommento, the reply command runs without a CanExecute check.
            _model.AggiungiReplicaCommand.Execute(item);
            ControllaVibrazione();
        }

        private void avatar_Click(object sender, EventArgs e)
        {
            Commento item = (Commento)((UserControl.MyBaseControl)sender).Tag;
            _model.ApriDettaglioAvatarCommand.Execute(item);
        }

        private void btnInviaCommento_Clicked(object sender, EventArgs e)
        {
            if (_model.ConfermaCommentoCommand.CanExecute(null))
            {
                _model.ConfermaCommentoCommand.Execute(null);
            }
        }

        private void txtCommento_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty entry shows the placeholder label and is drawn at half opacity; any text
            // hides the label and restores full opacity.
            if (txtCommento.Text.Length == 0)
            {
                lblCommento.IsVisible = true;
                txtCommento.Opacity = 0.5;
            }
            else
            {
                lblCommento.IsVisible = false;
                txtCommento.Opacity = 1;
            }
        }

        public void ScrollToPrimoCommento(Commento notiziaEnt)
        {
            // A null comment skips the scroll, but the list still gets focus.
            if (notiziaEnt != null)
            {
                lsvCommenti.ScrollTo(notiziaEnt, ScrollToPosition.Start, true);
            }
            lsvCommenti.Focus();
        }

        private void opzioniCommento_Click(object sender, EventArgs e)
        {
            MyBaseControl item = (MyBaseControl)sender;
            // The tapped comment is stored as the current one before the options panel is shown.
            _model.CommentoAttuale = (Commento)item.Tag;
            _model.OpzioniCommentoIsVisible = true;
        }

        private void SegnalaCommento_Click(object sender, EventArgs e)
        {
            ControllaVibrazione();
            _model.SegnalaCommentoCommand.Execute("");
        }

        private void chiudiOpzioniCommento_Click(object sender, EventArgs e)
        {
            _model.OpzioniCommentoIsVisible = false;
        }
    }
}
