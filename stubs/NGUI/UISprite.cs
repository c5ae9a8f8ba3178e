// Stand-in for NGUI (Tasharen UI kit): UISprite.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	UIAtlas m_atlas;
	string m_spriteName;

	public UIAtlas atlas { get { return m_atlas; } set { m_atlas = value; } }

	public string spriteName { get { return m_spriteName; } set { m_spriteName = value; } }

	public UISpriteData GetAtlasSprite ()
	{
		return (m_atlas != null) ? m_atlas.GetSprite(m_spriteName) : null;
	}

	public override void MakePixelPerfect ()
	{
		base.MakePixelPerfect();
		UISpriteData sp = GetAtlasSprite();
		// Listed size only; NGUI adds padding, scales by pixelSize.
		if (sp != null) SetDimensions(sp.width, sp.height);
	}
}
