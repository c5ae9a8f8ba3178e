// Stand-in for UnityEngine (Unity engine): script messages found by reflection (not a Unity API).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static Dictionary<(Type, string), MethodInfo> s_cache = new Dictionary<(Type, string), MethodInfo>();

		// A method of the script's own classes, private ones too, taking no or one argument
		internal static MethodInfo Find(Type type, string name)
		{
			MethodInfo found;
			if (s_cache.TryGetValue((type, name), out found)) return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name == name && !m.IsGenericMethod && m.GetParameters().Length <= 1)
					{
						found = m;
						break;
					}
				}
			}
			s_cache[(type, name)] = found;
			return found;
		}

		internal static object Call(MonoBehaviour target, string name, object value)
		{
			MethodInfo m = Find(target.GetType(), name);
			return m == null ? null : Invoke(target, m, value);
		}

		// An exception in a script is logged and the frame goes on, as in Unity
		static object Invoke(Component target, MethodInfo m, object value)
		{
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// Calls the method on every script of go; false when none has it
		internal static bool Send(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.m_destroyed) continue;
				MethodInfo m = Find(c.GetType(), name);
				if (m == null) continue;
				received = true;
				Invoke(c, m, value);
			}
			return received;
		}
	}
}
