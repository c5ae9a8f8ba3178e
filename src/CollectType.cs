/*
 * Seven colour slots numbered 0 to 6, then bomb kinds numbered 7 to 11.
 */
using UnityEngine;

public enum CollectType
{

	Collor1 = 0,
	Collor2 = 1 ,
	Collor3 = 2 ,
	Collor4 = 3 ,
	Collor5 = 4 ,
	Collor6 = 5 ,
	Collor7 = 6 ,

	Line0Bomb = 7 ,
	Line1Bomb = 8 ,
	Line2Bomb = 9 ,
	Bomb = 10,

	EatColorBomb = 11,
}
