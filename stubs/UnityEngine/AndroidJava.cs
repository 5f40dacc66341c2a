// Stand-in for Unity's Java bridge: an AndroidJavaObject calls its C# peer's method named as the Java method, by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		static Dictionary<string, string> classes = new Dictionary<string, string>
		{
			{ "java.util.HashMap", "JavaHashMap, GameCircle" },
			{ "com.amazon.sync.SyncableNumber", "JavaSyncableNumber, GameCircle" },
			{ "com.amazon.sync.SyncableString", "JavaSyncableString, GameCircle" },
			{ "com.amazon.sync.SyncableNumberList", "JavaSyncableNumberList, GameCircle" },
			{ "com.amazon.sync.SyncableStringList", "JavaSyncableStringList, GameCircle" },
			{ "com.amazon.sync.SyncableStringSet", "JavaSyncableStringSet, GameCircle" },
		};
		public readonly object peer;

		/// <summary>
		/// Creates the C# peer listed for the Java class name, not a Java object; a name missing
		/// from the table throws KeyNotFoundException.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { peer = Activator.CreateInstance(Type.GetType(classes[className], true), args); }
		AndroidJavaObject(object peer) { this.peer = peer; }

		public void Call(string methodName, params object[] args) { Invoke(methodName, args); }

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			object r = Invoke(methodName, args);
			if (r != null && typeof(ReturnType) == typeof(AndroidJavaObject)) r = new AndroidJavaObject(r);
			if (r != null && typeof(ReturnType) == typeof(AndroidJavaObject[])) r = ((IEnumerable)r).Cast<object>().Select(o => new AndroidJavaObject(o)).ToArray();
			return (ReturnType)r;
		}

		object Invoke(string methodName, object[] args)
		{
			return peer.GetType().InvokeMember(methodName, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance | BindingFlags.OptionalParamBinding,
				null, peer, args.Select(a => a is AndroidJavaObject o ? o.peer : a).ToArray());
		}
	}

	public static class AndroidJNI
	{
		public static int frames;
		/// <summary>
		/// Only counts frames; no JNI references are held or freed.
		/// </summary>
		public static int PushLocalFrame(int capacity) { frames++; return 0; }
		public static IntPtr PopLocalFrame(IntPtr result) { frames--; return result; }
	}
}
