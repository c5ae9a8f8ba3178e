/*
 * Uses the same numbers 0 to 7 as CapsColor for the colours, then adds values 8 to 10.
 */
using UnityEngine;

//--泡泡的颜色
public enum TBlockColor
{
	EColor_None = 0,
	EColor_Purple = 1,
	EColor_Green = 2,
	EColor_Blue = 3,
	EColor_Yellow = 4,
	EColor_Red = 5,
	EColor_Orange = 6,
	EColor_Cyan = 7,
    EColor_Nut1 = 8 , //坚果1
    EColor_Nut2 = 9,   //坚果2
    EColor_WenXiang = 10 ,
}
