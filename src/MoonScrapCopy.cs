/*
 * Spawns moon-scrap fly effects as children of this object and tweens each one from its on-screen
 * start to the moon board in the UI. Once every in-flight tween has finished, it destroys all
 * spawned objects. Awake sets the static instance and OnDestroy clears it. m_copyCount tracks the
 * tweens still playing, and m_list holds every spawned object for later destruction.
 */
using UnityEngine;

using System.Collections.Generic;


public class MoonScrapCopy : MonoBehaviour
{
	static	MoonScrapCopy	m_instance;
	
	
	public	Vector3	m_MoonScrapOffset;
	
	private	int		m_copyCount;
	
	public	Camera	m_camrea;
	public	Camera	m_uiCamera;
	
	List<GameObject>	m_list	= new List<GameObject>();
	
	public	static MoonScrapCopy Instance 
	{
		get
		{
			return	m_instance;
		}
	}
	
	public	void	copyMoonScrap(Vector3 start_point_world, bool is_big_moonscrap)
	{
		Object o = Resources.Load(is_big_moonscrap ? "BigMoonFairyEffect" : "MoonFairyEffect");
		GameObject  copyObj = Instantiate(o) as GameObject;
		copyObj.transform.parent = transform;

		copyObj.transform.position	=	start_point_world;

        Object fairy = Resources.Load("FairyEffect");
        GameObject fairyObj = Instantiate(fairy) as GameObject;

        fairyObj.transform.parent = transform;
		TweenPosition tp	=	copyObj.GetComponent<TweenPosition> ();
		GameLogic.Singleton.m_moonPositionTweenData.SetToTweenPosition (tp);
		
		// Maps the world point from the game camera to viewport, then into the UI camera's world
		// space, so the tween starts where the scrap appears on screen.
		Vector3	pos	= m_camrea.WorldToViewportPoint (copyObj.transform.position);

		pos	= m_uiCamera.ViewportToWorldPoint (pos);
		tp.from = copyObj.transform.parent.transform.InverseTransformPoint(pos);
		
		tp.to	=	UIGameHead.mMoonBoard.position;
		tp.to	= copyObj.transform.parent.InverseTransformPoint(tp.to);

        fairyObj.transform.localPosition = tp.from;

		m_copyCount++;
		m_list.Add(copyObj);
        m_list.Add(fairyObj);
		
		tp.ResetToBeginning();
		tp.Play(true);
		tp.AddOnFinished(onPlayOver);
	}
	
	public	void	onPlayOver()
	{
		m_copyCount--;
		// Clears only when the last outstanding tween ends, so overlapping flights keep their
		// objects alive.
		if (m_copyCount <= 0)
		{
			clear();
		}
		UIWindowManager.Singleton.GetUIWindow<UIGameHead>().RefreshMoonLabel();
		
		GameLogic.Singleton.TryMoonScrapFTUE();
	}
	
	public	void	clear()
	{
		for (int i = 0; i < m_list.Count; ++i)
		{
			Destroy(m_list[i]);
		}
		m_list.Clear();
	}
	
	// Use this for initialization
	void Awake ()
	{
		m_instance = this;
	}
	
	void OnDestroy()
	{
		m_instance = null;
	}
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
