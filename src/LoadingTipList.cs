/*
 * Chooses loading tips from a shared string table. Fixed entries force a set of tips for a level
 * before or after it is played, ban entries remove tips for such a level, and any other tip is
 * picked at random. Both entry kinds and the table round-trip through Hashtable and ArrayList
 * trees.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[System.Serializable]
public class LoadingTip
{
    public int m_level;
    public bool m_beforeLevel;
    public int[] m_tips;

    public void fromJson(Hashtable ht)
    {
        m_level = (int)ht["l"];
        // The b flag is stored as 1 or 0; any other value reads as false.
        m_beforeLevel = ((int)ht["b"]==1);
        ArrayList t = (ArrayList)ht["t"];
        m_tips = new int[t.Count];
        for (int i = 0; i < t.Count; ++i)
        {
            m_tips[i] = (int)t[i];
        }
    }

    public Hashtable toJson()
    {
        Hashtable ht = new Hashtable();
        ht["l"]=m_level;
        ht["b"] = m_beforeLevel?1:0;
        ArrayList t=new ArrayList();
        for(int i=0;i<m_tips.Length;++i)
        {
            t.Add( m_tips[i]);
        }
        ht["t"] = t;
        return ht;
    }
}

public class LoadingTipList : ScriptableObject 
{
    public LoadingTip[] m_fixList;

    public LoadingTip[] m_banList;

    public string[] m_allTips;

    /// <summary>
    /// A fixed entry for this level and timing wins outright. Otherwise the pool is every tip index
    /// minus the caller's ban set, which must not be null, minus the tips of the first matching ban
    /// entry.
    /// </summary>
    public string getTip(int level, bool isBefore, HashSet<int> ban)
    {
        int index = 0;
        for (int i = 0; i < m_fixList.Length; i++)
        {
            if (m_fixList[i].m_level == level && m_fixList[i].m_beforeLevel == isBefore)
            {

                index = Random.Range(0, m_fixList[i].m_tips.Length);
                // The entry holds indices into m_allTips, not the texts themselves.
                return m_allTips[m_fixList[i].m_tips[index]];
            }
        }
        HashSet<int> canPick = new HashSet<int>();

        for (int i = 0; i < m_allTips.Length; ++i)
        {
            canPick.Add(i);
        }
        // ExceptWith leaves the caller's set unchanged.
        canPick.ExceptWith(ban);

        for (int i = 0; i < m_banList.Length; i++)
        {
            if (m_banList[i].m_level == level && m_banList[i].m_beforeLevel == isBefore)
            {
                for (int j = 0; j < m_banList[i].m_tips.Length; j++)
                {
                    canPick.Remove(m_banList[i].m_tips[j]);
                }
                break;
            }
        }

        // With 5 tips, a ban set of {1} and a ban entry of {3}, the pick comes from 0, 2 and 4.
        List<int> list = new List<int>(canPick);
        index = Random.Range(0, list.Count);
        return m_allTips[list[index]];
    }

    /// <summary>
    /// Replaces all three arrays from the fl, bl and t keys written by toJson.
    /// </summary>
    public void loadFormJson(Hashtable ht)
    {
        ArrayList al=(ArrayList)ht["fl"];
        m_fixList=new LoadingTip[al.Count];
        for (int i = 0; i < al.Count; ++i)
        {
            Hashtable t = (Hashtable)al[i];
            LoadingTip o = new LoadingTip();
            o.fromJson(t);
            m_fixList[i] = o;
        }
        al = (ArrayList)ht["bl"];
        m_banList = new LoadingTip[al.Count];
        for (int i = 0; i < al.Count; ++i)
        {
            Hashtable t = (Hashtable)al[i];
            LoadingTip o = new LoadingTip();
            o.fromJson(t);
            m_banList[i] = o;
        }
        al = (ArrayList)ht["t"];
        m_allTips = new string[al.Count];
        for (int i = 0; i < al.Count; ++i)
        {
            string t = al[i].ToString();
            m_allTips[i] = t;
        }

    }

    public Hashtable toJson()
    {
        Hashtable ht = new Hashtable();
        ArrayList fl = new ArrayList();
        foreach(LoadingTip lt in m_fixList)
        {
            fl.Add(lt.toJson());
        }
        ht["fl"]=fl;
        fl = new ArrayList();
        foreach(LoadingTip lt in m_banList)
        {
            fl.Add(lt.toJson());
        }
        ht["bl"]=fl;
        fl = new ArrayList();
        foreach(string lt in m_allTips)
        {
            fl.Add(lt);
        }
        ht["t"]=fl;

        return ht;
    }
}
