/*
 * Gives managed code access to static Java URL checks. Each call turns its managed string or
 * string array into a JNI reference, invokes the matching static Java method through the shared
 * _members table, and releases those references in a finally block. The class holds no state
 * besides _members, which caches the Java class lookup and the method IDs keyed by name and JNI
 * signature. Results come back either as a Java string copied into a managed string, or as a plain
 * bool. Overloads with the same Java name differ only in whether the list argument is one string
 * or an array.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galvorio.Secure.Android.Common.Webview
{
	[global::Android.Runtime.Register ("com/galvorio/secure/android/common/webview/UriUtil", DoNotGenerateAcw=true)]
	public class UriUtil : global::Java.Lang.Object {
		/// <summary>
		/// Every member below resolves its Java class handle and method IDs through this one
		/// object, so the Java type name given here must match the Register attribute exactly.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/secure/android/common/webview/UriUtil", typeof (UriUtil));

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType give the base Java.Lang.Object this binding's own Java
		/// class and managed type, taken from _members, rather than those of any subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when the runtime wraps a Java object that already exists; transfer says whether
		/// this wrapper takes over the given reference.
		/// </summary>
		protected UriUtil (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "()V", "")]
		public unsafe UriUtil () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means the wrapper is already bound to an existing Java object, so
			// no second Java instance is made.
			if (Handle != IntPtr.Zero)
				return;
			// Passing GetType() rather than typeof(UriUtil) lets a managed subclass end up with an
			// instance of its own Java type.
			JniObjectReference peer = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			// The handle is set between the start and finish steps, so the wrapper owns the new
			// local reference before FinishCreateInstance runs with this.
			SetHandle (peer.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		[Register ("getHostByURI", "(Ljava/lang/String;)Ljava/lang/String;", "")]
		public static unsafe string GetHostByURI (string url)
		{
			// NewString creates a JNI local reference, and the finally block frees it even when
			// the Java call throws; a null url is passed as Java null.
			IntPtr native_url = JNIEnv.NewString (url);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_url);
				// The lookup key is the method name plus its JNI signature, so this string must
				// match the Register attribute letter for letter.
				JniObjectReference result = _members.StaticMethods.InvokeObjectMethod ("getHostByURI.(Ljava/lang/String;)Ljava/lang/String;", __args);
				// TransferLocalRef lets GetString release the returned reference after copying it,
				// so it is not freed again; a Java null result comes back as null.
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_url);
			}
		}

		[Register ("isUrlHostAndPathInWhitelist", "(Ljava/lang/String;[Ljava/lang/String;)Z", "")]
		public static unsafe bool IsUrlHostAndPathInWhitelist (string url, string[] whitelist)
		{
			IntPtr native_url = JNIEnv.NewString (url);
			// The managed array is copied into a new Java String[] for the call.
			IntPtr native_whitelist = JNIEnv.NewArray (whitelist);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_url);
				__args [1] = new JniArgumentValue (native_whitelist);
				return _members.StaticMethods.InvokeBooleanMethod ("isUrlHostAndPathInWhitelist.(Ljava/lang/String;[Ljava/lang/String;)Z", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_url);
				// Only a non-null managed array has a Java copy to sync back and release.
				if (whitelist != null) {
					// CopyArray writes the Java array's elements back into the managed array, so
					// any change the Java method made is visible to the caller.
					JNIEnv.CopyArray (native_whitelist, whitelist);
					JNIEnv.DeleteLocalRef (native_whitelist);
				}
				// KeepAlive keeps whitelist reachable until both the call and the copy-back have
				// finished.
				GC.KeepAlive (whitelist);
			}
		}

		/// <summary>
		/// Same path as the array overload, but the single list string becomes its own local
		/// reference and is freed next to the URL, with no copy-back step.
		/// </summary>
		[Register ("isUrlHostAndPathMatchWhitelist", "(Ljava/lang/String;Ljava/lang/String;)Z", "")]
		public static unsafe bool IsUrlHostAndPathMatchWhitelist (string url, string whitelist)
		{
			IntPtr native_url = JNIEnv.NewString (url);
			IntPtr native_whitelist = JNIEnv.NewString (whitelist);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_url);
				__args [1] = new JniArgumentValue (native_whitelist);
				return _members.StaticMethods.InvokeBooleanMethod ("isUrlHostAndPathMatchWhitelist.(Ljava/lang/String;Ljava/lang/String;)Z", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_url);
				JNIEnv.DeleteLocalRef (native_whitelist);
			}
		}

		/// <summary>
		/// Marshals exactly like IsUrlHostAndPathInWhitelist(string, string[]); only the Java
		/// method key differs.
		/// </summary>
		[Register ("isUrlHostInWhitelist", "(Ljava/lang/String;[Ljava/lang/String;)Z", "")]
		public static unsafe bool IsUrlHostInWhitelist (string url, string[] whitelist)
		{
			IntPtr native_url = JNIEnv.NewString (url);
			IntPtr native_whitelist = JNIEnv.NewArray (whitelist);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_url);
				__args [1] = new JniArgumentValue (native_whitelist);
				return _members.StaticMethods.InvokeBooleanMethod ("isUrlHostInWhitelist.(Ljava/lang/String;[Ljava/lang/String;)Z", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_url);
				if (whitelist != null) {
					JNIEnv.CopyArray (native_whitelist, whitelist);
					JNIEnv.DeleteLocalRef (native_whitelist);
				}
				GC.KeepAlive (whitelist);
			}
		}

		/// <summary>
		/// Same two-string marshaling as IsUrlHostAndPathMatchWhitelist, with only the Java method
		/// key changed.
		/// </summary>
		[Register ("isUrlHostMatchWhitelist", "(Ljava/lang/String;Ljava/lang/String;)Z", "")]
		public static unsafe bool IsUrlHostMatchWhitelist (string url, string whitelist)
		{
			IntPtr native_url = JNIEnv.NewString (url);
			IntPtr native_whitelist = JNIEnv.NewString (whitelist);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_url);
				__args [1] = new JniArgumentValue (native_whitelist);
				return _members.StaticMethods.InvokeBooleanMethod ("isUrlHostMatchWhitelist.(Ljava/lang/String;Ljava/lang/String;)Z", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_url);
				JNIEnv.DeleteLocalRef (native_whitelist);
			}
		}

		/// <summary>
		/// The string and string[] overloads of isUrlHostSameWhitelist share a Java name and differ
		/// only in their JNI signature.
		/// </summary>
		[Register ("isUrlHostSameWhitelist", "(Ljava/lang/String;Ljava/lang/String;)Z", "")]
		public static unsafe bool IsUrlHostSameWhitelist (string url, string whitelist)
		{
			IntPtr native_url = JNIEnv.NewString (url);
			IntPtr native_whitelist = JNIEnv.NewString (whitelist);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_url);
				__args [1] = new JniArgumentValue (native_whitelist);
				return _members.StaticMethods.InvokeBooleanMethod ("isUrlHostSameWhitelist.(Ljava/lang/String;Ljava/lang/String;)Z", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_url);
				JNIEnv.DeleteLocalRef (native_whitelist);
			}
		}

		/// <summary>
		/// The array overload adds a Java array copy, a copy-back and KeepAlive around the same
		/// call shape.
		/// </summary>
		[Register ("isUrlHostSameWhitelist", "(Ljava/lang/String;[Ljava/lang/String;)Z", "")]
		public static unsafe bool IsUrlHostSameWhitelist (string url, string[] whitelist)
		{
			IntPtr native_url = JNIEnv.NewString (url);
			IntPtr native_whitelist = JNIEnv.NewArray (whitelist);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_url);
				__args [1] = new JniArgumentValue (native_whitelist);
				return _members.StaticMethods.InvokeBooleanMethod ("isUrlHostSameWhitelist.(Ljava/lang/String;[Ljava/lang/String;)Z", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_url);
				if (whitelist != null) {
					JNIEnv.CopyArray (native_whitelist, whitelist);
					JNIEnv.DeleteLocalRef (native_whitelist);
				}
				GC.KeepAlive (whitelist);
			}
		}
	}
}
