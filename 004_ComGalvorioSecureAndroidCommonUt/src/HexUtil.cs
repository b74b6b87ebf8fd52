/*
 * Converts between byte data and hexadecimal text by calling static Java methods. Byte arrays
 * cross into Java as fresh Java arrays and are copied back afterwards, and strings cross as local
 * references. Returned Java strings or arrays are copied into managed values and their references
 * released.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galvorio.Secure.Android.Common.Util
{
	/// <summary>
	/// Sealed, and with only an internal wrapping constructor, so managed code reaches it only
	/// through its static methods.
	/// </summary>
	[global::Android.Runtime.Register ("com/galvorio/secure/android/common/util/HexUtil", DoNotGenerateAcw=true)]
	public sealed class HexUtil : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/secure/android/common/util/HexUtil", typeof (HexUtil));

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

		/// <summary>
		/// Lets the runtime wrap a Java HexUtil object that already exists; there is no public
		/// constructor to create one.
		/// </summary>
		internal HexUtil (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register ("byteArray2HexStr", "([B)Ljava/lang/String;", "")]
		public static unsafe string ByteArray2HexStr (byte[] bytes)
		{
			// The managed bytes are copied into a new Java byte[] for the call.
			IntPtr native_bytes = JNIEnv.NewArray (bytes);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_bytes);
				JniObjectReference result = _members.StaticMethods.InvokeObjectMethod ("byteArray2HexStr.([B)Ljava/lang/String;", __args);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				if (bytes != null) {
					// Writes the Java array back, so the managed array matches whatever the Java
					// side left in it.
					JNIEnv.CopyArray (native_bytes, bytes);
					JNIEnv.DeleteLocalRef (native_bytes);
				}
				// Keeps bytes reachable until the copy-back is done.
				GC.KeepAlive (bytes);
			}
		}

		/// <summary>
		/// Shares the Java name byteArray2HexStr with the byte[] overload but takes a string, so
		/// the two are told apart only by their JNI signature.
		/// </summary>
		[Register ("byteArray2HexStr", "(Ljava/lang/String;)Ljava/lang/String;", "")]
		public static unsafe string ByteArray2HexStr (string text)
		{
			IntPtr native_text = JNIEnv.NewString (text);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_text);
				JniObjectReference result = _members.StaticMethods.InvokeObjectMethod ("byteArray2HexStr.(Ljava/lang/String;)Ljava/lang/String;", __args);
				return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_text);
			}
		}

		[Register ("hexStr2ByteArray", "(Ljava/lang/String;)[B", "")]
		public static unsafe byte[] HexStr2ByteArray (string hex)
		{
			IntPtr native_hex = JNIEnv.NewString (hex);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_hex);
				JniObjectReference result = _members.StaticMethods.InvokeObjectMethod ("hexStr2ByteArray.(Ljava/lang/String;)[B", __args);
				// The returned Java byte[] is copied into a new managed array and its reference
				// released; a null Java result yields null.
				return (byte[]) JNIEnv.GetArray (result.Handle, JniHandleOwnership.TransferLocalRef, typeof (byte));
			} finally {
				JNIEnv.DeleteLocalRef (native_hex);
			}
		}
	}
}
