/*
 * Keeps named SpriteAnimation instances and drives the current one each frame, copying its sprite
 * into the attached SpriteRenderer. Awake must run before addAnimation, because Awake creates the
 * dictionary. playAnimation resizes the renderer to the animation's sprite size and restarts it
 * from frame 0. When getSprite yields null, the renderer keeps its previous sprite. The default
 * name is only stored and queried here.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteAnimationController : MonoBehaviour 
{
    private SpriteRenderer m_spriteRenderer;
    private SpriteAnimation m_currentAnimation;
    private Dictionary<string, SpriteAnimation> m_animations;
    private string m_defaultAnimation;

    protected void Awake()
    {
        if (m_spriteRenderer == null)
        {
            m_spriteRenderer = GetComponent<SpriteRenderer>();
        }
        m_animations = new Dictionary<string, SpriteAnimation>();
    }

    protected void Update() 
    {
        if(m_currentAnimation == null)
        {
            return;
        }

        m_currentAnimation.update(Time.deltaTime);
        Sprite sprite = m_currentAnimation.getSprite();
        if (sprite != null)
        {
            m_spriteRenderer.sprite = sprite;
        }
    }

    public void addAnimation(string _name, SpriteAnimation _animation)
    {
        m_animations[_name] = _animation;
        // The first animation added becomes the default; adding a name again replaces the stored
        // animation.
        if(string.IsNullOrEmpty(m_defaultAnimation))
        {
            m_defaultAnimation = _name;
        }
    }

    public void setDefaultAnimation(string _name)
    {
        if(m_animations.ContainsKey(_name))
        {
            m_defaultAnimation = _name;
        }
    }

    public bool playAnimation(string _name, bool _loop = true)
    {
        // A Dictionary lookup throws on a null key, so a null name returns false first.
        if (_name == null)
        {
            return false;
        }

        SpriteAnimation animation;
        if (m_animations.TryGetValue(_name, out animation) == false)
        {
            return false;
        }
        m_spriteRenderer.size = animation.getSize();
        m_currentAnimation = animation;
        m_currentAnimation.begin(_loop);
        return true;

    }

    public bool hasAnimation(string _name)
    {
        return m_animations.ContainsKey(_name);
    }

    public bool hasDefaultAnimation()
    {
        return !string.IsNullOrEmpty(m_defaultAnimation);
    }
}
