// Stand-in for Android.Runtime (Mono.Android's JNI layer). JNIEnv keeps a handle table in place of
// the JVM: strings, arrays, streams and peers get handles and come back from them.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Runtime
{
	[AttributeUsage (AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name) { Name = name; }
		public RegisterAttribute (string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
		public string Name { get; }
		public string Signature { get; }
		public string Connector { get; }
		public bool DoNotGenerateAcw { get; set; }
	}

	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public class XAPeerMembers : Java.Interop.JniPeerMembers
	{
		public XAPeerMembers (string jniPeerTypeName, Type managedPeerType) : base (jniPeerTypeName, managedPeerType) { }
	}

	public struct JValue
	{
		public readonly long Value;
		public JValue (IntPtr v) { Value = (long) v; }
	}

	public static class JNINativeWrapper
	{
		/// <summary>
		/// Hands the delegate back unchanged, whereas Mono.Android's version wraps it so that a
		/// managed exception thrown inside a JNI callback is caught and passed to the runtime's
		/// unhandled-exception handling.
		/// </summary>
		public static Delegate CreateDelegate (Delegate dlg) => dlg;
	}

	/// <summary>The JNI calls the bindings make, served from a handle table.</summary>
	public static class JNIEnv
	{
		sealed class JavaClass { public string Name; }
		static readonly Dictionary<IntPtr, object> table = new Dictionary<IntPtr, object> ();
		static long next = 0x1000;

		internal static IntPtr Add (object value)
		{
			if (value == null)
				return IntPtr.Zero;
			lock (table) {
				var h = (IntPtr) (next += 4);
				table [h] = value;
				return h;
			}
		}
		internal static object Get (IntPtr h)
		{
			lock (table)
				return table.TryGetValue (h, out var v) ? v : null;
		}
		internal static IntPtr Bind (IntPtr h, object peer)
		{
			lock (table)
				table [h] = peer;
			return h;
		}
		internal static void Unbind (IntPtr h)
		{
			lock (table)
				table.Remove (h);
		}
		internal static IntPtr NewObject (string className) => Add (new JavaClass { Name = className });
		internal static void Take (IntPtr h, JniHandleOwnership transfer)
		{
			if (transfer == JniHandleOwnership.TransferLocalRef || transfer == JniHandleOwnership.TransferGlobalRef)
				DeleteLocalRef (h);
		}

		public static IntPtr NewString (string s) => Add (s);
		public static string GetString (IntPtr h, JniHandleOwnership transfer)
		{
			var v = Get (h);
			Take (h, transfer);
			return v?.ToString ();
		}
		/// <summary>
		/// A handle bound to a peer object stays in the table here, so only strings, arrays,
		/// streams and class entries are dropped; the real call deletes the JNI local reference
		/// whatever object it refers to.
		/// </summary>
		public static void DeleteLocalRef (IntPtr h)
		{
			lock (table) {
				if (table.TryGetValue (h, out var v) && !(v is IJavaObject))
					table.Remove (h);
			}
		}
		public static IntPtr NewGlobalRef (IntPtr h) => Add (Get (h));
		public static void DeleteGlobalRef (IntPtr h) => DeleteLocalRef (h);
		public static IntPtr ToLocalJniHandle (IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;
		public static IntPtr NewArray (byte[] a) => Add (a?.Clone ());
		public static IntPtr NewArray (string[] a) => Add (a?.Clone ());
		public static void CopyArray (IntPtr src, byte[] dest) { if (Get (src) is byte[] a) Array.Copy (a, dest, Math.Min (a.Length, dest.Length)); }
		public static void CopyArray (IntPtr src, string[] dest) { if (Get (src) is string[] a) Array.Copy (a, dest, Math.Min (a.Length, dest.Length)); }
		public static Array GetArray (IntPtr h, JniHandleOwnership transfer, Type elementType)
		{
			var a = (Array) (Get (h) as Array)?.Clone ();
			Take (h, transfer);
			return a;
		}
		public static string GetClassNameFromInstance (IntPtr h)
		{
			var v = Get (h);
			if (v is JavaClass c) return c.Name;
			return v == null ? null : ClassName (v.GetType ());
		}
		static string ClassName (Type t)
		{
			for (; t != null; t = t.BaseType)
				foreach (RegisterAttribute r in t.GetCustomAttributes (typeof (RegisterAttribute), false))
					return r.Name.Replace ('/', '.');
			return "java.lang.Object";
		}
		public static IntPtr GetObjectClass (IntPtr h) => NewObject (GetClassNameFromInstance (h));
		/// <summary>True when the object's class, or a class or interface its peer type registers, is the given class.</summary>
		public static bool IsInstanceOf (IntPtr obj, IntPtr klass)
		{
			var name = GetClassNameFromInstance (klass)?.Replace ('$', '.');
			var v = Get (obj);
			if (v == null || name == null) return false;
			if (v is JavaClass c) return c.Name.Replace ('$', '.') == name;
			var types = new List<Type> (v.GetType ().GetInterfaces ());
			for (var t = v.GetType (); t != null; t = t.BaseType) types.Add (t);
			return types.Exists (t => t.IsDefined (typeof (RegisterAttribute), false) && ClassName (t).Replace ('$', '.') == name);
		}
		public static IntPtr GetMethodID (IntPtr klass, string name, string sig) => NewString (GetClassNameFromInstance (klass) + "." + name + sig);
		/// <summary>
		/// Empty body: no method is reached and the arguments go unused, whereas the real
		/// JNIEnv.CallVoidMethod invokes the Java method on the object.
		/// </summary>
		public static unsafe void CallVoidMethod (IntPtr obj, IntPtr methodId, JValue* args) { }
	}

	public static class InputStreamAdapter
	{
		public static IntPtr ToLocalJniHandle (Stream s) => JNIEnv.Add (s);
	}

	public static class OutputStreamAdapter
	{
		public static IntPtr ToLocalJniHandle (Stream s) => JNIEnv.Add (s);
	}

	public static class InputStreamInvoker
	{
		public static Stream FromJniHandle (IntPtr h, JniHandleOwnership transfer)
		{
			var s = JNIEnv.Get (h) as Stream;
			JNIEnv.Take (h, transfer);
			return s;
		}
	}

	public static class CharSequence
	{
		public static IntPtr ToLocalJniHandle (Java.Lang.ICharSequence value) => value == null ? IntPtr.Zero : JNIEnv.NewString (value.ToString ());
	}
}

// The marshal delegates the binding generator emits; public here because the bindings are separate assemblies.
public delegate IntPtr _JniMarshal_PP_L (IntPtr jnienv, IntPtr klass);
public delegate bool _JniMarshal_PP_Z (IntPtr jnienv, IntPtr klass);
public delegate void _JniMarshal_PP_V (IntPtr jnienv, IntPtr klass);
public delegate IntPtr _JniMarshal_PPL_L (IntPtr jnienv, IntPtr klass, IntPtr p0);
public delegate void _JniMarshal_PPL_V (IntPtr jnienv, IntPtr klass, IntPtr p0);
public delegate void _JniMarshal_PPZ_V (IntPtr jnienv, IntPtr klass, bool p0);
public delegate void _JniMarshal_PPLL_V (IntPtr jnienv, IntPtr klass, IntPtr p0, IntPtr p1);
