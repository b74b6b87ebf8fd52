/*
 * Passes closing, copying, deleting and stream-conversion requests from managed code to static
 * Java methods. Java objects such as cursors, readers, writers and files are passed by their
 * existing handle. Managed System.IO.Stream arguments are first adapted into Java InputStream or
 * OutputStream local references, which are freed after the call. Methods that take objects,
 * streams or arrays keep them alive with GC.KeepAlive until the Java call and any copy-back
 * finish. Byte arrays are synced back to the caller after the call, and returned Java data comes
 * back as a managed byte array or as a Stream over a Java InputStream.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Galvorio.Secure.Android.Common.Util
{
	[global::Android.Runtime.Register ("com/galvorio/secure/android/common/util/IOUtil", DoNotGenerateAcw=true)]
	public class IOUtil : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/galvorio/secure/android/common/util/IOUtil", typeof (IOUtil));

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected IOUtil (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "()V", "")]
		public unsafe IOUtil () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creating a Java instance when the wrapper is already bound to an existing Java
			// object.
			if (Handle != IntPtr.Zero)
				return;
			JniObjectReference peer = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			SetHandle (peer.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		[Register ("close", "(Landroid/database/Cursor;)V", "")]
		public static unsafe void Close (global::Android.Database.ICursor cursor)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The cast to Java.Lang.Object requires the cursor to be a Java peer, and a cursor
				// of any other managed class throws InvalidCastException here; a null cursor is
				// passed as Java null.
				__args [0] = new JniArgumentValue (cursor == null ? IntPtr.Zero : ((global::Java.Lang.Object) cursor).Handle);
				_members.StaticMethods.InvokeVoidMethod ("close.(Landroid/database/Cursor;)V", __args);
			} finally {
				// Only the raw handle went to Java, so KeepAlive stops the collector from
				// finalizing the cursor's peer while the call is still using that handle.
				GC.KeepAlive (cursor);
			}
		}

		[Register ("closeSecure", "(Ljava/io/Closeable;)V", "")]
		public static unsafe void CloseSecure (global::Java.IO.ICloseable closeable)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Same handle-passing as Close, including the cast requirement and null handling,
				// for any Java Closeable peer.
				__args [0] = new JniArgumentValue (closeable == null ? IntPtr.Zero : ((global::Java.Lang.Object) closeable).Handle);
				_members.StaticMethods.InvokeVoidMethod ("closeSecure.(Ljava/io/Closeable;)V", __args);
			} finally {
				GC.KeepAlive (closeable);
			}
		}

		[Register ("CloseSecureInputStream", "(Ljava/io/InputStream;)V", "")]
		public static unsafe void CloseSecureInputStream (System.IO.Stream input)
		{
			// The adapter gives a Java InputStream local reference for the managed stream; the
			// finally deletes that reference, which releases only the reference itself.
			IntPtr native_input = InputStreamAdapter.ToLocalJniHandle (input);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_input);
				_members.StaticMethods.InvokeVoidMethod ("CloseSecureInputStream.(Ljava/io/InputStream;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_input);
				GC.KeepAlive (input);
			}
		}

		/// <summary>
		/// Both stream close methods take System.IO.Stream, so the input case has its own name and
		/// this overload always adapts its argument as an OutputStream.
		/// </summary>
		[Register ("closeSecure", "(Ljava/io/OutputStream;)V", "")]
		public static unsafe void CloseSecure (System.IO.Stream output)
		{
			IntPtr native_output = OutputStreamAdapter.ToLocalJniHandle (output);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_output);
				_members.StaticMethods.InvokeVoidMethod ("closeSecure.(Ljava/io/OutputStream;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_output);
				GC.KeepAlive (output);
			}
		}

		[Register ("closeSecure", "(Ljava/io/Reader;)V", "")]
		public static unsafe void CloseSecure (global::Java.IO.Reader reader)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Reader is a Java class, so its handle is passed directly, with no adapter and no
				// local reference to free.
				__args [0] = new JniArgumentValue (reader == null ? IntPtr.Zero : reader.Handle);
				_members.StaticMethods.InvokeVoidMethod ("closeSecure.(Ljava/io/Reader;)V", __args);
			} finally {
				GC.KeepAlive (reader);
			}
		}

		[Register ("closeSecure", "(Ljava/io/Writer;)V", "")]
		public static unsafe void CloseSecure (global::Java.IO.Writer writer)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Same direct-handle pattern as the Reader overload.
				__args [0] = new JniArgumentValue (writer == null ? IntPtr.Zero : writer.Handle);
				_members.StaticMethods.InvokeVoidMethod ("closeSecure.(Ljava/io/Writer;)V", __args);
			} finally {
				GC.KeepAlive (writer);
			}
		}

		[Register ("copy", "(Ljava/io/InputStream;Ljava/io/OutputStream;)J", "")]
		public static unsafe long Copy (System.IO.Stream input, System.IO.Stream output)
		{
			// Both streams are adapted into Java references, and the count the Java copy returns
			// comes back as a JNI long (J).
			IntPtr native_input = InputStreamAdapter.ToLocalJniHandle (input);
			IntPtr native_output = OutputStreamAdapter.ToLocalJniHandle (output);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_input);
				__args [1] = new JniArgumentValue (native_output);
				return _members.StaticMethods.InvokeInt64Method ("copy.(Ljava/io/InputStream;Ljava/io/OutputStream;)J", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_input);
				JNIEnv.DeleteLocalRef (native_output);
				GC.KeepAlive (input);
				GC.KeepAlive (output);
			}
		}

		[Register ("copy", "(Ljava/io/InputStream;Ljava/io/OutputStream;[B)J", "")]
		public static unsafe long Copy (System.IO.Stream input, System.IO.Stream output, byte[] buffer)
		{
			IntPtr native_input = InputStreamAdapter.ToLocalJniHandle (input);
			IntPtr native_output = OutputStreamAdapter.ToLocalJniHandle (output);
			// The buffer becomes a new Java byte[]; after the call it is copied back, so an
			// 8192-byte buffer ends up holding whatever the Java side last wrote into those 8192
			// slots.
			IntPtr native_buffer = JNIEnv.NewArray (buffer);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_input);
				__args [1] = new JniArgumentValue (native_output);
				__args [2] = new JniArgumentValue (native_buffer);
				return _members.StaticMethods.InvokeInt64Method ("copy.(Ljava/io/InputStream;Ljava/io/OutputStream;[B)J", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_input);
				JNIEnv.DeleteLocalRef (native_output);
				if (buffer != null) {
					JNIEnv.CopyArray (native_buffer, buffer);
					JNIEnv.DeleteLocalRef (native_buffer);
				}
				// All three managed arguments stay reachable until the references are freed and
				// the buffer has been synced.
				GC.KeepAlive (input);
				GC.KeepAlive (output);
				GC.KeepAlive (buffer);
			}
		}

		[Register ("deleteSecure", "(Ljava/io/File;)V", "")]
		public static unsafe void DeleteSecure (global::Java.IO.File file)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A Java File is passed by its existing handle, and a null file is passed as Java
				// null.
				__args [0] = new JniArgumentValue (file == null ? IntPtr.Zero : file.Handle);
				_members.StaticMethods.InvokeVoidMethod ("deleteSecure.(Ljava/io/File;)V", __args);
			} finally {
				GC.KeepAlive (file);
			}
		}

		[Register ("deleteSecure", "(Ljava/lang/String;)V", "")]
		public static unsafe void DeleteSecure (string path)
		{
			// The path string becomes a local reference, freed in the finally; there is no object
			// to keep alive.
			IntPtr native_path = JNIEnv.NewString (path);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_path);
				_members.StaticMethods.InvokeVoidMethod ("deleteSecure.(Ljava/lang/String;)V", __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_path);
			}
		}

		[Register ("toByteArray", "(Ljava/io/InputStream;)[B", "")]
		public static unsafe byte[] ToByteArray (System.IO.Stream input)
		{
			IntPtr native_input = InputStreamAdapter.ToLocalJniHandle (input);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_input);
				JniObjectReference result = _members.StaticMethods.InvokeObjectMethod ("toByteArray.(Ljava/io/InputStream;)[B", __args);
				// The returned Java byte[] is copied into a new managed array and its reference
				// released.
				return (byte[]) JNIEnv.GetArray (result.Handle, JniHandleOwnership.TransferLocalRef, typeof (byte));
			} finally {
				JNIEnv.DeleteLocalRef (native_input);
				GC.KeepAlive (input);
			}
		}

		[Register ("toInputStream", "([B)Ljava/io/InputStream;", "")]
		public static unsafe System.IO.Stream ToInputStream (byte[] bytes)
		{
			IntPtr native_bytes = JNIEnv.NewArray (bytes);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_bytes);
				JniObjectReference result = _members.StaticMethods.InvokeObjectMethod ("toInputStream.([B)Ljava/io/InputStream;", __args);
				// Turns the returned Java InputStream into a managed Stream that takes over the
				// returned reference.
				return InputStreamInvoker.FromJniHandle (result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				if (bytes != null) {
					// Syncs the Java array back into bytes before releasing it, as the other
					// array-taking methods do.
					JNIEnv.CopyArray (native_bytes, bytes);
					JNIEnv.DeleteLocalRef (native_bytes);
				}
				GC.KeepAlive (bytes);
			}
		}
	}
}
