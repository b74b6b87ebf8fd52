/*
 * Code-behind for the fixture page: it shares the app-wide CalendarioModel as binding context and
 * as a named application resource, and the model calls back into the page through its View
 * property. Each section button animates a press, switches the model's visible section and then
 * releases. Tapping a match or its video icon runs the model's detail or video command with the
 * tapped item. CreaCalendario rebuilds the three scrollable lists from the model's lists, and
 * unless ads are disabled the constructor adds a banner view to relBanner.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using ElneRen.Common;
using ElneRen.Entities;
using ElneRen.UserControl;
using ElneRen.ViewModel;
using System;
using Xamarin.Forms;

namespace ElneRen.Views
{
    public partial class CalendarioPage : PageBase
    {
        private CalendarioModel _model;
        private StackLayout slMainLayout;

        public CalendarioPage()
        {
            // Registered before InitializeComponent so the key already exists when the XAML loads;
            // the guard keeps a second page instance from adding the same key again.
            if (!Application.Current.Resources.ContainsKey("CalendarioViewModel"))
            {
                Application.Current.Resources.Add("CalendarioViewModel", App.CalendarioModel);
            }

            InitializeComponent();
            _model = App.CalendarioModel;
            this.BindingContext = _model;
            _model.View = this;
            this.Appearing += CalendarioBase_Appearing;

            // A banner is added only when it isn't hidden for today, banners are enabled and the
            // app is not the ad-free version; TipoBanner AdMob picks the GMS view, and any other
            // value picks the HMS view.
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

        private void CalendarioBase_Appearing(object sender, EventArgs e)
        {
            // The model is one shared App instance, so it is pointed back at this page on every
            // appearance in case another View was set in between.
            _model.View = this;
            Common.Global.ControllaNavigationBack(this);
            Global.PaginaAttuale = Global.PagineAppEnum.Calendario;
            App.MainModel.AggiornaFunzioneAttuale();
        }

        async void BtnStatistiche_Clicked(System.Object sender, System.EventArgs e)
        {
            // The box is pressed, the model switches section, then the box is released; each step
            // awaits the previous one.
            await PageBase.PressButton(this.boxStatistiche, true);

            _model.AbilitaStatistiche();

            await PageBase.PressButton(this.boxStatistiche, false);
        }

        async void BtnAndata_Clicked(System.Object sender, System.EventArgs e)
        {
            await PageBase.PressButton(this.boxAndata, true);

            _model.AbilitaCalendarioAndata();

            await PageBase.PressButton(this.boxAndata, false);
        }

        async void BtnRitorno_Clicked(System.Object sender, System.EventArgs e)
        {
            await PageBase.PressButton(this.boxRitorno, true);
            _model.AbilitaCalendarioRitorno();
            await PageBase.PressButton(this.boxRitorno, false);
        }

        async void BtnCoppe_Clicked(System.Object sender, System.EventArgs e)
        {
            await PageBase.PressButton(this.boxCoppe, true);

            _model.AbilitaCalendarioCoppe();

            await PageBase.PressButton(this.boxCoppe, false);
        }

        private void calendario_Click(object sender, EventArgs e)
        {
            // The tapped control carries its match in Tag; a null Tag does nothing, and the
            // command runs only if CanExecute allows it.
            CalendarioEnt calendario = (CalendarioEnt)((UserControl.MyBaseControl)sender).Tag;
            if (calendario != null)
            {
                if (_model.DettaglioPartitaCommand.CanExecute(calendario))
                {
                    _model.DettaglioPartitaCommand.Execute(calendario);
                }
            }
        }

        private void btnVideo_Clicked(object sender, EventArgs e)
        {
            CalendarioEnt calendario = (CalendarioEnt)((UserControl.CustomImage)sender).Tag;
            if (calendario != null)
            {
                if (_model.MostraVideoPartitaCommand.CanExecute(calendario))
                {
                    _model.MostraVideoPartitaCommand.Execute(calendario);
                }
            }
        }

        public void CreaCalendario()
        {
            // Each of the three sections gets a new transparent StackLayout with one view per
            // entry, and that layout replaces the scroll view's content; an empty list leaves an
            // empty layout. After the call, slMainLayout holds the cups layout.
            slMainLayout = new StackLayout();
            slMainLayout.BackgroundColor = Color.Transparent;

            CalendarioView calendarioViewItem;

            foreach (CalendarioEnt item in _model.CalendarioAndataList)
            {
                calendarioViewItem = new CalendarioView();
                calendarioViewItem.BindingContext = item;
                slMainLayout.Children.Add(calendarioViewItem);
            }
            scrCalendarioAndataView.Content = slMainLayout;

            slMainLayout = new StackLayout();
            slMainLayout.BackgroundColor = Color.Transparent;
            foreach (CalendarioEnt item in _model.CalendarioRitornoList)
            {
                calendarioViewItem = new CalendarioView();
                calendarioViewItem.BindingContext = item;
                slMainLayout.Children.Add(calendarioViewItem);
            }
            scrCalendarioRitornoView.Content = slMainLayout;

            slMainLayout = new StackLayout();
            slMainLayout.BackgroundColor = Color.Transparent;

            CalendarioCoppeView calendarioCoppeViewItem;
            foreach (CalendarioEnt item in _model.CalendarioCoppeList)
            {
                calendarioCoppeViewItem = new CalendarioCoppeView();
                calendarioCoppeViewItem.BindingContext = item;
                slMainLayout.Children.Add(calendarioCoppeViewItem);
            }
            scrCalendarioCoppeView.Content = slMainLayout;
        }

        async void aggiornaCalendario_Click(System.Object sender, System.EventArgs e)
        {
            await _model.VisualizzaStagioneSquadraCommand.Execute("");
        }
    }
}
