/*
 * Tracks one achievement type's progress, recomputing its claim state and next target tier from
 * the achievement group and the recorded claimed level, then saving the progress.
 */
using UnityEngine;

public class AchiveState
{
	public AchievementType m_type;
	public int m_state;
	public int m_target;
	public AchiveData m_targetData;

	public void refreshState(bool sendMsg = true)
	{
		AchiveData lastData = m_targetData;

		AchiveGroup group = DataManager.Instance.m_achives.m_dict[m_type];
		if (!group.m_isActive)
		{
			return;
		}

		int self_level = group.getLevelFromTarget(m_target);
		int record_level = LoginManager.Instance.getArchiveLevel((int)m_type) - 1;
		// Example with three tiers: a recorded level of 1 gives record_level 0, so a self_level of
		// 1 yields state 1 and m_targetData becomes tier 2.
		if (record_level >= group.m_datas.Length - 1)
		{
			m_state = -1;
		}
		else if (record_level < self_level && self_level >= 0)
		{
			m_state = 1;
		}
		else
		{
			m_state = 0;
		}

		if (m_state < 0 || self_level == group.m_datas.Length - 1)
		{
			m_targetData = null;
		}
		else
		{
			m_targetData = group.m_datas[self_level + 1];
		}

		SaveDataInJson.Instance.SetInt("Archivement_" + m_type, m_target);

		if (sendMsg && lastData != m_targetData)
		{
			UIMapHeart.newAchive(lastData);
		}
	}
}
