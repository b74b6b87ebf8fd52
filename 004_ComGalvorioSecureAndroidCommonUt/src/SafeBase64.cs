/*
 * Exposes seven static calls that pass a byte array or a string, plus one or three ints, to the
 * matching lower-case static methods of a Java class, then turn each result back into a managed
 * byte[] or string. Every call takes the same path. The managed input becomes a JNI local
 * reference and goes into a stack-allocated argument block with the ints. The block is sent
 * through the shared _members table under a name-plus-signature key. The returned Java object is
 * copied into a new managed object. The byte-array calls also copy the Java array back into the
 * caller's array before releasing it, so any change the Java side made to the input is visible
 * afterwards.
 */
using System;

namespace Com.Galvorio.Secure.Android.Common.Util {
	
	
	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeBase64']"
	[global::Android.Runtime.Register ("com/galvorio/secure/android/common/util/SafeBase64", DoNotGenerateAcw=true)]
	public class SafeBase64 : global::Java.Lang.Object {
		/// <summary>
		/// JNI class handle, looked up through the static _members table, which is initialized
		/// before any member of the class can be used.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		
		/// <summary>
		/// Handing back this class's own table makes lookups resolve against this Java class
		/// instead of the base Java.Lang.Object one.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
		
		/// <summary>
		/// Class handle that the base object compares against to tell this binding type apart from
		/// managed types derived from it.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}
		
		/// <summary>
		/// Managed counterpart of ThresholdClass, taken from the same table so the two stay
		/// consistent.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
		
