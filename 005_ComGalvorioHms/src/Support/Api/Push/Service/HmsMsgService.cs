/*
 * Wraps a Java Android service so managed code can subclass it and override OnBind. A managed call
 * to OnBind invokes the Java method through _members. When Java calls onBind on a managed
 * subclass's object, the registered handler finds the managed object, calls its OnBind, and passes
 * the returned binder back as a local handle. The handler delegate is built once and cached.
 */
using System;
using Android.Runtime;

namespace Com.Galvorio.Hms.Support.Api.Push.Service {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.hms.support.api.push.service']/class[@name='HmsMsgService']"
	[global::Android.Runtime.Register ("com/galvorio/hms/support/api/push/service/HmsMsgService", DoNotGenerateAcw=true)]
	public partial class HmsMsgService : global::Android.App.Service {
		/// <summary>
		/// Both the method lookups and the handler registration depend on this Java class path.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/galvorio/hms/support/api/push/service/HmsMsgService", typeof (global::Com.Galvorio.Hms.Support.Api.Push.Service.HmsMsgService));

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

		protected HmsMsgService (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.hms.support.api.push.service']/class[@name='HmsMsgService']/constructor[@name='HmsMsgService' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe HmsMsgService () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			global::Java.Interop.JniObjectReference reference;
			reference = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
			SetHandle (reference.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		static Delegate cb_onBind_Landroid_content_Intent_;
#pragma warning disable 0169
		static Delegate GetOnBind_Landroid_content_Intent_Handler ()
		{
			// Built on the first request and reused after that, so every registration shares a
			// single delegate.
			if (cb_onBind_Landroid_content_Intent_ == null)
				cb_onBind_Landroid_content_Intent_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_OnBind_Landroid_content_Intent_);
			return cb_onBind_Landroid_content_Intent_;
		}

		/// <summary>
		/// Java-to-managed entry for onBind. Both incoming references are borrowed from the JNI
		/// frame, so neither wrapper takes ownership of them.
		/// </summary>
		static IntPtr n_OnBind_Landroid_content_Intent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Hms.Support.Api.Push.Service.HmsMsgService __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Hms.Support.Api.Push.Service.HmsMsgService> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Content.Intent? p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Dispatches to the managed OnBind, so a subclass override decides which binder Java
			// gets.
			global::Android.OS.IBinder? __ret = __this.OnBind (p0);
			// Makes a new local reference for the returned binder; Java owns it once the native
			// method returns.
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.support.api.push.service']/class[@name='HmsMsgService']/method[@name='onBind' and count(parameter)=1 and parameter[1][@type='android.content.Intent']]"
		[global::Android.Runtime.Register ("onBind", "(Landroid/content/Intent;)Landroid/os/IBinder;", "GetOnBind_Landroid_content_Intent_Handler")]
		public unsafe override global::Android.OS.IBinder? OnBind (global::Android.Content.Intent? p0)
		{
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// For a managed subclass, this runs the Java onBind non-virtually, so base.OnBind
				// inside an override does not recurse through the handler.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("onBind.(Landroid/content/Intent;)Landroid/os/IBinder;", this, __args);
				// The wrapper takes over the returned local reference, so it is not leaked.
				return global::Java.Lang.Object.GetObject<global::Android.OS.IBinder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (p0);
			}
		}

	}
}
