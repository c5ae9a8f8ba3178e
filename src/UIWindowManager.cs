/*
 * Makes and finds windows. A window is the view Resources/UI/<name>.prefab (name = the window type
 * unless one is given) put under an anchor of the window root, with the window component on it;
 * it starts hidden, gets OnCreate once, and is found again by that name. The root, with this
 * manager on it, belongs to the scene it was made in: a scene change that drops it drops its
 * windows, and the next call makes a new, empty root.
 * showAtOnce shows the window as soon as it is made; useEffect gives it the show and hide effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIWindowManager : MonoBehaviour
{
    public enum Anchor
    {
        Center,
        Bottom,
        BottomLeft,
        TopLeft,
        Right,
    }

    private static UIWindowManager m_instance;

    private Dictionary<string, UIWindow> m_windows = new Dictionary<string, UIWindow>();
    private List<UIWindow> m_allWindows = new List<UIWindow>();
    private Dictionary<Anchor, Transform> m_anchors = new Dictionary<Anchor, Transform>();

    public static UIWindowManager Singleton
    {
        get
        {
            if (m_instance == null)
            {
                GameObject root = new GameObject("UIWindowRoot");
                m_instance = root.AddComponent<UIWindowManager>();
            }
            return m_instance;
        }
    }

    public T CreateWindow<T>() where T : UIWindow
    {
        return CreateWindow<T>(typeof(T).Name, Anchor.Center, false, true);
    }

    public T CreateWindow<T>(Anchor anchor) where T : UIWindow
    {
        return CreateWindow<T>(typeof(T).Name, anchor, false, true);
    }

    public T CreateWindow<T>(bool showAtOnce, bool useEffect) where T : UIWindow
    {
        return CreateWindow<T>(typeof(T).Name, Anchor.Center, showAtOnce, useEffect);
    }

    public T CreateWindow<T>(Anchor anchor, bool showAtOnce, bool useEffect) where T : UIWindow
    {
        return CreateWindow<T>(typeof(T).Name, anchor, showAtOnce, useEffect);
    }

    public T CreateWindow<T>(string name, Anchor anchor) where T : UIWindow
    {
        return CreateWindow<T>(name, anchor, false, true);
    }

    /// <summary>
    /// Making a window of a name again replaces the one found under that name.
    /// </summary>
    public T CreateWindow<T>(string name, Anchor anchor, bool showAtOnce, bool useEffect) where T : UIWindow
    {
        GameObject prefab = Resources.Load("UI/" + name) as GameObject;
        GameObject go = GameObject.Instantiate(prefab) as GameObject;
        go.name = name;
        go.transform.parent = GetAnchor(anchor);
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        T window = go.GetComponent<T>();
        if (window == null)
        {
            window = go.AddComponent<T>();
        }
        window.Setup(go, useEffect);
        m_windows[name] = window;
        m_allWindows.Add(window);

        window.OnCreate();
        if (window.uiWindowState == UIWindowStateEnum.Hide)
        {
            go.SetActive(false);
        }
        if (showAtOnce)
        {
            window.ShowWindow();
        }
        return window;
    }

    /// <summary>
    /// The window made for type T, or null when none was made (in this scene).
    /// </summary>
    public T GetUIWindow<T>() where T : UIWindow
    {
        return GetUIWindow(typeof(T).Name) as T;
    }

    public UIWindow GetUIWindow(string name)
    {
        UIWindow window;
        if (m_windows.TryGetValue(name, out window) && window != null)
        {
            return window;
        }
        return null;
    }

    private Transform GetAnchor(Anchor anchor)
    {
        Transform t;
        if (!m_anchors.TryGetValue(anchor, out t))
        {
            t = new GameObject(anchor.ToString()).transform;
            t.parent = transform;
            m_anchors[anchor] = t;
        }
        return t;
    }

    void Update()
    {
        m_allWindows.RemoveAll(w => w == null);
        foreach (UIWindow window in m_allWindows.ToArray())
        {
            if (window != null)
            {
                window.UpdateWindow();
            }
        }
    }

    void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }
}
