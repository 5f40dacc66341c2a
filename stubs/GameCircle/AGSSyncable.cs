// Stand-in for the GameCircle plug-in's bases of the synced data wrappers: they call the sync service's Java objects by method name.
using System.Collections.Generic;
using UnityEngine;

public class AmazonJavaWrapper
{
	AndroidJavaObject jo;
	public AmazonJavaWrapper(AndroidJavaObject jo) { this.jo = jo; }
	public void Call(string method, params object[] args) { jo.Call(method, args); }
	public ReturnType Call<ReturnType>(string method, params object[] args) { return jo.Call<ReturnType>(method, args); }
}

public class AGSSyncable
{
	public enum SyncableMethod { getStringSet }

	protected AmazonJavaWrapper javaObject;
	public AGSSyncable(AmazonJavaWrapper javaObject) { this.javaObject = javaObject; }
	public AGSSyncable(AndroidJavaObject javaObject) : this(new AmazonJavaWrapper(javaObject)) { }

	protected AndroidJavaObject DictionaryToAndroidHashMap(Dictionary<string, string> dictionary)
	{
		AndroidJavaObject map = new AndroidJavaObject("java.util.HashMap");
		foreach (KeyValuePair<string, string> pair in dictionary) map.Call("put", pair.Key, pair.Value);
		return map;
	}

	protected T GetAGSSyncable<T>(SyncableMethod method, string key)
	{
		return (T)typeof(T).GetConstructor(new[] { typeof(AndroidJavaObject) }).Invoke(new object[] { javaObject.Call<AndroidJavaObject>(method.ToString(), key) });
	}
}

public class AGSSyncableElement : AGSSyncable
{
	public AGSSyncableElement(AmazonJavaWrapper javaObject) : base(javaObject) { }
	public AGSSyncableElement(AndroidJavaObject javaObject) : base(javaObject) { }
}
