/*
 * Wraps a Java broadcast receiver that takes push messages and tokens. Each public method turns
 * its arguments into JNI values and invokes the Java method through _members by its
 * name-and-signature key. It then frees the temporary local references and keeps the managed
 * arguments alive until the call returns. The class is sealed and its Register attributes name no
 * handlers, so calls go only from managed code into Java. BoundKey carries a single string
 * constant, and BoundKeyConsts is an obsolete alias whose use is a compile error.
 */
using System;
using Android.Runtime;

namespace Com.Galvorio.Hms.Support.Api.Push {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.hms.support.api.push']/class[@name='PushReceiver']"
	[global::Android.Runtime.Register ("com/galvorio/hms/support/api/push/PushReceiver", DoNotGenerateAcw=true)]
	public sealed partial class PushReceiver : global::Android.Content.BroadcastReceiver {
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/galvorio/hms/support/api/push/PushReceiver", typeof (global::Com.Galvorio.Hms.Support.Api.Push.PushReceiver));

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
		/// Internal, so only this assembly can wrap an existing Java receiver handle directly.
		/// </summary>
		internal PushReceiver (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.hms.support.api.push']/class[@name='PushReceiver']/constructor[@name='PushReceiver' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe PushReceiver () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			global::Java.Interop.JniObjectReference reference;
			reference = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
			SetHandle (reference.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.support.api.push']/class[@name='PushReceiver']/method[@name='onPushMsg' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='byte[]'] and parameter[3][@type='android.os.Bundle']]"
		[global::Android.Runtime.Register ("onPushMsg", "(Landroid/content/Context;[BLandroid/os/Bundle;)Z", "")]
		public unsafe bool OnPushMsg (global::Android.Content.Context p0, byte[] p1, global::Android.OS.Bundle p2)
		{
			// Copies p1 into a new Java byte array; that local reference is freed in finally.
			IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewArray (p1);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				// A null managed argument becomes IntPtr.Zero, which Java sees as null.
				__args [0] = new global::Java.Interop.JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new global::Java.Interop.JniArgumentValue (native_p1);
				__args [2] = new global::Java.Interop.JniArgumentValue (p2 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				// Abstract-style invocation always uses Java virtual dispatch, whatever the
				// managed runtime type is.
				var __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod ("onPushMsg.(Landroid/content/Context;[BLandroid/os/Bundle;)Z", this, __args);
				return __rm;
			} finally {
				// Java may have changed the array's bytes, so they are copied back into p1 before
				// the Java copy is freed. This runs only when a managed array was passed in.
				if (p1 != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_p1, p1);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				}
				// Keeps each wrapper reachable until Java has finished with its raw handle;
				// otherwise the collector could free the Java object mid-call.
				GC.KeepAlive (p0);
				GC.KeepAlive (p1);
				GC.KeepAlive (p2);
			}
		}

		[global::Android.Runtime.Register ("onPushMsg", "(Landroid/content/Context;[BLjava/lang/String;)V", "")]
		public unsafe void OnPushMsg (global::Android.Content.Context p0, byte[] p1, string p2)
		{
			// This overload passes the third argument as a Java string instead of a Bundle, and
			// the Java method returns nothing.
			IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewArray (p1);
			IntPtr native_p2 = global::Android.Runtime.JNIEnv.NewString (p2);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new global::Java.Interop.JniArgumentValue (native_p1);
				__args [2] = new global::Java.Interop.JniArgumentValue (native_p2);
				_members.InstanceMethods.InvokeAbstractVoidMethod ("onPushMsg.(Landroid/content/Context;[BLjava/lang/String;)V", this, __args);
			} finally {
				if (p1 != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_p1, p1);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				}
				// The string's local reference is freed unconditionally; unlike p1, nothing is
				// copied back.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p2);
				// There is no KeepAlive for p2, because Java receives an independent string
				// reference and not the managed object's handle.
				GC.KeepAlive (p0);
				GC.KeepAlive (p1);
			}
		}

		[global::Android.Runtime.Register ("onReceive", "(Landroid/content/Context;Landroid/content/Intent;)V", "")]
		public override unsafe void OnReceive (global::Android.Content.Context p0, global::Android.Content.Intent p1)
		{
			// No local references are created here, so finally only has to keep the two wrappers
			// alive.
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new global::Java.Interop.JniArgumentValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				_members.InstanceMethods.InvokeAbstractVoidMethod ("onReceive.(Landroid/content/Context;Landroid/content/Intent;)V", this, __args);
			} finally {
				GC.KeepAlive (p0);
				GC.KeepAlive (p1);
			}
		}

		[global::Android.Runtime.Register ("onToken", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public unsafe void OnToken (global::Android.Content.Context p0, string p1)
		{
			// The token string becomes a new local reference, freed in finally whether or not the
			// call throws.
			IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new global::Java.Interop.JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeAbstractVoidMethod ("onToken.(Landroid/content/Context;Ljava/lang/String;)V", this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
			}
		}

		[global::Android.Runtime.Register ("onToken", "(Landroid/content/Context;Ljava/lang/String;Landroid/os/Bundle;)V", "")]
		public unsafe void OnToken (global::Android.Content.Context p0, string p1, global::Android.OS.Bundle p2)
		{
			// Same as the two-argument OnToken, plus a Bundle handle that must stay alive for the
			// call.
			IntPtr native_p1 = global::Android.Runtime.JNIEnv.NewString (p1);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new global::Java.Interop.JniArgumentValue (native_p1);
				__args [2] = new global::Java.Interop.JniArgumentValue (p2 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				_members.InstanceMethods.InvokeAbstractVoidMethod ("onToken.(Landroid/content/Context;Ljava/lang/String;Landroid/os/Bundle;)V", this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
				GC.KeepAlive (p2);
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.hms.support.api.push']/class[@name='PushReceiver.BoundKey']"
		[global::Android.Runtime.Register ("com/galvorio/hms/support/api/push/PushReceiver$BoundKey", DoNotGenerateAcw=true)]
		public abstract partial class BoundKey : global::Java.Lang.Object {

			// Metadata.xml XPath field reference: path="/api/package[@name='com.galvorio.hms.support.api.push']/class[@name='PushReceiver.BoundKey']/field[@name='DEVICE_TOKEN_KEY']"
			[Register ("DEVICE_TOKEN_KEY")]
			public const string DeviceTokenKey = (string) "deviceToken";

			/// <summary>
			/// Internal constructor, so code outside this assembly cannot derive from BoundKey; its
			/// constant is read without any instance.
			/// </summary>
			internal BoundKey () {}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.hms.support.api.push']/class[@name='PushReceiver.BoundKeyConsts']"
		[global::Android.Runtime.Register ("com/galvorio/hms/support/api/push/PushReceiver$BoundKey", DoNotGenerateAcw=true)]
		[global::System.Obsolete ("Use the 'BoundKey' type. This type will be removed in a future release.", true)]
		public abstract partial class BoundKeyConsts : global::Com.Galvorio.Hms.Support.Api.Push.PushReceiver.BoundKey {

			/// <summary>
			/// Private constructor; together with the error-level Obsolete attribute, it leaves the
			/// type usable only as a name.
			/// </summary>
			private BoundKeyConsts ()
			{
			}

		}
	}
}
