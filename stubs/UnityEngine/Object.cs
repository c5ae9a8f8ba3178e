// Stand-in for UnityEngine (Unity engine): Object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] string m_name;
		[NonSerialized] internal bool m_destroyed;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original);
		}

		// Takes effect at the end of the frame
		public static void Destroy(Object obj)
		{
			Engine.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null) go = ((Component)target).gameObject;
			go.transform.root.gameObject.m_keep = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			// Only components are collected here, so asking for GameObject gives an empty array in
			// this stub, whereas Unity returns the active GameObjects.
			foreach (GameObject go in Engine.s_objects)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c)) list.Add(c);
				}
			}
			return list.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}

		// A destroyed object compares equal to null and is false as bool
		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			if (other == null) return IsNull(this);
			return other is Object && this == (Object)other;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
	}
}
