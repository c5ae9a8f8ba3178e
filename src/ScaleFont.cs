/*
 * When the current language is English, applies an alternate size on Awake: a positive m_fontSize
 * resizes the attached UILabel, and otherwise the attached UISprite takes m_size, truncated to
 * whole pixels.
 */
using UnityEngine;

public class ScaleFont : MonoBehaviour 
{
	public int m_fontSize = -1;
	public Vector2 m_size;
	UISprite m_sprite;
	// Use this for initialization
	void Awake () 
	{
		if(CapsAppLaugher.Instance.CurLanguage == Language.English)
		{
	        if (m_fontSize > 0)
	        {
	            UILabel label = GetComponent<UILabel>();
	            if (label != null)
	            {
	                label.fontSize = m_fontSize;
	            }
	        }
	        else
	        {
	            m_sprite = GetComponent<UISprite>();
	            if (m_sprite != null)
	            {
	                m_sprite.SetDimensions((int)m_size.x, (int)m_size.y);
	            }
	        }
		}
	}
}
