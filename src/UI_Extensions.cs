/*
 * Small setters for UI objects: a label's text, and one axis of a local position.
 */
using UnityEngine;

public static class UI_Extensions
{
    /// <summary>
    /// Sets the label's text; a missing label is left alone.
    /// </summary>
    public static void Text(UILabel label, string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }

    public static void LocalPositionX(this Component c, float x)
    {
        Vector3 pos = c.transform.localPosition;
        pos.x = x;
        c.transform.localPosition = pos;
    }

    public static void LocalPositionZ(this Component c, float z)
    {
        Vector3 pos = c.transform.localPosition;
        pos.z = z;
        c.transform.localPosition = pos;
    }
}
