/*
 * Shows the list of posts bound to PostViewModel from App, and gives that model a reference back
 * to this page. Before the XAML loads, it registers that model and the settings model as
 * application resources under fixed keys. Tap handlers turn gestures into model commands or state
 * changes, reading a post id from the tapped view's ClassId or a post or profile from a control's
 * Tag. On each appearance the page updates global navigation state, and a banner ad is added when
 * the app's flags allow it.
 */
using ElneRen.Common;
using ElneRen.ViewModel;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    public partial class ListOfPostPage : PageBase
    {
        #region

        PostViewModel _model;

        #endregion

        public ListOfPostPage()
        {
            // Adding a key that already exists throws, so this check lets the page be constructed
            // more than once.
            if (!Xamarin.Forms.Application.Current.Resources.ContainsKey("PostViewModel"))
            {
                Xamarin.Forms.Application.Current.Resources.Add("PostViewModel", App.PostViewModel);
            }

            if (!Xamarin.Forms.Application.Current.Resources.ContainsKey("ImpostazioniViewModel"))
            {
                Xamarin.Forms.Application.Current.Resources.Add("ImpostazioniViewModel", App.ImpostazioniModel);
            }

            // This runs after the resources are registered, so markup that refers to those keys
            // can resolve them.
            InitializeComponent();

            _model = App.PostViewModel;

            _model.View = this;

            this.BindingContext = _model;

            this.Appearing += ListOfPostPage_Appearing;

            // All three conditions are required: not hidden for today, banners enabled, and not
            // the ad-free version.
            if (!App.HideBannerForToday && App.ShowBanner && !Entities.Impostazioni.AdFreeVersion)
            {
                // Any TipoBanner other than AdMob gets the HMS view.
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
                // The banner is cast to View before it is added to the layout.
                relBanner.Children.Add((View)ad1);
            }


        }

        private void ListOfPostPage_Appearing(object sender, EventArgs e)
        {
            // The current page is set to Post before AggiornaFunzioneAttuale is called.
            Global.ControllaNavigationBack(this);
            Global.PaginaAttuale = Global.PagineAppEnum.Post;
            App.MainModel.AggiornaFunzioneAttuale();
        }

        void post_Click(object sender, System.EventArgs e)
        {
            // The cast throws if the sender is not a View.
            var sl = (View)sender;


            var postId = sl.ClassId;

            // The id is stored on the model and also passed to the command.
            _model.CurrentPostId = postId;

            _model.DettaglioPostCommand.Execute(postId);


        }

        void newPost_click(object sender, System.EventArgs e)
        {
            _model.NuovoPostCommand.Execute("");
        }


        void visualizzaProfilo_Click(object sender, System.EventArgs e)
        {
            UserControl.MyBaseControl mbc = (UserControl.MyBaseControl)sender;
            _model.ApriDettaglioAvatarCommand.Execute(mbc.Tag);
        }


        void vibrazioneButton_Click(object sender, System.EventArgs e)
        {

            ControllaVibrazione();
        }

        void opzioniPost_Click(object sender, System.EventArgs e)
        {
            UserControl.MyBaseControl mbc = (UserControl.MyBaseControl)sender;
            // The cast throws unless Tag holds a PostItem.
            _model.PostAttuale = (Entities.PostItem)mbc.Tag;
            _model.OpzioniPostIsVisible = true;
        }



        void chiudiOpzioniPost_Click(object sender, System.EventArgs e)
        {

            _model.OpzioniPostIsVisible = false;

        }

        private async void terminiECondizioniLink_Click(object sender, EventArgs e)
        {
            // The Uri constructor throws on a null or relative string, and in an async void
            // handler that exception is not returned to any caller.
            await Xamarin.Essentials.Launcher.OpenAsync(new System.Uri(Global.OtherOptionsEnt.TermsOfUse));
        }

        private async void policyPrivacyLink_Click(object sender, EventArgs e)
        {
            await Xamarin.Essentials.Launcher.OpenAsync(new System.Uri(Global.OtherOptionsEnt.PolicyPrivacy));
        }

        private void lblSegnalaFoto_Click(object sender, EventArgs e)
        {
            _model.SegnalaImmagineCommand.Execute("");
        }
    }
}
