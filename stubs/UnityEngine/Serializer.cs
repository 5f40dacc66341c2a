// Stand-in for Unity's serialization: Instantiate's deep copy of serialized fields, and assets read from JSON files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	static class Serializer
	{
		static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(object) };

		/// <summary>Public or [SerializeField] instance fields, as the engine saves them.</summary>
		internal static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; !engineBases.Contains(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
						yield return f;
		}

		/// <summary>Serialized arrays and lists are never null, as after the engine's deserialization.</summary>
		internal static void Defaults(object o)
		{
			// Only array and list fields are filled in here; Unity's deserialization also gives a
			// new instance to null fields whose class has [Serializable].
			foreach (var f in Fields(o.GetType()))
				if (f.GetValue(o) == null && (f.FieldType.IsArray || typeof(IList).IsAssignableFrom(f.FieldType)))
					f.SetValue(o, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			// Any struct passes here, and arrays or lists nested in one another pass through the
			// recursion; Unity serializes a custom struct only when it has [Serializable], and it
			// does not serialize nested arrays or lists.
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static Object Clone(Object original, Action<Transform> place)
		{
			var map = new Dictionary<object, object>();
			Object copy;
			Host.building++;
			try
			{
				if (original is ScriptableObject)
				{
					copy = ScriptableObject.CreateInstance(original.GetType(), so => CopyFields(original, so, map));
				}
				else
				{
					GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
					GameObject root = CloneTree(source, null, map);
					if (place != null) place(root.transform);
					foreach (var pair in map.ToList())
						if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
					copy = (Object)map[original];
				}
				copy.name = original.name + "(Clone)";
			}
			finally { Host.EndBuild(); }
			return copy;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(source.name) { tag = source.tag, active = source.active };
			map[source] = g;
			map[source.transform] = g.transform;
			Transform s = source.transform, t = g.transform;
			t.SetParentLocal(parent);
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				Component n = g.Add(c.GetType());
				map[c] = n;
				if (c is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
				Host.Added(n);
			}
			foreach (Transform child in s) CloneTree(child.gameObject, t, map);
			return g;
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map)
		{
			foreach (var f in Fields(source.GetType())) f.SetValue(target, Copy(f.GetValue(source), map));
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (v is Array)
			{
				var a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(Copy(a.GetValue(i), map), i);
				return a;
			}
			if (v is IList)
			{
				var list = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in (IList)v) list.Add(Copy(e, map));
				return list;
			}
			object o = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, o, map);
			return o;
		}

		/// <summary>A ScriptableObject from JSON: the class named under "class", else the type asked for.</summary>
		internal static Object Asset(string json, Type type, string name)
		{
			using (var doc = JsonDocument.Parse(json)) return Inline(doc.RootElement, type, name);
		}

		static Object Inline(JsonElement e, Type type, string name)
		{
			JsonElement c;
			if (e.TryGetProperty("class", out c)) type = FindType(c.GetString());
			return ScriptableObject.CreateInstance(type, o => { o.name = name; Fill(o, e); });
		}

		static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(t => t.Name == name && typeof(ScriptableObject).IsAssignableFrom(t));
		}

		static void Fill(object target, JsonElement e)
		{
			foreach (var f in Fields(target.GetType()))
			{
				JsonElement v;
				if (e.TryGetProperty(f.Name, out v)) f.SetValue(target, Read(v, f.FieldType));
			}
		}

		static object Read(JsonElement e, Type t)
		{
			if (e.ValueKind == JsonValueKind.Null) return null;
			if (t == typeof(string)) return e.GetString();
			if (t == typeof(bool)) return e.GetBoolean();
			if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt32());
			if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t);
			if (typeof(Object).IsAssignableFrom(t))
				return e.ValueKind == JsonValueKind.String ? Resources.Load(e.GetString(), t) : Inline(e, t, t.Name);
			if (t.IsArray)
			{
				var items = e.EnumerateArray().Select(i => Read(i, t.GetElementType())).ToArray();
				var a = Array.CreateInstance(t.GetElementType(), items.Length);
				Array.Copy(items, a, items.Length);
				return a;
			}
			if (typeof(IList).IsAssignableFrom(t))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var i in e.EnumerateArray()) list.Add(Read(i, t.GetGenericArguments()[0]));
				return list;
			}
			object o = Activator.CreateInstance(t, true);
			Fill(o, e);
			return o;
		}
	}
}
