/*
 * Serializable record of an id, two text strings and two integers, m_x and m_y.
 */
using System;
using UnityEngine;
	
[Serializable]
public class UnlockInGameFtue{
	public string m_id;
	public string m_text1;
	public string m_text2;
	public int m_x;
	public int m_y;
}
