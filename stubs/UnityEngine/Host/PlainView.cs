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
	// A reference value "@Path/Below/Root" is that node (its GameObject or its component of the member's type); "@A|@B" an array.
	internal static class PlainView
	{
		static List<Action> s_refs = new List<Action>();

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
			List<Action> refs = s_refs;
			s_refs = new List<Action>();
			foreach (Action resolve in refs) resolve();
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
					if (value.StartsWith("@")) s_refs.Add(() => p.SetValue(c, Reference(c.transform, value, p.PropertyType)));
					else p.SetValue(c, Parse(value, p.PropertyType));
					return;
				}
				FieldInfo f = t.GetField(name, flags);
				if (f != null)
				{
					if (value.StartsWith("@")) s_refs.Add(() => f.SetValue(c, Reference(c.transform, value, f.FieldType)));
					else f.SetValue(c, Parse(value, f.FieldType));
					return;
				}
			}
			throw new InvalidDataException("No member '" + name + "' on " + c.GetType().Name + " of the view node " + c.name);
		}

		static object Reference(Transform node, string value, Type type)
		{
			if (type.IsArray)
			{
				string[] items = value.Split('|');
				Array array = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) array.SetValue(Reference(node, items[i].Trim(), type.GetElementType()), i);
				return array;
			}
			Transform root = node;
			while (root.parent != null) root = root.parent;
			Transform target = root.Find(value.Substring(1));
			if (target == null) throw new InvalidDataException("No node '" + value + "' in the view of " + node.name);
			if (type == typeof(GameObject)) return target.gameObject;
			if (type == typeof(Transform)) return target;
			return target.GetComponent(type);
		}

		static object Parse(string value, Type type)
		{
			if (type.IsEnum) return Enum.Parse(type, value, true);
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
