// Stand-in for UnityEngine (Unity engine): the entry a console host drives the engine by (not a Unity API).
using System;
using System.IO;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static string PersistentDataPath
		{
			get { return Application.s_persistentDataPath; }
			set
			{
				Application.s_persistentDataPath = value;
				PlayerPrefs.Unload();
			}
		}

		// True once the game called Application.Quit
		public static bool QuitRequested
		{
			get { return Application.s_quitRequested; }
		}

		// The builder creates the scene's root objects; Application.LoadLevel* runs it by name
		public static void RegisterScene(string name, Action build)
		{
			if (!Engine.s_scenes.ContainsKey(name)) Engine.s_sceneOrder.Add(name);
			Engine.s_scenes[name] = build;
		}

		// One frame: Start of new scripts, FixedUpdate, Update, coroutines, Invoke timers, LateUpdate,
		// end-of-frame coroutines, destroys, then scene loads
		public static void Frame(float deltaTime)
		{
			Engine.Frame(deltaTime);
		}

		// Pointer in screen pixels (origin bottom-left) and the left button's state
		public static void SetMouse(Vector3 screenPos, bool held)
		{
			Input.mousePosition = screenPos;
			Input.SetKey(KeyCode.Mouse0, held);
		}

		public static void SetKey(KeyCode key, bool held)
		{
			Input.SetKey(key, held);
		}

		public static void Pause(bool paused)
		{
			Engine.SendToAll("OnApplicationPause", paused);
		}

		// OnApplicationQuit to every script, then every object is destroyed
		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit", null);
			Engine.DestroyAll();
		}

		// Destroys everything and clears the engine's state; registered scenes and the two paths stay
		public static void Reset()
		{
			Engine.DestroyAll();
			Engine.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Unload();
			Resources.Clear();
			Application.s_loadedLevelName = "";
			Application.s_quitRequested = false;
			Application.OpenedURLs.Clear();
		}
	}
}