		/// <summary>
		/// The only constructor, and it is protected, so a SafeBase64 exists only by wrapping a
		/// Java object that already exists; transfer says whether the wrapper takes ownership of
		/// that reference.
		/// </summary>
		protected SafeBase64 (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeBase64']/method[@name='decode' and count(parameter)=2 and parameter[1][@type='byte[]'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("decode", "([BI)[B", "")]
		unsafe public static byte[] Decode (byte[] p0, int p1)
		{
			// NewArray copies the managed bytes into a new Java byte array; the finally block
			// deletes this local reference only when p0 is non-null.
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewArray (p0);
			try {
				// Key format is name, dot, JNI signature: ([BI)[B reads as one byte[] and one int
				// in, byte[] out, and it has to match the Java declaration for the lookup to find
				// the method.
				const string __id = "decode.([BI)[B";
				// One stack slot per Java parameter in declaration order; stackalloc is why the
				// method is marked unsafe.
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [2];
				__args [0] = new Java.Interop.JniArgumentValue (native_p0);
				__args [1] = new Java.Interop.JniArgumentValue (p1);
				// Static dispatch needs no instance handle, so none of these calls ever create a
				// SafeBase64.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// GetArray copies the returned Java array into a new managed byte[], and
				// TransferLocalRef hands it the returned local reference to release, so no
				// separate DeleteLocalRef is needed.
				return (byte[]) global::Android.Runtime.JNIEnv.GetArray (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
			} finally {
				// Copy-back runs in finally, so it also happens when the Java call throws; it must
				// come before DeleteLocalRef because the handle is no longer valid after deletion.
				if (p0 != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_p0, p0);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				}
				// Keeps the caller's array reachable until the copy-back has finished.
				global::System.GC.KeepAlive (p0);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeBase64']/method[@name='decode' and count(parameter)=4 and parameter[1][@type='byte[]'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[global::Android.Runtime.Register ("decode", "([BIII)[B", "")]
		unsafe public static byte[] Decode (byte[] p0, int p1, int p2, int p3)
		{
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewArray (p0);
			try {
				// ([BIII)[B: one byte[] then three ints in, byte[] out.
				const string __id = "decode.([BIII)[B";
				// Four slots: the array handle in slot 0, then the three ints in slots 1 to 3 in
				// the order the caller gave them.
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [4];
				__args [0] = new Java.Interop.JniArgumentValue (native_p0);
				__args [1] = new Java.Interop.JniArgumentValue (p1);
				__args [2] = new Java.Interop.JniArgumentValue (p2);
				__args [3] = new Java.Interop.JniArgumentValue (p3);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return (byte[]) global::Android.Runtime.JNIEnv.GetArray (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
			} finally {
				if (p0 != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_p0, p0);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				}
				global::System.GC.KeepAlive (p0);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeBase64']/method[@name='decode' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("decode", "(Ljava/lang/String;I)[B", "")]
		unsafe public static byte[] Decode (string p0, int p1)
		{
			// A Java string cannot be changed in place, so unlike the array overloads there is
			// nothing to copy back and the finally block only deletes the reference.
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
			try {
				const string __id = "decode.(Ljava/lang/String;I)[B";
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [2];
				__args [0] = new Java.Interop.JniArgumentValue (native_p0);
				__args [1] = new Java.Interop.JniArgumentValue (p1);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return (byte[]) global::Android.Runtime.JNIEnv.GetArray (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeBase64']/method[@name='encode' and count(parameter)=2 and parameter[1][@type='byte[]'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("encode", "([BI)[B", "")]
		unsafe public static byte[] Encode (byte[] p0, int p1)
		{
			// Marshals its data the way Decode(byte[], int) does: the input is copied in, the
			// result is copied out, and the input is copied back afterwards.
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewArray (p0);
			try {
				const string __id = "encode.([BI)[B";
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [2];
				__args [0] = new Java.Interop.JniArgumentValue (native_p0);
				__args [1] = new Java.Interop.JniArgumentValue (p1);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return (byte[]) global::Android.Runtime.JNIEnv.GetArray (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
			} finally {
				if (p0 != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_p0, p0);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				}
				global::System.GC.KeepAlive (p0);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeBase64']/method[@name='encode' and count(parameter)=4 and parameter[1][@type='byte[]'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[global::Android.Runtime.Register ("encode", "([BIII)[B", "")]
		unsafe public static byte[] Encode (byte[] p0, int p1, int p2, int p3)
		{
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewArray (p0);
			try {
				// Same layout as the four-argument Decode, with the Java encode method as the
				// target.
				const string __id = "encode.([BIII)[B";
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [4];
				__args [0] = new Java.Interop.JniArgumentValue (native_p0);
				__args [1] = new Java.Interop.JniArgumentValue (p1);
				__args [2] = new Java.Interop.JniArgumentValue (p2);
				__args [3] = new Java.Interop.JniArgumentValue (p3);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return (byte[]) global::Android.Runtime.JNIEnv.GetArray (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef, typeof (byte));
			} finally {
				if (p0 != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_p0, p0);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				}
				global::System.GC.KeepAlive (p0);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeBase64']/method[@name='encodeToString' and count(parameter)=2 and parameter[1][@type='byte[]'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("encodeToString", "([BI)Ljava/lang/String;", "")]
		unsafe public static string EncodeToString (byte[] p0, int p1)
		{
			// The input array is copied in here as well; only the kind of result differs from
			// Encode.
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewArray (p0);
			try {
				const string __id = "encodeToString.([BI)Ljava/lang/String;";
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [2];
				__args [0] = new Java.Interop.JniArgumentValue (native_p0);
				__args [1] = new Java.Interop.JniArgumentValue (p1);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// GetString turns the returned Java string into a managed string and, through
				// TransferLocalRef, releases the local reference.
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			} finally {
				if (p0 != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_p0, p0);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				}
				global::System.GC.KeepAlive (p0);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeBase64']/method[@name='encodeToString' and count(parameter)=4 and parameter[1][@type='byte[]'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[global::Android.Runtime.Register ("encodeToString", "([BIII)Ljava/lang/String;", "")]
		unsafe public static string EncodeToString (byte[] p0, int p1, int p2, int p3)
		{
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewArray (p0);
			try {
				// ([BIII)Ljava/lang/String; means one byte[] and three ints in, java.lang.String
				// out.
				const string __id = "encodeToString.([BIII)Ljava/lang/String;";
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [4];
				__args [0] = new Java.Interop.JniArgumentValue (native_p0);
				__args [1] = new Java.Interop.JniArgumentValue (p1);
				__args [2] = new Java.Interop.JniArgumentValue (p2);
				__args [3] = new Java.Interop.JniArgumentValue (p3);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			} finally {
				// Same copy-back and release as the other array overloads; the input array is not
				// changed on the managed side unless the Java side wrote into its copy.
				if (p0 != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_p0, p0);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				}
				global::System.GC.KeepAlive (p0);
			}
		}
		
		/// <summary>
		/// Shared lookup table for every call above, built from the slash-separated JNI class name
		/// and the managed type; the dotted keys are resolved against it.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/galvorio/secure/android/common/util/SafeBase64", typeof (SafeBase64));
	}
}
