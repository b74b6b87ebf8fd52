/*
 * Forwards two substring calls that take a java.lang.StringBuffer and one or two ints to static
 * methods of a Java class, and returns their result as a managed string. The buffer is already a
 * Java object, so its existing handle is passed directly and no local reference has to be created
 * or deleted for it. The finally block only keeps the buffer reachable until the call is over. A
 * public no-argument constructor creates a Java instance through the shared _members table.
 */
using System;

namespace Com.Galvorio.Secure.Android.Common.Util {
	
	
	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeStringBuffer']"
	[global::Android.Runtime.Register ("com/galvorio/secure/android/common/util/SafeStringBuffer", DoNotGenerateAcw=true)]
	public class SafeStringBuffer : global::Java.Lang.Object {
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
		/// Wraps an already existing Java object and takes or leaves ownership as transfer says.
		/// </summary>
		protected SafeStringBuffer (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
		
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeStringBuffer']/constructor[@name='SafeStringBuffer' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe SafeStringBuffer () : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means a Java object exists, so construction stops here.
			if (Handle != IntPtr.Zero)
				return;
			
			const string __id = "()V";
			
			// The Java object is made for GetType(), bound to this, and only then finished,
			// because FinishCreateInstance operates on this wrapper.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeStringBuffer']/method[@name='substring' and count(parameter)=2 and parameter[1][@type='java.lang.StringBuffer'] and parameter[2][@type='int']]"
		[global::Android.Runtime.Register ("substring", "(Ljava/lang/StringBuffer;I)Ljava/lang/String;", "")]
		unsafe public static string Substring (global::Java.Lang.StringBuffer p0, int p1)
		{
			// No reference is created here, so there is nothing to delete; the try exists so the
			// KeepAlive runs after the call.
			try {
				const string __id = "substring.(Ljava/lang/StringBuffer;I)Ljava/lang/String;";
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [2];
				// A null buffer is sent as IntPtr.Zero; otherwise its current handle is used as it
				// is.
				__args [0] = new Java.Interop.JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new Java.Interop.JniArgumentValue (p1);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// The returned Java string is copied into a managed string, and its local
				// reference is released through TransferLocalRef.
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps p0 alive until the Java call no longer needs its raw handle.
				global::System.GC.KeepAlive (p0);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafeStringBuffer']/method[@name='substring' and count(parameter)=3 and parameter[1][@type='java.lang.StringBuffer'] and parameter[2][@type='int'] and parameter[3][@type='int']]"
		[global::Android.Runtime.Register ("substring", "(Ljava/lang/StringBuffer;II)Ljava/lang/String;", "")]
		unsafe public static string Substring (global::Java.Lang.StringBuffer p0, int p1, int p2)
		{
			try {
				// StringBuffer and two ints in, java.lang.String out; the ints fill slots 1 and 2
				// in the order given.
				const string __id = "substring.(Ljava/lang/StringBuffer;II)Ljava/lang/String;";
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [3];
				__args [0] = new Java.Interop.JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new Java.Interop.JniArgumentValue (p1);
				__args [2] = new Java.Interop.JniArgumentValue (p2);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			} finally {
				// Same reachability guarantee as the one-int overload.
				global::System.GC.KeepAlive (p0);
			}
		}
		
		/// <summary>
		/// Table that the constructor and both substring calls go through, keyed to this Java class
		/// and managed type.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/galvorio/secure/android/common/util/SafeStringBuffer", typeof (SafeStringBuffer));
	}
}
