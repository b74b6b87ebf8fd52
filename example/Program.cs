// The host's part: the device settings that point the app at the local servers, then Android's part
// (stubs/Android) launches MainActivity, runs the main loop until start-up settles and shows the page.
using System;
using Plugin.Settings;
using Stubs.Android;
using ElneRen.Droid;

CrossSettings.Current.AddOrUpdateValue("ParseServerUrl", "http://127.0.0.1:1337/parse");
CrossSettings.Current.AddOrUpdateValue("YouTubeApiUrl", "http://127.0.0.1:1338/youtube/v3/");
CrossSettings.Current.AddOrUpdateValue("TwitterApiUrl", "http://127.0.0.1:1338/twitter/");
CrossSettings.Current.AddOrUpdateValue("GoogleUserInfoUrl", "http://127.0.0.1:1338/google/oauth2/v2/userinfo");

Java.Util.Locale.SetDefault(new Java.Util.Locale("it", "IT"));  // an Italian phone
AppLauncher.Launch<MainActivity>();
bool settled = AppLauncher.PumpUntilSettled(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(90));

Console.WriteLine();
Console.WriteLine(settled ? "---- visible page ----" : "---- visible page (start-up still busy after 90 s) ----");
Console.WriteLine(AppLauncher.PrintPage());
