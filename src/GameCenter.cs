/*
 * Wrappers over Android Java syncable objects. Each call is forwarded by method name to the
 * javaObject held by the AGSSyncable base. Number, string, list, number list, string list and
 * string set types mirror Java-side objects. Overloads that take metadata convert the dictionary
 * through DictionaryToAndroidHashMap before the call. The GetValues methods push a local JNI
 * frame, wrap each returned Java object, and pop the frame before each return.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Base for the number and string lists; max size and adds go straight to the Java list.
/// </summary>
public class AGSSyncableList : AGSSyncable
{
    public AGSSyncableList(AmazonJavaWrapper javaObject) : base(javaObject)
    {
    }

    public AGSSyncableList(UnityEngine.AndroidJavaObject javaObject) : base(javaObject)
    {
    }

    public void SetMaxSize(int size)
    {
        javaObject.Call("setMaxSize", size);
    }

    public int GetMaxSize()
    {
        return javaObject.Call<int>("getMaxSize");
    }

    public Boolean IsSet()
    {
        return javaObject.Call<Boolean>("isSet");
    }

    /// <summary>
    /// The metadata dictionary is converted to a Java HashMap by the base helper before it is
    /// passed.
    /// </summary>
    public void Add(String val, Dictionary<string, string> metadata)
    {
        javaObject.Call("add", val, DictionaryToAndroidHashMap(metadata));
    }

    public void Add(String val)
    {
        javaObject.Call("add", val);
    }
}

/// <summary>
/// Each Set overload passes its C# value as is, so the argument type (long, double, int or string)
/// decides which Java overload is called.
/// </summary>
public class AGSSyncableNumber : AGSSyncableNumberElement
{
    public AGSSyncableNumber(AmazonJavaWrapper javaObject) : base(javaObject)
    {
    }

    public AGSSyncableNumber(UnityEngine.AndroidJavaObject javaObject) : base(javaObject)
    {
    }

    public void Set(long val)
    {
        javaObject.Call("set", val);
    }

    public void Set(double val)
    {
        javaObject.Call("set", val);
    }

    public void Set(int val)
    {
        javaObject.Call("set", val);
    }

    public void Set(string val)
    {
        javaObject.Call("set", val);
    }

    public void Set(long val, Dictionary<string, string> metadata)
    {
        javaObject.Call("set", val, DictionaryToAndroidHashMap(metadata));
    }

    public void Set(double val, Dictionary<string, string> metadata)
    {
        javaObject.Call("set", val, DictionaryToAndroidHashMap(metadata));
    }

    public void Set(int val, Dictionary<string, string> metadata)
    {
        javaObject.Call("set", val, DictionaryToAndroidHashMap(metadata));
    }

    public void Set(string val, Dictionary<string, string> metadata)
    {
        javaObject.Call("set", val, DictionaryToAndroidHashMap(metadata));
    }

    public Boolean IsSet()
    {
        return javaObject.Call<Boolean>("isSet");
    }
}

/// <summary>
/// Read side of a number: the same Java value can be read as a long, double, int or string.
/// </summary>
public class AGSSyncableNumberElement : AGSSyncableElement
{
    public AGSSyncableNumberElement(AmazonJavaWrapper javaObject) : base(javaObject)
    {
    }

    public AGSSyncableNumberElement(UnityEngine.AndroidJavaObject javaObject) : base(javaObject)
    {
    }

    public long AsLong()
    {
        return javaObject.Call<long>("asLong");
    }

    public double AsDouble()
    {
        return javaObject.Call<double>("asDouble");
    }

    public int AsInt()
    {
        return javaObject.Call<int>("asInt");
    }

    public String AsString()
    {
        return javaObject.Call<String>("asString");
    }
}

/// <summary>
/// Adds numbers to the Java list, with the same type-driven overloads as AGSSyncableNumber.Set.
/// </summary>
public class AGSSyncableNumberList : AGSSyncableList
{
    public AGSSyncableNumberList(AmazonJavaWrapper javaObject) : base(javaObject)
    {
    }

    public AGSSyncableNumberList(UnityEngine.AndroidJavaObject javaObject) : base(javaObject)
    {
    }

    public void Add(long val)
    {
        javaObject.Call("add", val);
    }

    public void Add(double val)
    {
        javaObject.Call("add", val);
    }

    public void Add(int val)
    {
        javaObject.Call("add", val);
    }

    public void Add(long val, Dictionary<string, string> metadata)
    {
        javaObject.Call("add", val, DictionaryToAndroidHashMap(metadata));
    }

    public void Add(double val, Dictionary<string, string> metadata)
    {
        javaObject.Call("add", val, DictionaryToAndroidHashMap(metadata));
    }

    public void Add(int val, Dictionary<string, string> metadata)
    {
        javaObject.Call("add", val, DictionaryToAndroidHashMap(metadata));
    }

    /// <summary>
    /// Returns null, not an empty array, when the Java list is null or empty. Each element is
    /// wrapped as AGSSyncableNumber, so callers can cast an element back to set its value.
    /// </summary>
    public AGSSyncableNumberElement[] GetValues()
    {
        // Reserves room for 10 local JNI references; popping with IntPtr.Zero frees the frame and
        // returns no result reference.
        UnityEngine.AndroidJNI.PushLocalFrame(10);

        UnityEngine.AndroidJavaObject[] jvalues = javaObject.Call<UnityEngine.AndroidJavaObject[]>("getValues");

        if (jvalues == null || jvalues.Length == 0)
        {
            UnityEngine.AndroidJNI.PopLocalFrame(IntPtr.Zero);
            return null;
        }

        AGSSyncableNumberElement[] values = new AGSSyncableNumberElement[jvalues.Length];
        for (var i = 0; i < jvalues.Length; i++)
        {
            values[i] = new AGSSyncableNumber(jvalues[i]);
        }
        UnityEngine.AndroidJNI.PopLocalFrame(IntPtr.Zero);
        return values;
    }
}

/// <summary>
/// Writable string value; the metadata overload attaches the converted map to the same set call.
/// </summary>
public class AGSSyncableString : AGSSyncableStringElement
{
    public AGSSyncableString(AmazonJavaWrapper javaObject) : base(javaObject)
    {
    }

    public AGSSyncableString(UnityEngine.AndroidJavaObject javaObject) : base(javaObject)
    {
    }

    public void Set(string val)
    {
        javaObject.Call("set", val);
    }

    public void Set(string val, Dictionary<string, string> metadata)
    {
        javaObject.Call("set", val, DictionaryToAndroidHashMap(metadata));
    }

    public Boolean IsSet()
    {
        return javaObject.Call<Boolean>("isSet");
    }
}

/// <summary>
/// Read side of a string value, exposing only getValue.
/// </summary>
public class AGSSyncableStringElement : AGSSyncableElement
{
    public AGSSyncableStringElement(AmazonJavaWrapper javaObject) : base(javaObject)
    {
    }

    public AGSSyncableStringElement(UnityEngine.AndroidJavaObject javaObject) : base(javaObject)
    {
    }

    public String GetValue()
    {
        return javaObject.Call<String>("getValue");
    }
}

public class AGSSyncableStringList : AGSSyncableList
{
    public AGSSyncableStringList(AmazonJavaWrapper javaObject) : base(javaObject)
    {
    }

    public AGSSyncableStringList(UnityEngine.AndroidJavaObject javaObject) : base(javaObject)
    {
    }

    /// <summary>
    /// Follows the same rule as the number list: null when there are no values, and elements
    /// wrapped as AGSSyncableString so they can be set.
    /// </summary>
    public AGSSyncableString[] GetValues()
    {
        UnityEngine.AndroidJNI.PushLocalFrame(10);

        UnityEngine.AndroidJavaObject[] jvalues = javaObject.Call<UnityEngine.AndroidJavaObject[]>("getValues");

        if (jvalues == null || jvalues.Length == 0)
        {
            UnityEngine.AndroidJNI.PopLocalFrame(IntPtr.Zero);
            return null;
        }

        AGSSyncableString[] values = new AGSSyncableString[jvalues.Length];
        for (var i = 0; i < jvalues.Length; i++)
        {
            values[i] = new AGSSyncableString(jvalues[i]);
        }
        UnityEngine.AndroidJNI.PopLocalFrame(IntPtr.Zero);
        return values;
    }
}

/// <summary>
/// Unordered collection of strings. Unlike the lists, it returns a HashSet and can look up one
/// entry by value.
/// </summary>
public class AGSSyncableStringSet : AGSSyncable
{
    public AGSSyncableStringSet(AmazonJavaWrapper javaObject) : base(javaObject)
    {
    }

    public AGSSyncableStringSet(UnityEngine.AndroidJavaObject javaObject) : base(javaObject)
    {
    }

    public void Add(String val)
    {
        javaObject.Call("add", val);
    }

    public void Add(String val, Dictionary<string, string> metadata)
    {
        javaObject.Call("add", val, DictionaryToAndroidHashMap(metadata));
    }

    /// <summary>
    /// Delegates to the base GetAGSSyncable with the getStringSet method tag, passing val as the
    /// key.
    /// </summary>
    public AGSSyncableStringElement Get(String val)
    {
        return GetAGSSyncable<AGSSyncableStringElement>(AGSSyncable.SyncableMethod.getStringSet, val);
    }

    public Boolean Contains(String val)
    {
        return javaObject.Call<Boolean>("contains", val);
    }

    public Boolean IsSet()
    {
        return javaObject.Call<Boolean>("isSet");
    }

    /// <summary>
    /// Unlike the list versions, returns an empty set, never null, when the Java collection or its
    /// iterator is null.
    /// </summary>
    public HashSet<AGSSyncableStringElement> GetValues()
    {
        UnityEngine.AndroidJNI.PushLocalFrame(10);

        HashSet<AGSSyncableStringElement> set = new HashSet<AGSSyncableStringElement>();
        // The values come back as one Java collection rather than an array, so they are read
        // through its iterator's hasNext and next calls.
        UnityEngine.AndroidJavaObject jvalues = javaObject.Call<UnityEngine.AndroidJavaObject>("getValues");
        if (jvalues == null) { UnityEngine.AndroidJNI.PopLocalFrame(IntPtr.Zero); return set; }
        UnityEngine.AndroidJavaObject iter = jvalues.Call<UnityEngine.AndroidJavaObject>("iterator");
        if (iter == null) { UnityEngine.AndroidJNI.PopLocalFrame(IntPtr.Zero); return set; }

        while (iter.Call<bool>("hasNext") == true)
        {
            UnityEngine.AndroidJavaObject nextObj = iter.Call<UnityEngine.AndroidJavaObject>("next");
            // Null entries from the iterator are skipped rather than wrapped.
            if (nextObj == null) continue;
            set.Add(new AGSSyncableStringElement(nextObj));
        }

        UnityEngine.AndroidJNI.PopLocalFrame(IntPtr.Zero);

        return set;
    }
}
