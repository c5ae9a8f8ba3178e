// Stand-in for NGUI (Tasharen UI kit): UIAtlas.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	Material m_material;
	List<UISpriteData> m_sprites = new List<UISpriteData>();

	public Material spriteMaterial { get { return m_material; } set { m_material = value; } }

	public List<UISpriteData> spriteList { get { return m_sprites; } set { m_sprites = value; } }

	/// <summary>
	/// Never defers to a replacement atlas as NGUI does.
	/// </summary>
	public UISpriteData GetSprite (string name)
	{
		if (string.IsNullOrEmpty(name)) return null;

		for (int i = 0; i < m_sprites.Count; ++i)
			if (m_sprites[i] != null && m_sprites[i].name == name) return m_sprites[i];
		return null;
	}
}
