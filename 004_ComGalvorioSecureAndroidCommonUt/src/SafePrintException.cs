/*
 * Binds an abstract Java class that has a no-argument constructor for managed subclasses and two
 * static calls. One call takes a string and a Throwable and returns a string; the other takes two
 * strings and a Throwable and returns nothing. Both calls turn their strings into Java local
 * references and pass the Throwable by its existing handle. They send the arguments through the
 * shared _members table and release the string references in a finally block. Because the class is
 * abstract, SafePrintExceptionInvoker provides the concrete type that can wrap an existing Java
 * reference.
 */
using System;

namespace Com.Galvorio.Secure.Android.Common.Util {
	
	
	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafePrintException']"
	[global::Android.Runtime.Register ("com/galvorio/secure/android/common/util/SafePrintException", DoNotGenerateAcw=true)]
	public abstract class SafePrintException : global::Java.Lang.Object {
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
		/// Wrapping constructor through which SafePrintExceptionInvoker and other subclasses attach
		/// to a Java object that already exists.
		/// </summary>
		protected SafePrintException (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
		
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafePrintException']/constructor[@name='SafePrintException' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe SafePrintException () : base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means a Java object is already attached, so no second one is
			// created.
			if (Handle != IntPtr.Zero)
				return;
			
			const string __id = "()V";
			
			// GetType() gives the runtime type, which for this abstract class is always a
			// subclass, so the Java object is created for that type.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
			// The wrapper takes over the new local reference; this must come before
			// FinishCreateInstance, which receives this and works through its handle.
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafePrintException']/method[@name='getStackTrace' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.Throwable']]"
		[global::Android.Runtime.Register ("getStackTrace", "(Ljava/lang/String;Ljava/lang/Throwable;)Ljava/lang/String;", "")]
		unsafe public static string GetStackTrace (string p0, global::Java.Lang.Throwable p1)
		{
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
			try {
				const string __id = "getStackTrace.(Ljava/lang/String;Ljava/lang/Throwable;)Ljava/lang/String;";
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [2];
				__args [0] = new Java.Interop.JniArgumentValue (native_p0);
				// The Throwable goes by its existing handle, with IntPtr.Zero for null, so no new
				// reference is made and only a KeepAlive is needed for it.
				__args [1] = new Java.Interop.JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Throwable) p1).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				// Keeps p1 reachable until the Java call returns, so the raw handle taken from it
				// stays valid.
				global::System.GC.KeepAlive (p1);
			}
		}
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafePrintException']/method[@name='print' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.Throwable']]"
		[global::Android.Runtime.Register ("print", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)V", "")]
		unsafe public static void Print (string p0, string p1, global::Java.Lang.Throwable p2)
		{
			// Both strings become local references before the try, and each is deleted in the
			// finally block.
			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
			IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
			try {
				const string __id = "print.(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)V";
				Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue [3];
				__args [0] = new Java.Interop.JniArgumentValue (native_p0);
				__args [1] = new Java.Interop.JniArgumentValue (native_p1);
				__args [2] = new Java.Interop.JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Throwable) p2).Handle);
				// The signature ends in V, so the Java method returns nothing and there is no
				// result to convert.
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				global::System.GC.KeepAlive (p2);
			}
		}
		
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/galvorio/secure/android/common/util/SafePrintException", typeof (SafePrintException));
	}
	
	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.secure.android.common.util']/class[@name='SafePrintException']"
	[global::Android.Runtime.Register ("com/galvorio/secure/android/common/util/SafePrintException", DoNotGenerateAcw=true)]
	internal class SafePrintExceptionInvoker : SafePrintException {
		
		/// <summary>
		/// Concrete, so a Java reference typed as the abstract class can still get a managed
		/// wrapper; it forwards handle and ownership to the base unchanged.
		/// </summary>
		public SafePrintExceptionInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}
		
		/// <summary>
		/// Table of its own, keyed to the same Java class but reporting SafePrintExceptionInvoker
		/// as the managed type.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
		
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
		
		/// <summary>
		/// Same JNI class name as the base table, so method lookups from either type land on the
		/// same Java class.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/galvorio/secure/android/common/util/SafePrintException", typeof (SafePrintExceptionInvoker));
	}
}
