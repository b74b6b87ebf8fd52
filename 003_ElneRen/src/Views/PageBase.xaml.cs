/*
 * Base Xamarin.Forms page that handles an ad banner and offers a few shared helpers. Each time the
 * page appears, it creates an ad view of the configured kind, re-runs the banner check and stores
 * itself as the app's current page. The banner is a child named "relBanner". CheckForBanner shows
 * or hides it from app-wide flags, a clicked ad hides it for the day, and size changes show it
 * only in portrait.
 */
namespace ElneRen.Views
{
    using System;
    using System.Threading.Tasks;
    using Entities;
    using Xamarin.Forms;

    #region "Pagina base per tutte le pagine"

    public partial class PageBase : ContentPage
    {
        private Common.ICustomAdView adView;

        /// <summary>
        /// Stays null unless a derived class assigns it; OnSizeAllocated skips it when null.
        /// </summary>
        protected Common.ICustomAdView ad1;

        public PageBase()
        {
            // Hooking Appearing rather than running once in the constructor repeats the banner
            // setup every time the page comes back into view.
            this.Appearing += this.PageBase_Appearing;
        }

        #region "Eventi della pagina"

        private void PageBase_Appearing(object sender, EventArgs e)
        {
            // A new ad view replaces the previous one on each appearance: the GMS view for AdMob,
            // the HMS view for any other banner type.
            if (App.TipoBanner == App.TipoBannerEnum.AdMob)
            {
                adView = new Common.CustomAdGMSView();
            }
            else
            {
                adView = new Common.CustomAdHMSView();
            }

            this.CheckForBanner(); // eseguo a prescindere col check del banner

            // assegna la pagina corrente alla globale
            App.ActualPage = this;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            var relativeLayout = this.FindByName<View>("relBanner");
            if (ad1 != null)
            {
                // Only orientation decides here: for example, 400x800 shows the ad and 800x400
                // hides it, and a square size also hides it.
                ad1.SetIsVisible = this.Height > this.Width;
            }

            if (relativeLayout != null)
            {
                if (this.Height > this.Width)
                {
                    relativeLayout.IsVisible = true;
                }
                else
                {
                    relativeLayout.IsVisible = false;
                }
            }
        }

        private void AggiungiBarraMenu()
        {
            Grid grid = null;
            var relativeLayout = this.FindByName<View>("relBanner");
            if (relativeLayout != null)
            {
                try
                {
                    // The cast throws if the parent is not a Grid; the empty catch leaves grid
                    // null, so the method returns without changes.
                    grid = (Grid)relativeLayout.Parent;
                }
                catch
                {
                }
            }

            if (grid == null)
            {
                return;
            }

            Label eti = new Label();
            eti.Text = "prova";
            // Index 0 puts the label before every existing child of the grid.
            grid.Children.Insert(0, eti);
        }

        /// <summary>
        /// controlla se dovrebbe mostrare il banner
        /// </summary>
        public void CheckForBanner()
        {
            View relativeLayout = this.FindByName<View>("relBanner");
            // When the banner exists, BindingContext must be a ModelBase, because the cast on the
            // next line throws for any other non-null object.
            if (relativeLayout != null)
            {
                ((ViewModel.ModelBase)this.BindingContext).AggiornaToolbar();
                // All three conditions must hold to show the banner; visibility and enabled state
                // always change together.
                if (!App.HideBannerForToday && App.ShowBanner && !Impostazioni.AdFreeVersion)
                {
                    relativeLayout.IsVisible = true;
                    relativeLayout.IsEnabled = true;
                }
                else
                {
                    relativeLayout.IsVisible = false;
                    relativeLayout.IsEnabled = false;
                }
            }
        }

        public void Ad_AdClicked(object sender, EventArgs e)
        {
            // The flag is set before the check so the banner disappears immediately.
            App.HideBannerForToday = true;
            this.CheckForBanner();
        }

        public async void visualizzaProfilo_Click(object sender, EventArgs e)
        {
            if (Common.Global.OtherOptionsEnt.ProfilePage)
            {
                ProfiloEnt p = (ProfiloEnt)((UserControl.MyBaseControl)sender).Tag;
                // Sender must be a MyBaseControl whose Tag is a profile; the command runs only for
                // a non-empty InstallationId.
                if (p != null && p.InstallationId != null && p.InstallationId != string.Empty)
                {
                    App.MainModel.ProfiloUserCommand.Execute(p);
                }
            }
        }
        #endregion "Eventi della pagina"

        #region "metodi per tutte le pagine"

        protected void ControllaVibrazione()
        {
            // controllo prima se ho vibrazione
            if (Common.Global.VibrationService.CanVibrate)
            {
                Common.Global.VibrationService.Vibrate();
            }
        }

        #endregion "metodi per tutte le pagine"

        /// <summary>
        /// Evidenzia il tasto premuto
        /// </summary>
        public static async Task PressButton(View view, bool attiva)
        {
            if (attiva)
            {
                // Both animations run at the same time: showing takes 300 ms to full opacity at
                // 1.5x scale, and hiding takes 200 ms to transparent at normal scale.
                await Task.WhenAll(
                    view.FadeTo(1, 300),
                    view.ScaleTo(1.5, 300));
            }
            else
            {
                await Task.WhenAll(
                    view.FadeTo(0, 200),
                    view.ScaleTo(1, 200));
            }
        }
    }

    #endregion "Pagina base per tutte le pagine"
}
