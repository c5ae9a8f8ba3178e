/*
 * Difficulty levels with Hard at 0 and easier levels counting upward.
 */
using UnityEngine;


public enum Difficulty
{

	Hard = 0,	//困难
	Normal,	    //黄色
	Easy,		
	VeryEasy,	//绿色
	VVEasy,
				
}
