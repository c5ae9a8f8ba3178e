/*
 * Asset holding tutorial and unlock tables. init must run before isUnlock, merging both unlock
 * lists into one map from id to level. The other lookups scan their arrays in order and return
 * null when no entry matches.
 */
using UnityEngine;
using System.Collections.Generic;
public class ToturialDB: ScriptableObject {
	public UnlockItem[] m_unlockItems;
	public UnlockItem[] m_unlockItemsInGame;
	public UnlockInGameFtue[] m_unlockFtue;
	public string[] m_flowerTips;
	public LevelTypeData[] m_levelTypeDatas;
	private Dictionary<string , int> m_unlockItemLevel;
	
	public void init(){
		m_unlockItemLevel = new Dictionary<string, int>();
		for(int i = 0; i < m_unlockItems.Length;i++){
			// Dictionary.Add throws if the same id appears twice within or across the two unlock
			// arrays.
			m_unlockItemLevel.Add(m_unlockItems[i].m_id,m_unlockItems[i].m_unlockLevel);
		}
		for(int i = 0; i < m_unlockItemsInGame.Length;i++){
			m_unlockItemLevel.Add(m_unlockItemsInGame[i].m_id,m_unlockItemsInGame[i].m_unlockLevel);
		}
	}
	public LevelTypeData getLevelTypeData(LevelType type){
		for (int i = 0; i < m_levelTypeDatas.Length; ++i) {
			if(m_levelTypeDatas[i].m_type == type){
				return m_levelTypeDatas[i];
			}
		}
		return null;
	}
	public bool isUnlock(string id,int level){
		int unlockLevel = 0;
		// An item unlocks once level reaches its unlock level, so unlock level 5 at level 5 gives
		// true; ids in neither list count as unlocked.
		if(m_unlockItemLevel.TryGetValue(id,out unlockLevel)){
			return unlockLevel <= level;
		}
		return true;
	}

	public UnlockInGameFtue getUnlockInGameFtue(string id){
		for (int i = 0; i < m_unlockFtue.Length; ++i) {
			if(m_unlockFtue[i].m_id == id){
				return m_unlockFtue[i];
			}
		}
		return null;
	}

}
