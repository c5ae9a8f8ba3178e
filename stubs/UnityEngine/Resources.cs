// Stand-in for UnityEngine (Unity engine): Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// Reads <EngineHost.ResourcesRoot>/<path>.<ext>: .prefab a plain view (GameObject), .txt/.bytes a TextAsset,
	// .json a ScriptableObject (of the asked type, or the one named like the file), .png a blank Texture2D
	public static class Resources
	{
		static readonly string[] s_extensions = { ".prefab", ".txt", ".bytes", ".json", ".png" };
		// Loaded assets, as long as something still holds them
		static Dictionary<string, WeakReference<Object>> s_loaded = new Dictionary<string, WeakReference<Object>>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (string ext in s_extensions)
			{
				string file = Path.Combine(EngineHost.ResourcesRoot, path + ext);
				if (!File.Exists(file)) continue;
				Type kind = AssetType(ext, systemTypeInstance, Path.GetFileName(path));
				if (!systemTypeInstance.IsAssignableFrom(kind)) continue;
				string key = file + "|" + kind.FullName;
				WeakReference<Object> held;
				Object asset;
				if (s_loaded.TryGetValue(key, out held) && held.TryGetTarget(out asset)) return asset;
				asset = Read(file, kind);
				asset.name = Path.GetFileName(path);
				s_loaded[key] = new WeakReference<Object>(asset);
				return asset;
			}
			return null;
		}

		static Type AssetType(string ext, Type asked, string name)
		{
			if (ext == ".prefab") return typeof(GameObject);
			if (ext == ".png") return typeof(Texture2D);
			if (ext != ".json" || asked == typeof(TextAsset)) return typeof(TextAsset);
			if (typeof(ScriptableObject).IsAssignableFrom(asked) && asked != typeof(ScriptableObject)) return asked;
			return Types.Find(name, typeof(ScriptableObject)) ?? typeof(TextAsset);
		}

		static Object Read(string file, Type kind)
		{
			if (kind == typeof(GameObject)) return PlainView.Build(File.ReadAllText(file));
			if (kind == typeof(Texture2D)) return Images.Texture(File.ReadAllBytes(file));
			if (kind == typeof(TextAsset)) return new TextAsset(File.ReadAllBytes(file));
			return JsonAsset.Read(File.ReadAllText(file), kind);
		}

		// Assets nothing holds any more are let go
		public static AsyncOperation UnloadUnusedAssets()
		{
			GC.Collect();
			GC.WaitForPendingFinalizers();
			List<string> gone = new List<string>();
			foreach (KeyValuePair<string, WeakReference<Object>> pair in s_loaded)
			{
				Object asset;
				if (!pair.Value.TryGetTarget(out asset)) gone.Add(pair.Key);
			}
			foreach (string key in gone)
			{
				s_loaded.Remove(key);
			}
			// The operation is already done when returned here, while Unity's unload runs on over
			// later frames.
			AsyncOperation op = new AsyncOperation();
			op.m_done = true;
			return op;
		}

		internal static void Clear()
		{
			s_loaded.Clear();
		}
	}
}
