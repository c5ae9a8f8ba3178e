// Stand-in for UnityEngine (Unity engine): Object.Instantiate's copy of a tree (not a Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		// Clones the whole GameObject (of a component: its GameObject) with children and components;
		// references to objects inside the tree point at their clones, others stay
		internal static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject;
			if (source == null) source = ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Engine.BeginDefer();
			try
			{
				GameObject copy = CloneTree(source, null, map);
				copy.transform.m_localPosition = source.transform.position;
				copy.transform.m_localRotation = source.transform.rotation;
				copy.name = source.name + "(Clone)";
				foreach (KeyValuePair<object, object> pair in map)
				{
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
				}
			}
			finally
			{
				Engine.EndDefer();
			}
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name);
			go.m_activeSelf = source.m_activeSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			Transform st = source.transform, t = go.transform;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			if (parent != null) Engine.Reparent(t, parent);
			map[source] = go;
			map[st] = t;
			foreach (Component c in source.m_components)
			{
				if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
			}
			foreach (Transform child in st.m_children)
			{
				CloneTree(child.gameObject, t, map);
			}
			return go;
		}

		// Engine-side (stand-in) classes keep all their state; game classes what Unity serializes:
		// public or [SerializeField] fields of serializable types
		static bool Copied(FieldInfo f)
		{
			if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
			if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType);
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (PlainSerializable(t) && !t.IsAbstract);
		}

		// A [Serializable] class of the game or a stand-in (not the .NET collections, nor delegates)
		static bool PlainSerializable(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (Copied(f)) f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
				}
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			object mapped;
			if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
			if (value is Delegate) return Rebind((Delegate)value, map);
			Type t = value.GetType();
			if (value is Array)
			{
				Array a = (Array)value;
				Array b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					b.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				}
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
				{
					list.Add(CopyValue(item, map, depth));
				}
				return list;
			}
			// Serializable plain classes are copied field by field (to Unity's depth limit); others are shared
			if (!PlainSerializable(t) || depth >= 7) return value;
			object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(value, copy, map, depth + 1);
			return copy;
		}

		// A delegate on a script inside the tree calls the clone's script
		static Delegate Rebind(Delegate d, Dictionary<object, object> map)
		{
			Delegate result = null;
			foreach (Delegate part in d.GetInvocationList())
			{
				object target;
				if (part.Target != null && map.TryGetValue(part.Target, out target)) result = Delegate.Combine(result, Delegate.CreateDelegate(part.GetType(), target, part.Method));
				else result = Delegate.Combine(result, part);
			}
			return result;
		}
	}
}
