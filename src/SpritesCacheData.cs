using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Frames of one sprite animation with its seconds per frame and frame size.
/// </summary>
public class SpritesCacheData
{
    private List<Sprite> m_sprites;
    private float m_frameRate;
    private Vector2 m_spriteSize;

    public SpritesCacheData(List<Sprite> sprites, float frameRate, Vector2 spriteSize)
    {
        m_sprites = sprites;
        m_frameRate = frameRate;
        m_spriteSize = spriteSize;
    }

    public List<Sprite> GetSpritesList()
    {
        return m_sprites;
    }

    public float GetFrameRate()
    {
        return m_frameRate;
    }

    public Vector2 GetSpriteSize()
    {
        return m_spriteSize;
    }
}
