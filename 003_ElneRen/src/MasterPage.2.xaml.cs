/*
 * Closes the app when the master page is destroyed or disappears, first starting a shrink-and-fade
 * animation and then asking the Android service to close.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ElneRen
{
    public partial class MasterPage : MasterDetailPage
    {
        private async void MasterPage_Destroyed()
        {
            await closeApp();
        }

        private async void MasterPage_Disappearing()
        {
            await closeApp();
        }

        /// <summary>
        /// close app
        /// </summary>
        private async Task closeApp()
        {
            // Animation errors are ignored so that the close call below still runs.
            try
            {
                this.ScaleTo(0.25, 350);
                this.FadeTo(0, 350);
            }
            catch { }

            App.CreateService.AndroidServices().CloseApp();
        }
        
    }
}
