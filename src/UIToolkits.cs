/*
 * Child lookups by name anywhere below a transform (inactive children too), and click hooks for
 * NGUI buttons.
 */
using UnityEngine;

public static class UIToolkits
{
    /// <summary>
    /// The first descendant of parent named name, depth first; null when there is none. The
    /// parent itself is not checked.
    /// </summary>
    public static Transform FindChild(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChild(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Component T of the descendant named name; null when either is missing.
    /// </summary>
    public static T FindComponent<T>(this Transform parent, string name) where T : Component
    {
        Transform child = FindChild(parent, name);
        if (child == null)
        {
            return null;
        }
        return child.GetComponent<T>();
    }

    /// <summary>
    /// Makes a click on go run callback (in place of what its button did before); a UIButton is
    /// added when go has none.
    /// </summary>
    public static void AddChildComponentMouseClick(GameObject go, EventDelegate.Callback callback)
    {
        UIButton button = go.GetComponent<UIButton>();
        if (button == null)
        {
            button = go.AddComponent<UIButton>();
        }
        EventDelegate.Set(button.onClick, callback);
    }
}
