// Stand-in for Java.Interop (peer members of the generated bindings); without a JVM every call
// creates or returns handles from the stand-in JNI table (Android.Runtime.JNIEnv).
using System;
using Android.Runtime;

namespace Java.Interop
{
	public interface IJavaPeerable
	{
		JniPeerMembers JniPeerMembers { get; }
	}

	public struct JniObjectReference
	{
		public JniObjectReference (IntPtr handle) { Handle = handle; }
		public IntPtr Handle { get; }
	}

	public struct JniArgumentValue
	{
		public readonly long Value;
		public JniArgumentValue (IntPtr v) { Value = (long) v; }
		public JniArgumentValue (int v) { Value = v; }
		public JniArgumentValue (bool v) { Value = v ? 1 : 0; }
	}

	public sealed class JniType
	{
		internal JniType (string name) { Name = name; PeerReference = new JniObjectReference (JNIEnv.NewObject (name)); }
		public string Name { get; }
		public JniObjectReference PeerReference { get; }
	}

	public class JniPeerMembers
	{
		readonly string typeName;
		JniType type;
		public JniPeerMembers (string jniPeerTypeName, Type managedPeerType)
		{
			typeName = jniPeerTypeName;
			ManagedPeerType = managedPeerType;
			InstanceMethods = new JniInstanceMethods (this);
			StaticMethods = new JniStaticMethods (this);
		}
		public JniType JniPeerType => type ??= new JniType (typeName);
		public Type ManagedPeerType { get; }
		public string JniPeerTypeName => typeName;
		public JniInstanceMethods InstanceMethods { get; }
		public JniStaticMethods StaticMethods { get; }
	}

	/// <summary>Java method calls; there is no Java side, so they do nothing and return defaults.</summary>
	public sealed unsafe class JniInstanceMethods
	{
		readonly JniPeerMembers members;
		internal JniInstanceMethods (JniPeerMembers m) { members = m; }
		public JniObjectReference StartCreateInstance (string ctorSig, Type declaringType, JniArgumentValue* args)
			=> new JniObjectReference (JNIEnv.NewObject (members.JniPeerTypeName));
		public void FinishCreateInstance (string ctorSig, IJavaPeerable self, JniArgumentValue* args) { }
		public JniObjectReference InvokeVirtualObjectMethod (string sig, IJavaPeerable self, JniArgumentValue* args) => default;
		public void InvokeVirtualVoidMethod (string sig, IJavaPeerable self, JniArgumentValue* args) { }
		public bool InvokeVirtualBooleanMethod (string sig, IJavaPeerable self, JniArgumentValue* args) => false;
		public void InvokeAbstractVoidMethod (string sig, IJavaPeerable self, JniArgumentValue* args) { }
		public bool InvokeAbstractBooleanMethod (string sig, IJavaPeerable self, JniArgumentValue* args) => false;
	}

	/// <summary>
	/// Static calls do nothing as well: void calls return at once and the others give a null
	/// reference, false or 0, whereas the real class invokes the Java static method.
	/// </summary>
	public sealed unsafe class JniStaticMethods
	{
		internal JniStaticMethods (JniPeerMembers m) { }
		public void InvokeVoidMethod (string sig, JniArgumentValue* args) { }
		public JniObjectReference InvokeObjectMethod (string sig, JniArgumentValue* args) => default;
		public bool InvokeBooleanMethod (string sig, JniArgumentValue* args) => false;
		public long InvokeInt64Method (string sig, JniArgumentValue* args) => 0;
	}
}
