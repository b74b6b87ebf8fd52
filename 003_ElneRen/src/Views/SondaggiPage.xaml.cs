/*
 * Shows the poll list held by the shared App.SondaggiModel and lets the user join a poll, load
 * more polls and scroll back to the top. The constructor publishes the model as an application
 * resource, binds the page to it and gives the model a reference to the page. CreaListaSondaggi
 * turns a list of poll entities into item views inside the scroll view. It can end the list with a
 * button that runs the model's load-more command. A banner ad is added only when the app's banner
 * flags allow it and the ad-free setting is off.
 */
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.Resx;
using ElneRen.UserControl;
using ElneRen.ViewModel;
using ElneRen.Views.Sondaggi;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElneRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SondaggiPage : PageBase
    {
        /// <summary>
        /// Static counter shared by all instances, raised in the constructor and lowered when the
        /// back button is pressed.
        /// </summary>
        public static int NumPagine { get; set; }
        private SondaggiModel _model;
        private StackLayout slMainLayout;

        public SondaggiPage()
        {
            // Checking first keeps a second page instance from adding the same resource key again.
            if (!Application.Current.Resources.ContainsKey("SondaggioViewModel"))
            {
                Application.Current.Resources.Add("SondaggioViewModel", App.SondaggiModel);
            }

            InitializeComponent();

            BindingContext = App.SondaggiModel;

            Appearing += this.SondaggiPage_Appearing;

            App.SondaggiModel.View = this;
            _model = App.SondaggiModel;

            NumPagine++;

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

        protected override bool OnBackButtonPressed()
        {
            NumPagine--;
            return base.OnBackButtonPressed();
        }

        private void SondaggiPage_Appearing(object sender, System.EventArgs e)
        {
            Global.ControllaNavigationBack(this);
            Global.PaginaAttuale = ElneRen.Common.Global.PagineAppEnum.Sondaggi;
            App.MainModel.AggiornaFunzioneAttuale();            
        }

        private void partecipaSondaggio_Click(object sender, EventArgs e)
        {
            // The tapped control carries its poll entity in Tag, which is passed to the command.
            var s = (SondaggioEnt)((MyBaseControl)sender).Tag;
            if (App.SondaggiModel.ParticipaSondaggioCommand.CanExecute(s))
            {
                App.SondaggiModel.ParticipaSondaggioCommand.Execute(s);
            }
        }        

        public void CreaListaSondaggi()
        {
            CreaListaSondaggi(null, false);
        }

        public void CreaListaSondaggi(IList<SondaggioEnt> sondaggiList, bool addButtonNext)
        {
            // A null list starts a fresh layout and shows every poll in the model, while a given
            // list is appended to the existing layout.
            if (slMainLayout == null || sondaggiList == null)
            {
                slMainLayout = new StackLayout();
            }
            slMainLayout.BackgroundColor = Color.Transparent;
            if (sondaggiList == null)
                sondaggiList = _model.SondaggiList;

            // Drops the last child, which is the load-more button when the previous call added
            // one. For example, 10 polls plus the button, then 5 more polls with a new button,
            // gives 11, then 10, then 15, then 16 children.
            if (slMainLayout.Children.Count() > 0)
                slMainLayout.Children.RemoveAt(slMainLayout.Children.Count() - 1);

            SondaggioItemView sv;
            foreach (var s in sondaggiList)
            {
                sv = new SondaggioItemView();
                sv.BindingContext = s;
                slMainLayout.Children.Add(sv);
            }
            if (addButtonNext)
            {
                var btn = new Button()
                {
                    Margin = new Thickness(25, 5),
                    Text = AppResources.caricaaltrisondaggi,
                    HorizontalOptions = LayoutOptions.Fill,
                    BackgroundColor = (Color)(System.Drawing.Color)App.Current.Resources["defaultbackcolor"]
                };
                // The resources hold System.Drawing.Color values, which are converted here to
                // Xamarin.Forms colors.
                btn.TextColor = (Color)(System.Drawing.Color)App.Current.Resources["defaulttextcolor"];
                btn.BorderColor = (Color)(System.Drawing.Color)App.Current.Resources["defaulttextcolor"];
                btn.Clicked += btnAltriSondaggi_Clicked;
                slMainLayout.Children.Add(btn);
            }
            scrSondaggiView.Content = slMainLayout;
        }

        private async void btnAltriSondaggi_Clicked(object sender, EventArgs e)
        {
            ControllaVibrazione();
            await App.SondaggiModel.CaricaAltriSondaggiCommand.Execute("");            
        }

        private async void btnScrollUpNotizie_Clicked(object sender, System.EventArgs e)
        {
            await scrSondaggiView.ScrollToAsync(0, 0, true);
        }

        private void scrSondaggiView_Scrolled(object sender, ScrolledEventArgs e)
        {
            // The scroll-up button is visible only while the view is scrolled away from the top.
            _model.ScrollUpIsVisible = e.ScrollY > 0;
        }
    }
}
