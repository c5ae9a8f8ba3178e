/*
 * Points a shared NGUI atlas at English artwork: for English it takes the English atlas's sprite
 * list and texture, then drops the English reference. Other languages leave the atlas untouched.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AtlasSwitch
{
    public UIAtlas m_atlas;

    public UIAtlas m_enAtlas;

    public void switchTex(Language lang)
    {
        if (lang == Language.English)
        {
            m_atlas.spriteList = m_enAtlas.spriteList;
            m_atlas.spriteMaterial.mainTexture = m_enAtlas.spriteMaterial.mainTexture;
        }

        m_enAtlas = null;
    }

    public void switchBack(Language lang)
    {
        if (lang == Language.English)
        {
            List<UISpriteData> sl = m_atlas.spriteList;
            Texture tex = m_atlas.spriteMaterial.mainTexture;

            m_atlas.spriteList = m_enAtlas.spriteList;
            m_atlas.spriteMaterial.mainTexture = m_enAtlas.spriteMaterial.mainTexture;

            // This exchanges rather than copies, so the two atlases trade contents.
            m_enAtlas.spriteList = sl;
            m_enAtlas.spriteMaterial.mainTexture = tex;
        }
    }
}
