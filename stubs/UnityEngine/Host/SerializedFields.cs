// Stand-in for UnityEngine (Unity engine): the values Unity's serializer gives a new script (not a Unity API).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	// Fields Unity serializes (public or [SerializeField]) are never null: arrays and lists start empty,
	// strings "", serializable classes as new instances
	internal static class SerializedFields
	{
		internal static void Defaults(object target, int depth)
		{
			for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsInitOnly || field.IsNotSerialized || field.GetValue(target) != null || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
					{
						continue;
					}
					Type t = field.FieldType;
					if (t == typeof(string))
					{
						field.SetValue(target, string.Empty);
					}
					else if (t.IsArray && t.GetArrayRank() == 1)
					{
						field.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
					}
					else if (t.IsGenericType && typeof(IList).IsAssignableFrom(t))
					{
						field.SetValue(target, Activator.CreateInstance(t));
					}
					else if (depth < 7 && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
					{
						object value = Activator.CreateInstance(t);
						Defaults(value, depth + 1);
						field.SetValue(target, value);
					}
				}
			}
		}
	}
}
