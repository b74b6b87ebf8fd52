/*
 * Tests the start and settings screens by running commands through AppHost and reading the settled
 * screen as text. Dopo reads the line under a label, so a switch's state is checked as text.
 * Settings written through the models are checked in CrossSettings. The favourite-team change is
 * checked on the local server through Canale, which polls this device's installation row. Each
 * test puts the changed setting or favourite team back in finally.
 */
using System;
using System.Linq;
using System.Threading;
using ElneRen.Common;
using ElneRen.Droid.Services;
using ElneRen.Entities;
using ElneRen.Resx;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Xunit;

namespace ElneRen.Tests
{
    // The jobs of the start and the settings: the loading/status page, the settings page, the favourite team.
    public class SettingsJobsTests
    {
        /// <summary>
        /// Gives the trimmed line that follows a label, for example "[on]" after the
        /// push-notification label. A missing label gives IndexOf −1 and so the page's first line,
        /// which then fails the comparison.
        /// </summary>
        static string Dopo(string pagina, string etichetta)
        {
            var righe = pagina.Split('\n').Select(r => r.Trim()).ToList();
            return righe[righe.IndexOf(etichetta) + 1];
        }

        [Fact]
        public void InitialPageShowsTheLoadingStatusOfTheBoot()
        {
            // Settling first lets work left from an earlier test finish before the command runs.
            AppHost.Settle();
            AppHost.Run(() => App.MainModel.InitialPageCommand.Execute(""));
            var page = AppHost.Settle();
            Assert.Contains(AppResources.caricamentoiniziale, page);
            // The first-access text must be absent, so the boot is shown as an ordinary start.
            Assert.DoesNotContain(AppResources.primoaccesso, page);
            Assert.False(App.MainModel.BusyRunning);
            // the bar follows a boot read as the fallback path wires it: one phase, read to the end
            var cloud = new CloudService();
            AppHost.Run(async () =>
            {
                // Phase 1 of 1 gives this single read the whole bar, so it must end at full width.
                App.MainModel.FaseProgress = 1;
                App.MainModel.NumeroFasiProgress = 1;
                cloud.DownloadProgress += App.MainModel.InizializzazioneAmbiente_DownloadProgress;
                await cloud.LetturaSquadrePaese("*all", true);
                // The handler is removed again so later reads cannot move the shared bar.
                cloud.DownloadProgress -= App.MainModel.InizializzazioneAmbiente_DownloadProgress;
            });
            Assert.Equal(Global.ProgressBarMaxWidth, App.MainModel.DownloadProgress);
        }

        [Fact]
        public void GeneralSettingIsSavedAndReadBackOnTheSettingsPage()
        {
            AppHost.Settle();
            AppHost.Run(() => App.MainModel.ImpostazioniCommand.Execute(""));
            var page = AppHost.Settle();
            Assert.Contains(AppResources.impostazioni_generali, page);
            bool prima = Impostazioni.NotificaNuoveNotizie;
            Assert.Equal(prima ? "[on]" : "[off]", Dopo(page, AppResources.notificanuovenotizie));
            try
            {
                AppHost.Run(() => App.ImpostazioniModel.NotificaNuoveNotizie = !prima);
                // The model's setter must write the new value under the "NotificaNuoveNotizie"
                // key; the old value as default makes a missing key fail the check.
                Assert.Equal(!prima, CrossSettings.Current.GetValueOrDefault("NotificaNuoveNotizie", prima));
                AppHost.Run(async () =>
                {
                    // Settings are reloaded from storage before the page is shown again, so the
                    // screen reflects the stored value rather than only the model's field.
                    await App.ImpostazioniModel.CaricaImpostazioni();
                    App.ImpostazioniModel.VisualizzaImpostazioniCommand.Execute("");
                });
                Assert.Equal(!prima ? "[on]" : "[off]", Dopo(AppHost.Settle(), AppResources.notificanuovenotizie));
            }
            finally
            {
                AppHost.Run(() => App.ImpostazioniModel.NotificaNuoveNotizie = prima);
            }
        }

        [Fact]
        public void PickingTheFavouriteTeamMovesThePushChannel()
        {
            AppHost.Settle();
            // With no favourite saved, Setta shows with nothing selected; tapping it keeps the team.
            var crashes = Stubs.Android.DeviceLog.Entries("crash").Count;
            // Removing the stored key puts the app in the no-favourite state the next steps
            // expect.
            CrossSettings.Current.Remove("SquadraPreferita");
            AppHost.Run(() => App.MainModel.ImpostaSquadraPreferitaCommand.Execute(null));
            var page = AppHost.Settle();
            var model = App.SquadraPreferitaModel;
            var altra = model.SquadreList.First(s => s.Nome != "Sassuolo");
            Assert.Contains(altra.Nome, page);
            try
            {
                Assert.True(model.SettaSquadraPreferitaIsVisible);
                AppHost.Run(() => model.SettaSquadraPreferitaCommand.Execute(null));
                AppHost.Settle();
                Assert.Empty(Stubs.Android.DeviceLog.Entries("crash").Skip(crashes));
                // Tapping Setta with nothing picked keeps the starting team, which is also the
                // team the finally block restores.
                Assert.Equal("Sassuolo", Global.SquadraPreferita.Nome);

                // The pick and the tap run in one step, so the command sees the new selection.
                AppHost.Run(() => { model.SquadraPreferita = altra; model.SettaSquadraPreferitaCommand.Execute(null); });
                Assert.Equal(altra.Nome, Global.SquadraPreferita.Nome);
                Assert.True(model.RimuoviSquadraPreferitaIsVisible);
                Assert.Equal(altra.Nome, Canale());
            }
            finally
            {
                var sassuolo = model.SquadreList.First(s => s.Nome == "Sassuolo");
                // The starting team is set again the same way, and the asserts after this block
                // check that the team and the server channel both came back.
                AppHost.Run(() => { model.SquadraPreferita = sassuolo; model.SettaSquadraPreferitaCommand.Execute(null); });
            }
            Assert.Equal("Sassuolo", Global.SquadraPreferita.Nome);
            Assert.Equal("Sassuolo", Canale());
        }

        // The channel of this device's installation, once the push call has reached the server.
        static string Canale()
        {
            // Polls the local server up to 50 times, 100 ms apart, about five seconds in all, and
            // stops once the installation's first channel equals the favourite team. If it never
            // matches, the last value read, possibly null, is returned, so the caller's assertion
            // shows it.
            string atteso = Global.SquadraPreferita.Nome, canale = null;
            for (int i = 0; i < 50 && canale != atteso; i++)
            {
                Thread.Sleep(100);
                var inst = Server.Query("_Installation", new { installationId = AppHost.InstallationId }).FirstOrDefault();
                canale = inst?["channels"]?.Values<string>().FirstOrDefault();
            }
            return canale;
        }
    }
}
