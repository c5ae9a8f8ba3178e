/*
 * IMGUI debug panel that lists the MoveWithGravity components under this object and edits the
 * selected one's Width, Up, Down and bInvert live. refresh must have been called before m_isUse is
 * set, because only the deferred rescan in OnGUI fills m_mwg. The close button clears m_isUse.
 */
using System;
using UnityEngine;

public class BGCheat : MonoBehaviour
{
    public static bool m_isUse = false;
    private MoveWithGravity[] m_mwg;
    private static int m_currentIndex = 0;
    private static bool m_refresh = false;
    /// <summary>
    /// Maps screen fractions to pixels; (0, 0.1, 1, 0.1) on a 1080 by 1920 screen is a full-width
    /// band 192 pixels high that starts at y 192.
    /// </summary>
    private Rect getRect(float x, float y, float w, float h)
    {
        return new Rect()
        {
            x = (Screen.width * x),
            y = (Screen.height * y),
            width = Screen.width * w,
            height = Screen.height * h
        };
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Only flags a rescan and resets the selection to the first entry; the component lookup itself
    /// happens in the next OnGUI.
    /// </summary>
    public static void refresh()
    {
        m_refresh = true;
        m_currentIndex = 0;
    }

    void OnGUI()
    {
        if (!m_isUse)
            return;

        if (m_refresh == true)
        {
            m_mwg = GetComponentsInChildren<MoveWithGravity>();
            m_refresh = false;
        }

        float current_y = 0;
        if (GUI.Button(getRect(0, current_y, 1, 0.1f), "close"))
        {
            m_isUse = false;
        }

        current_y += 0.1f;
        GUI.Label(getRect(0, current_y, 1, 0.1f), m_mwg[m_currentIndex].gameObject.name);

        current_y += 0.1f;
        float current_x = 0;
        // Name buttons are 0.2 of the screen wide and wrap to a new row once x reaches 1.
        for (int i = 0; i < m_mwg.Length; i++)
        {
            if (current_x >= 1)
            {
                current_x = 0;
                current_y += 0.1f;
            }
            if (GUI.Button(getRect(current_x, current_y, 0.2f, 0.1f), m_mwg[i].gameObject.name))
            {
                m_currentIndex = i;
            }
            current_x += 0.2f;
        }
        current_y += 0.1f;
        GUI.Label(getRect(0, current_y, 0.2f, 0.1f), "width");
        // TryParse writes straight into the field and sets it to 0 while the text does not parse.
        float.TryParse(GUI.TextField(getRect(0.2f, current_y, 0.2f, 0.1f), m_mwg[m_currentIndex].Width.ToString()), out m_mwg[m_currentIndex].Width);


        current_y += 0.1f;
        GUI.Label(getRect(0, current_y, 0.2f, 0.1f), "up");
        float.TryParse(GUI.TextField(getRect(0.2f, current_y, 0.2f, 0.1f), m_mwg[m_currentIndex].Up.ToString()), out m_mwg[m_currentIndex].Up);

        current_y += 0.1f;
        GUI.Label(getRect(0, current_y, 0.2f, 0.1f), "down");
        float.TryParse(GUI.TextField(getRect(0.2f, current_y, 0.2f, 0.1f), m_mwg[m_currentIndex].Down.ToString()), out m_mwg[m_currentIndex].Down);

        current_y += 0.1f;
        m_mwg[m_currentIndex].bInvert = GUI.Toggle(getRect(0, current_y, 0.2f, 0.1f), m_mwg[m_currentIndex].bInvert, "invert");
    }
}
