/*
 * Stores positions keyed by string id in two parallel lists, where each index of m_ids pairs with
 * the same index of m_poss.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdjustPosData : ScriptableObject
{
    public List<string> m_ids;
    public List<Vector3> m_poss;
    public Vector3 getPos(string id)
    {
        for (int i = 0; i < m_ids.Count; i++)
        {
            if (m_ids[i] == id)
            {
                return m_poss[i];
            }
        }
        // An unknown id yields Vector3.zero, which cannot be told apart from a saved zero
        // position.
        return Vector3.zero;
    }

    public void savePos(string id, Vector3 v)
    {
        if (m_ids == null)
        {
            m_ids = new List<string>();
            m_poss = new List<Vector3>();
        }
        for (int i = 0; i < m_ids.Count; i++)
        {
            if (m_ids[i] == id)
            {
                m_poss[i] = v;
                return;
            }
        }
        m_ids.Add(id);
        m_poss.Add(v);
    }
}
