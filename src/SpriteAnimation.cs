/*
 * Plays a cached sprite list frame by frame on an elapsed-time countdown, for a controller that
 * reads a sprite each frame. update advances at most one frame per call. Looping runs wrap back to
 * frame 0. Once a non-looping run passes the end, getSprite returns null, so callers keep the last
 * sprite they drew. The file also declares two enums that this class does not use.
 */
using UnityEngine;
using System.Collections.Generic;

enum BLOCK_FROZE_ANIMATION_STATUS{
    NONE,
    IDLE,
    FROZEN,
    UNFROZEN
};

public class SpriteAnimation
{
    private SpritesCacheData m_cacheData;
    private List<Sprite> m_sprites;
    private bool m_isLoop;
    private int m_currentFrame;
    private float m_nextUpdateTime;

    public SpriteAnimation(SpritesCacheData _cacheData, bool _isLoop)
    { 
        m_cacheData = _cacheData;
        m_currentFrame = 0;
        m_sprites = m_cacheData.GetSpritesList();
        m_isLoop = _isLoop;
    }

    public void update(float _deltaTime)
    {
        m_nextUpdateTime -= _deltaTime;
        if (m_nextUpdateTime > 0)
        {
            return;
        }
        // Adding the frame interval to the leftover countdown carries any overshoot forward. With
        // 0.1 per frame and a 0.25 step, the countdown goes to -0.15, then -0.05, so the next call
        // advances again at once.
        m_nextUpdateTime += m_cacheData.GetFrameRate();
        ++m_currentFrame;
        if(m_isLoop == true)
        {
            if (m_currentFrame >= m_sprites.Count)
            {
                m_currentFrame = 0;
            }
        }


    }

    public Sprite getSprite()
    {
        if (m_currentFrame >= m_sprites.Count)
        {
            return null;
        }
        return m_sprites[m_currentFrame];
    }

    public Vector2 getSize()
    {
        return m_cacheData.GetSpriteSize();
    }

    public void begin(bool _isLoop)
    {
        m_currentFrame = 0;
        m_isLoop = _isLoop;
        //播放不循环的动画在播放完成后会保持最后一帧
        //由下一个Update开始判断，从而避免第一帧闪一下
        m_nextUpdateTime = 0;
    }
}


public enum BlockType
{
    normal,
    normalPlus6,
    eatLine,
    eatLineDir0,
    eatLineDir1,
    eatLineDir2,
    bomb,
    eatAColor,
    wenXiang,
    normalCountDown,
    cage,
    ice,
    rock,
    chocolate,
    nut,
    allSpecial,
    allTypes,
}
