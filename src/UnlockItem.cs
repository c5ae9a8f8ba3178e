/*
 * Serializable record of an id, unlock level, give count, sprite name and text id.
 */
using System;
using UnityEngine;

[Serializable]
public class UnlockItem{
	public string m_id;
	public int m_unlockLevel;
	public int m_giveNumber;
	public string m_sprite;
	public string m_textId;
}
