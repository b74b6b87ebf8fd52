/*
 * Exposes a Java thread class and its nested Callback interface to C# through JNI, so managed code
 * can construct it, read and write its properties, and call its static
 * checkServerCertificateWithOK overloads. Every managed call packs its arguments into a
 * stack-allocated JNI argument array and invokes the Java member through the shared static
 * _members table, keyed by a "name.signature" string. The reverse path runs through lazily built
 * delegates (the cb_ fields) handed out by the Get...Handler connector methods. Those delegates
 * let Java calls reach property overrides in managed subclasses. ICallbackInvoker wraps Java
 * objects that implement Callback without a managed class, and forwards OnCancel and OnProceed to
 * them by cached JNI method IDs.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galvorio.Secure.Android.Common.Ssl
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']"
	[global::Android.Runtime.Register("com/galvorio/secure/android/common/ssl/WebViewSSLCheckThread", DoNotGenerateAcw=true)]
	public class WebViewSSLCheckThread : global::Java.Lang.Thread {
		/// <summary>
		/// Cached delegate for the Java-to-managed getApacheHostnameVerifier path. It stays null
		/// until the connector named in that property's Register attribute is first asked for it,
		/// and is then reused for every later registration. Each cb_ field below pairs with one
		/// Java getter or setter in the same way.
		/// </summary>
		static Delegate? cb_getApacheHostnameVerifier;
#pragma warning disable 0169

		static Delegate? cb_setApacheHostnameVerifier_Lorg_apache_http_conn_ssl_X509HostnameVerifier_;
		static Delegate? cb_getApacheSSLSocketFactory;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate? cb_setApacheSSLSocketFactory_Lorg_apache_http_conn_ssl_SSLSocketFactory_;
		static Delegate? cb_getCallback;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate? cb_setCallback_Lcom_galvorio_secure_android_common_ssl_WebViewSSLCheckThread_Callback_;
		static Delegate? cb_getContext;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate? cb_setContext_Landroid_content_Context_;
		static Delegate? cb_getHostnameVerifier;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate? cb_setHostnameVerifier_Ljavax_net_ssl_HostnameVerifier_;
		static Delegate? cb_getSslErrorHandler;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate? cb_setSslErrorHandler_Landroid_webkit_SslErrorHandler_;
		static Delegate? cb_getSslSocketFactory;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate? cb_setSslSocketFactory_Ljavax_net_ssl_SSLSocketFactory_;
		static Delegate? cb_getUrl;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate? cb_setUrl_Ljava_lang_String_;
#pragma warning restore 0169

		/// <summary>
		/// The new modifier hides the inherited Thread member, so code that names class_ref on this
		/// type gets the JNI class of this Java type rather than of java.lang.Thread. The value
		/// comes from _members, so it is the same handle that ThresholdClass returns.
		/// </summary>
		internal new static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returning the shared table is what makes the inherited invocation helpers resolve
		/// methods on this Java class instead of on Thread.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// The runtime compares against this class and ThresholdType to tell whether an instance is
		/// exactly this type or a managed subclass. That decides whether a call can bind directly
		/// or must go through virtual dispatch to reach overrides.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Pairs with ThresholdClass. For a managed subclass, GetType() differs from this type,
		/// which marks the instance as derived.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when the runtime wraps an existing Java object instead of creating one. The
		/// transfer value decides whether the wrapper takes over, copies, or leaves alone the given
		/// JNI reference.
		/// </summary>
		protected WebViewSSLCheckThread (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/constructor[@name='WebViewSSLCheckThread' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe WebViewSSLCheckThread () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base call starts with a zero handle. A nonzero Handle here means the Java object
			// already exists, for example when Java itself activated a managed subclass, so
			// creating a second Java instance would orphan the first.
			if (Handle != IntPtr.Zero)
				return;

			// Passing this.GetType() lets a managed subclass get its own Java peer class instead
			// of the plain Java class. The returned reference is a JNI local reference.
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
			// TransferLocalRef hands the local reference to the wrapper, which keeps its own
			// reference and releases the local one, so the caller must not delete it again.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			// Runs the Java constructor with signature "()V", that is, no arguments and no return
			// value. It completes the object whose reference was bound in the previous step.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/constructor[@name='WebViewSSLCheckThread' and count(parameter)=3 and parameter[1][@type='android.webkit.SslErrorHandler'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Landroid/content/Context;)V", "")]
		public unsafe WebViewSSLCheckThread (global::Android.Webkit.SslErrorHandler? p0, string? p1, global::Android.Content.Context? p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same guard as the parameterless constructor: skip creation when the Java object
			// already exists.
			if (Handle != IntPtr.Zero)
				return;

			// The managed string is copied into a new Java string held as a local reference. A
			// null string becomes a null Java reference, so Java receives null for that argument.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// Three slots, one per Java constructor parameter. Slot order must match the
				// signature below: handler in 0, string in 1, Context in 2.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// A null managed argument is passed as IntPtr.Zero, which Java sees as null.
				// Otherwise the cast to Java.Lang.Object exposes the JNI handle of the wrapper.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				// The signature string picks the Java constructor overload. Here it takes
				// SslErrorHandler, String and Context and returns void, and it must agree with the
				// slot types filled above.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Landroid/content/Context;)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Landroid/content/Context;)V", this, __args);
			} finally {
				// Runs even if the Java constructor throws, so the local string reference made
				// above is always released. This keeps the JNI local reference table from growing
				// across repeated calls.
				JNIEnv.DeleteLocalRef (native_p1);
				// Keeps the wrappers reachable until the JNI call has returned. Without this, a
				// wrapper could be collected mid-call and its handle released while Java still
				// reads it.
				GC.KeepAlive (p0);
				GC.KeepAlive (p2);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/constructor[@name='WebViewSSLCheckThread' and count(parameter)=4 and parameter[1][@type='android.webkit.SslErrorHandler'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='javax.net.ssl.SSLSocketFactory'] and parameter[4][@type='javax.net.ssl.HostnameVerifier']]"
		[Register (".ctor", "(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Ljavax/net/ssl/SSLSocketFactory;Ljavax/net/ssl/HostnameVerifier;)V", "")]
		public unsafe WebViewSSLCheckThread (global::Android.Webkit.SslErrorHandler? p0, string? p1, global::Javax.Net.Ssl.SSLSocketFactory? p2, global::Javax.Net.Ssl.IHostnameVerifier? p3) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Overload over the javax.net.ssl types. The handle guard has the same reason as in
			// the other constructors.
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// Four slots: handler, string, javax SSLSocketFactory, then HostnameVerifier. Slot
				// 3 takes the handle of an IHostnameVerifier implementation cast to
				// Java.Lang.Object.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				__args [3] = new JniArgumentValue ((p3 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p3).Handle);
				// Differs from the next constructor only in the package of the last two parameter
				// types. The C# argument types alone choose which Java constructor runs.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Ljavax/net/ssl/SSLSocketFactory;Ljavax/net/ssl/HostnameVerifier;)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Ljavax/net/ssl/SSLSocketFactory;Ljavax/net/ssl/HostnameVerifier;)V", this, __args);
			} finally {
				// The string reference is freed and the three object arguments are kept alive past
				// the call, as in the three-argument constructor.
				JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
				GC.KeepAlive (p2);
				GC.KeepAlive (p3);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/constructor[@name='WebViewSSLCheckThread' and count(parameter)=4 and parameter[1][@type='android.webkit.SslErrorHandler'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='org.apache.http.conn.ssl.SSLSocketFactory'] and parameter[4][@type='org.apache.http.conn.ssl.X509HostnameVerifier']]"
		[Register (".ctor", "(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Lorg/apache/http/conn/ssl/SSLSocketFactory;Lorg/apache/http/conn/ssl/X509HostnameVerifier;)V", "")]
		public unsafe WebViewSSLCheckThread (global::Android.Webkit.SslErrorHandler? p0, string? p1, global::Org.Apache.Http.Conn.Ssl.SSLSocketFactory? p2, global::Org.Apache.Http.Conn.Ssl.IX509HostnameVerifier? p3) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Overload over the org.apache.http.conn.ssl types, otherwise built exactly like the
			// javax overload.
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// Slot layout matches the javax overload. Only the Java types named in the
				// signature differ, so swapping argument kinds would resolve a different Java
				// constructor.
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				__args [3] = new JniArgumentValue ((p3 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p3).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Lorg/apache/http/conn/ssl/SSLSocketFactory;Lorg/apache/http/conn/ssl/X509HostnameVerifier;)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Lorg/apache/http/conn/ssl/SSLSocketFactory;Lorg/apache/http/conn/ssl/X509HostnameVerifier;)V", this, __args);
			} finally {
				// The string argument is the only local reference this method creates, so it is
				// the only one deleted.
				JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
				GC.KeepAlive (p2);
				GC.KeepAlive (p3);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/constructor[@name='WebViewSSLCheckThread' and count(parameter)=6 and parameter[1][@type='android.webkit.SslErrorHandler'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='org.apache.http.conn.ssl.SSLSocketFactory'] and parameter[4][@type='org.apache.http.conn.ssl.X509HostnameVerifier'] and parameter[5][@type='com.galvorio.secure.android.common.ssl.WebViewSSLCheckThread.Callback'] and parameter[6][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Lorg/apache/http/conn/ssl/SSLSocketFactory;Lorg/apache/http/conn/ssl/X509HostnameVerifier;Lcom/galvorio/secure/android/common/ssl/WebViewSSLCheckThread$Callback;Landroid/content/Context;)V", "")]
		public unsafe WebViewSSLCheckThread (global::Android.Webkit.SslErrorHandler? p0, string? p1, global::Org.Apache.Http.Conn.Ssl.SSLSocketFactory? p2, global::Org.Apache.Http.Conn.Ssl.IX509HostnameVerifier? p3, global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread.ICallback? p4, global::Android.Content.Context? p5) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Largest constructor. It adds a Callback and a Context after the apache types, and
			// returns early when the Java object already exists.
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// Six slots in signature order. For example, passing a null Callback and a live
				// Context yields IntPtr.Zero in slot 4 and the Context handle in slot 5.
				JniArgumentValue* __args = stackalloc JniArgumentValue [6];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				__args [3] = new JniArgumentValue ((p3 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p3).Handle);
				__args [4] = new JniArgumentValue ((p4 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p4).Handle);
				__args [5] = new JniArgumentValue ((p5 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p5).Handle);
				// The "$Callback" in the signature is the JNI spelling of the nested interface
				// WebViewSSLCheckThread.Callback.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Lorg/apache/http/conn/ssl/SSLSocketFactory;Lorg/apache/http/conn/ssl/X509HostnameVerifier;Lcom/galvorio/secure/android/common/ssl/WebViewSSLCheckThread$Callback;Landroid/content/Context;)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Lorg/apache/http/conn/ssl/SSLSocketFactory;Lorg/apache/http/conn/ssl/X509HostnameVerifier;Lcom/galvorio/secure/android/common/ssl/WebViewSSLCheckThread$Callback;Landroid/content/Context;)V", this, __args);
			} finally {
				// Every object argument is kept alive through the call. Only the string's local
				// reference needs an explicit delete.
				JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
				GC.KeepAlive (p2);
				GC.KeepAlive (p3);
				GC.KeepAlive (p4);
				GC.KeepAlive (p5);
			}
		}

		/// <summary>
		/// Connector named in the getter's Register attribute. The runtime calls it when a managed
		/// subclass overrides ApacheHostnameVerifier, to bind the Java method to
		/// n_GetApacheHostnameVerifier.
		/// </summary>
		private static Delegate GetGetApacheHostnameVerifierHandler ()
		{
			// Creates the delegate once and reuses it. CreateDelegate wraps the target so managed
			// exceptions are handled at the JNI boundary rather than unwinding into Java.
			if (cb_getApacheHostnameVerifier is null)
				cb_getApacheHostnameVerifier = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetApacheHostnameVerifier);
			return cb_getApacheHostnameVerifier;
		}

		/// <summary>
		/// Entry point Java calls on a managed subclass. It looks up the managed wrapper for the
		/// Java receiver and returns the result as a fresh JNI local reference.
		/// </summary>
		static IntPtr n_GetApacheHostnameVerifier (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer because the receiver reference belongs to the JNI caller and must not
			// be released here.
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Reads the possibly overridden managed property and hands Java a new local reference.
			// A null result becomes IntPtr.Zero, which Java sees as null.
			return JNIEnv.ToLocalJniHandle (__this.ApacheHostnameVerifier);
		}

		private static Delegate GetSetApacheHostnameVerifier_Lorg_apache_http_conn_ssl_X509HostnameVerifier_Handler ()
		{
			if (cb_setApacheHostnameVerifier_Lorg_apache_http_conn_ssl_X509HostnameVerifier_ is null)
				cb_setApacheHostnameVerifier_Lorg_apache_http_conn_ssl_X509HostnameVerifier_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetApacheHostnameVerifier_Lorg_apache_http_conn_ssl_X509HostnameVerifier_);
			return cb_setApacheHostnameVerifier_Lorg_apache_http_conn_ssl_X509HostnameVerifier_;
		}

		/// <summary>
		/// Java-to-managed setter. It wraps the incoming argument without taking its reference,
		/// then assigns through the virtual property so a subclass override runs.
		/// </summary>
		static void n_SetApacheHostnameVerifier_Lorg_apache_http_conn_ssl_X509HostnameVerifier_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Org.Apache.Http.Conn.Ssl.IX509HostnameVerifier? p0 = global::Java.Lang.Object.GetObject<global::Org.Apache.Http.Conn.Ssl.IX509HostnameVerifier> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.ApacheHostnameVerifier = p0;
		}

		/// <summary>
		/// Each access crosses into Java. The value is not cached on the managed side, so two reads
		/// make two JNI calls.
		/// </summary>
		public virtual unsafe global::Org.Apache.Http.Conn.Ssl.IX509HostnameVerifier? ApacheHostnameVerifier {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='getApacheHostnameVerifier' and count(parameter)=0]"
			[Register ("getApacheHostnameVerifier", "()Lorg/apache/http/conn/ssl/X509HostnameVerifier;", "GetGetApacheHostnameVerifierHandler")]
			get {
				// InvokeVirtualObjectMethod returns a local reference. TransferLocalRef lets
				// GetObject take it over and return the existing or a new wrapper, and a null Java
				// result gives null.
				return global::Java.Lang.Object.GetObject<global::Org.Apache.Http.Conn.Ssl.IX509HostnameVerifier> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getApacheHostnameVerifier.()Lorg/apache/http/conn/ssl/X509HostnameVerifier;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='setApacheHostnameVerifier' and count(parameter)=1 and parameter[1][@type='org.apache.http.conn.ssl.X509HostnameVerifier']]"
			[Register ("setApacheHostnameVerifier", "(Lorg/apache/http/conn/ssl/X509HostnameVerifier;)V", "GetSetApacheHostnameVerifier_Lorg_apache_http_conn_ssl_X509HostnameVerifier_Handler")]
			set {
				// A try/finally with no string to free: it only guarantees the KeepAlive below
				// runs even if the Java setter throws.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Null clears the Java value by passing a null reference. Otherwise the handle
					// of the verifier's wrapper is passed.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Virtual invoke, so a Java or managed override of setApacheHostnameVerifier
					// runs instead of the base method.
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setApacheHostnameVerifier.(Lorg/apache/http/conn/ssl/X509HostnameVerifier;)V", this, __args);
				} finally {
					// Keeps the wrapper alive until the Java call returns, so its handle stays
					// valid for the whole call.
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Connector for the apache socket factory getter. Its delegate is built once and shared by
		/// every later registration.
		/// </summary>
		private static Delegate GetGetApacheSSLSocketFactoryHandler ()
		{
			if (cb_getApacheSSLSocketFactory is null)
				cb_getApacheSSLSocketFactory = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetApacheSSLSocketFactory);
			return cb_getApacheSSLSocketFactory;
		}

		/// <summary>
		/// Returns the managed property value as a new local reference owned by the Java caller.
		/// </summary>
		static IntPtr n_GetApacheSSLSocketFactory (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.ApacheSSLSocketFactory);
		}

		private static Delegate GetSetApacheSSLSocketFactory_Lorg_apache_http_conn_ssl_SSLSocketFactory_Handler ()
		{
			if (cb_setApacheSSLSocketFactory_Lorg_apache_http_conn_ssl_SSLSocketFactory_ is null)
				cb_setApacheSSLSocketFactory_Lorg_apache_http_conn_ssl_SSLSocketFactory_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetApacheSSLSocketFactory_Lorg_apache_http_conn_ssl_SSLSocketFactory_);
			return cb_setApacheSSLSocketFactory_Lorg_apache_http_conn_ssl_SSLSocketFactory_;
		}

		/// <summary>
		/// Wraps the Java argument without owning its reference, then routes it through the virtual
		/// property setter.
		/// </summary>
		static void n_SetApacheSSLSocketFactory_Lorg_apache_http_conn_ssl_SSLSocketFactory_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Org.Apache.Http.Conn.Ssl.SSLSocketFactory? p0 = global::Java.Lang.Object.GetObject<global::Org.Apache.Http.Conn.Ssl.SSLSocketFactory> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.ApacheSSLSocketFactory = p0;
		}

		/// <summary>
		/// Thin bridge to the Java getApacheSSLSocketFactory and setApacheSSLSocketFactory methods.
		/// Reads and writes both go to Java every time.
		/// </summary>
		public virtual unsafe global::Org.Apache.Http.Conn.Ssl.SSLSocketFactory? ApacheSSLSocketFactory {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='getApacheSSLSocketFactory' and count(parameter)=0]"
			[Register ("getApacheSSLSocketFactory", "()Lorg/apache/http/conn/ssl/SSLSocketFactory;", "GetGetApacheSSLSocketFactoryHandler")]
			get {
				// Ownership of the returned local reference passes to the wrapper lookup, which
				// avoids leaking one local reference per read.
				return global::Java.Lang.Object.GetObject<global::Org.Apache.Http.Conn.Ssl.SSLSocketFactory> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getApacheSSLSocketFactory.()Lorg/apache/http/conn/ssl/SSLSocketFactory;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='setApacheSSLSocketFactory' and count(parameter)=1 and parameter[1][@type='org.apache.http.conn.ssl.SSLSocketFactory']]"
			[Register ("setApacheSSLSocketFactory", "(Lorg/apache/http/conn/ssl/SSLSocketFactory;)V", "GetSetApacheSSLSocketFactory_Lorg_apache_http_conn_ssl_SSLSocketFactory_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// The member key
					// "setApacheSSLSocketFactory.(Lorg/apache/http/conn/ssl/SSLSocketFactory;)V"
					// splits at the first dot into the name and the JNI signature.
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setApacheSSLSocketFactory.(Lorg/apache/http/conn/ssl/SSLSocketFactory;)V", this, __args);
				} finally {
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Connector letting Java's getCallback reach a managed override. Its delegate is cached in
		/// cb_getCallback.
		/// </summary>
		private static Delegate GetGetCallbackHandler ()
		{
			if (cb_getCallback is null)
				cb_getCallback = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetCallback);
			return cb_getCallback;
		}

		static IntPtr n_GetCallback (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// An ICallback implemented in C# still carries a Java peer handle, and that handle is
			// what goes back to Java here.
			return JNIEnv.ToLocalJniHandle (__this.Callback);
		}

		private static Delegate GetSetCallback_Lcom_galvorio_secure_android_common_ssl_WebViewSSLCheckThread_Callback_Handler ()
		{
			if (cb_setCallback_Lcom_galvorio_secure_android_common_ssl_WebViewSSLCheckThread_Callback_ is null)
				cb_setCallback_Lcom_galvorio_secure_android_common_ssl_WebViewSSLCheckThread_Callback_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetCallback_Lcom_galvorio_secure_android_common_ssl_WebViewSSLCheckThread_Callback_);
			return cb_setCallback_Lcom_galvorio_secure_android_common_ssl_WebViewSSLCheckThread_Callback_;
		}

		static void n_SetCallback_Lcom_galvorio_secure_android_common_ssl_WebViewSSLCheckThread_Callback_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The Java reference may point to a managed implementation or to a pure Java one. In
			// the Java case the lookup gives back an ICallbackInvoker, as named in ICallback's
			// Register attribute.
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread.ICallback? p0 = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread.ICallback> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Callback = p0;
		}

		/// <summary>
		/// Lets managed code read or replace the Callback held by the Java object. Assigning null
		/// passes a null reference to setCallback.
		/// </summary>
		public virtual unsafe global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread.ICallback? Callback {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='getCallback' and count(parameter)=0]"
			[Register ("getCallback", "()Lcom/galvorio/secure/android/common/ssl/WebViewSSLCheckThread$Callback;", "GetGetCallbackHandler")]
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread.ICallback> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getCallback.()Lcom/galvorio/secure/android/common/ssl/WebViewSSLCheckThread$Callback;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='setCallback' and count(parameter)=1 and parameter[1][@type='com.galvorio.secure.android.common.ssl.WebViewSSLCheckThread.Callback']]"
			[Register ("setCallback", "(Lcom/galvorio/secure/android/common/ssl/WebViewSSLCheckThread$Callback;)V", "GetSetCallback_Lcom_galvorio_secure_android_common_ssl_WebViewSSLCheckThread_Callback_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A managed ICallback is cast to Java.Lang.Object to reach its handle. This
					// works because ICallback extends IJavaObject, so implementations are Java
					// peers.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setCallback.(Lcom/galvorio/secure/android/common/ssl/WebViewSSLCheckThread$Callback;)V", this, __args);
				} finally {
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Connector for getContext, following the same lazy-delegate pattern as the other
		/// properties.
		/// </summary>
		private static Delegate GetGetContextHandler ()
		{
			if (cb_getContext is null)
				cb_getContext = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetContext);
			return cb_getContext;
		}

		static IntPtr n_GetContext (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Hands the overriding property's Context back to Java as a new local reference, or as
			// zero when it is null.
			return JNIEnv.ToLocalJniHandle (__this.Context);
		}

		private static Delegate GetSetContext_Landroid_content_Context_Handler ()
		{
			if (cb_setContext_Landroid_content_Context_ is null)
				cb_setContext_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetContext_Landroid_content_Context_);
			return cb_setContext_Landroid_content_Context_;
		}

		/// <summary>
		/// The Context argument stays owned by the JNI caller, hence DoNotTransfer before the
		/// assignment.
		/// </summary>
		static void n_SetContext_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Content.Context? p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Context = p0;
		}

		/// <summary>
		/// Routes to Java getContext and setContext. The Context reference is held on the Java
		/// side, not in a managed field.
		/// </summary>
		public virtual unsafe global::Android.Content.Context? Context {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='getContext' and count(parameter)=0]"
			[Register ("getContext", "()Landroid/content/Context;", "GetGetContextHandler")]
			get {
				return global::Java.Lang.Object.GetObject<global::Android.Content.Context> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getContext.()Landroid/content/Context;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='setContext' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
			[Register ("setContext", "(Landroid/content/Context;)V", "GetSetContext_Landroid_content_Context_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Only the Java setter's signature, "(Landroid/content/Context;)V",
					// distinguishes it from getContext in the shared member table.
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setContext.(Landroid/content/Context;)V", this, __args);
				} finally {
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Connector for the javax HostnameVerifier getter. It is separate from the apache verifier
		/// connector because the two Java methods have different signatures.
		/// </summary>
		private static Delegate GetGetHostnameVerifierHandler ()
		{
			if (cb_getHostnameVerifier is null)
				cb_getHostnameVerifier = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetHostnameVerifier);
			return cb_getHostnameVerifier;
		}

		static IntPtr n_GetHostnameVerifier (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the verifier through its Java peer handle. Managed implementations of
			// IHostnameVerifier are Java peers too.
			return JNIEnv.ToLocalJniHandle (__this.HostnameVerifier);
		}

		private static Delegate GetSetHostnameVerifier_Ljavax_net_ssl_HostnameVerifier_Handler ()
		{
			if (cb_setHostnameVerifier_Ljavax_net_ssl_HostnameVerifier_ is null)
				cb_setHostnameVerifier_Ljavax_net_ssl_HostnameVerifier_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetHostnameVerifier_Ljavax_net_ssl_HostnameVerifier_);
			return cb_setHostnameVerifier_Ljavax_net_ssl_HostnameVerifier_;
		}

		static void n_SetHostnameVerifier_Ljavax_net_ssl_HostnameVerifier_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The interface type is resolved through its invoker when the Java object has no
			// managed counterpart.
			global::Javax.Net.Ssl.IHostnameVerifier? p0 = global::Java.Lang.Object.GetObject<global::Javax.Net.Ssl.IHostnameVerifier> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.HostnameVerifier = p0;
		}

		/// <summary>
		/// Java-backed property for the javax verifier. It is distinct from ApacheHostnameVerifier,
		/// and the two have independent getters and setters.
		/// </summary>
		public virtual unsafe global::Javax.Net.Ssl.IHostnameVerifier? HostnameVerifier {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='getHostnameVerifier' and count(parameter)=0]"
			[Register ("getHostnameVerifier", "()Ljavax/net/ssl/HostnameVerifier;", "GetGetHostnameVerifierHandler")]
			get {
				return global::Java.Lang.Object.GetObject<global::Javax.Net.Ssl.IHostnameVerifier> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getHostnameVerifier.()Ljavax/net/ssl/HostnameVerifier;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='setHostnameVerifier' and count(parameter)=1 and parameter[1][@type='javax.net.ssl.HostnameVerifier']]"
			[Register ("setHostnameVerifier", "(Ljavax/net/ssl/HostnameVerifier;)V", "GetSetHostnameVerifier_Ljavax_net_ssl_HostnameVerifier_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Virtual invoke of setHostnameVerifier with a single object argument.
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setHostnameVerifier.(Ljavax/net/ssl/HostnameVerifier;)V", this, __args);
				} finally {
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Connector for the SslErrorHandler getter, caching its delegate in cb_getSslErrorHandler.
		/// </summary>
		private static Delegate GetGetSslErrorHandlerHandler ()
		{
			if (cb_getSslErrorHandler is null)
				cb_getSslErrorHandler = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSslErrorHandler);
			return cb_getSslErrorHandler;
		}

		static IntPtr n_GetSslErrorHandler (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The handler object returned is whatever the managed override yields, converted to a
			// new local reference.
			return JNIEnv.ToLocalJniHandle (__this.SslErrorHandler);
		}

		private static Delegate GetSetSslErrorHandler_Landroid_webkit_SslErrorHandler_Handler ()
		{
			if (cb_setSslErrorHandler_Landroid_webkit_SslErrorHandler_ is null)
				cb_setSslErrorHandler_Landroid_webkit_SslErrorHandler_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetSslErrorHandler_Landroid_webkit_SslErrorHandler_);
			return cb_setSslErrorHandler_Landroid_webkit_SslErrorHandler_;
		}

		static void n_SetSslErrorHandler_Landroid_webkit_SslErrorHandler_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Webkit.SslErrorHandler? p0 = global::Java.Lang.Object.GetObject<global::Android.Webkit.SslErrorHandler> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Assigning through the property means a subclass override of the setter receives the
			// handler passed from Java.
			__this.SslErrorHandler = p0;
		}

		/// <summary>
		/// Reads and writes the SslErrorHandler held by the Java object. It is the same type passed
		/// as the first argument of every constructor shown.
		/// </summary>
		public virtual unsafe global::Android.Webkit.SslErrorHandler? SslErrorHandler {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='getSslErrorHandler' and count(parameter)=0]"
			[Register ("getSslErrorHandler", "()Landroid/webkit/SslErrorHandler;", "GetGetSslErrorHandlerHandler")]
			get {
				return global::Java.Lang.Object.GetObject<global::Android.Webkit.SslErrorHandler> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getSslErrorHandler.()Landroid/webkit/SslErrorHandler;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='setSslErrorHandler' and count(parameter)=1 and parameter[1][@type='android.webkit.SslErrorHandler']]"
			[Register ("setSslErrorHandler", "(Landroid/webkit/SslErrorHandler;)V", "GetSetSslErrorHandler_Landroid_webkit_SslErrorHandler_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// Passes the handler handle, or zero for null, to setSslErrorHandler.
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setSslErrorHandler.(Landroid/webkit/SslErrorHandler;)V", this, __args);
				} finally {
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Connector for the javax SSLSocketFactory getter, separate from the apache factory
		/// connector.
		/// </summary>
		private static Delegate GetGetSslSocketFactoryHandler ()
		{
			if (cb_getSslSocketFactory is null)
				cb_getSslSocketFactory = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSslSocketFactory);
			return cb_getSslSocketFactory;
		}

		static IntPtr n_GetSslSocketFactory (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns the javax socket factory from the managed property as a local reference.
			return JNIEnv.ToLocalJniHandle (__this.SslSocketFactory);
		}

		private static Delegate GetSetSslSocketFactory_Ljavax_net_ssl_SSLSocketFactory_Handler ()
		{
			if (cb_setSslSocketFactory_Ljavax_net_ssl_SSLSocketFactory_ is null)
				cb_setSslSocketFactory_Ljavax_net_ssl_SSLSocketFactory_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetSslSocketFactory_Ljavax_net_ssl_SSLSocketFactory_);
			return cb_setSslSocketFactory_Ljavax_net_ssl_SSLSocketFactory_;
		}

		static void n_SetSslSocketFactory_Ljavax_net_ssl_SSLSocketFactory_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Javax.Net.Ssl.SSLSocketFactory? p0 = global::Java.Lang.Object.GetObject<global::Javax.Net.Ssl.SSLSocketFactory> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			// Hands the wrapped javax factory to the virtual setter.
			__this.SslSocketFactory = p0;
		}

		/// <summary>
		/// Bridge for the javax socket factory. It coexists with ApacheSSLSocketFactory, and each
		/// maps to its own pair of Java methods.
		/// </summary>
		public virtual unsafe global::Javax.Net.Ssl.SSLSocketFactory? SslSocketFactory {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='getSslSocketFactory' and count(parameter)=0]"
			[Register ("getSslSocketFactory", "()Ljavax/net/ssl/SSLSocketFactory;", "GetGetSslSocketFactoryHandler")]
			get {
				return global::Java.Lang.Object.GetObject<global::Javax.Net.Ssl.SSLSocketFactory> (_members.InstanceMethods.InvokeVirtualObjectMethod ("getSslSocketFactory.()Ljavax/net/ssl/SSLSocketFactory;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='setSslSocketFactory' and count(parameter)=1 and parameter[1][@type='javax.net.ssl.SSLSocketFactory']]"
			[Register ("setSslSocketFactory", "(Ljavax/net/ssl/SSLSocketFactory;)V", "GetSetSslSocketFactory_Ljavax_net_ssl_SSLSocketFactory_Handler")]
			set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					// The signature names javax.net.ssl.SSLSocketFactory, so only objects of that
					// Java type are accepted here.
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setSslSocketFactory.(Ljavax/net/ssl/SSLSocketFactory;)V", this, __args);
				} finally {
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Connector for getUrl. Its delegate type, _JniMarshal_PP_L, returns a reference, and for
		/// getUrl that reference is a Java string.
		/// </summary>
		private static Delegate GetGetUrlHandler ()
		{
			if (cb_getUrl is null)
				cb_getUrl = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetUrl);
			return cb_getUrl;
		}

		static IntPtr n_GetUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Strings need a new Java string rather than a peer handle. NewString copies the
			// managed text into a fresh local reference that Java receives, and a null Url gives a
			// null reference.
			return JNIEnv.NewString (__this.Url);
		}

		private static Delegate GetSetUrl_Ljava_lang_String_Handler ()
		{
			if (cb_setUrl_Ljava_lang_String_ is null)
				cb_setUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetUrl_Ljava_lang_String_);
			return cb_setUrl_Ljava_lang_String_;
		}

		static void n_SetUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Copies the Java string into a managed string without taking the caller's reference.
			// A null Java string gives null.
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Url = p0;
		}

		/// <summary>
		/// Url crosses JNI as a copied string each way, so a managed string read here is a
		/// snapshot, not a live view of the Java field.
		/// </summary>
		public virtual unsafe string? Url {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='getUrl' and count(parameter)=0]"
			[Register ("getUrl", "()Ljava/lang/String;", "GetGetUrlHandler")]
			get {
				// GetString with TransferLocalRef copies the text and then releases the local
				// reference returned by getUrl.
				return JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod ("getUrl.()Ljava/lang/String;", this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='setUrl' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("setUrl", "(Ljava/lang/String;)V", "GetSetUrl_Ljava_lang_String_Handler")]
			set {
				// A fresh Java string is made for each assignment. Setting null passes a null
				// reference to setUrl.
				IntPtr native_p0 = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_p0);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setUrl.(Ljava/lang/String;)V", this, __args);
				} finally {
					// Once the Java setter returns, the managed side no longer needs this
					// reference. The managed string itself needs no KeepAlive because its text was
					// copied into the Java string.
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='checkServerCertificateWithOK' and count(parameter)=3 and parameter[1][@type='android.webkit.SslErrorHandler'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='android.content.Context']]"
		[Register ("checkServerCertificateWithOK", "(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Landroid/content/Context;)V", "")]
		public static unsafe void CheckServerCertificateWithOK (global::Android.Webkit.SslErrorHandler? p0, string? p1, global::Android.Content.Context? p2)
		{
			// Static overload taking a handler, a string and a Context. The string argument is
			// copied into a local Java string first.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				// StaticMethods dispatches on the class itself, so no instance and no virtual
				// dispatch are involved.
				_members.StaticMethods.InvokeVoidMethod ("checkServerCertificateWithOK.(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Landroid/content/Context;)V", __args);
			} finally {
				// Releases the string reference and keeps both object arguments alive until the
				// static call has finished.
				JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
				GC.KeepAlive (p2);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/method[@name='checkServerCertificateWithOK' and count(parameter)=4 and parameter[1][@type='android.webkit.SslErrorHandler'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='android.content.Context'] and parameter[4][@type='com.galvorio.secure.android.common.ssl.WebViewSSLCheckThread.Callback']]"
		[Register ("checkServerCertificateWithOK", "(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Landroid/content/Context;Lcom/galvorio/secure/android/common/ssl/WebViewSSLCheckThread$Callback;)V", "")]
		public static unsafe void CheckServerCertificateWithOK (global::Android.Webkit.SslErrorHandler? p0, string? p1, global::Android.Content.Context? p2, global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread.ICallback? p3)
		{
			// Four-argument overload that adds a Callback after the Context. Its slot order must
			// match the signature's parameter order.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				__args [2] = new JniArgumentValue ((p2 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p2).Handle);
				// A null Callback is passed to Java as a null reference.
				__args [3] = new JniArgumentValue ((p3 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p3).Handle);
				// The Java method name is the same as in the three-argument overload. Only the
				// signature after the dot tells the two overloads apart.
				_members.StaticMethods.InvokeVoidMethod ("checkServerCertificateWithOK.(Landroid/webkit/SslErrorHandler;Ljava/lang/String;Landroid/content/Context;Lcom/galvorio/secure/android/common/ssl/WebViewSSLCheckThread$Callback;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
				GC.KeepAlive (p0);
				GC.KeepAlive (p2);
				GC.KeepAlive (p3);
			}
		}

		/// <summary>
		/// Shared member table for this Java class, created once per type. Each "name.signature"
		/// key used above is resolved through it, so a typo in a key breaks only the call that uses
		/// it.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members =  new XAPeerMembers ("com/galvorio/secure/android/common/ssl/WebViewSSLCheckThread", typeof (WebViewSSLCheckThread));

		/// <summary>
		/// The Register attribute maps this invoker to the nested Callback interface's JNI name.
		/// Java objects implementing Callback that have no managed class are wrapped in this type.
		/// </summary>
		[global::Android.Runtime.Register ("com/galvorio/secure/android/common/ssl/WebViewSSLCheckThread$Callback", DoNotGenerateAcw=true)]
		internal class ICallbackInvoker : global::Java.Lang.Object, ICallback {
			/// <summary>
			/// Per-instance global reference to the wrapped object's concrete Java class, not to
			/// the interface. It is set in the constructor and released in Dispose.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// JNI class of the Callback interface itself, used only by Validate for the instanceof
			/// check.
			/// </summary>
			static IntPtr java_class_ref {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Uses the object's concrete class rather than the interface, consistent with how
			/// method IDs are looked up in OnCancel and OnProceed.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps a JNI handle as an ICallback, reusing an existing peer when there is one. The
			/// transfer value follows the usual ownership rules.
			/// </summary>
			public static ICallback? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<ICallback> (handle, transfer);
			}

			/// <summary>
			/// Runs before the base constructor because it sits inside the base(...) argument. A
			/// handle whose object does not implement Callback fails here with
			/// InvalidCastException, before any wrapper state is set up.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				// The error message names the handle's actual Java class, for example "Unable to
				// convert instance of type 'X' to type 'com...WebViewSSLCheckThread.Callback'".
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.galvorio.secure.android.common.ssl.WebViewSSLCheckThread.Callback"));
				// On success the same handle passes through unchanged to the base constructor.
				return handle;
			}

			/// <summary>
			/// Releases the class reference taken in the constructor before base disposal runs.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				// Guards against deleting a reference that was never made or was already released.
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				// Zeroing afterwards makes a second Dispose call a no-op instead of a second
				// DeleteGlobalRef on the same value.
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public ICallbackInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns only a local reference, which would be invalid once the
				// current JNI frame ends.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				// Promoting it to a global reference lets later OnCancel and OnProceed calls use
				// it across threads and frames, until Dispose.
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				// The local reference is no longer needed once the global one exists, and deleting
				// it keeps the local table small.
				JNIEnv.DeleteLocalRef (local_ref);
			}

			/// <summary>
			/// Cached delegate through which Java's onCancel reaches a managed ICallback
			/// implementation. It stays null until the connector below first runs.
			/// </summary>
			static Delegate? cb_onCancel_Landroid_content_Context_Ljava_lang_String_;
#pragma warning disable 0169
			/// <summary>
			/// Connector named in ICallback.OnCancel's Register attribute, together with this
			/// invoker's type. The runtime uses it when a C# class implements ICallback.
			/// </summary>
			static Delegate GetOnCancel_Landroid_content_Context_Ljava_lang_String_Handler ()
			{
				// The _JniMarshal_PPLL_V shape means environment, receiver, two object arguments,
				// and a void return.
				if (cb_onCancel_Landroid_content_Context_Ljava_lang_String_ == null)
					cb_onCancel_Landroid_content_Context_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnCancel_Landroid_content_Context_Ljava_lang_String_);
				return cb_onCancel_Landroid_content_Context_Ljava_lang_String_;
			}

			/// <summary>
			/// Called from Java on a managed ICallback implementation. It converts the Context and
			/// String arguments and dispatches to the managed OnCancel.
			/// </summary>
			static void n_OnCancel_Landroid_content_Context_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
			{
				// Resolves the Java receiver to the managed object implementing ICallback without
				// taking ownership of the caller's reference.
				global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread.ICallback? __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread.ICallback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Android.Content.Context? p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer)!;
				// Copies the Java string into managed text. The reference stays owned by the
				// caller.
				string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer)!;
				__this.OnCancel (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// Per-instance cache of the JNI method ID. It starts at zero and is filled on the
			/// first call only.
			/// </summary>
			IntPtr id_onCancel_Landroid_content_Context_Ljava_lang_String_;
			/// <summary>
			/// Calls onCancel on the wrapped Java object, passing the Context handle and a freshly
			/// made Java string.
			/// </summary>
			public unsafe void OnCancel (global::Android.Content.Context? p0, string? p1)
			{
				// The ID is looked up against the object's concrete class, with signature
				// "(Landroid/content/Context;Ljava/lang/String;)V": a Context and a String
				// returning void.
				if (id_onCancel_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
					id_onCancel_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onCancel", "(Landroid/content/Context;Ljava/lang/String;)V");
				// A null string becomes a null reference, and Java receives null as the second
				// argument.
				IntPtr native_p1 = JNIEnv.NewString (p1);
				// Two JValue slots: Context in 0, string in 1, matching the method signature.
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JValue (native_p1);
				// A direct JNI virtual call on this object's handle, made without going through
				// the _members table.
				JNIEnv.CallVoidMethod  (Handle, id_onCancel_Landroid_content_Context_Ljava_lang_String_, __args);
				// Frees the temporary Java string once onCancel has returned.
				JNIEnv.DeleteLocalRef (native_p1);
			}

			/// <summary>
			/// Cached delegate for Java's onProceed reaching a managed ICallback, built lazily like
			/// the onCancel one.
			/// </summary>
			static Delegate? cb_onProceed_Landroid_content_Context_Ljava_lang_String_;
#pragma warning disable 0169
			/// <summary>
			/// Connector named in ICallback.OnProceed's Register attribute. The runtime uses it to
			/// bind onProceed for C# implementations.
			/// </summary>
			static Delegate GetOnProceed_Landroid_content_Context_Ljava_lang_String_Handler ()
			{
				if (cb_onProceed_Landroid_content_Context_Ljava_lang_String_ == null)
					cb_onProceed_Landroid_content_Context_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnProceed_Landroid_content_Context_Ljava_lang_String_);
				return cb_onProceed_Landroid_content_Context_Ljava_lang_String_;
			}

			/// <summary>
			/// Mirrors the onCancel entry point: it wraps the receiver and the Context, copies the
			/// string, then calls the managed OnProceed.
			/// </summary>
			static void n_OnProceed_Landroid_content_Context_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
			{
				global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread.ICallback? __this = global::Java.Lang.Object.GetObject<global::Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread.ICallback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Android.Content.Context? p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer)!;
				string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer)!;
				// Dispatches to the managed implementation. Whatever it throws is handled by the
				// wrapper from CreateDelegate.
				__this.OnProceed (p0, p1);
			}
#pragma warning restore 0169

			/// <summary>
			/// Separate per-instance method ID cache for onProceed, independent of the onCancel
			/// one.
			/// </summary>
			IntPtr id_onProceed_Landroid_content_Context_Ljava_lang_String_;
			/// <summary>
			/// Forwards to Java onProceed with the same argument layout and cleanup as OnCancel.
			/// </summary>
			public unsafe void OnProceed (global::Android.Content.Context? p0, string? p1)
			{
				if (id_onProceed_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
					id_onProceed_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onProceed", "(Landroid/content/Context;Ljava/lang/String;)V");
				IntPtr native_p1 = JNIEnv.NewString (p1);
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JValue (native_p1);
				// Invokes onProceed on the wrapped object. The method ID was resolved against its
				// concrete class.
				JNIEnv.CallVoidMethod  (Handle, id_onProceed_Landroid_content_Context_Ljava_lang_String_, __args);
				// Releases the temporary string reference after the call.
				JNIEnv.DeleteLocalRef (native_p1);
			}

			/// <summary>
			/// Member table for the Callback interface's JNI type. It supplies java_class_ref and
			/// JniPeerMembers for this invoker.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members =  new XAPeerMembers ("com/galvorio/secure/android/common/ssl/WebViewSSLCheckThread$Callback", typeof (ICallbackInvoker));
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/interface[@name='Callback']"
		[Register ("com/galvorio/secure/android/common/ssl/WebViewSSLCheckThread$Callback", "", "Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread/ICallbackInvoker")]
		public interface ICallback : IJavaObject, global::Java.Interop.IJavaPeerable {

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/interface[@name='Callback']/method[@name='onCancel' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
			[Register ("onCancel", "(Landroid/content/Context;Ljava/lang/String;)V", "GetOnCancel_Landroid_content_Context_Ljava_lang_String_Handler:Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread/ICallbackInvoker, XSecuritySSL-1.1.5.301")]
			void OnCancel (global::Android.Content.Context? p0, string? p1);

			// Metadata.xml XPath method reference: path="/api/package[@name='com.galvorio.secure.android.common.ssl']/class[@name='WebViewSSLCheckThread']/interface[@name='Callback']/method[@name='onProceed' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
			[Register ("onProceed", "(Landroid/content/Context;Ljava/lang/String;)V", "GetOnProceed_Landroid_content_Context_Ljava_lang_String_Handler:Com.Galvorio.Secure.Android.Common.Ssl.WebViewSSLCheckThread/ICallbackInvoker, XSecuritySSL-1.1.5.301")]
			void OnProceed (global::Android.Content.Context? p0, string? p1);
		}
	}
}
