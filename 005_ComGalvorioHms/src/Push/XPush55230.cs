/*
 * Wraps two Java classes so C# code can use them: a service base class whose push callbacks can be
 * overridden in C#, and a messaging object that turns push on or off, subscribes to and
 * unsubscribes from topics, sends messages and holds an auto-init flag. Calls from C# go through
 * each class's static _members, which looks up the Java method by its "name.signature" key and
 * invokes it over JNI. Calls from Java into an overridden method enter through a static n_ method,
 * found via the handler name in its Register attribute; it wraps the raw JNI handles as managed
 * objects and calls the virtual C# member. Each outgoing string becomes a JNI local reference that
 * is deleted in finally, and each outgoing object wrapper is held with GC.KeepAlive until the Java
 * call returns.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Galvorio.Hms.Push {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessageService']"
	[global::Android.Runtime.Register ("com/galvorio/hms/push/HmsMessageService", DoNotGenerateAcw=true)]
	public partial class HmsMessageService : global::Android.App.Service {

		/// <summary>
		/// Handle of the Java class object, read from the shared _members so that it is looked up
		/// once per type rather than per call.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Gives Java.Interop the per-type member table, so every Invoke* call below resolves
		/// method IDs against this Java class.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType let Java.Interop tell whether the instance is exactly
		/// this type or a C# subclass; for a subclass, the Invoke* calls use a non-virtual JNI call
		/// so a C# override that calls base does not loop back into itself through Java dispatch.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists; transfer says whether
		/// this wrapper takes over the given reference.
		/// </summary>
		protected HmsMessageService (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessageService']/constructor[@name='HmsMessageService' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe HmsMessageService () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means the Java object already exists, for example when Java
			// created the service and the runtime is attaching this C# peer, so creating another
			// would leave two Java objects for one wrapper.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// JNI signature of the no-argument constructor: no parameters, void result.
			const string __id = "()V";
			try {
				// Passing the runtime type rather than this class makes a C# subclass create an
				// instance of its own Java wrapper class, so Java calls reach its overrides.
				var __o = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), null);
				// Takes ownership of the local reference, so the wrapper now controls the Java
				// object's lifetime.
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor only after SetHandle, so any callback made during
				// construction can already find this managed peer.
				_members.InstanceMethods.FinishCreateInstance (__id, this, null);
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate for the Java-to-C# onBind entry point; it is built on first request and
		/// reused after that.
		/// </summary>
		static Delegate? cb_onBind_Landroid_content_Intent_;
#pragma warning disable 0169
		/// <summary>
		/// Nothing in C# calls this method; the runtime finds it by the name given in the Register
		/// attribute on OnBind when a subclass overrides that method, which is why the
		/// unused-member warning is turned off around it.
		/// </summary>
		static Delegate GetOnBind_Landroid_content_Intent_Handler ()
		{
			if (cb_onBind_Landroid_content_Intent_ is null)
				cb_onBind_Landroid_content_Intent_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_OnBind_Landroid_content_Intent_);
			return cb_onBind_Landroid_content_Intent_;
		}

		/// <summary>
		/// Entry point for Java calling onBind on a C# subclass; the JNI caller still owns the
		/// incoming references, so both are wrapped with DoNotTransfer.
		/// </summary>
		static IntPtr n_OnBind_Landroid_content_Intent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			// Looks up the managed peer of the Java object; the trailing ! only quiets the
			// nullable analysis and checks nothing at run time.
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessageService> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// The C# result is turned into a new local reference for Java to receive; a null
			// result goes back as a zero handle.
			var __ret = JNIEnv.ToLocalJniHandle (__this.OnBind (p0));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessageService']/method[@name='onBind' and count(parameter)=1 and parameter[1][@type='android.content.Intent']]"
		[Register ("onBind", "(Landroid/content/Intent;)Landroid/os/IBinder;", "GetOnBind_Landroid_content_Intent_Handler")]
		public override unsafe global::Android.OS.IBinder? OnBind (global::Android.Content.Intent? p0)
		{
			// The key joins the Java method name and its JNI signature, here one Intent argument
			// and an IBinder result; _members caches the method ID under it.
			const string __id = "onBind.(Landroid/content/Intent;)Landroid/os/IBinder;";
			try {
				var __args = stackalloc JniArgumentValue [1];
				// A null Intent is passed to Java as a zero handle, which JNI reads as null.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Dispatches virtually or non-virtually according to ThresholdType, so a subclass
				// override that calls base.OnBind reaches the Java implementation instead of
				// itself.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// TransferLocalRef hands the returned local reference to the wrapper, so it is not
				// leaked.
				return global::Java.Lang.Object.GetObject<global::Android.OS.IBinder> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			} finally {
				// Keeps the Intent wrapper alive until Java has returned; otherwise it could be
				// collected during the call and its Java handle released while in use.
				GC.KeepAlive (p0);
			}
		}

		static Delegate? cb_onDeletedMessages;
#pragma warning disable 0169
		static Delegate GetOnDeletedMessagesHandler ()
		{
			if (cb_onDeletedMessages is null)
				cb_onDeletedMessages = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnDeletedMessages);
			return cb_onDeletedMessages;
		}

		/// <summary>
		/// Java-to-C# entry for onDeletedMessages; it has no arguments, so it only finds the peer
		/// and calls the virtual method.
		/// </summary>
		static void n_OnDeletedMessages (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessageService> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnDeletedMessages ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessageService']/method[@name='onDeletedMessages' and count(parameter)=0]"
		[Register ("onDeletedMessages", "()V", "GetOnDeletedMessagesHandler")]
		public virtual unsafe void OnDeletedMessages ()
		{
			// "()V" means no arguments and void result; a null argument array matches that.
			const string __id = "onDeletedMessages.()V";
			try {
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
			} finally {
			}
		}

		static Delegate? cb_onMessageDelivered_Ljava_lang_String_Ljava_lang_Exception_;
#pragma warning disable 0169
		static Delegate GetOnMessageDelivered_Ljava_lang_String_Ljava_lang_Exception_Handler ()
		{
			if (cb_onMessageDelivered_Ljava_lang_String_Ljava_lang_Exception_ is null)
				cb_onMessageDelivered_Ljava_lang_String_Ljava_lang_Exception_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnMessageDelivered_Ljava_lang_String_Ljava_lang_Exception_);
			return cb_onMessageDelivered_Ljava_lang_String_Ljava_lang_Exception_;
		}

		/// <summary>
		/// Java-to-C# entry for onMessageDelivered; the string is copied into a managed string and
		/// the exception is wrapped, both without taking over the caller's references.
		/// </summary>
		static void n_OnMessageDelivered_Ljava_lang_String_Ljava_lang_Exception_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessageService> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
			var p1 = global::Java.Lang.Object.GetObject<Java.Lang.Exception> (native_p1, JniHandleOwnership.DoNotTransfer)!;
			__this.OnMessageDelivered (p0, p1);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessageService']/method[@name='onMessageDelivered' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.Exception']]"
		[Register ("onMessageDelivered", "(Ljava/lang/String;Ljava/lang/Exception;)V", "GetOnMessageDelivered_Ljava_lang_String_Ljava_lang_Exception_Handler")]
		public virtual unsafe void OnMessageDelivered (string? p0, global::Java.Lang.Exception? p1)
		{
			const string __id = "onMessageDelivered.(Ljava/lang/String;Ljava/lang/Exception;)V";
			// Copies the C# string into a new Java string local reference before the try, so the
			// finally only ever deletes a reference that was created.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				// The exception goes through its Throwable handle; null is sent as a zero handle.
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Throwable) p1).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Local references are limited per JNI frame, so the string reference is freed
				// here even when the Java call throws.
				JNIEnv.DeleteLocalRef (native_p0);
				GC.KeepAlive (p1);
			}
		}

		static Delegate? cb_onMessageReceived_Lcom_galvorio_hms_push_RemoteMessage_;
#pragma warning disable 0169
		static Delegate GetOnMessageReceived_Lcom_galvorio_hms_push_RemoteMessage_Handler ()
		{
			if (cb_onMessageReceived_Lcom_galvorio_hms_push_RemoteMessage_ is null)
				cb_onMessageReceived_Lcom_galvorio_hms_push_RemoteMessage_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnMessageReceived_Lcom_galvorio_hms_push_RemoteMessage_);
			return cb_onMessageReceived_Lcom_galvorio_hms_push_RemoteMessage_;
		}

		/// <summary>
		/// Java-to-C# entry for onMessageReceived; the message is wrapped with DoNotTransfer since
		/// the Java caller keeps ownership.
		/// </summary>
		static void n_OnMessageReceived_Lcom_galvorio_hms_push_RemoteMessage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessageService> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.RemoteMessage> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.OnMessageReceived (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessageService']/method[@name='onMessageReceived' and count(parameter)=1 and parameter[1][@type='com.galvorio.hms.push.RemoteMessage']]"
		[Register ("onMessageReceived", "(Lcom/galvorio/hms/push/RemoteMessage;)V", "GetOnMessageReceived_Lcom_galvorio_hms_push_RemoteMessage_Handler")]
		public virtual unsafe void OnMessageReceived (global::Com.Galvorio.Hms.Push.RemoteMessage? p0)
		{
			// Signature: one RemoteMessage argument, void result.
			const string __id = "onMessageReceived.(Lcom/galvorio/hms/push/RemoteMessage;)V";
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Holds the message wrapper alive until the Java call ends.
				GC.KeepAlive (p0);
			}
		}

		static Delegate? cb_onMessageSent_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnMessageSent_Ljava_lang_String_Handler ()
		{
			if (cb_onMessageSent_Ljava_lang_String_ is null)
				cb_onMessageSent_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnMessageSent_Ljava_lang_String_);
			return cb_onMessageSent_Ljava_lang_String_;
		}

		/// <summary>
		/// Same path as the onNewToken entry: the Java string is copied to a C# string, then the
		/// virtual method is called.
		/// </summary>
		static void n_OnMessageSent_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessageService> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.OnMessageSent (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessageService']/method[@name='onMessageSent' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("onMessageSent", "(Ljava/lang/String;)V", "GetOnMessageSent_Ljava_lang_String_Handler")]
		public virtual unsafe void OnMessageSent (string? p0)
		{
			// Signature: one String argument, void result.
			const string __id = "onMessageSent.(Ljava/lang/String;)V";
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_onNewToken_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnNewToken_Ljava_lang_String_Handler ()
		{
			if (cb_onNewToken_Ljava_lang_String_ is null)
				cb_onNewToken_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnNewToken_Ljava_lang_String_);
			return cb_onNewToken_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-C# entry for onNewToken; a C# subclass that overrides OnNewToken gets the token
		/// here as a managed string.
		/// </summary>
		static void n_OnNewToken_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessageService> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.OnNewToken (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessageService']/method[@name='onNewToken' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("onNewToken", "(Ljava/lang/String;)V", "GetOnNewToken_Ljava_lang_String_Handler")]
		public virtual unsafe void OnNewToken (string? p0)
		{
			const string __id = "onNewToken.(Ljava/lang/String;)V";
			// For p0 = null this produces a zero handle, so Java receives null and the finally
			// deletes nothing of substance.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_onSendError_Ljava_lang_String_Ljava_lang_Exception_;
#pragma warning disable 0169
		static Delegate GetOnSendError_Ljava_lang_String_Ljava_lang_Exception_Handler ()
		{
			if (cb_onSendError_Ljava_lang_String_Ljava_lang_Exception_ is null)
				cb_onSendError_Ljava_lang_String_Ljava_lang_Exception_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnSendError_Ljava_lang_String_Ljava_lang_Exception_);
			return cb_onSendError_Ljava_lang_String_Ljava_lang_Exception_;
		}

		/// <summary>
		/// Java-to-C# entry for onSendError; it carries a string and an exception, in that argument
		/// order.
		/// </summary>
		static void n_OnSendError_Ljava_lang_String_Ljava_lang_Exception_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessageService> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
			var p1 = global::Java.Lang.Object.GetObject<Java.Lang.Exception> (native_p1, JniHandleOwnership.DoNotTransfer)!;
			__this.OnSendError (p0, p1);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessageService']/method[@name='onSendError' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.Exception']]"
		[Register ("onSendError", "(Ljava/lang/String;Ljava/lang/Exception;)V", "GetOnSendError_Ljava_lang_String_Ljava_lang_Exception_Handler")]
		public virtual unsafe void OnSendError (string? p0, global::Java.Lang.Exception? p1)
		{
			const string __id = "onSendError.(Ljava/lang/String;Ljava/lang/Exception;)V";
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				var __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				// The second slot follows the Java parameter order; swapping the two would break
				// the call against the signature in the key.
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Throwable) p1).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
				// The string is released by DeleteLocalRef and the exception wrapper is kept
				// alive, the two ways this file protects outgoing arguments.
				GC.KeepAlive (p1);
			}
		}

		static Delegate? cb_onTokenError_Ljava_lang_Exception_;
#pragma warning disable 0169
		static Delegate GetOnTokenError_Ljava_lang_Exception_Handler ()
		{
			if (cb_onTokenError_Ljava_lang_Exception_ is null)
				cb_onTokenError_Ljava_lang_Exception_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnTokenError_Ljava_lang_Exception_);
			return cb_onTokenError_Ljava_lang_Exception_;
		}

		/// <summary>
		/// Java-to-C# entry for onTokenError; the exception is wrapped as Java.Lang.Exception so it
		/// reaches the C# override typed.
		/// </summary>
		static void n_OnTokenError_Ljava_lang_Exception_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessageService> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<Java.Lang.Exception> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.OnTokenError (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessageService']/method[@name='onTokenError' and count(parameter)=1 and parameter[1][@type='java.lang.Exception']]"
		[Register ("onTokenError", "(Ljava/lang/Exception;)V", "GetOnTokenError_Ljava_lang_Exception_Handler")]
		public virtual unsafe void OnTokenError (global::Java.Lang.Exception? p0)
		{
			const string __id = "onTokenError.(Ljava/lang/Exception;)V";
			try {
				var __args = stackalloc JniArgumentValue [1];
				// Throwable is the Java base type that exposes the handle for the exception
				// argument.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Throwable) p0).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Links the Java class name to this C# type; every instance and static call in the class
		/// looks up its Java method through this one shared table.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/hms/push/HmsMessageService", typeof (HmsMessageService));
	}
}

namespace Com.Galvorio.Hms.Push {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessaging']"
	[global::Android.Runtime.Register ("com/galvorio/hms/push/HmsMessaging", DoNotGenerateAcw=true)]
	public partial class HmsMessaging : global::Java.Lang.Object {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessaging']/field[@name='DEFAULT_TOKEN_SCOPE']"
		[Register ("DEFAULT_TOKEN_SCOPE")]
		public const string DefaultTokenScope = (string) "HCM";

		/// <summary>
		/// Member table for the messaging class, declared before the members that read it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/hms/push/HmsMessaging", typeof (HmsMessaging));

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Same threshold pair as the service class, so a C# subclass overriding AutoInitEnabled,
		/// Send or the Task-returning methods can still call base without recursion.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when the runtime wraps a Java messaging object, for example the one that
		/// GetInstance returns.
		/// </summary>
		protected HmsMessaging (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static Delegate? cb_isAutoInitEnabled;
#pragma warning disable 0169
		/// <summary>
		/// Handler for the getter of AutoInitEnabled, named in the Register attribute on the get
		/// accessor.
		/// </summary>
		static Delegate GetIsAutoInitEnabledHandler ()
		{
			if (cb_isAutoInitEnabled is null)
				cb_isAutoInitEnabled = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsAutoInitEnabled);
			return cb_isAutoInitEnabled;
		}

		/// <summary>
		/// Java calling isAutoInitEnabled on a C# subclass reads the managed property, so
		/// overriding the getter changes what Java sees.
		/// </summary>
		static bool n_IsAutoInitEnabled (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessaging> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var __ret = __this.AutoInitEnabled;
			return __ret;
		}

		static Delegate? cb_setAutoInitEnabled_Z;
		/// <summary>
		/// Handler for the setter; it sits inside the same warning-suppressed region as the
		/// getter's handler.
		/// </summary>
		static Delegate GetSetAutoInitEnabled_ZHandler ()
		{
			if (cb_setAutoInitEnabled_Z is null)
				cb_setAutoInitEnabled_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetAutoInitEnabled_Z);
			return cb_setAutoInitEnabled_Z;
		}

		/// <summary>
		/// The jboolean from Java arrives as a C# bool and is written to the property, running any
		/// override of the setter.
		/// </summary>
		static void n_SetAutoInitEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessaging> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.AutoInitEnabled = p0;
		}
#pragma warning restore 0169

		// Metadata.xml XPath property reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessaging']/property[@name='autoInitEnabled']"
		public virtual unsafe bool AutoInitEnabled {
			// Each accessor has its own Register attribute because Java exposes the property as
			// two separate methods.
			[Register ("isAutoInitEnabled", "()Z", "GetIsAutoInitEnabledHandler")]
			get {
				const string __id = "isAutoInitEnabled.()Z";
				try {
					// "()Z" means a boolean result, so the boolean invoke variant is used and no
					// reference needs releasing.
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
			[Register ("setAutoInitEnabled", "(Z)V", "GetSetAutoInitEnabled_ZHandler")]
			set {
				const string __id = "setAutoInitEnabled.(Z)V";
				try {
					var __args = stackalloc JniArgumentValue [1];
					// The bool is marshalled as a JNI boolean matching the "Z" in the signature.
					__args [0] = new JniArgumentValue (value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessaging']/method[@name='getInstance' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("getInstance", "(Landroid/content/Context;)Lcom/galvorio/hms/push/HmsMessaging;", "")]
		public static unsafe global::Com.Galvorio.Hms.Push.HmsMessaging? GetInstance (global::Android.Content.Context? p0)
		{
			// Static method: it takes a Context and returns a messaging object.
			const string __id = "getInstance.(Landroid/content/Context;)Lcom/galvorio/hms/push/HmsMessaging;";
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Static calls go through StaticMethods and need no instance or threshold check.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// No ! here, so a null result from Java comes back to the caller as null.
				return global::Java.Lang.Object.GetObject<global::Com.Galvorio.Hms.Push.HmsMessaging> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the Context wrapper alive while Java uses its handle.
				GC.KeepAlive (p0);
			}
		}

		static Delegate? cb_send_Lcom_galvorio_hms_push_RemoteMessage_;
#pragma warning disable 0169
		static Delegate GetSend_Lcom_galvorio_hms_push_RemoteMessage_Handler ()
		{
			if (cb_send_Lcom_galvorio_hms_push_RemoteMessage_ is null)
				cb_send_Lcom_galvorio_hms_push_RemoteMessage_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Send_Lcom_galvorio_hms_push_RemoteMessage_);
			return cb_send_Lcom_galvorio_hms_push_RemoteMessage_;
		}

		/// <summary>
		/// Java-to-C# entry for send; it wraps the message and calls the virtual Send.
		/// </summary>
		static void n_Send_Lcom_galvorio_hms_push_RemoteMessage_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessaging> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.RemoteMessage> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Send (p0);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessaging']/method[@name='send' and count(parameter)=1 and parameter[1][@type='com.galvorio.hms.push.RemoteMessage']]"
		[Register ("send", "(Lcom/galvorio/hms/push/RemoteMessage;)V", "GetSend_Lcom_galvorio_hms_push_RemoteMessage_Handler")]
		public virtual unsafe void Send (global::Com.Galvorio.Hms.Push.RemoteMessage? p0)
		{
			const string __id = "send.(Lcom/galvorio/hms/push/RemoteMessage;)V";
			try {
				var __args = stackalloc JniArgumentValue [1];
				// A null message is passed to Java as a zero handle; what Java does with it is up
				// to the Java method.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : p0.Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (p0);
			}
		}

		static Delegate? cb_subscribe_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSubscribe_Ljava_lang_String_Handler ()
		{
			if (cb_subscribe_Ljava_lang_String_ is null)
				cb_subscribe_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Subscribe_Ljava_lang_String_);
			return cb_subscribe_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-C# entry for subscribe; the returned Task wrapper becomes a new local reference
		/// for the Java caller.
		/// </summary>
		static IntPtr n_Subscribe_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessaging> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
			var __ret = JNIEnv.ToLocalJniHandle (__this.Subscribe (p0));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessaging']/method[@name='subscribe' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("subscribe", "(Ljava/lang/String;)Lcom/galvorio/hmf/tasks/Task;", "GetSubscribe_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Galvorio.Hmf.Tasks.Task? Subscribe (string? p0)
		{
			const string __id = "subscribe.(Ljava/lang/String;)Lcom/galvorio/hmf/tasks/Task;";
			// The topic string gets its own local reference, released in the finally after the
			// call.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Takes ownership of the returned Task reference; a null return from Java gives
				// null here.
				return global::Java.Lang.Object.GetObject<global::Com.Galvorio.Hmf.Tasks.Task> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static Delegate? cb_turnOffPush;
#pragma warning disable 0169
		static Delegate GetTurnOffPushHandler ()
		{
			if (cb_turnOffPush is null)
				cb_turnOffPush = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_TurnOffPush);
			return cb_turnOffPush;
		}

		/// <summary>
		/// Java-to-C# entry for turnOffPush; it takes no arguments and returns the Task as a local
		/// reference.
		/// </summary>
		static IntPtr n_TurnOffPush (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessaging> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var __ret = JNIEnv.ToLocalJniHandle (__this.TurnOffPush ());
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessaging']/method[@name='turnOffPush' and count(parameter)=0]"
		[Register ("turnOffPush", "()Lcom/galvorio/hmf/tasks/Task;", "GetTurnOffPushHandler")]
		public virtual unsafe global::Com.Galvorio.Hmf.Tasks.Task? TurnOffPush ()
		{
			const string __id = "turnOffPush.()Lcom/galvorio/hmf/tasks/Task;";
			try {
				// With no parameters the argument array is null, matching the "()" in the
				// signature.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Galvorio.Hmf.Tasks.Task> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate? cb_turnOnPush;
#pragma warning disable 0169
		static Delegate GetTurnOnPushHandler ()
		{
			if (cb_turnOnPush is null)
				cb_turnOnPush = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_TurnOnPush);
			return cb_turnOnPush;
		}

		/// <summary>
		/// Java-to-C# entry for turnOnPush, shaped like the turnOffPush entry.
		/// </summary>
		static IntPtr n_TurnOnPush (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessaging> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var __ret = JNIEnv.ToLocalJniHandle (__this.TurnOnPush ());
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessaging']/method[@name='turnOnPush' and count(parameter)=0]"
		[Register ("turnOnPush", "()Lcom/galvorio/hmf/tasks/Task;", "GetTurnOnPushHandler")]
		public virtual unsafe global::Com.Galvorio.Hmf.Tasks.Task? TurnOnPush ()
		{
			const string __id = "turnOnPush.()Lcom/galvorio/hmf/tasks/Task;";
			try {
				// Same call path as TurnOffPush, only the method key differs.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Com.Galvorio.Hmf.Tasks.Task> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate? cb_unsubscribe_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetUnsubscribe_Ljava_lang_String_Handler ()
		{
			if (cb_unsubscribe_Ljava_lang_String_ is null)
				cb_unsubscribe_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Unsubscribe_Ljava_lang_String_);
			return cb_unsubscribe_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-C# entry for unsubscribe, shaped like the subscribe entry.
		/// </summary>
		static IntPtr n_Unsubscribe_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<Com.Galvorio.Hms.Push.HmsMessaging> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer)!;
			var __ret = JNIEnv.ToLocalJniHandle (__this.Unsubscribe (p0));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.push']/class[@name='HmsMessaging']/method[@name='unsubscribe' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("unsubscribe", "(Ljava/lang/String;)Lcom/galvorio/hmf/tasks/Task;", "GetUnsubscribe_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Galvorio.Hmf.Tasks.Task? Unsubscribe (string? p0)
		{
			const string __id = "unsubscribe.(Ljava/lang/String;)Lcom/galvorio/hmf/tasks/Task;";
			// The string is created before the try so the finally can always delete it.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Com.Galvorio.Hmf.Tasks.Task> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Freed after the Task result has been wrapped, so the Java call has completed
				// before its argument reference goes away.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

	}
}
