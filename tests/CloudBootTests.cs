/*
 * Each test drives the one app that AppHost launched: AppHost.Settle first lets pending start-up
 * or background work finish, and AppHost.Run hands each CloudService call to the main thread and
 * waits for it. The checks compare a cloud read with the local copy read back afterwards, and look
 * straight into the server's tables through Server.Query to count the rows a call leaves. Because
 * the tests share that app and its settings, a test that changes a setting or a server row puts it
 * back.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using ElneRen.Common;
using ElneRen.Droid.Services;
using ElneRen.Entities;
using ElneRen.Services;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Xunit;

namespace ElneRen.Tests
{
    // The rules the boot rests on: the cloud reads and their local copies, the fallback when the
    // server is unreachable, the user and device rows, the push installation, the settings table.
    public class CloudBootTests
    {
        [Fact]
        public void InitReadsAnswerFromTheLastCloudCopyAndNothingWithoutOne()
        {
            AppHost.Settle();
            var cloud = new CloudService();
            // The six reads run in this order inside one main-thread task. A true argument reads
            // the local copy, and false reads the server.
            var (prima, cloudSquadre, copia, serie, serieCopia, suoni) = AppHost.Run(async () => (
                await cloud.LetturaSquadrePaese("Italia", true),
                await cloud.LetturaSquadrePaese("Italia", false),
                await cloud.LetturaSquadrePaese("Italia", true),
                await cloud.LetturaSerie(false),
                await cloud.LetturaSerie(true),
                await cloud.GetListLiveSound(true)));
            // No copy of the Italian teams exists before the cloud read, so the copy read gives
            // null rather than an empty result.
            Assert.Null(prima);
            Assert.Contains("Sassuolo", cloudSquadre.Keys);
            // The copy's keys match the cloud read's, which shows that the cloud read saved the
            // copy the third read returns.
            Assert.Equal(cloudSquadre.Keys, copia.Keys);
            Assert.NotEmpty(copia["Sassuolo"].FeedsList);
            Assert.Equal(serie.Keys, serieCopia.Keys);
            Assert.True(suoni.Count >= 2);
        }

        [Fact]
        public void BootWithTheServerUnreachableKeepsTheLastCloudCopy()
        {
            AppHost.Settle();
            // Port 0 lets the system pick a free port. Stopping the listener at once leaves a port
            // that refuses connections, so the calls below fail with a connection error.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int porta = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string url = CrossSettings.Current.GetValueOrDefault("ParseServerUrl", "");
            CrossSettings.Current.AddOrUpdateValue("ParseServerUrl", $"http://127.0.0.1:{porta}/parse");
            try
            {
                var cloud = new CloudService();
                // AppHost.Run waits on a task, so the HttpRequestException comes wrapped in an
                // AggregateException.
                var errore = Assert.Throws<AggregateException>(() => AppHost.Run(() => cloud.LetturaTableSettings(false)));
                Assert.IsType<HttpRequestException>(errore.InnerException);
                Assert.True(AppHost.Run(() => cloud.LetturaTableSettings(true)));
                // The favourite team is cleared so that the assertion below can only pass if
                // ImpostazioniIniziali refilled it from the local copies.
                Global.SquadraPreferita = null;
                AppHost.Run(() => App.ImpostazioniIniziali(true));
                AppHost.Settle(); // the background refresh fails too, and leaves the copies' lists
                Assert.Equal("Sassuolo", Global.SquadraPreferita.Nome);
                Assert.Equal("seriea", Global.SeriePreferita.Key);
                Assert.True(Global.SquadreList.Count >= 20);
                Assert.False(App.MainModel.BusyRunning);
                Assert.False(App.InizializzazioneAmbiente);
            }
            finally
            {
                // The address is put back in finally so that later tests, which share the same
                // app, reach the local server again.
                CrossSettings.Current.AddOrUpdateValue("ParseServerUrl", url);
            }
        }

        [Fact]
        public void UserAndDeviceStayOneRowOfTheDeviceOnTheServer()
        {
            AppHost.Settle();
            var cloud = new CloudService();
            var (libero, occupato) = AppHost.Run(async () =>
            {
                await cloud.InizializzaUser(AppHost.UserName, Impostazioni.DeviceId);
                await cloud.SalvaDeviceAsync(AppHost.UserName, AppHost.UserName, "offline");
                return (await cloud.ControlloUserNameAsync(AppHost.UserName), await cloud.ControlloUserNameAsync("MarcoBianchi"));
            });
            // The rows are queried before the status is set back to online, so they still show
            // "offline".
            var righe = Server.Query("CM_users2", new { InstallationId = AppHost.InstallationId });
            // This restores the online status for the tests that follow.
            AppHost.Run(() => cloud.SalvaDeviceAsync(AppHost.UserName, AppHost.UserName, "online"));
            // A single row shows that InizializzaUser and SalvaDeviceAsync update the device's row
            // rather than add one.
            Assert.Single(righe);
            Assert.Equal("offline", (string)righe[0]["Status"]);
            Assert.Equal(AppHost.UserName, (string)righe[0]["UserName"]);
            Assert.Equal("Sassuolo", (string)righe[0]["Squadra"]);
            Assert.False((bool)righe[0]["IsFullVersion"]);
            Assert.True(libero);
            // The device's own name counts as free, and the other name is expected to be taken.
            Assert.False(occupato);
        }

        [Fact]
        public void PushChannelMakesTheDevicesInstallationWithTheTeamsChannel()
        {
            AppHost.Settle();
            var registrate = Server.Query("_Installation", new { deviceToken = Impostazioni.PushToken });
            // The boot registered the push token, so exactly one installation, this device's,
            // carries it.
            Assert.Equal(new[] { AppHost.InstallationId }, registrate.Select(i => (string)i["installationId"]));
            Assert.True(AppHost.Run(() => new CloudService().InizializzaCanalePush("Sassuolo")));
            var installazioni = Server.Query("_Installation", new { installationId = AppHost.InstallationId });
            Assert.Single(installazioni);
            // After InizializzaCanalePush the installation's channels hold only the team passed
            // in.
            Assert.Equal(new[] { "Sassuolo" }, installazioni[0]["channels"].Values<string>());
        }

        [Fact]
        public void SettingsTableFillsTheGlobalsThroughTheirLoadMethods()
        {
            AppHost.Settle();
            AppHost.Run(async () =>
            {
                // Each global is reset to an empty or default value first, so every assertion
                // below passes only if LetturaTableSettings loaded it again.
                Global.OtherOptionsEnt = new OtherOptions();
                Global.FontiNewsCloud = null;
                Global.ParoleBloccate.Clear();
                Global.Products.Clear();
                Global.AdMonetize.Clear();
                Global.SourceFeedsInfo.Clear();
                Global.GoalEvent = new MediaEvent();
                Global.SoundSettingEnt.LiveSoundIsEnabled = false;
                Global.Twitter = new Twitter();
                Assert.True(await new CloudService().LetturaTableSettings(true));
            });
            Assert.NotEmpty(Global.FontiNewsCloud);
            // The test expects this phrase to be rejected, which can only happen if the blocked
            // words were loaded back.
            Assert.False(Global.ParoleBloccate.ParolaCorretta("un insulto"));
            Assert.Contains("fullversion", Global.Products.Keys);
            Assert.Contains(Global.AdMonetize, m => m.Key == "admob_banner");
            Assert.Contains(Global.SourceFeedsInfo, s => s.Key == "sassuolonews.example");
            Assert.Equal("goal", Global.GoalEvent.Key);
            Assert.True(Global.SoundSettingEnt.LiveSoundIsEnabled);
            Assert.Equal("latest", Global.Twitter.SearchOrderBy);
            Assert.Contains("hms", Global.OtherOptionsEnt.PushNotifications.Keys);
        }

        [Fact]
        public void TheDeviceIsNeverFullVersion()
        {
            AppHost.Settle();
            var cloud = new CloudService();
            var (info, full) = AppHost.Run(async () => (await cloud.LeggiInfoDevice(AppHost.InstallationId, false), await cloud.IsFullVersion()));
            Assert.Equal(AppHost.UserName, info.UserName);
            Assert.False(info.IsFullVersion);
            Assert.False(full);
            Assert.NotNull(App.InfoDeviceEnt);
            Assert.False(App.InfoDeviceEnt.IsFullVersion);
            // The setting is read with false as its default, so a missing key passes this check as
            // well.
            Assert.False(CrossSettings.Current.GetValueOrDefault("FullVersion", false));
        }
    }
}
