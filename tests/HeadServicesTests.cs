/*
 * Each test reaches one Android service through App.CreateService on a running head and checks
 * what lands on the main looper, the disk, the console or the server. Most tests read
 * AppHost.Activity first and discard it, so that getter has run before any service is asked for.
 * Waits are capped polling loops, so a slow head fails an assertion instead of hanging.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.OS;
using SkiaSharp;
using Stubs.Android;
using Xunit;

namespace ElneRen.Tests
{
    // The Android head's services, each through the ICreateServices the head registered (App.CreateService).
    public class HeadServicesTests
    {
        [Fact]
        public void NamedTimerTicksOnTheMainThreadUntilStopped()
        {
            AppHost.Run(async () =>
            {
                var timer = App.CreateService.TimerService("prova");
                int ticks = 0;
                bool sulMain = true;
                // One tick off the main looper turns sulMain false for good, since it is only ever
                // ANDed.
                timer.Tick += (s, e) => { ticks++; sulMain &= Looper.MainLooper.IsCurrentThread; };
                timer.Start(0, 50);
                // Polls at most 100 times every 20 ms, about two seconds, stopping once three
                // ticks arrived; fewer than three fails the check below.
                for (int i = 0; i < 100 && ticks < 3; i++) await Task.Delay(20);
                timer.Stop();
                int fermo = ticks;
                // The count at Stop is kept and compared after 300 ms, so any tick after Stop
                // makes the two differ.
                await Task.Delay(300);
                Assert.Equal("prova", timer.NomeTimer);
                Assert.True(fermo >= 3);
                Assert.True(sulMain);
                Assert.Equal(fermo, ticks);
            });
        }

        [Fact]
        public void BitmapIsScaledToMaxAvatarSize()
        {
            _ = AppHost.Activity;
            var bitmaps = App.CreateService.BitmapServices();
            SKBitmap Decodifica(MemoryStream ms) => SKBitmap.Decode(ms.ToArray());

            // 400x200 with a limit of 100 becomes 100x50: the longer side is brought to the limit
            // and the 2:1 ratio kept; 60x80 already fits and is not enlarged.
            using (var grande = Decodifica(bitmaps.CreateBitmap(Png(400, 200), 100)))
                Assert.Equal((100, 50), (grande.Width, grande.Height));
            using (var piccola = Decodifica(bitmaps.CreateBitmap(Png(60, 80), 100)))
                Assert.Equal((60, 80), (piccola.Width, piccola.Height));
            // Three bytes that are no image give null rather than an exception.
            Assert.Null(bitmaps.CreateBitmap(new MemoryStream(new byte[] { 1, 2, 3 }), 100));
        }

        [Fact]
        public void AppVersionComesFromTheManifestAndMarksTheHuaweiBuild()
        {
            var manifest = XDocument.Load(Path.Combine(Repo.Root, "002_ElneRenDroid", "Properties", "AndroidManifest.xml"));
            int versionCode = (int)manifest.Root.Attribute(XNamespace.Get("http://schemas.android.com/apk/res/android") + "versionCode");
            _ = AppHost.Activity;
            Assert.Equal(versionCode, App.CreateService.AndroidServices().GetAppVersion());
            // OnStart normalises the code: a 400xxx code stays, and marks the HMS store build.
            Assert.Equal(versionCode, App.CurrentAppVersion);
            Assert.True(App.IsHuaweyStore);
        }

        [Fact]
        public void LogFileAppendsAndKeepsTheOldFileOnCreate()
        {
            _ = AppHost.Activity;
            var log = App.CreateService.LogService();
            log.CreateFile();
            log.AppendFile("prima riga");
            log.AppendFile("seconda riga");
            // A second LogService instance reads the same lines, so they live on storage, not in
            // the instance; the filter drops any other lines the file holds.
            var attuale = App.CreateService.LogService().ReadCurrentFile();
            Assert.Equal(new[] { "prima riga", "seconda riga" }, attuale.Where(r => r.EndsWith(" riga")));

            // Creating again turns the current file into the old one and starts an empty current
            // file.
            log.CreateFile();
            Assert.Contains("prima riga", log.ReadOldFile());
            Assert.Contains("seconda riga", log.ReadOldFile());
            Assert.DoesNotContain("prima riga", log.ReadCurrentFile());
        }

        [Fact]
        public void PushMessageWithAlertAndCustomReachesTheMessagingService()
        {
            _ = AppHost.Activity;
            var console = Console.Out;
            var scritto = new StringWriter();
            // Console output is captured while the message is delivered and restored in the
            // finally even if delivery throws.
            Console.SetOut(scritto);
            try
            {
                // The custom field is JSON held as a string inside the JSON, hence the double
                // escaping; the service prints it unescaped.
                Stubs.Hms.PushHost.Deliver("{\"alert\":\"Gol del Sassuolo!\",\"custom\":\"{\\\"match\\\":\\\"900106\\\"}\"}");
            }
            finally { Console.SetOut(console); }
            Assert.Contains("onMessageReceived is called", DeviceLog.Last("log"));
            Assert.Contains("messageBody: Gol del Sassuolo!", scritto.ToString());
            Assert.Contains("custom: {\"match\":\"900106\"}", scritto.ToString());
        }

        [Fact]
        public void RefreshedPushTokenReachesTheInstallationOnTheServer()
        {
            _ = AppHost.Activity;
            // A fresh random token cannot already be on the server from an earlier run.
            string token = "token-" + Guid.NewGuid().ToString("N");
            Stubs.Hms.PushHost.DeliverNewToken(token);
            string Salvato() => (string)Server.Query("_Installation", new { installationId = AppHost.InstallationId })[0]["deviceToken"];
            // The token reaches the server asynchronously, so the installation row is polled up to
            // 50 times with the head settling in between.
            for (int i = 0; i < 50 && Salvato() != token; i++) AppHost.Settle(100, 1);
            Assert.Equal(token, Salvato());
        }

        static MemoryStream Png(int larghezza, int altezza)
        {
            using var bitmap = new SKBitmap(larghezza, altezza);
            bitmap.Erase(SKColors.Green);
            using var image = SKImage.FromBitmap(bitmap);
            return new MemoryStream(image.Encode(SKEncodedImageFormat.Png, 100).ToArray());
        }
    }
}
