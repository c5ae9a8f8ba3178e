// Stand-in for UnityEngine (Unity engine): Input.
using System.Collections.Generic;

namespace UnityEngine
{
	// Set by EngineHost; a press or release shows for the one frame after it happened
	public static class Input
	{
		static HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_frameHeld = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_up = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; }

		// No accelerometer on this machine
		public static Vector3 acceleration
		{
			get { return Vector3.zero; }
		}

		// The host's pointer is a mouse
		public static int touchCount
		{
			get { return 0; }
		}

		public static bool GetKey(KeyCode key)
		{
			return s_frameHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return s_up.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		internal static void SetKey(KeyCode key, bool held)
		{
			if (held) s_held.Add(key);
			else s_held.Remove(key);
		}

		internal static void NextFrame()
		{
			s_down.Clear();
			s_up.Clear();
			foreach (KeyCode k in s_held)
			{
				if (!s_frameHeld.Contains(k)) s_down.Add(k);
			}
			foreach (KeyCode k in s_frameHeld)
			{
				if (!s_held.Contains(k)) s_up.Add(k);
			}
			s_frameHeld = new HashSet<KeyCode>(s_held);
		}

		internal static void Reset()
		{
			s_held.Clear();
			s_frameHeld.Clear();
			s_down.Clear();
			s_up.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
