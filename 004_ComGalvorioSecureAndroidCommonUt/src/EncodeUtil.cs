/*
 * Wraps two static Java string transforms that each take one string and return one. Both take the
 * same path: the input becomes a JNI local reference, the Java method named by its signature is
 * invoked through _members, and the returned reference is copied into a managed string and
 * released. The input reference is freed in a finally block. The class keeps no state beyond the
 * cached Java class lookup shared by every member.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galvorio.Secure.Android.Common.Util
{
	[global::Android.Runtime.Register ("com/galvorio/secure/android/common/util/EncodeUtil", DoNotGenerateAcw=true)]
	public class EncodeUtil : global::Java.Lang.Object {
		/// <summary>
		/// Keyed by the Java class name, which must match the Register attribute above for the
		/// method lookups to resolve.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/secure/android/common/util/EncodeUtil", typeof (EncodeUtil));

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected EncodeUtil (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "()V", "")]
		public unsafe EncodeUtil () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the wrapper is bound to an existing Java object,
			// so creation is skipped.
			if (Handle != IntPtr.Zero)
				return;
			JniObjectReference peer = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			SetHandle (peer.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		[Register ("decodeForJavaScript", "(Ljava/lang/String;)Ljava/lang/String;", "")]
		public static unsafe string DecodeForJavaScript (string input)
		{
			// A null input is passed as Java null; the finally frees the local reference whether
			// or not the Java call throws.
			IntPtr native_input = JNIEnv.NewString (input);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_input);
				JniObjectReference result = _members.StaticMethods.InvokeObjectMethod ("decodeForJavaScript.(Ljava/lang/String;)Ljava/lang/String;", __args);
				// TransferLocalRef hands the result reference to GetString, which releases it
				// after copying; a Java null comes back as null.
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_input);
			}
		}

		[Register ("encodeForJavaScript", "(Ljava/lang/String;)Ljava/lang/String;", "")]
		public static unsafe string EncodeForJavaScript (string input)
		{
			// Mirrors DecodeForJavaScript step for step; only the Java method key differs.
			IntPtr native_input = JNIEnv.NewString (input);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_input);
				JniObjectReference result = _members.StaticMethods.InvokeObjectMethod ("encodeForJavaScript.(Ljava/lang/String;)Ljava/lang/String;", __args);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_input);
			}
		}
	}
}
