// Stand-in for Unity's Instantiate copy (UnityEngine): deep copy of a GameObject hierarchy, references inside it remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly _engine = typeof(Object).Assembly;
		static readonly object Skip = new object();

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (ReferenceEquals(source, null))
			{
				Object asset = (Object)CopyPlain(original, map, true);
				asset.name = original.name + "(Clone)";
				return asset;
			}
			Host.Suspend();
			try
			{
				Transform root = CopyTree(source.transform, null, map);
				root.gameObject.name = source.name + "(Clone)";
				foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map, _engine == c.GetType().Assembly);
				root.localScale = source.transform.localScale;
				root.rotation = rotation ?? source.transform.rotation;
				root.position = position ?? source.transform.position;
			}
			finally { Host.Resume(); }
			return (Object)map[original];
		}

		static Transform CopyTree(Transform src, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.gameObject.name);
			GameObject from = src.gameObject;
			go.tag = from.tag;
			go.layer = from.layer;
			go.activeSelfField = from.activeSelfField;
			Transform t = go.transform;
			t.localPosition = src.localPosition;
			t.localRotation = src.localRotation;
			t.localScale = src.localScale;
			if (!ReferenceEquals(parent, null))
			{
				t.parentInternal = parent;
				parent.children.Add(t);
			}
			map[from] = go;
			map[src] = t;
			foreach (Component c in from.components)
				if (!c.destroyed && !(c is Transform)) map[c] = go.AddComponent(c.GetType());
			foreach (Transform child in src.children) CopyTree(child, t, map);
			return t;
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, bool engine)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsLiteral) continue;
					bool copy = t.Assembly == _engine ? engine || t == typeof(Behaviour)
						: !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType);
					if (!copy) continue;
					object v = CopyValue(f.GetValue(src), map, t.Assembly == _engine);
					if (v != Skip) f.SetValue(dst, v);
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == _engine) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object v, Dictionary<object, object> map, bool engine)
		{
			if (v == null) return null;
			Type type = v.GetType();
			if (v is Object o)
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (type.IsPrimitive || type.IsEnum || v is string || type.Assembly == _engine && type.IsValueType) return v;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, engine), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v) list.Add(CopyValue(item, map, engine));
				return list;
			}
			if (engine)
			{
				if (v is IDictionary d)
				{
					IDictionary copy = (IDictionary)Activator.CreateInstance(type);
					foreach (DictionaryEntry e in d) copy[CopyValue(e.Key, map, true)] = CopyValue(e.Value, map, true);
					return copy;
				}
				return type.Assembly == _engine ? CopyPlain(v, map, true) : v;
			}
			// For plain serializable classes this stub keeps a shared instance shared (through the
			// map), keeps a null field null and keeps the value's runtime subtype, unlike Unity,
			// whose copy gives each field its own instance of the declared type and fills a null
			// field with a new one.
			return Serializable(type) ? CopyPlain(v, map, false) : Skip;
		}

		static object CopyPlain(object src, Dictionary<object, object> map, bool engine)
		{
			object dst;
			if (map.TryGetValue(src, out dst)) return dst;
			Type type = src.GetType();
			dst = !engine && !type.IsValueType && type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
			if (!type.IsValueType) map[src] = dst;
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (!engine && (f.IsDefined(typeof(NonSerializedAttribute), false) || !f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || !Serializable(f.FieldType))) continue;
					object v = CopyValue(f.GetValue(src), map, engine);
					if (v != Skip) f.SetValue(dst, v);
				}
			return dst;
		}
	}
}
