// Stand-in for NGUI (Tasharen UI kit): UITexture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	Texture m_texture;
	Material m_material;

	/// <summary>
	/// Only stores the texture; NGUI's setter also redraws the widget when the texture changes.
	/// </summary>
	public Texture mainTexture { get { return m_texture; } set { m_texture = value; } }

	public Material material { get { return m_material; } set { m_material = value; } }

	public override void MakePixelPerfect ()
	{
		base.MakePixelPerfect();
		if (m_texture != null) SetDimensions(m_texture.width, m_texture.height);
	}
}
