/*
 * On Start, scales this object so the reference width m_width fills the screen width at the
 * layout's height, optionally capped, and can publish that scale into the global particle factor.
 */
using UnityEngine;

public class ScaleScreen : MonoBehaviour 
{

    public float m_width = 640;
    public float m_maxWidth = -1;
    public UISprite m_layout;

    public bool m_setToData;
	void Start()
	{
		// E.g. a 16:9 screen and layout height 640 give width 1137.8, so with m_width 640 the
		// scale is 1.78.
		float width = (float)Screen.width / (float)Screen.height * m_layout.height;
        if (m_maxWidth > 0)
        {
            width = Mathf.Min(width, m_maxWidth);
        }


		Transform tran = transform;
		Vector3 scale = tran.localScale;

		scale.x = scale.y = width / m_width;

		tran.localScale = scale;

        if (m_setToData)
        {
            DataManager.Instance.m_globalParticleScale = DataManager.Instance.m_originalScale * scale.x;

        }
	}
}
