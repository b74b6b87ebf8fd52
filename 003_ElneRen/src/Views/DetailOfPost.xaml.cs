/*
 * Shows one post thread bound to the shared App.PostViewModel, with an optional ad banner. The
 * constructor registers that model and App.ImpostazioniModel as application resources, and it does
 * so before InitializeComponent. It then stores the page in the model's DetailView. The list's
 * appearing and disappearing events toggle each PostItem's HideAvatar. Tap handlers find the
 * tapped post or attachment and pass it to the model's commands.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.UserControl;
using ElneRen.ViewModel;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DetailOfPostPage : PageBase
    {
        private PostViewModel _model;

        public DetailOfPostPage()
        {
            // With XAML compilation skipped, InitializeComponent parses the XAML at runtime and
            // looks up these keys then, so they must exist first. The ContainsKey checks stop a
            // second instance of the page from adding a duplicate key.
            if (!Application.Current.Resources.ContainsKey("PostViewModel"))
                Application.Current.Resources.Add("PostViewModel", App.PostViewModel);
            if (!Application.Current.Resources.ContainsKey("ImpostazioniViewModel"))
                Application.Current.Resources.Add("ImpostazioniViewModel", App.ImpostazioniModel);
            InitializeComponent();
            _model = App.PostViewModel;
            _model.DetailView = this;
            this.BindingContext = _model;
            this.Appearing += this.DetailOfPostPage_Appearing;
            //V11110 Let's allow navigation back
            App.ConsentiNavigationBack = true;
            NavigationPage.SetHasBackButton(this, App.ConsentiNavigationBack);
            // The banner is built only when all three conditions allow it. Otherwise this
            // constructor leaves ad1 unset, which is why NascontiBanner and VisualizzaBanner test
            // it for null.
            if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion)
            {
                // AdMob selects the GMS view, and any other banner type falls back to the HMS
                // view.
                if (App.TipoBanner == App.TipoBannerEnum.AdMob)
                    ad1 = new CustomAdGMSView();
                else
                    ad1 = new CustomAdHMSView();
                ad1.AdClicked += Ad_AdClicked;
                relBanner.HeightRequest = Global.BannerSmallHeight;
                relBanner.Children.Add((View)ad1);
            }
        }

        private void DetailOfPostPage_Appearing(object sender, EventArgs e)
        {
			Global.PaginaAttuale = Global.PagineAppEnum.DettaglioPost;
			App.MainModel.AggiornaFunzioneAttuale();
        }

        /// <summary>
        /// Avatars are shown only while their item is on screen and hidden again once it scrolls
        /// away.
        /// </summary>
        public void itmPostAppearing(object sender, ItemVisibilityEventArgs e)
        {
            ((PostItem)e.Item).HideAvatar = false;
        }
        public void itmPostDisappearing(object sender, ItemVisibilityEventArgs e)
        {
            Global.PaginaAttuale = Global.PagineAppEnum.Post;
            ((PostItem)e.Item).HideAvatar = true;
        }
        public void SetFocusCommento()
        {
            txtPost.Focus();
        }

        public void NascontiBanner()
        {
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

        /// <summary>
        /// The entry's text is copied into NewPostItem by hand. Nothing happens when there is no
        /// new post item.
        /// </summary>
        public void UpdateSourceBinding()
        {
            if (_model.NewPostItem != null)
                _model.NewPostItem.Text = txtPost.Text;
            
        }

        private void avatar_Click(object sender, EventArgs e)
        {
            // The tapped label's ClassId carries the post's Progr as text, so "42" selects the
            // post with Progr 42. A non-numeric ClassId makes int.Parse throw. If no post matches,
            // FirstOrDefault passes null to the command.
            var progrPost = int.Parse(((Label)sender).ClassId);
            var postItem = _model.SinglePostList.Where(p => p.Progr ==
                            progrPost).FirstOrDefault();
            _model.ApriDettaglioAvatarCommand.Execute(postItem);
        }

        private void immaginePost_Click(object sender, EventArgs e)
        {
            // The control's Tag is expected to hold the Allegato it displays. Any other type makes
            // the cast throw.
            var all = (Allegato)((MyBaseControl)sender).Tag;
            _model.ApriDettaglioImmaginePostCommand.Execute(all);
        }

        public void GotoLastItem(PostItem postItem)
        {
		}

        private void newPost_click(object sender, EventArgs e)
        {
            _model.ReplicaPostCommand.Execute("");
        }

        private void vibrazioneButton_Click(object sender, EventArgs e)
        {
            ControllaVibrazione();
        }

        private void lblSegnalaFoto_Click(object sender, EventArgs e)
        {
            _model.SegnalaImmagineCommand.Execute("");
        }
    }
}
