// Stand-in for the cloud sync service's Java objects: plain C# peers whose methods AndroidJavaObject calls by Java method name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class JavaHashMap
{
	public Dictionary<object, object> entries = new Dictionary<object, object>();
	/// <summary>
	/// java.util.HashMap.put returns the previous value or null; this put returns nothing.
	/// </summary>
	public void put(object key, object value) { entries[key] = value; }
}

public class JavaSyncableString
{
	public string value;
	public JavaHashMap metadata;
	public void set(object value, JavaHashMap metadata = null) { this.value = Convert.ToString(value, CultureInfo.InvariantCulture); this.metadata = metadata; }
	public bool isSet() { return value != null; }
	public string getValue() { return value; }
}

public class JavaSyncableNumber : JavaSyncableString
{
	public double asDouble() { return double.Parse(value, CultureInfo.InvariantCulture); }
	public long asLong() { long l; return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? l : (long)asDouble(); }
	public int asInt() { return (int)asLong(); }
	public string asString() { return value; }
}

public class JavaSyncableList<T> where T : JavaSyncableString, new()
{
	public List<T> values = new List<T>();
	public int maxSize = 1000;
	public void add(object value, JavaHashMap metadata = null) { T e = new T(); e.set(value, metadata); values.Add(e); Keep(); }
	public T[] getValues() { return values.ToArray(); }
	public int getMaxSize() { return maxSize; }
	public void setMaxSize(int size) { maxSize = size; Keep(); }
	public bool isSet() { return values.Count > 0; }
	void Keep() { if (values.Count > maxSize) values.RemoveRange(0, values.Count - maxSize); }
}

public class JavaSyncableNumberList : JavaSyncableList<JavaSyncableNumber> { }
public class JavaSyncableStringList : JavaSyncableList<JavaSyncableString> { }

public class JavaSyncableStringSet
{
	public Dictionary<string, JavaSyncableString> elements = new Dictionary<string, JavaSyncableString>();
	public void add(string value, JavaHashMap metadata = null) { if (!elements.ContainsKey(value)) elements[value] = new JavaSyncableString(); elements[value].set(value, metadata); }
	public bool contains(string value) { return elements.ContainsKey(value); }
	public JavaSyncableString getStringSet(string value) { JavaSyncableString e; elements.TryGetValue(value, out e); return e; }
	public JavaCollection getValues() { return new JavaCollection(elements.Values); }
	public bool isSet() { return elements.Count > 0; }
}

public class JavaCollection
{
	List<object> items;
	public JavaCollection(IEnumerable<object> items) { this.items = items.ToList(); }
	public JavaIterator iterator() { return new JavaIterator(items); }
}

public class JavaIterator
{
	List<object> items;
	int i;
	public JavaIterator(List<object> items) { this.items = items; }
	public bool hasNext() { return i < items.Count; }
	/// <summary>
	/// Past the end, Java's Iterator.next throws NoSuchElementException; here the list index throws
	/// ArgumentOutOfRangeException instead.
	/// </summary>
	public object next() { return items[i++]; }
}
