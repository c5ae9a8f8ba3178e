// The host's stand-in for the inspector wiring a scene file would hold: object fields left unset get an
// object of their type.
using System;
using System.Reflection;
using UnityEngine;

public static class Inspector
{
	const int MaxDepth = 3;

	// Fills every script under root, and the scripts its filling creates
	public static void Fill(GameObject root)
	{
		foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true))
		{
			Fill(script, 0);
		}
	}

	// Each serialized field of a Unity object type that is still null gets a fresh child object carrying
	// that type; a ScriptableObject field gets Resources.Load of Data/<Type>
	static void Fill(MonoBehaviour script, int depth)
	{
		for (Type type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type t = field.FieldType;
				if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || field.GetValue(script) as UnityEngine.Object != null)
				{
					continue;
				}
				if (typeof(ScriptableObject).IsAssignableFrom(t))
				{
					field.SetValue(script, Resources.Load("Data/" + t.Name, t));
				}
				else if ((t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) && !t.IsAbstract && depth < MaxDepth)
				{
					GameObject child = new GameObject(field.Name);
					child.transform.parent = script.transform;
					Component component = t == typeof(Transform) ? child.transform : t == typeof(GameObject) ? null : child.AddComponent(t);
					field.SetValue(script, component == null ? (object)child : component);
					if (component is MonoBehaviour)
					{
						Fill((MonoBehaviour)component, depth + 1);
					}
				}
			}
		}
	}
}
