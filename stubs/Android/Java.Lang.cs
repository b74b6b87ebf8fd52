// Stand-in for Java.Lang, Java.IO, Java.Util (the system locale), Java.Security, Javax.Net.Ssl and Org.Apache.Http.Conn.Ssl
// (Mono.Android): peers get a handle in the JNIEnv table, so GetObject finds them again.
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
	[Register ("java/lang/Object", DoNotGenerateAcw = true)]
	public class Object : IJavaObject, IJavaPeerable
	{
		static readonly JniPeerMembers _members = new XAPeerMembers ("java/lang/Object", typeof (Object));

		public Object () { SetHandle (JNIEnv.NewObject ("java/lang/Object"), JniHandleOwnership.DoNotTransfer); }
		public Object (IntPtr handle, JniHandleOwnership transfer)
		{
			if (handle != IntPtr.Zero)
				SetHandle (handle, transfer);
		}

		public IntPtr Handle { get; private set; }
		public virtual JniPeerMembers JniPeerMembers => _members;
		protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;
		protected virtual Type ThresholdType => JniPeerMembers.ManagedPeerType;

		/// <summary>Binds this peer to the handle: from now on the handle resolves to this object.</summary>
		protected void SetHandle (IntPtr value, JniHandleOwnership transfer)
		{
			Handle = value;
			JNIEnv.Bind (value, this);
		}

		/// <summary>
		/// The transfer argument is ignored, and a handle with no bound peer, or with a peer of
		/// another type, gives null; Mono.Android instead creates a new managed peer for a handle
		/// it has not seen.
		/// </summary>
		public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
			=> JNIEnv.Get (handle) as T;
		public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
			=> GetObject<T> (handle, transfer);

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}
		protected virtual void Dispose (bool disposing)
		{
			JNIEnv.Unbind (Handle);
			Handle = IntPtr.Zero;
		}
	}

	[Register ("java/lang/Throwable", DoNotGenerateAcw = true)]
	public class Throwable : System.Exception, IJavaObject
	{
		public Throwable (string message) : base (message) { Handle = JNIEnv.Bind (JNIEnv.NewObject ("java/lang/Throwable"), this); }
		public IntPtr Handle { get; }
		public void Dispose () => JNIEnv.Unbind (Handle);
	}

	[Register ("java/lang/Exception", DoNotGenerateAcw = true)]
	public class Exception : Throwable
	{
		public Exception (string message) : base (message) { }
	}

	[Register ("java/lang/Thread", DoNotGenerateAcw = true)]
	public class Thread : Object
	{
		protected Thread (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
	}

	[Register ("java/lang/CharSequence", DoNotGenerateAcw = true)]
	public interface ICharSequence : IJavaObject { }

	[Register ("java/lang/String", DoNotGenerateAcw = true)]
	public sealed class String : Object, ICharSequence
	{
		readonly string value;
		public String (string value) { this.value = value; }
		public override string ToString () => value;
	}

	[Register ("java/lang/StringBuffer", DoNotGenerateAcw = true)]
	public sealed class StringBuffer : Object { }

	[Register ("java/lang/StringBuilder", DoNotGenerateAcw = true)]
	public sealed class StringBuilder : Object { }
}

namespace Java.IO
{
	[Register ("java/io/Closeable", DoNotGenerateAcw = true)]
	public interface ICloseable : IJavaObject { }
	[Register ("java/io/Reader", DoNotGenerateAcw = true)]
	public abstract class Reader : Java.Lang.Object { }
	[Register ("java/io/Writer", DoNotGenerateAcw = true)]
	public abstract class Writer : Java.Lang.Object { }

	/// <summary>A path on this machine's file system.</summary>
	[Register ("java/io/File", DoNotGenerateAcw = true)]
	public class File : Java.Lang.Object
	{
		public File (string path) { Path = path; }
		public string Path { get; }
		public string AbsolutePath => System.IO.Path.GetFullPath (Path);
		public override string ToString () => Path;
	}
}

namespace Java.Util
{
	[Register ("java/util/Locale", DoNotGenerateAcw = true)]
	public sealed class Locale : Java.Lang.Object
	{
		readonly string tag;
		/// <summary>
		/// The tag is the two arguments joined by a hyphen as given, so an empty country leaves a
		/// trailing hyphen ("en-") and case is kept, unlike Java, whose Locale normalizes case and
		/// whose toLanguageTag gives "en".
		/// </summary>
		public Locale (string language, string country) { tag = language + "-" + country; }
		Locale (System.Globalization.CultureInfo culture) { tag = culture.Name; }
		/// <summary>The device's system locale: the machine's culture until the host sets another.</summary>
		public static Locale Default { get; private set; } = new Locale (System.Globalization.CultureInfo.CurrentUICulture);
		public static void SetDefault (Locale locale) => Default = locale;
		public string ToLanguageTag () => tag;
	}
}

namespace Java.Security
{
	[Register ("java/security/PrivateKey", DoNotGenerateAcw = true)]
	public interface IPrivateKey : IJavaObject { }
}

namespace Java.Security.Interfaces
{
	[Register ("java/security/interfaces/RSAPublicKey", DoNotGenerateAcw = true)]
	public interface IRSAPublicKey : IJavaObject { }
}

namespace Javax.Net.Ssl
{
	[Register ("javax/net/ssl/SSLSocketFactory", DoNotGenerateAcw = true)]
	public abstract class SSLSocketFactory : Java.Lang.Object { }
	[Register ("javax/net/ssl/HostnameVerifier", DoNotGenerateAcw = true)]
	public interface IHostnameVerifier : IJavaObject { }
}

namespace Org.Apache.Http.Conn.Ssl
{
	[Register ("org/apache/http/conn/ssl/SSLSocketFactory", DoNotGenerateAcw = true)]
	public class SSLSocketFactory : Java.Lang.Object { }
	[Register ("org/apache/http/conn/ssl/X509HostnameVerifier", DoNotGenerateAcw = true)]
	public interface IX509HostnameVerifier : Javax.Net.Ssl.IHostnameVerifier { }
}
