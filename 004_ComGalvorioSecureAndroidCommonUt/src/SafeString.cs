/*
 * Forwards string replacement and substring operations to static methods of a Java class. Each
 * call turns its managed string into a Java local reference and sends it, with CharSequence
 * handles or ints, through the shared _members table. It converts the returned Java string back
 * into a managed string and deletes every local reference it made in a finally block. The Replace
 * overload for plain strings wraps its last two arguments as Java.Lang.String objects, reuses the
 * CharSequence overload and then disposes the wrappers. A public no-argument constructor creates a
 * Java instance, but every operation shown is static.
 */
using System;

namespace Com.Galvorio.Secure.Android.Common.Util {
	
	
	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeString']"
	[global::Android.Runtime.Register ("com/galvorio/secure/android/common/util/SafeString", DoNotGenerateAcw=true)]
	public class SafeString : global::Java.Lang.Object {
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
		
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}
		
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
		
		/// <summary>
		/// Attaches to an existing Java object; the ownership argument decides whether this wrapper
		/// releases the reference.
		/// </summary>
		protected SafeString (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
		
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeString']/constructor[@name='SafeString' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe SafeString () : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a handle is already present, so one wrapper never ends up with
			// two Java objects.
			if (Handle != IntPtr.Zero)
				return;
			
			const string __id = "()V";
			
			// Create for the runtime type, bind the handle to this, then finish with the ()V
			// constructor; binding has to happen before finishing because FinishCreateInstance
			// acts on this.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeString']/method[@name='replace' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.CharSequence'] and parameter[3][@type='java.lang.CharSequence']]"
		[global::Android.Runtime.Register ("replace", "(Ljava/lang/String;Ljava/lang/CharSequence;Ljava/lang/CharSequence;)Ljava/lang/String;", "")]
		unsafe public static string Replace (string p0, global::Java.Lang.ICharSequence p1, global::Java.Lang.ICharSequence p2)
		{
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
			// ToLocalJniHandle gives a local reference for each CharSequence; all three references
			// are deleted in the finally block however the Java call ends.
			IntPtr native_p1 = global::Android.Runtime.CharSequence.ToLocalJniHandle (p1);
			IntPtr native_p2 = global::Android.Runtime.CharSequence.ToLocalJniHandle (p2);
			try {
				// String and two CharSequences in, java.lang.String out, so the second and third
				// slots hold CharSequence handles.
				const string __id = "replace.(Ljava/lang/String;Ljava/lang/CharSequence;Ljava/lang/CharSequence;)Ljava/lang/String;";
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [3];
				__args [0] = new Java.Interop.JniArgumentValue (native_p0);
				__args [1] = new Java.Interop.JniArgumentValue (native_p1);
				__args [2] = new Java.Interop.JniArgumentValue (native_p2);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// The returned local reference is released by GetString through TransferLocalRef
				// once the managed copy exists.
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p2);
				// Keeps both CharSequence objects alive until the Java call has used the handles
				// taken from them.
				global::System.GC.KeepAlive (p1);
				global::System.GC.KeepAlive (p2);
			}
		}
		
		/// <summary>
		/// Plain-string overload: p1 and p2 are wrapped as Java.Lang.String so they satisfy
		/// ICharSequence, and a null stays null. For Replace("abc", null, "x") only lp2 is created
		/// and only lp2 is disposed.
		/// </summary>
		public static string Replace (string p0, string p1, string p2)
		{
			global::Java.Lang.String lp1 = p1 == null ? null : new global::Java.Lang.String (p1);
			global::Java.Lang.String lp2 = p2 == null ? null : new global::Java.Lang.String (p2);
			// The casts select the ICharSequence overload, which makes the JNI call.
			var __result = Replace (p0, (global::Java.Lang.ICharSequence) lp1, (global::Java.Lang.ICharSequence) lp2);
			// Disposing releases the wrappers' Java objects now instead of at collection; the
			// result is already a managed string and no longer depends on them.
			lp1?.Dispose ();
			lp2?.Dispose ();
			return __result;
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeString']/method[@name='substring' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("substring", "(Ljava/lang/String;I)Ljava/lang/String;", "")]
		unsafe public static string Substring (string p0, int p1)
		{
			// Only the string needs a new local reference; the int goes by value, so the finally
			// block releases only native_p0.
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
			try {
				const string __id = "substring.(Ljava/lang/String;I)Ljava/lang/String;";
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [2];
				__args [0] = new Java.Interop.JniArgumentValue (native_p0);
				__args [1] = new Java.Interop.JniArgumentValue (p1);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeString']/method[@name='substring' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[global::Android.Runtime.Register ("substring", "(Ljava/lang/String;II)Ljava/lang/String;", "")]
		unsafe public static string Substring (string p0, int p1, int p2)
		{
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
			try {
				const string __id = "substring.(Ljava/lang/String;II)Ljava/lang/String;";
				// Three slots: the string handle, then the two ints in the order given, matching
				// (Ljava/lang/String;II).
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [3];
				__args [0] = new Java.Interop.JniArgumentValue (native_p0);
				__args [1] = new Java.Interop.JniArgumentValue (p1);
				__args [2] = new Java.Interop.JniArgumentValue (p2);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			} finally {
				// Deleted in finally, so the reference is released even when the Java call throws.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
			}
		}
		
		/// <summary>
		/// Lookup table that every call in this class resolves its dotted keys against, built from
		/// the JNI class name and the managed type.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/galvorio/secure/android/common/util/SafeString", typeof (SafeString));
	}
}
