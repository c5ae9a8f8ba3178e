/*
 * Loads the level table from the PlayerLevel text file into a static list on first construction.
 * It then answers exp-needed and level-from-exp queries from that list.
 */
using UnityEngine;

using System.Collections.Generic;

using System.IO;

public class PlayerLvlDataConfig
{
	public	int	m_Lvl;
	public	int	m_NeedExp;
}


public class PlayerLvlDataManager
{
	public 			PlayerLvlDataManager()
	{
		if (Singleton == null)
		{
			Singleton	=	this;
			OnLoad();
		}
		else
		{
			// A second construction throws, so only one manager is created.
			throw new System.Exception();
		}
	}

	public	const	int	PLAYER_LVL_MAX	= 99;
	
	
	public	static	List<PlayerLvlDataConfig>	mConfigs	=	new List<PlayerLvlDataConfig>();
	
	public static	PlayerLvlDataManager		Singleton
	{
		get;
		private set;
	}

	void	OnLoad()
	{
		string	file	=	ResourceManager.Singleton.LoadTextFile("PlayerLevel");
		StringReader reader = new StringReader(file);

		string text		=	reader.ReadLine();
		
		while (text != null)
		{
			// Any line containing // is skipped whole, not just from the marker onward.
			if (text.Contains("//"))
			{
				text = reader.ReadLine();
				continue;
			}
			
			if (string.IsNullOrEmpty(text))
			{
				text = reader.ReadLine();
				continue;
			}
			string[]	source	=	ResourceManager.loadTextDataFromString(text);
			
			if (source.Length > 0)
			{
				PlayerLvlDataConfig	nd	=	new PlayerLvlDataConfig();
				nd.m_Lvl		=	System.Convert.ToInt32(source[0]);
				nd.m_NeedExp	= System.Convert.ToInt32(source[1]);

				mConfigs.Add(nd);
			}		
			text = reader.ReadLine();
		}
		reader.Close ();
	}
	
	public	int	GetLvlDataFromConfig(int lvl)
	{
		//	策划 没做等级0
		if (lvl == 0)
		{
			// Level 0 reads level 1's entry, and unknown levels give 0.
			lvl = 1;
		}
		foreach (PlayerLvlDataConfig  cfg  in  mConfigs)
		{
			if (lvl == cfg.m_Lvl)
			{
				return	cfg.m_NeedExp;
			}
		}
		return	0;
	}
	
	public	int	CalcPlayerLevel(int Exp)
	{
		int	lvl	=	0;
		// Example: if levels 1 and 2 need 10 and 20 exp, then 25 exp leaves 15 at i=0 (lvl 1), 5
		// at i=1 (lvl 2) and -15 at i=2, so the result is 2.
		for (int i = 0; i < PLAYER_LVL_MAX; ++i)
		{
			Exp	-=	GetLvlDataFromConfig(i);
			if (Exp >= 0)
			{
				lvl++;
			}
			if (Exp <= 0)
			{
				break;
			}
		}
		return	lvl;
	}

}
