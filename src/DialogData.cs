/*
 * Describes one story dialog line: left and right head sprites, which head is active, an item
 * sprite, a wait time, the text, and a list of effects, each an effect case with string
 * parameters.
 */
using UnityEngine;
using System.Collections.Generic;

public struct  DialogData{
	public string             headLeft ;
	public string             headRight;
	public ActiveHead         activeHead;
	public string             itemSprite;
	public float              waitTime;
	public string             content;
	public List<EffectData>  effects;
} ;

public enum  DialogEffectCase
{
	FlashFrontColorIn,
	FlashFrontColorOut,
	ChangeColorTo,
	ChangeMusic,
	PlaySound,
	Shake,
	FlashColorIn,
	FlashColorOut,
}

public struct   EffectData
{
	public DialogEffectCase     m_effectCase;
	public string[]             effectCaseParam;
	
};
