/*
 * Background service that fetches a push token and registers it. Each intent briefly enters the
 * foreground with a low-priority notification and leaves it again. Then, under a static lock, it
 * reads the app id from the connect config and requests a token for it. The result is stored in
 * App.HMSToken1 and Entities.Impostazioni.PushToken before push channel setup runs. Errors are
 * caught and logged or swallowed, so the intent ends quietly.
 */
using System;


using Android.App;
using Android.Util;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;

using System.Linq;
using System.Text;


using ElneRen.Services;
using ElneRen.Common;

namespace ElneRen.Droid
{
    [Service(Exported = false)]
    class RegistrationIntentHMSService : IntentService
    {
        /// <summary>
        /// Static, so within the process only one token fetch and store runs at a time across
        /// instances.
        /// </summary>
        static object locker = new object();

        public RegistrationIntentHMSService() : base("RegistrationIntentHMSService")
        {

        }
        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                // StartForeground is followed at once by StopForeground(true), which also removes
                // that notification before the token work starts.
                PrepareForeground();

                StopForegroundService();

                lock (locker)
                {
                    string app_id = "";
                    var hmsInstanceId = Com.Galvorio.Hms.Aaid.HmsInstanceId.GetInstance(this);
                    
                    Console.WriteLine("HMSService - OnHandleIntent");
                    // If reading the app id or fetching the token fails, this stays empty and is
                    // still stored in Impostazioni.PushToken and passed on.
                    string serverToken = "";
                    try
                    {
                            
                        app_id = Com.Galvorio.Agconnect.Config.AGConnectServicesConfig.FromContext(this).GetString("client/app_id");
                        serverToken = hmsInstanceId.GetToken(app_id, "HCM");
                        // App.HMSToken1 is updated only when both calls succeed; on failure it
                        // keeps its earlier value.
                        App.HMSToken1 = serverToken;
                        Console.WriteLine("My Messaging Service" , ": "+ serverToken);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("HMSService Error - OnHandleIntent "+ex.ToString());
                    }
                        
                    
                    Entities.Impostazioni.PushToken = serverToken;
                    SendRegistrationToAppServer(serverToken);
                }

                
            }
            catch (Exception e)
            {
                
            }
        }
        /// <summary>
        /// Runs the same push channel setup as the messaging service, keyed by
        /// App.SquadraPreferita, and swallows any failure.
        /// </summary>
        void SendRegistrationToAppServer(string token)
        {
            
            try
            {
                App.ParseServiceParse.InizializzaCanalePush(App.SquadraPreferita);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Posts notification 101 and makes it the foreground notification. On API level O and
        /// later it first creates a channel whose id derives from App.MainDbName. Below that level
        /// CHANNEL_ID stays empty and is never set on the builder.
        /// </summary>
        private void PrepareForeground()
        {
            
            Console.WriteLine("PassioneCalcio - job Prepare LaunchForeground");
            String CHANNEL_ID = "";

            Android.Content.Context appContext = Android.App.Application.Context;

            if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                // The id comes from App.MainDbName, e.g. "com.dradaria.<MainDbName>.checknews".
                CHANNEL_ID = "com.dradaria." + App.MainDbName + ".checknews";
                String CHANNEL_NAME = App.MainDbName + " checknews";
                NotificationImportance importance = NotificationImportance.Default;
                NotificationChannel channel = null;

                try
                {
                    channel = new NotificationChannel(CHANNEL_ID, CHANNEL_NAME, importance);
                    channel.EnableVibration(false);
                    channel.LockscreenVisibility = NotificationVisibility.Public;
                    channel.SetShowBadge(false);
                    channel.EnableLights(false);
                    // The channel is built with Default importance and lowered to Min before
                    // registration, with vibration, lights and badge off, so it stays quiet.
                    channel.Importance = NotificationImportance.Min;

                    var notifchannel = (NotificationManager)appContext.GetSystemService(Context.NotificationService);
                    notifchannel.CreateNotificationChannel(channel);
                   
                }catch(Exception ex)
                {
                    Console.WriteLine("personalstock - job error: "+ex.ToString());
                }
            }

            

            // Notification for the notifications
            NotificationCompat.Builder builder = new NotificationCompat.Builder(this);
            builder.SetSmallIcon(Resource.Drawable.icon);
            builder.SetContentTitle(App.MainDbName);
            builder.SetContentText("Registration to service");
            builder.SetAutoCancel(true);
            builder.SetOngoing(true);
            builder.SetPriority((int)NotificationPriority.Min);
            // The notification times out after 1000 ms. Being ongoing, it can't be swiped away in
            // the meantime.
            builder.SetTimeoutAfter(1000);

            if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.O)
            {
                builder.SetChannelId(CHANNEL_ID);
            }

            var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            // Notify and StartForeground use the same id 101, so both refer to one notification
            // rather than two.
            notificationManager.Notify(101, builder.Build());

            StartForeground(101, builder.Notification);
        }

        private void StopForegroundService()
        {
            StopForeground(true);
        }

        

    }

}
