/*
 * Push messaging service that handles token updates and incoming messages. A new token is stored
 * in App.HMSToken2 and triggers push channel setup when it is non-empty. It is then announced
 * through a broadcast intent carrying "method" and "msg" extras, and OnMessageSent sends the same
 * kind of broadcast. Incoming messages are handled only when the app version begins with "400";
 * their JSON payload is then parsed and logged. The nested Log class writes each entry to both the
 * Android log and the console.
 */
using Android.App;
using Android.Content;
using Android.Util;

using Com.Galvorio.Hms.Push;

using System;

using ElneRen.Droid.Services;

using Newtonsoft.Json.Linq;
using Android.OS;

using ElneRen.Common;
using ElneRen.Services;



namespace ElneRen.Droid.PushNotifications
{
    [Service, IntentFilter(new[] { "com.galvorio.push.action.MESSAGING_EVENT" })]
    public class MyMessagingService : HmsMessageService
	{
		static readonly string TAG = "My Messaging Service";

		static readonly string PUSHDEMO_ACTION = "com.dradaria.passionejuventus.action";

		public override void OnNewToken(string token)
		{
			base.OnNewToken(token);
			
			Console.WriteLine("HMSService - OnNewToken: "+ token);
			Console.WriteLine(TAG, ("receive token :" + token));

			App.HMSToken2 = token;

			// Null and empty tokens skip the server refresh but still produce the broadcast below.
			if (token != null && token != "")
			{
				refreshedTokenToServer(token);
			}
			Intent intent = new Intent();
			intent.SetAction(PUSHDEMO_ACTION);
			intent.PutExtra("method", "onNewToken");
			intent.PutExtra("msg", "onNewToken called, token: " + token);
			this.SendBroadcast(intent);
		}

        //Invio token al server
        void refreshedTokenToServer(string token)
        {
            // Setup is keyed by App.SquadraPreferita. Any failure is swallowed so token handling
            // goes on.
            try
            {
                App.ParseServiceParse.InizializzaCanalePush(App.SquadraPreferita);
            }
            catch
            {

            }
        }

        public override void OnMessageReceived(RemoteMessage message)
		{
            AndroidMethods android = new AndroidMethods();
            int appVersionGalvorio = android.GetAppVersion();
            // Example: version 400123 becomes "400123" and passes, while 123400 does not start
            // with "400" and the method returns.
            bool ishuaweiApp = appVersionGalvorio.ToString().StartsWith("400");

            if (!ishuaweiApp)
            {
                return;
            }



            

            Log.Info(TAG, "onMessageReceived is called");
			if (message == null)
			{
				Log.Error(TAG, "Received message entity is null!");
				return;
			}
			
			Console.WriteLine("PassioneCalcio - OnMessageReceived");
			Console.WriteLine("PassioneCalcio: "+ message.Data);

			String messageBody="";
			String custom = "";
            // A payload that isn't valid JSON, or that lacks "alert" or "custom", throws here. The
            // catch leaves any value not yet read as an empty string.
            try
            {
                JObject json = JObject.Parse(message.Data);
                messageBody = json["alert"].ToString();
                custom = json["custom"].ToString();

            }catch(Exception ex)
            {
                Console.WriteLine("error OnMessageReceived: "+ex.ToString());
            }

			
			
			Console.WriteLine("messageBody: "+ messageBody);
			Console.WriteLine("custom: "+ custom);



		}

		 
		 
		private void StartWorkManagerJob(RemoteMessage message)
		{
			
			Log.Info(TAG, "Start new Job processing.");
		}

		private void ProcessWithin10s(RemoteMessage message)
		{
			Log.Info(TAG, "Processing now.");
		}

		public override void OnMessageSent(string msgId)
		{
			Log.Info(TAG, "onMessageSent called, Message id:" + msgId);
			Intent intent = new Intent();
			intent.SetAction(PUSHDEMO_ACTION);
			intent.PutExtra("method", "onMessageSent");
			intent.PutExtra("msg", "onMessageSent called, Message id:" + msgId);
			this.SendBroadcast(intent);
		}

		public static class Log
		{
			/// <summary>
			/// Info entries go to the Android log at warning level, Error entries at error level.
			/// </summary>
			public static void Info(string tag, string msg1)
			{
				Android.Util.Log.Warn(tag, msg1);
				Console.WriteLine(tag, ": " + msg1);
			}

			public static void Info(string tag, string msg1, string msg2)
			{
				Android.Util.Log.Warn(tag, msg1);
				Console.WriteLine(tag, ": " + msg1);
			}

			public static void Error(string tag, string msg1)
			{
				Android.Util.Log.Error(tag, msg1);
				Console.WriteLine(tag, ": " + msg1);
			}
		}

		 
	}


}
