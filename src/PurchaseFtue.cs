/*
 * Shows an in-game purchase tutorial overlay: a darkened texture with a circular hole over one
 * board cell, a hand pointer and text. show stores the cell data and screen position, and Update
 * pushes them to the mask shader each frame. hide fades the overlay out before deactivating it.
 */
using UnityEngine;


public class PurchaseFtue : MonoBehaviour
{
	public	UILabel	m_text;
	public	float	m_radius;
	public	GameObject	m_anchor;
	public	UITexture	m_blackTexture;
	public	ShowSimpleUIEffect	m_tween;
	public	Transform	m_hand;
	public	UIButton	m_closeBtn;
	
	public	TweenAlpha	m_blackTween;
	
	Vector3	m_handPos;

	
	UnlockInGameFtue	m_data;
	
	public	bool IsShow
	{
		get;
		set;
	}
	
	public	bool	isAllow(int x, int y)
	{
		// Only the highlighted cell passes, and show must set m_data first.
		return x == m_data.m_x && y == m_data.m_y;
	}
	
	Vector4	m_pos;
	
	void	Awake()
	{
		m_anchor.SetActive(false);		
		m_blackTexture.material.SetVector("_Pos", Vector4.zero);
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		m_hand.position	= m_handPos;
		
		// Radius is normalised by texture size; for example, radius 50 on an 800x400 texture gives
		// 0.0625 and 0.125.
		m_pos.z	=	m_radius / m_blackTexture.width;
		m_pos.w	=	m_radius / m_blackTexture.height;
		m_blackTexture.material.SetVector("_Pos", m_pos);
	}
	
	public	bool	m_needShow;


	public	void	show(UnlockInGameFtue data, UIPurchaseTarget pt)
	{
		m_anchor.SetActive(true);
		m_tween.ShowEffect();
		IsShow = true;
		m_data = data;
		m_text.text	= Localization.Get(m_data.m_text2);

		Vector3	pos = pt.getScreenFtuePos(m_data.m_x, m_data.m_y);
		m_pos.x	= pos.x;
		m_pos.y	= pos.y;
		
		if (data.m_id == "HammerBig")
		{
	        GameLogic.Singleton.SetHammerBigTargetsRings(new Position(m_data.m_x, m_data.m_y));
		}
		m_handPos = pt.getWorldFtuePos(pos);
		m_blackTween.PlayForward();
		m_blackTween.ResetToBeginning();
		m_blackTween.Play();
		
		// The close button stays disabled while the overlay is shown, and hide re-enables it.
		m_closeBtn.enabled = false;
	}
	
	public	void	hide()
	{
		IsShow = false;

		m_tween.HideEffect(doHide);
		m_blackTween.PlayReverse();
		
		m_closeBtn.enabled = true;
	}
	
	void	doHide()
	{
		m_anchor.SetActive(false);
	}
}
