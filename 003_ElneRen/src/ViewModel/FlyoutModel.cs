/*
 * Drives an overlay panel: it shows it, optionally hides it after a timed delay, and can follow
 * its link to the surveys command. The class raises its own PropertyChanged events for the view. A
 * timed show replaces any earlier timer's handler, so only the newest timer can hide the panel. A
 * timer tick hides the panel once and then releases that timer.
 */
namespace ElneRen.ViewModel
{
    using System;
    using System.ComponentModel;
    using ElneRen.Services;
    using ElneRen.Views;
    using Xamarin.Forms;

    public class FlyoutModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds a timer only while a timed show is pending. It is null after a tick.
        /// </summary>
        private ITimerService timerService;

        private string testo = "";
        public enum FlyoutLinkEnum { None = 0, Sondaggi };
        FlyoutLinkEnum flyoutLink;
        ContentView flyoutPage;
        bool isVisible;

        #region Passione Editore
        public void ShowFlyout(TimeSpan time)
        {
            // The old handler is detached first so an earlier timer cannot hide this newer
            // showing.
            if (this.timerService != null)
                this.timerService.Tick -= FlyoutTimerService_Tick;
            this.timerService = App.CreateService.TimerService("Flyout");
            // The cast truncates fractional milliseconds. For example, 2.5 s becomes 2500 and
            // 1.0004 s becomes 1000.
            this.timerService.Start(0, (int)time.TotalMilliseconds);
            this.timerService.Tick += FlyoutTimerService_Tick;
            this.ShowFlyout();
        }

        public void ShowFlyout()
        {
            this.IsVisible = true;
            // A new page instance is created each time the panel is shown.
            this.FlyoutPage = new ElneRen.Views.FlyoutPage();
        }

        private void FlyoutTimerService_Tick(Object sender, EventArgs e)
        {
            this.IsVisible = false;
            // Detaching and nulling makes the hide run only once, and lets later calls skip the
            // unsubscribe.
            this.timerService.Tick -= FlyoutTimerService_Tick;
            this.timerService = null;
        }

        public void HideFlyout()
        {
            // Only the handler is detached; the field keeps the timer, and a later ShowFlyout
            // detaches again before replacing it.
            if (this.timerService != null)
                this.timerService.Tick -= FlyoutTimerService_Tick;

            this.IsVisible = false;
        }

        public void ApriFlyoutLink()
        {
            this.HideFlyout();

            // Only the Sondaggi link does anything, and only when the main model's command accepts
            // the same empty-string argument it is run with.
            if (this.flyoutLink == FlyoutLinkEnum.Sondaggi && App.MainModel.SondaggiCommand.CanExecute(""))
                App.MainModel.SondaggiCommand.Execute("");

        }

        #endregion


        public FlyoutLinkEnum FlyoutLink
        {
            get
            {
                return this.flyoutLink;
            }
            set
            {
                this.flyoutLink = value;
                this.RaisePropertyChanged("FlyoutLink");
            }
        }

        public ContentView FlyoutPage
        {
            get
            {
                return this.flyoutPage;
            }
            set
            {
                this.flyoutPage = value;
                this.RaisePropertyChanged("FlyoutPage");
            }
        }

        public String TestoFlyout
        {
            get
            {
                return this.testo;
            }
            set
            {
                this.testo = value;
                this.RaisePropertyChanged("TestoFlyout");
            }
        }

        public bool IsVisible
        {
            get
            {
                return this.isVisible;
            }
            set
            {
                this.isVisible = value;
                this.RaisePropertyChanged("IsVisible");
            }
        }


        #region RaisePropertyChanged
        public void RaisePropertyChanged(string propertyname)
        {
            if (PropertyChanged != null)
            {
                try
                {
                    // A handler's exception is caught and discarded, so setters never throw it.
                    // Handlers after the failing one in the invocation list are not called.
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
                }
                catch (Exception)
                {
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

    }
}
