/*
 * Wraps a Java response-entity object that exposes no members of its own, so managed code can
 * create one or receive one as an IMessageEntity. The static _members table ties the type to its
 * Java class. The parameterless constructor creates a Java object only when no handle has been
 * attached yet.
 */
using System;
using Android.Runtime;

namespace Com.Galvorio.Hms.Support.Api.Entity.Push {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.hms.support.api.entity.push']/class[@name='EnableNotifyResp']"
	[global::Android.Runtime.Register ("com/galvorio/hms/support/api/entity/push/EnableNotifyResp", DoNotGenerateAcw=true)]
	public partial class EnableNotifyResp : global::Java.Lang.Object, global::Com.Galvorio.Hms.Core.Aidl.IMessageEntity {
		/// <summary>
		/// Every JNI lookup for this class is keyed on this class path, so it must match the Java
		/// class exactly.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/galvorio/hms/support/api/entity/push/EnableNotifyResp", typeof (global::Com.Galvorio.Hms.Support.Api.Entity.Push.EnableNotifyResp));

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

		protected EnableNotifyResp (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.hms.support.api.entity.push']/class[@name='EnableNotifyResp']/constructor[@name='EnableNotifyResp' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe EnableNotifyResp () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a subclass or the runtime has already attached a Java object, so
			// no second instance is made.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			global::Java.Interop.JniObjectReference reference;
			reference = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
			SetHandle (reference.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

	}
}
