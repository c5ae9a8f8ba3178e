// Stand-in for UnityEngine (Unity engine): the scene's objects and the frame loop behind EngineHost (not a Unity API).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Engine
	{
		// Every scene object in creation order, and the roots among them
		internal static List<GameObject> s_objects = new List<GameObject>();
		internal static List<GameObject> s_roots = new List<GameObject>();
		internal static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static List<Invocation> s_invokes = new List<Invocation>();
		internal static Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		internal static List<string> s_sceneOrder = new List<string>();
		// While above zero, new objects belong to a prefab asset being built
		internal static int s_assetDepth;
		static List<Object> s_destroyQueue = new List<Object>();
		static List<(string name, bool additive, AsyncOperation op)> s_loads = new List<(string, bool, AsyncOperation)>();
		// While above zero (scene build, Instantiate), Awake waits until the whole tree exists
		static int s_deferDepth;
		static List<MonoBehaviour> s_deferred = new List<MonoBehaviour>();
		static float s_fixedTime;

		internal static void AddObject(GameObject go)
		{
			s_objects.Add(go);
			s_roots.Add(go);
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.gameObject.m_asset) return;
			s_behaviours.Add(mb);
			if (s_deferDepth > 0) s_deferred.Add(mb);
			else if (c.gameObject.activeInHierarchy) Awaken(mb);
		}

		internal static void BeginDefer()
		{
			s_deferDepth++;
		}

		internal static void EndDefer()
		{
			if (--s_deferDepth > 0) return;
			MonoBehaviour[] list = s_deferred.ToArray();
			s_deferred.Clear();
			foreach (MonoBehaviour mb in list)
			{
				if (!mb.m_destroyed && !mb.m_awoken && mb.gameObject.activeInHierarchy) Awaken(mb);
			}
		}

		static void Awaken(MonoBehaviour mb)
		{
			mb.m_awoken = true;
			Messages.Call(mb, "Awake", null);
			if (mb.m_destroyed) return;
			if (mb.enabled && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnEnable", null);
			// Start waits for the first frame the script is enabled and active, also when Awake turned it off
			s_pendingStart.Add(mb);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.m_awoken || mb.m_destroyed || !mb.gameObject.activeInHierarchy) return;
			Messages.Call(mb, mb.enabled ? "OnEnable" : "OnDisable", null);
		}

		// go became active or inactive in the hierarchy, with its children that are active themselves
		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.m_asset) return;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				if (active)
				{
					if (!mb.m_awoken)
					{
						if (s_deferDepth == 0) Awaken(mb);
					}
					else if (mb.enabled) Messages.Call(mb, "OnEnable", null);
				}
				else
				{
					if (mb.m_awoken && mb.enabled) Messages.Call(mb, "OnDisable", null);
					Coroutine.Stop(mb, co => true);
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				if (child.gameObject.m_activeSelf) ActivationChanged(child.gameObject, active);
			}
		}

		internal static void Reparent(Transform t, Transform parent)
		{
			GameObject go = t.gameObject;
			if (t.m_parent != null) t.m_parent.m_children.Remove(t);
			else if (!go.m_asset) s_roots.Remove(go);
			t.m_parent = parent;
			if (parent != null) parent.m_children.Add(t);
			else if (!go.m_asset) s_roots.Add(go);
		}

		// t and all below it, parents before children
		internal static List<Transform> Tree(Transform t)
		{
			List<Transform> list = new List<Transform>();
			AddTree(list, t);
			return list;
		}

		static void AddTree(List<Transform> list, Transform t)
		{
			list.Add(t);
			foreach (Transform child in t.m_children)
			{
				AddTree(list, child);
			}
		}

		internal static bool MatchesPath(Transform t, string[] path, bool rooted)
		{
			for (int i = path.Length - 1; i >= 0; i--)
			{
				if (t == null || t.name != path[i]) return false;
				t = t.m_parent;
			}
			return !rooted || t == null;
		}

		internal static void QueueDestroy(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_destroyed || s_destroyQueue.Contains(obj)) return;
			s_destroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<Transform> tree = Tree(go.transform);
				foreach (Transform t in tree)
				{
					bool active = t.gameObject.activeInHierarchy;
					foreach (Component c in t.gameObject.m_components.ToArray())
					{
						DestroyComponent(c, active);
					}
				}
				foreach (Transform t in tree)
				{
					t.gameObject.m_destroyed = true;
				}
				Transform parent = go.transform.m_parent;
				if (parent != null) parent.m_children.Remove(go.transform);
				else s_roots.Remove(go);
			}
			else if (comp != null)
			{
				DestroyComponent(comp, comp.gameObject.activeInHierarchy);
				comp.gameObject.m_components.Remove(comp);
			}
			else obj.m_destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.m_awoken)
			{
				if (active && mb.enabled) Messages.Call(mb, "OnDisable", null);
				Messages.Call(mb, "OnDestroy", null);
			}
			c.m_destroyed = true;
		}

		internal static AsyncOperation LoadScene(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			s_loads.Add((name, additive, op));
			return op;
		}

		internal static bool IsLoading
		{
			get { return s_loads.Count > 0; }
		}

		// A scene is built by the host's builder; a single load first destroys every root not kept.
		// Loads asked for meanwhile (in Awake of the new scene, or by the resumed coroutine) wait for the next frame's end
		static void ProcessLoads()
		{
			var loads = s_loads.ToArray();
			s_loads.Clear();
			foreach (var (name, additive, op) in loads)
			{
				Action build;
				if (!s_scenes.TryGetValue(name, out build))
				{
					Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
				}
				else
				{
					if (!additive)
					{
						foreach (GameObject root in s_roots.ToArray())
						{
							if (!root.m_keep) DestroyNow(root);
						}
					}
					BeginDefer();
					try
					{
						build();
					}
					finally
					{
						EndDefer();
					}
					if (!additive)
					{
						Application.s_loadedLevelName = name;
						int index = s_sceneOrder.IndexOf(name);
						foreach (MonoBehaviour mb in s_behaviours.ToArray())
						{
							if (!mb.m_destroyed && mb.m_awoken) Messages.Call(mb, "OnLevelWasLoaded", index);
						}
					}
				}
				// An async or additive load is done at the end of the frame that asked for it,
				// whereas Unity's asynchronous loads take one or more further frames.
				op.m_done = true;
				// As in Unity, a coroutine waiting on the load goes on in the frame the scene comes in
				foreach (Coroutine c in s_coroutines.ToArray())
				{
					if (c.m_wait == op && !c.m_done && !c.m_owner.m_destroyed) c.Step();
				}
			}
		}

		/// <summary>
		/// A frame sends only FixedUpdate, Update and LateUpdate; Unity also sends OnGUI and its
		/// rendering and physics callbacks, none of which this loop sends.
		/// </summary>
		internal static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.NextFrame();
			RunStarts();
			s_fixedTime += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && s_fixedTime >= Time.fixedDeltaTime)
			{
				s_fixedTime -= Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
			}
			Broadcast("Update");
			RunCoroutines(false);
			RunInvokes();
			Broadcast("LateUpdate");
			RunCoroutines(true);
			foreach (Object obj in s_destroyQueue.ToArray())
			{
				DestroyNow(obj);
			}
			s_destroyQueue.Clear();
			ProcessLoads();
			s_objects.RemoveAll(go => go.m_destroyed);
			s_behaviours.RemoveAll(mb => mb.m_destroyed);
			s_coroutines.RemoveAll(c => c.m_done || c.m_owner.m_destroyed);
			s_invokes.RemoveAll(i => i.m_owner.m_destroyed);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in s_pendingStart.ToArray())
			{
				if (!mb.m_destroyed && (!mb.enabled || !mb.gameObject.activeInHierarchy)) continue;
				s_pendingStart.Remove(mb);
				if (mb.m_destroyed) continue;
				mb.m_started = true;
				IEnumerator routine = Messages.Call(mb, "Start", null) as IEnumerator;
				if (routine != null) mb.StartCoroutine(routine);
			}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (mb.m_started && !mb.m_destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Messages.Call(mb, message, null);
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (!c.m_done && !c.m_owner.m_destroyed && c.Ready(endOfFrame)) c.Step();
			}
		}

		static void RunInvokes()
		{
			foreach (Invocation i in s_invokes.ToArray())
			{
				if (i.m_owner.m_destroyed || Time.time < i.m_time || !s_invokes.Contains(i)) continue;
				if (i.m_repeatRate > 0f) i.m_time += i.m_repeatRate;
				else s_invokes.Remove(i);
				Messages.Call(i.m_owner, i.m_methodName, null);
			}
		}

		// Sent to every live script: OnApplicationPause, OnApplicationQuit
		internal static void SendToAll(string message, object value)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_destroyed && mb.m_awoken) Messages.Call(mb, message, value);
			}
		}

		internal static void DestroyAll()
		{
			foreach (GameObject root in s_roots.ToArray())
			{
				DestroyNow(root);
			}
		}

		internal static void Clear()
		{
			s_objects.Clear();
			s_roots.Clear();
			s_behaviours.Clear();
			s_pendingStart.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroyQueue.Clear();
			s_loads.Clear();
			s_deferDepth = 0;
			s_deferred.Clear();
			s_assetDepth = 0;
			s_fixedTime = 0f;
		}
	}
}
