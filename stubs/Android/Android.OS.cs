// Stand-in for Android.OS (Mono.Android): the main-thread Looper the host pumps, Handler, Build,
// Bundle, IBinder and the Vibrator, which records each vibration in the device log.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
	public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30 }

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>The API level of the device the host stands for.</summary>
			public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Q;
		}
	}

	[Register ("android/os/Bundle", DoNotGenerateAcw = true)]
	public sealed class Bundle : Java.Lang.Object { }

	[Register ("android/os/IBinder", DoNotGenerateAcw = true)]
	public interface IBinder : IJavaObject { }

	[Register ("android/os/Parcelable", DoNotGenerateAcw = true)]
	public interface IParcelable : IJavaObject { }

	/// <summary>A thread's message loop. The main one runs only while the host pumps it.</summary>
	public sealed class Looper
	{
		sealed class Message { public long Due, Seq; public Action Run; public object Token; }
		static Looper main;
		[ThreadStatic] static Looper mine;
		readonly List<Message> queue = new List<Message> ();
		readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew ();
		long seq;

		Looper () { Thread = Thread.CurrentThread; }

		public Thread Thread { get; }
		public static Looper MainLooper => main;
		public static Looper MyLooper () => mine;
		public bool IsCurrentThread => Thread.CurrentThread == Thread;

		/// <summary>Makes the calling thread the main thread; awaits on it resume through this loop.</summary>
		public static void PrepareMainLooper ()
		{
			if (main != null)
				return;
			main = mine = new Looper ();
			SynchronizationContext.SetSynchronizationContext (new LooperContext (main));
		}

		internal void Post (Action run, long delayMillis, object token = null)
		{
			lock (queue) {
				var m = new Message { Due = clock.ElapsedMilliseconds + Math.Max (0, delayMillis), Seq = ++seq, Run = run, Token = token };
				int i = queue.FindIndex (q => q.Due > m.Due);
				queue.Insert (i < 0 ? queue.Count : i, m);
				Monitor.PulseAll (queue);
			}
		}

		internal void Remove (object token)
		{
			lock (queue)
				queue.RemoveAll (m => m.Token == token);
		}

		/// <summary>Runs every message that is due now; returns how many ran.</summary>
		public int RunPending ()
		{
			int n = 0;
			while (true) {
				Message m;
				lock (queue) {
					if (queue.Count == 0 || queue [0].Due > clock.ElapsedMilliseconds)
						return n;
					m = queue [0];
					queue.RemoveAt (0);
				}
				n++;
				try {
					m.Run ();
				} catch (Exception ex) {
					Stubs.Android.DeviceLog.Record ("crash", ex.ToString ());
					Console.Error.WriteLine ("main thread: " + ex);
				}
			}
		}

		/// <summary>Runs the loop on the calling (main) thread for the given time.</summary>
		public void Pump (TimeSpan duration)
		{
			var end = clock.ElapsedMilliseconds + (long) duration.TotalMilliseconds;
			do {
				RunPending ();
				lock (queue) {
					long now = clock.ElapsedMilliseconds;
					long wait = Math.Min (end, queue.Count > 0 ? queue [0].Due : end) - now;
					if (wait > 0)
						Monitor.Wait (queue, (int) wait);
				}
			} while (clock.ElapsedMilliseconds < end);
			RunPending ();
		}

		sealed class LooperContext : SynchronizationContext
		{
			readonly Looper looper;
			public LooperContext (Looper l) { looper = l; }
			public override void Post (SendOrPostCallback d, object state) => looper.Post (() => d (state), 0);
			public override void Send (SendOrPostCallback d, object state)
			{
				if (looper.IsCurrentThread) { d (state); return; }
				using (var done = new ManualResetEventSlim ()) {
					looper.Post (() => { try { d (state); } finally { done.Set (); } }, 0);
					done.Wait ();
				}
			}
			public override SynchronizationContext CreateCopy () => this;
		}
	}

	public class Handler : Java.Lang.Object
	{
		readonly Looper looper;
		public Handler () : this (Looper.MyLooper () ?? Looper.MainLooper) { }
		public Handler (Looper looper) { this.looper = looper; }
		public bool Post (Action action) { looper.Post (action, 0, this); return true; }
		public bool PostDelayed (Action action, long delayMillis) { looper.Post (action, delayMillis, this); return true; }
		public void RemoveCallbacksAndMessages (Java.Lang.Object token) => looper.Remove (this);
	}

	public sealed class VibrationEffect : Java.Lang.Object
	{
		public const int DefaultAmplitude = -1;
		VibrationEffect (long ms) { Milliseconds = ms; }
		public long Milliseconds { get; }
		public static VibrationEffect CreateOneShot (long milliseconds, int amplitude) => new VibrationEffect (milliseconds);
	}

	/// <summary>The device's vibrator: each vibration is written to the device log.</summary>
	public class Vibrator : Java.Lang.Object
	{
		public bool HasVibrator => true;
		public void Vibrate (long milliseconds) => Stubs.Android.DeviceLog.Record ("vibrate", milliseconds + " ms");
		public void Vibrate (VibrationEffect effect) => Vibrate (effect.Milliseconds);
		public void Cancel () => Stubs.Android.DeviceLog.Record ("vibrate", "cancel");
	}
}
