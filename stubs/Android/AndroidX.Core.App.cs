// Stand-in for AndroidX.Core.App (Xamarin.AndroidX.Core): NotificationCompat.Builder builds an Android.App.Notification.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
	public static class NotificationCompat
	{
		public class Builder : Java.Lang.Object
		{
			readonly Notification n = new Notification ();
			public Builder (Context context) { }
			public Builder (Context context, string channelId) { n.ChannelId = channelId; }
			public Builder SetSmallIcon (int icon) { n.SmallIcon = icon; return this; }
			public Builder SetContentTitle (string title) { n.Title = title; return this; }
			public Builder SetContentText (string text) { n.Text = text; return this; }
			/// <summary>
			/// These four setters ignore their argument here, while AndroidX's Builder stores it in
			/// the notification it builds.
			/// </summary>
			public Builder SetAutoCancel (bool autoCancel) => this;
			public Builder SetOngoing (bool ongoing) => this;
			public Builder SetPriority (int priority) => this;
			public Builder SetTimeoutAfter (long durationMs) => this;
			public Builder SetChannelId (string channelId) { n.ChannelId = channelId; return this; }
			public Notification Build () => Notification;
			public Notification Notification => n;
		}
	}
}
