/*
 * Gives managed code access to static Java helpers that return random bytes, a random string, and
 * Java key objects built from a string. Integer arguments go straight into the JNI argument
 * buffer, while string arguments become local references freed in finally blocks. Returned Java
 * arrays are copied into new managed byte arrays, and returned keys are wrapped as managed
 * interface peers that take over the returned reference.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galvorio.Secure.Android.Common.Util
{
	[global::Android.Runtime.Register ("com/galvorio/secure/android/common/util/EncryptUtil", DoNotGenerateAcw=true)]
	public class EncryptUtil : global::Java.Lang.Object {
		/// <summary>
		/// Caches the Java class and the method IDs that every member here looks up by name and JNI
		/// signature.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/secure/android/common/util/EncryptUtil", typeof (EncryptUtil));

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

		protected EncryptUtil (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "()V", "")]
		public unsafe EncryptUtil () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Returns early when already bound to an existing Java object, so no second Java
			// instance is created.
			if (Handle != IntPtr.Zero)
				return;
			JniObjectReference peer = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			SetHandle (peer.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		[Register ("generateSecureRandom", "(I)[B", "")]
		public static unsafe byte[] GenerateSecureRandom (int length)
		{
			// A primitive int needs no local reference, so there is nothing to free and no
			// try/finally; for example, GenerateSecureRandom(16) sends the value 16 unchanged.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (length);
			JniObjectReference result = _members.StaticMethods.InvokeObjectMethod ("generateSecureRandom.(I)[B", __args);
			// GetArray copies the Java byte[] into a new managed array and, through
			// TransferLocalRef, releases the Java reference; a null Java result gives null.
			return (byte[]) JNIEnv.GetArray (result.Handle, JniHandleOwnership.TransferLocalRef, typeof (byte));
		}

		[Register ("generateSecureRandomStr", "(I)Ljava/lang/String;", "")]
		public static unsafe string GenerateSecureRandomStr (int length)
		{
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (length);
			JniObjectReference result = _members.StaticMethods.InvokeObjectMethod ("generateSecureRandomStr.(I)Ljava/lang/String;", __args);
			// The same int-only call shape, but the result is copied out as a managed string
			// instead of an array.
			return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
		}

		[Register ("getPrivateKey", "(Ljava/lang/String;)Ljava/security/PrivateKey;", "")]
		public static unsafe global::Java.Security.IPrivateKey GetPrivateKey (string key)
		{
			IntPtr native_key = JNIEnv.NewString (key);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_key);
				JniObjectReference result = _members.StaticMethods.InvokeObjectMethod ("getPrivateKey.(Ljava/lang/String;)Ljava/security/PrivateKey;", __args);
				// GetObject wraps the returned Java key in a managed peer typed as IPrivateKey,
				// and that peer takes over the returned reference.
				return global::Java.Lang.Object.GetObject<global::Java.Security.IPrivateKey> (result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_key);
			}
		}

		[Register ("getPublicKey", "(Ljava/lang/String;)Ljava/security/interfaces/RSAPublicKey;", "")]
		public static unsafe global::Java.Security.Interfaces.IRSAPublicKey GetPublicKey (string key)
		{
			IntPtr native_key = JNIEnv.NewString (key);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_key);
				// The JNI signature returns RSAPublicKey, so the peer is typed IRSAPublicKey
				// rather than a general public key.
				JniObjectReference result = _members.StaticMethods.InvokeObjectMethod ("getPublicKey.(Ljava/lang/String;)Ljava/security/interfaces/RSAPublicKey;", __args);
				return global::Java.Lang.Object.GetObject<global::Java.Security.Interfaces.IRSAPublicKey> (result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_key);
			}
		}
	}
}
