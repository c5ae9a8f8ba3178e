/*
 * Asset of map entries compared with the global available-stage count to find the next limit level
 * or the key entry index.
 */
using UnityEngine;


public class MapDataList : ScriptableObject
{
	public	MapData[]	m_datas;
	
	public	int	getLimitLevel()
	{
		int	availabeStage	=   GlobalVars.AvailabeStageCount;
		for (int i = 1; i < m_datas.Length; ++i)
		{
			if (availabeStage <= m_datas[i].m_level)
				return m_datas[i].m_level;
		}
		
		return GlobalVars.TotalStageCount;	
	}
	
	public	int	getKeyStageIndex()
	{
		// Returns 0 when only one stage is available, and -1 when no entry's level matches.
		int	availabeStage	=   GlobalVars.AvailabeStageCount - 1;
		if (availabeStage == 0)
			return 0;
		for (int i = 0; i < m_datas.Length; ++i)
		{
			if (m_datas[i].m_level == availabeStage)
				return i;
		}
		
		return -1;
	}
}
