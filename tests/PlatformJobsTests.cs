/*
 * Drives the running app through AppHost and checks the results in three places: the app's own
 * state, the DeviceLog entries the device stubs write, and rows read from the Parse Server through
 * Server. AppHost.Run executes an action inside the app, and AppHost.Settle waits and returns the
 * current page's text, which the tests search. The tests share app-wide settings and server rows,
 * so any test that changes them restores them in a finally block. The last test closes the app and
 * resumes it, so the tests that run after it start from a live, online app.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ElneRen.Common;
using ElneRen.Entities;
using Newtonsoft.Json.Linq;
using Stubs.Android;
using Xunit;

namespace ElneRen.Tests
{
    // The jobs that end on the device: live sounds, About, ads, closing the app; each from the app's start.
    public class PlatformJobsTests
    {
        [Fact]
        public async Task LiveSoundIsPlayedAndSentDuringTheMatch()
        {
            AppHost.Settle();
            // Baseline count of this user's sent live sounds; the end of the test expects exactly
            // one more.
            int inviati = Server.Query("CM_LiveSound", new { UserName = AppHost.UserName }).Count;
            // The live page asks once to turn the fans' sounds on; yes downloads each sound's file. When a
            // file is missing on the server, the download ends and the live page goes on fetching.
            var audio = (JObject)Server.Query("CM_Audio", new { Progr = 2 }).Single();
            // Both settings are kept so the finally block can put them back whatever happens.
            var (home, newsAtStart) = (Global.OtherOptionsEnt.HomePage, Impostazioni.VisualizzaNotizieAvvio);
            try
            {
                // Points the Progr 2 sound at a file the server lacks, so its download fails; the
                // original File value stays in `audio`.
                Server.Update("CM_Audio", (string)audio["objectId"], new { File = new { __type = "File", name = "missing.wav" } });
                AppHost.Run(() => { Global.OtherOptionsEnt.HomePage = true; Impostazioni.VisualizzaNotizieAvvio = false; });
                AppHost.Run(() => App.MainModel.HomePageCommand.Execute(""));
                AppHost.Settle();
                // The same argument goes to LiveScoreCommand later, so both paths reach the same
                // live page.
                AppHost.Run(() => App.HomePageModel.DettaglioLiveCommand.Execute("900106"));
                AppHost.Settle();
                // Says yes to the prompt to turn the fans' sounds on, which starts the downloads.
                AppHost.Run(() => AppLauncher.AnswerAlert(true));
                // Ten settle rounds give the failing download time to end before checking that
                // nothing is still running and that sounds stayed off.
                for (int i = 0; i < 10; i++) AppHost.Settle(200, 5);
                Assert.False(App.LiveScoreModel.BusyRunningDownload);
                Assert.False(App.LiveScoreModel.DownloadSoundIsVisible);
                Assert.False(Impostazioni.ShowLiveSound);
            }
            finally
            {
                // Restores the real file even when an assert fails, because the second half of
                // this test downloads it again.
                Server.Update("CM_Audio", (string)audio["objectId"], new { File = audio["File"] });
                AppHost.Run(() => { Global.OtherOptionsEnt.HomePage = home; Impostazioni.VisualizzaNotizieAvvio = newsAtStart; });
            }
            AppHost.Run(() => App.MainModel.NotizieSquadraCommand.Execute(""));
            AppHost.Settle();
            AppHost.Run(() => App.MainModel.LiveScoreCommand.Execute("900106"));
            var pagina = AppHost.Settle();
            Assert.Contains("Inter", pagina);
            // Asked again from the sound button, the download completes.
            AppHost.Run(() => { _ = App.LiveScoreDetailModel.ShowSoundCommand.Execute(null); });
            AppHost.Run(() => AppLauncher.AnswerAlert(true));
            // Polls up to 50 rounds and stops as soon as the sounds are switched on.
            for (int i = 0; i < 50 && !Impostazioni.ShowLiveSound; i++) AppHost.Settle(200, 5);
            Assert.True(Impostazioni.ShowLiveSound);
            string cartella = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ElneRen");
            using var http = new System.Net.Http.HttpClient();
            // Each local copy must match the server's file byte for byte; a sound with Categoria
            // "Coro", NomeSuono "Gol" and Progr 3 is read from Coro_Gol_3.wav.
            foreach (var s in Global.SoundList)
                Assert.Equal(await http.GetByteArrayAsync((string)Server.Query("CM_Audio", new { s.NomeFile }).Single()["File"]["url"]),
                    System.IO.File.ReadAllBytes(System.IO.Path.Combine(cartella, s.Categoria + "_" + s.NomeSuono + "_" + s.Progr + ".wav")));

            var suono = Global.SoundList.First();
            // CurrentSound is set first because the send command acts on the selected sound.
            AppHost.Run(async () =>
            {
                App.LiveScoreDetailModel.CurrentSound = suono;
                await App.LiveScoreDetailModel.SendSoundCommand.Execute(null);
            });
            // The last media entry must name that sound's local file, so it was played from the
            // downloaded copy.
            Assert.Contains(suono.Categoria + "_" + suono.NomeSuono + "_" + suono.Progr + ".wav", DeviceLog.Last("media"));
            var inviato = Server.Query("CM_LiveSound", new { UserName = AppHost.UserName });
            Assert.Equal(inviati + 1, inviato.Count);
            // The new row carries the match's teams and the sound's name.
            Assert.Contains(inviato, s => (string)s["HomeTeam"] == "Sassuolo" && (string)s["AwayTeam"] == "Inter" && (string)s["SoundName"] == suono.NomeSuono);
        }

        [Fact]
        public void AboutShowsTheVersionRatesTheAppAndNeverSellsTheAdFreeVersion()
        {
            AppHost.Settle();
            AppHost.Run(() => App.MainModel.AboutCommand.Execute(""));
            var pagina = AppHost.Settle();
            Assert.Contains("400356", pagina);

            AppHost.Run(() => App.AboutModel.ValutaAppCommand.Execute(null));
            // Rating opens an activity whose log entry names the app's store.
            Assert.Contains(App.StoreName, DeviceLog.Last("activity"));
            // The debug log is for test users only; an ordinary fan does not see it.
            Assert.False(App.AboutModel.VisualizzaLogIsVisible);
            Assert.Empty(Global.ReadCurrentDebugInformation());

            // Trying to buy leaves the app without the ad-free version, and the buy button stays
            // available.
            AppHost.Run(() => App.AboutModel.AcquistaVersioneAdFreeCommand.Execute(null));
            AppHost.Settle(500);
            Assert.False(Impostazioni.AdFreeVersion);
            Assert.True(App.AboutModel.AcquistaVersioneAdFreeCommand.CanExecute(null));
        }

        [Fact]
        public void AboutShowsThePrivacyButtonAndATestUserShowsClearsAndSendsTheLog()
        {
            AppHost.Settle();
            // A GUID makes the line unique, so finding it proves it was written by this run.
            string riga = "log di prova " + Guid.NewGuid().ToString("N");
            // Only this user sees the debug log; the finally block switches back to the test's
            // normal user.
            Impostazioni.UserName = App.UserForLiveTesting;
            try
            {
                AppHost.Run(() => Global.WriteDebugInformation(riga));
                // From the news, so that About is built again for this user.
                AppHost.Run(() => App.MainModel.NotizieSquadraCommand.Execute(""));
                AppHost.Settle();
                AppHost.Run(() => App.MainModel.AboutCommand.Execute(""));
                AppHost.Settle();
                // Taps a text on the topmost page of the flyout's detail stack and returns what
                // AppHost.Tap returns, which is then searched like page text.
                string Tocca(string testo) => AppHost.Tap(((Xamarin.Forms.FlyoutPage)App.MainModel.View).Detail.Navigation.NavigationStack.Last(), testo);
                Tocca(Resx.AppResources.privacypolicy);
                Assert.Contains(Global.OtherOptionsEnt.PolicyPrivacy, DeviceLog.Last("activity"));
                Tocca("Log");
                // After clearing, the line is gone from the current log but still shows in the
                // previous one.
                Assert.DoesNotContain(riga, Tocca("Pulisci log"));
                Assert.Contains(riga, Tocca("Log precedente"));
                Assert.DoesNotContain("Pulisci log", Tocca("Invia log"));
                // The sent log lands in the log table as a DebugLogFile row for this installation.
                Assert.Contains(Server.Query(App.funzionalitaApp["Log"].NomeTabella, new { TipoLog = "DebugLogFile", InstallationId = AppHost.InstallationId }),
                    l => ((string)l["NoteLog"]).Contains(riga));
            }
            finally { Impostazioni.UserName = AppHost.UserName; }
        }

        [Fact]
        public void PagesShowTheHmsPlaceholderBannerWithoutGooglePlayServices()
        {
            AppHost.Settle();
            // The placeholder banners are expected only when Google Play services are absent.
            Assert.False(App.IsPlayServiceAvailable);
            // Banners show on an Italian phone when no ad was clicked today.
            AppHost.Run(() => { App.HideBannerForToday = false; App.MainModel.CalendarioCommand.Execute(""); });
            AppHost.Settle();
            // At least one banner entry must end with "(placeholder)".
            Assert.Contains(DeviceLog.Entries("ad"), e => e.StartsWith("ad: banner ") && e.EndsWith("(placeholder)"));
        }

        [Fact]
        public void InterstitialIsShownAndItsClickHidesTheBannersWithoutFullVersion()
        {
            AppHost.Settle();
            string tabella = App.funzionalitaApp["Log"].NomeTabella;
            // Baseline count of AdVideo rows; the click must add exactly one.
            int clic = Server.Query(tabella, new { TipoLog = "AdVideo" }).Count;
            AppHost.Run(() => App.MainModel.MostraProssimoVideoAd(true));
            AppHost.Settle(1000);
            Assert.Contains("interstitial shown", DeviceLog.Last("ad"));

            // Clicking the stubbed interstitial and then closing it should hide the banners and
            // mark the resume as coming from the interstitial.
            AppHost.Run(() => Stubs.Hms.AdHost.ClickInterstitial());
            AppHost.Run(() => Stubs.Hms.AdHost.CloseInterstitial());
            AppHost.Settle(1000);
            Assert.False(App.ShowBanner);
            Assert.True(App.ResumeFromInterstitial);
            Assert.Equal(clic + 1, Server.Query(tabella, new { TipoLog = "AdVideo" }).Count);
        }

        [Fact]
        public void BackTwiceAtTheNewsRootClosesTheApp()
        {
            AppHost.Settle();
            AppHost.Run(() => App.MainModel.NotizieSquadraCommand.Execute(""));
            AppHost.Settle();
            // Back leads down to the first news page, where the app asks to confirm the exit.
            int avvisi = DeviceLog.Entries("toast").Count;
            // Presses back up to 40 times and stops once a new toast appears that is the exit
            // confirmation; counting the toasts keeps an older confirmation toast from ending the
            // loop early.
            for (int i = 0; i < 40 && (DeviceLog.Entries("toast").Count == avvisi || DeviceLog.Last("toast") != Resx.AppResources.confermauscita); i++)
            {
                AppHost.Run(() => AppLauncher.Back());
                AppHost.Settle(300);
            }
            Assert.Equal(Resx.AppResources.confermauscita, DeviceLog.Last("toast"));
            // The first confirmation only warns; the activity is not finished yet.
            Assert.DoesNotContain("finish MainActivity", DeviceLog.Entries("activity").Last());
            AppHost.Run(() => AppLauncher.Back());
            AppHost.Settle(1000);
            Assert.Equal("finish MainActivity", DeviceLog.Last("activity"));
            // Reads the Status of the first users row for this installation, which the app sets as
            // it closes and opens.
            string Stato() => (string)Server.Query("CM_users2", new { InstallationId = AppHost.InstallationId })[0]["Status"];
            for (int i = 0; i < 20 && Stato() != "offline"; i++) AppHost.Settle(200, 2);
            Assert.Equal("offline", Stato());
            // The user opens the app again, for the tests that follow.
            AppHost.Run(() => AppLauncher.Resume());
            AppHost.Settle();
            for (int i = 0; i < 20 && Stato() != "online"; i++) AppHost.Settle(200, 2);
            Assert.Equal("online", Stato());
        }
    }
}
