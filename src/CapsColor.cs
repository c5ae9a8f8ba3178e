/*
 * Numbers bubble colours 1 to 7, with 0 meaning no colour.
 */
using UnityEngine;

public enum CapsColor
{
	EColor_None = 0,
	EColor_Purple = 1, //紫
	EColor_Green = 2, //绿
	EColor_Blue = 3,  //蓝
	EColor_Yellow = 4, //黄
	EColor_Red = 5, //红
	EColor_Orange = 6,
	EColor_Cyan = 7,
	Random,

}
