// Stand-in for UnityEngine (Unity engine): classes found by simple name in the loaded assemblies (not a Unity API).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Types
	{
		static Dictionary<string, Type> s_found = new Dictionary<string, Type>();

		internal static Type Find(string name, Type baseType)
		{
			string key = baseType.FullName + ":" + name;
			Type found;
			if (s_found.TryGetValue(key, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && t.Name == name && baseType.IsAssignableFrom(t)) return s_found[key] = t;
				}
			}
			return null;
		}
	}
}
