/*
 * Player progress: exp, level, guarded moon-scrap count and three skill slots.
 */
using UnityEngine;


public class PlayerData
{
	public	int	m_TotalExp	= 0;
	public	int	m_curLevel	= 0;
	public	int	m_curNeedExp	= 0;
	
	public	AntiCheat	m_MoonScrap	= new AntiCheat(0);
	
	public	SkillType[]	m_SkillSlot	= new SkillType[3];

	public	void	LevelUp()
	{
		// Reloads the exp needed for the current level before showing the popup.
		m_curNeedExp	= PlayerLvlDataManager.Singleton.GetLvlDataFromConfig(m_curLevel);
		UIPlayerLevelUp.Instance.show();
	}
}
