// Stand-in for UnityEngine (Unity engine): PlayerPrefs.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	// Kept in PlayerPrefs.json under persistentDataPath, written on every change
	public static class PlayerPrefs
	{
		// Each value is an int, a float or a string
		static Dictionary<string, object> s_values;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null) Load();
				return s_values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			// Each change goes to disk at once in this stub, while Unity keeps changes in memory
			// until Save is called or the application quits.
			Save();
		}

		// Written to a new file that then replaces the old one
		public static void Save()
		{
			string path = FilePath, temp = path + ".tmp";
			using (FileStream stream = File.Create(temp))
			using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
			{
				w.WriteStartObject();
				foreach (KeyValuePair<string, object> pair in Values)
				{
					w.WriteStartObject(pair.Key);
					if (pair.Value is int) w.WriteNumber("int", (int)pair.Value);
					else if (pair.Value is float) w.WriteNumber("float", (float)pair.Value);
					else w.WriteString("string", (string)pair.Value);
					w.WriteEndObject();
				}
				w.WriteEndObject();
			}
			File.Move(temp, path, true);
		}

		static void Load()
		{
			s_values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
			{
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					foreach (JsonProperty v in p.Value.EnumerateObject())
					{
						if (v.Name == "int") s_values[p.Name] = v.Value.GetInt32();
						else if (v.Name == "float") s_values[p.Name] = v.Value.GetSingle();
						else s_values[p.Name] = v.Value.GetString();
					}
				}
			}
		}

		// Forgets the values read (a new persistentDataPath, EngineHost.Reset)
		internal static void Unload()
		{
			s_values = null;
		}
	}
}
