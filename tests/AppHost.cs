using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElneRen.Droid;
using Plugin.Settings;
using Stubs.Android;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElneRen.Tests
{
    // The phone for the tests: a device that has run the app before (the seeded one), whose settings point
    // the app at the local servers of stubs/server. MainActivity is launched once, on its own main thread,
    // which then pumps the main loop; tests hand work to that thread.
    public static class AppHost
    {
        public const string InstallationId = "5a55a0e1-0000-4000-8000-000000000001";
        public const string UserName = "TifosoNeroverde";
        static readonly BlockingCollection<Action> commands = new BlockingCollection<Action>();
        static readonly Lazy<MainActivity> activity = new Lazy<MainActivity>(Start);

        public static MainActivity Activity => activity.Value;

        /// <summary>The visible page once start-up settled.</summary>
        public static string FirstPage { get; private set; }

        static MainActivity Start()
        {
            var home = Path.Combine(Path.GetTempPath(), "elneren-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("ELNEREN_HOME", home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
            AppLauncher.DataDir = Path.Combine(home, "device");
            var s = CrossSettings.Current;
            s.AddOrUpdateValue("ParseServerUrl", "http://127.0.0.1:1337/parse");
            s.AddOrUpdateValue("YouTubeApiUrl", "http://127.0.0.1:1338/youtube/v3/");
            s.AddOrUpdateValue("TwitterApiUrl", "http://127.0.0.1:1338/twitter/");
            s.AddOrUpdateValue("GoogleUserInfoUrl", "http://127.0.0.1:1338/google/oauth2/v2/userinfo");
            s.AddOrUpdateValue("InstallationId", InstallationId);
            s.AddOrUpdateValue("UserName", UserName);
            s.AddOrUpdateValue("NumeroEsecuzioni", 5);
            Java.Util.Locale.SetDefault(new Java.Util.Locale("it", "IT"));

            MainActivity launched = null;
            Exception error = null;
            var ready = new ManualResetEventSlim();
            var main = new Thread(() =>
            {
                try
                {
                    launched = AppLauncher.Launch<MainActivity>();
                    AppLauncher.PumpUntilSettled(TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(90));
                    FirstPage = AppLauncher.PrintPage();
                }
                catch (Exception e) { error = e; }
                ready.Set();
                while (true)
                {
                    if (commands.TryTake(out var command, 20)) command();
                    else AppLauncher.Pump(TimeSpan.FromMilliseconds(20));
                }
            }) { IsBackground = true, Name = "main" };
            main.Start();
            ready.Wait();
            if (error != null) throw error;
            return launched;
        }

        /// <summary>Runs work on the main thread, as a tap would, and waits for it.</summary>
        public static T Run<T>(Func<Task<T>> work, int seconds = 60)
        {
            _ = Activity;
            var done = new TaskCompletionSource<T>();
            commands.Add(() => Device.BeginInvokeOnMainThread(async () =>
            {
                try { done.SetResult(await work()); }
                catch (Exception e) { done.SetException(e); }
            }));
            if (!done.Task.Wait(TimeSpan.FromSeconds(seconds))) throw new TimeoutException();
            return done.Task.Result;
        }

        public static void Run(Func<Task> work, int seconds = 60) => Run(async () => { await work(); return true; }, seconds);

        public static void Run(Action work) => Run(() => { work(); return Task.CompletedTask; });

        /// <summary>The first element of type T under e (the first that matches, when a match is given).</summary>
        public static T Find<T>(Element e, Func<T, bool> match = null) where T : Element
            => e is T t && (match == null || match(t)) ? t : ((IElementController)e).LogicalChildren.Select(c => Find(c, match)).FirstOrDefault(x => x != null);

        /// <summary>Taps the visible button with this text on the page and gives the settled screen.</summary>
        public static string Tap(Element page, string text)
        {
            Run(() => ((IButtonController)Find<Button>(page, b => b.Text == text && b.IsVisible)).SendClicked());
            return Settle();
        }

        /// <summary>Lets the main loop run until the screen is quiet, then gives the visible page as text.</summary>
        public static string Settle(int quietMs = 1500, int maxSeconds = 60)
        {
            _ = Activity;
            var done = new TaskCompletionSource<string>();
            commands.Add(() =>
            {
                AppLauncher.PumpUntilSettled(TimeSpan.FromMilliseconds(quietMs), TimeSpan.FromSeconds(maxSeconds));
                done.SetResult(AppLauncher.PrintPage());
            });
            return done.Task.Result;
        }
    }
}
