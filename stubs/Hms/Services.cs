// Stand-in for the HMS core services (Com.Galvorio.Hms.Aaid, Com.Galvorio.Agconnect.Config,
// Com.Galvorio.Hms.Push.RemoteMessage, Com.Galvorio.Hms.Core.Aidl, Com.Galvorio.Hmf.Tasks) and the push
// side of the device (Stubs.Hms.PushHost).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;
using Android.Content;
using Android.Runtime;
using Stubs.Android;

namespace Com.Galvorio.Hms.Aaid
{
	public class HmsInstanceId : Java.Lang.Object
	{
		readonly Context context;
		HmsInstanceId (Context context) { this.context = context; }
		public static HmsInstanceId GetInstance (Context context) => new HmsInstanceId (context);

		/// <summary>The push token of this app on this device: made on first request, then kept.</summary>
		public string GetToken (string appId, string scope)
		{
			if (string.IsNullOrEmpty (appId))
				throw new Java.Lang.Exception ("client/app_id is missing");
			var file = Path.Combine (context.FilesDir.AbsolutePath, "hms_token_" + appId + "_" + scope);
			if (!File.Exists (file))
				File.WriteAllText (file, Convert.ToHexString (RandomNumberGenerator.GetBytes (32)).ToLowerInvariant ());
			return File.ReadAllText (file);
		}
	}
}

namespace Com.Galvorio.Agconnect.Config
{
	public abstract class LazyInputStream : Java.Lang.Object
	{
		protected LazyInputStream (Context context) { }
		public abstract Stream Get (Context context);
	}

	/// <summary>Values from the JSON that the overlaid LazyInputStream opens, by "a/b" paths.</summary>
	public class AGConnectServicesConfig : Java.Lang.Object
	{
		static AGConnectServicesConfig instance;
		readonly Context context;
		LazyInputStream input;
		JsonDocument json;

		AGConnectServicesConfig (Context context) { this.context = context; }
		public static AGConnectServicesConfig FromContext (Context context) => instance ??= new AGConnectServicesConfig (context);

		public void OverlayWith (LazyInputStream stream)
		{
			input = stream;
			json = null;
		}

		public string GetString (string path)
		{
			if (json == null) {
				using (var s = input?.Get (context)) {
					if (s == null)
						return null;
					json = JsonDocument.Parse (s);
				}
			}
			var e = json.RootElement;
			foreach (var part in path.Split ('/'))
				if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty (part, out e))
					return null;
			return e.ValueKind == JsonValueKind.String ? e.GetString () : e.ToString ();
		}
	}
}

namespace Com.Galvorio.Hms.Push
{
	[Register ("com/galvorio/hms/push/RemoteMessage", DoNotGenerateAcw = true)]
	public class RemoteMessage : Java.Lang.Object
	{
		internal RemoteMessage (string data) { Data = data; }
		/// <summary>The message payload, as the push server sent it.</summary>
		public string Data { get; }
		public override string ToString () => Data;
	}
}

namespace Com.Galvorio.Hms.Core.Aidl
{
	[Register ("com/galvorio/hms/core/aidl/IMessageEntity", DoNotGenerateAcw = true)]
	public interface IMessageEntity : IJavaObject { }
}

namespace Com.Galvorio.Hmf.Tasks
{
	[Register ("com/galvorio/hmf/tasks/Task", DoNotGenerateAcw = true)]
	public abstract class Task : Java.Lang.Object { }
}

namespace Stubs.Hms
{
	/// <summary>The push channel of the device: it hands messages and new tokens to the app's messaging service.</summary>
	public static class PushHost
	{
		public const string MessagingEvent = "com.galvorio.push.action.MESSAGING_EVENT";

		/// <summary>A push message arrives: the service with the messaging-event filter gets
		/// OnMessageReceived on the calling thread, as HMS calls it off the main thread.</summary>
		public static void Deliver (string data) => Call ("OnMessageReceived", new Com.Galvorio.Hms.Push.RemoteMessage (data));

		/// <summary>HMS hands the app a new push token.</summary>
		public static void DeliverNewToken (string token) => Call ("OnNewToken", token);

		static void Call (string method, object arg)
		{
			var service = AppLauncher.StartService (new Intent (MessagingEvent));
			if (service == null)
				throw new InvalidOperationException ("no service handles " + MessagingEvent);
			DeviceLog.Record ("push", method + " " + arg);
			try {
				service.GetType ().GetMethod (method, new [] { arg.GetType () }).Invoke (service, new [] { arg });
			} catch (System.Reflection.TargetInvocationException e) {
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
			}
		}
	}
}
