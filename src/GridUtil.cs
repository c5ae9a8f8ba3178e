/*
 * Maps a grid flag and its data value to a sprite name. Flags without a case, or with no sprite,
 * return an empty string.
 */
using UnityEngine;

public class GridUtil
{
	public static string GetGridSpriteName(GridFlag flag,int flag_data = 0)
	{
		string spriteName = string.Empty;

		switch(flag)
		{
		case GridFlag.Stone:
			// Data 0 gives the plain stone sprite. Values from 1 to 10 pick a numbered sprite, so
			// 4 gives Stone_4, and values above 10 reuse Stone_10.
			if(flag_data == 0)
				spriteName = "Stone";
			else if(flag_data <= 10)
				spriteName = "Stone_" + flag_data.ToString();
			else 
				spriteName = "Stone_10";
			break;

		case GridFlag.Cage:
			break;

		case GridFlag.Chocolate:
			// Data values 0, 1 and 11 each have their own sprite; every other value falls back to
			// BlackChocolate1.
			if(flag_data == 1)
				spriteName = "curlicue";
			else if(flag_data == 0)
				spriteName = "Chocolate";
			else if(flag_data == 11)
				spriteName =  "BlackChocolate2";
			else 
				spriteName = "BlackChocolate1";
			break;

		case GridFlag.Jelly:
			break;

		case GridFlag.JellyDouble:
			break;

		default:
			break;
		}
		return spriteName;
	}
}
