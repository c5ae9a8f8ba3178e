/*
 * Serializable map entry: a level, icon and black-flag arrays, and three texts.
 */
using System;

using UnityEngine;

[Serializable]
public class  MapData
{
	public	int			m_level;
	public	string[]	m_icons;
	public	bool[]		m_isBlack;
	public	string		m_title;
	public	string		m_subTitle;
	public	string		m_des;
}
