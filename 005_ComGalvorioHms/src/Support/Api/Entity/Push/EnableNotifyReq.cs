/*
 * Wraps a Java message-entity object so managed code can read and write its boolean flag and
 * package-name string. Managed reads and writes of Enable and PackageName go through the shared
 * _members table to the Java isEnable, setEnable, getPackageName and setPackageName methods. The
 * static n_* callbacks carry calls the other way, so Java can reach a managed subclass's
 * overrides. Each callback delegate is built on its first request from the matching Get...Handler
 * method and then cached in a static field. The parameterless constructor creates a Java object
 * only when no handle has been attached yet.
 */
using System;
using System.Text;
using Android.Runtime;

namespace Com.Galvorio.Hms.Support.Api.Entity.Push {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.hms.support.api.entity.push']/class[@name='EnableNotifyReq']"
	[global::Android.Runtime.Register ("com/galvorio/hms/support/api/entity/push/EnableNotifyReq", DoNotGenerateAcw=true)]
	public partial class EnableNotifyReq : global::Java.Lang.Object, global::Com.Galvorio.Hms.Core.Aidl.IMessageEntity {
		/// <summary>
		/// One table per class that resolves JNI class and method IDs from "name.signature" keys
		/// and caches them; every call in this class goes through it, so the class path string must
		/// match the Java class exactly.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/galvorio/hms/support/api/entity/push/EnableNotifyReq", typeof (global::Com.Galvorio.Hms.Support.Api.Entity.Push.EnableNotifyReq));

		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports the same Java class as _members does, so the base peer and the method table
		/// agree on which class this binding stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists; transfer says whether the new wrapper takes
		/// over the passed reference or only borrows it.
		/// </summary>
		protected EnableNotifyReq (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.hms.support.api.entity.push']/class[@name='EnableNotifyReq']/constructor[@name='EnableNotifyReq' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe EnableNotifyReq () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A derived constructor or the runtime may already have attached a handle; creating a
			// second Java object here would leave that one orphaned.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			global::Java.Interop.JniObjectReference reference;
			// Passing the runtime type lets a managed subclass get an instance of its own Java
			// peer class rather than this base class.
			reference = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
			// The wrapper takes over the local reference, so it is not leaked. This must happen
			// before FinishCreateInstance, which runs the Java constructor against the registered
			// instance.
			SetHandle (reference.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		/// <summary>
		/// Cache for the delegate that GetIsEnableHandler returns; it stays null until the runtime
		/// first asks for it.
		/// </summary>
		static Delegate cb_isEnable;
#pragma warning disable 0169
		/// <summary>
		/// Named in the getter's Register attribute; the runtime calls it when it registers native
		/// methods for a managed subclass.
		/// </summary>
		static Delegate GetIsEnableHandler ()
		{
			if (cb_isEnable == null)
				cb_isEnable = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsEnable);
			return cb_isEnable;
		}

		/// <summary>
		/// Java-to-managed entry point. It looks up the managed wrapper for the borrowed this
		/// reference without taking ownership, then reads Enable, so a subclass override answers
		/// Java's isEnable.
		/// </summary>
		static bool n_IsEnable (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Hms.Support.Api.Entity.Push.EnableNotifyReq __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Hms.Support.Api.Entity.Push.EnableNotifyReq> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Enable;
		}
#pragma warning restore 0169

		static Delegate cb_setEnable_Z;
#pragma warning disable 0169
		static Delegate GetSetEnable_ZHandler ()
		{
			if (cb_setEnable_Z == null)
				cb_setEnable_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetEnable_Z);
			return cb_setEnable_Z;
		}

		/// <summary>
		/// Mirror of n_IsEnable for setEnable: the Java boolean arrives as p0 and goes through the
		/// managed setter, including any override.
		/// </summary>
		static void n_SetEnable_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Com.Galvorio.Hms.Support.Api.Entity.Push.EnableNotifyReq __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Hms.Support.Api.Entity.Push.EnableNotifyReq> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Enable = p0;
		}
#pragma warning restore 0169

		public virtual unsafe bool Enable {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.support.api.entity.push']/class[@name='EnableNotifyReq']/method[@name='isEnable' and count(parameter)=0]"
			[global::Android.Runtime.Register ("isEnable", "()Z", "GetIsEnableHandler")]
			get {
				const string __id = "isEnable.()Z";
				// When this is a managed subclass, the call runs the Java method non-virtually. A
				// subclass override that calls base therefore does not loop back through
				// n_IsEnable.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			}
			[global::Android.Runtime.Register ("setEnable", "(Z)V", "GetSetEnable_ZHandler")]
			set {
				const string __id = "setEnable.(Z)V";
				// A single argument slot on the stack; it is only valid for the length of this
				// call.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			}
		}

		static Delegate cb_getPackageName;
#pragma warning disable 0169
		static Delegate GetGetPackageNameHandler ()
		{
			if (cb_getPackageName == null)
				cb_getPackageName = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetPackageName);
			return cb_getPackageName;
		}

		/// <summary>
		/// Makes a fresh Java string from the managed value and hands its local reference back to
		/// Java as the return value.
		/// </summary>
		static IntPtr n_GetPackageName (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Hms.Support.Api.Entity.Push.EnableNotifyReq __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Hms.Support.Api.Entity.Push.EnableNotifyReq> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.PackageName);
		}
#pragma warning restore 0169

		static Delegate cb_setPackageName_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetPackageName_Ljava_lang_String_Handler ()
		{
			if (cb_setPackageName_Ljava_lang_String_ == null)
				cb_setPackageName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetPackageName_Ljava_lang_String_);
			return cb_setPackageName_Ljava_lang_String_;
		}

		static void n_SetPackageName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Hms.Support.Api.Entity.Push.EnableNotifyReq __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Hms.Support.Api.Entity.Push.EnableNotifyReq> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The incoming string reference belongs to the JNI call frame, so it is read into a
			// managed string but not freed here.
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.PackageName = p0!;
		}
#pragma warning restore 0169

		public virtual unsafe string? PackageName {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.support.api.entity.push']/class[@name='EnableNotifyReq']/method[@name='getPackageName' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getPackageName", "()Ljava/lang/String;", "GetGetPackageNameHandler")]
			get {
				const string __id = "getPackageName.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef lets GetString delete the returned local reference after it
				// copies the characters out.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.hms.support.api.entity.push']/class[@name='EnableNotifyReq']/method[@name='setPackageName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[global::Android.Runtime.Register ("setPackageName", "(Ljava/lang/String;)V", "GetSetPackageName_Ljava_lang_String_Handler")]
			set {
				const string __id = "setPackageName.(Ljava/lang/String;)V";
				// This local reference is freed in finally even if the Java call throws, so
				// repeated sets cannot fill the local reference table.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
					__args [0] = new global::Java.Interop.JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

	}
}
