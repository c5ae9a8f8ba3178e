// Stand-in for UnityEngine (Unity engine): a prefab read from a plain view (not a Unity API).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	// One node a line, two spaces of indent per level: "Name: Component, Component(field=value; field=value)".
	// The first line is the root; every node has a Transform. The result is an asset: Instantiate puts it in the scene.
	internal static class PlainView
	{
		internal static GameObject Build(string text)
		{
			List<Transform> path = new List<Transform>();
			Engine.s_assetDepth++;
			try
			{
				foreach (string raw in text.Split('\n'))
				{
					string line = raw.TrimEnd();
					if (line.Trim().Length == 0) continue;
					int depth = (line.Length - line.TrimStart(' ').Length) / 2;
					line = line.Trim();
					int colon = line.IndexOf(':');
					GameObject go = new GameObject(line.Substring(0, colon).Trim());
					path.RemoveRange(depth, path.Count - depth);
					if (depth > 0) Engine.Reparent(go.transform, path[depth - 1]);
					path.Add(go.transform);
					foreach (string spec in SplitTop(line.Substring(colon + 1), ','))
					{
						if (spec.Trim().Length > 0) AddComponent(go, spec.Trim());
					}
				}
			}
			finally
			{
				Engine.s_assetDepth--;
			}
			return path[0].gameObject;
		}

		static void AddComponent(GameObject go, string spec)
		{
			int paren = spec.IndexOf('(');
			string typeName = (paren < 0 ? spec : spec.Substring(0, paren)).Trim();
			Type type = Types.Find(typeName, typeof(Component));
			if (type == null) throw new InvalidDataException("No component class '" + typeName + "' for the view node " + go.name);
			Component c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
			if (paren < 0) return;
			string args = spec.Substring(paren + 1, spec.LastIndexOf(')') - paren - 1);
			foreach (string arg in SplitTop(args, ';'))
			{
				int eq = arg.IndexOf('=');
				if (eq > 0) SetMember(c, arg.Substring(0, eq).Trim(), arg.Substring(eq + 1).Trim());
			}
		}

		// Splits at sep outside parentheses
		static List<string> SplitTop(string s, char sep)
		{
			List<string> parts = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '(') depth++;
				else if (s[i] == ')') depth--;
				else if (s[i] == sep && depth == 0)
				{
					parts.Add(s.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(s.Substring(start));
			return parts;
		}

		// A property (its setter runs) or a field, of any access
		static void SetMember(Component c, string name, string value)
		{
			BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = c.GetType(); t != null; t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(name, flags);
				if (p != null && p.CanWrite)
				{
					p.SetValue(c, Parse(value, p.PropertyType));
					return;
				}
				FieldInfo f = t.GetField(name, flags);
				if (f != null)
				{
					f.SetValue(c, Parse(value, f.FieldType));
					return;
				}
			}
			throw new InvalidDataException("No member '" + name + "' on " + c.GetType().Name + " of the view node " + c.name);
		}

		static object Parse(string value, Type type)
		{
			if (type.IsEnum) return Enum.Parse(type, value, true);
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
