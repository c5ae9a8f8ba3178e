/*
 * Keeps the prefabs used to draw labels, common-atlas sprites and numbers during a stage: init
 * loads one prefab a UIDrawPrefab kind (Resources/UIDraw/<kind>) when the game scene comes in, and
 * clear lets them go when the map comes back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDrawer
{
    private static UIDrawer m_instance;
    private Dictionary<UIDrawPrefab, GameObject> m_prefabs = new Dictionary<UIDrawPrefab, GameObject>();

    public static UIDrawer Singleton
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new UIDrawer();
            }
            return m_instance;
        }
    }

    public void init()
    {
        foreach (UIDrawPrefab kind in Enum.GetValues(typeof(UIDrawPrefab)))
        {
            m_prefabs[kind] = Resources.Load("UIDraw/" + kind) as GameObject;
        }
    }

    public void clear()
    {
        m_prefabs.Clear();
    }
}
