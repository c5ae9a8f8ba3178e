/*
 * Pairs a level type with fail texts; getFailTip picks uniformly across the type's own tips and
 * the optional flowerTips, so with 3 own and 2 extra tips, index 4 returns flowerTips[1].
 */
using UnityEngine;

[System.Serializable]
public class LevelTypeData {

    public LevelType m_type;
    public string[] m_failTips;
    public string m_failText;

    public string getFailTip(string[] flowerTips)
    {
        int num = m_failTips.Length + (flowerTips == null ? 0 : flowerTips.Length);
        int index = Random.Range(0, num);
        if (index < m_failTips.Length)
        {
            return m_failTips[index];
        }
        else
        {
            index -= m_failTips.Length;
            return flowerTips[index];
        }

    }
}
