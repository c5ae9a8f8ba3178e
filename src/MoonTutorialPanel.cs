/*
 * Tutorial panel showing a moon count and text. Clicking starts an icon flight, and when it lands
 * the tutorial is told the moon step is done.
 */
using UnityEngine;


public class MoonTutorialPanel : MonoBehaviour
{
	public	SkillPanelTutorial	m_tutorial;
	
	public	UILabel		m_moonNumber;
	public	FlyIcon 	m_fly;
	public	UIButton	buyBtn;
	public	UILabel	m_des;
	public	GameObject	m_moonAnchor;
	
	public	UITweener[]	m_tweens;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public	void	onClick()
	{
		// Stays disabled until show runs again, so repeated clicks don't restart the flight.
		buyBtn.enabled	= false;
		m_fly.m_finishCallback	= onFinishFly;
		m_fly.startFly();
		m_moonAnchor.SetActive(false);
	}
	
	public	void	onFinishFly()
	{
		m_tutorial.onFinishMoon();
	}
	
	public	void	show(int num, string des)
	{
		m_moonNumber.text	=	num.ToString();
		m_des.text	= Localization.Get(des);
		
		buyBtn.enabled = true;
		m_moonAnchor.SetActive(true);
		
		for (int i = 0; i < m_tweens.Length; ++i)
		{
			m_tweens[i].PlayForward();
			// Rewinds and then replays each tween so it restarts from the beginning.
			m_tweens[i].ResetToBeginning();
			m_tweens[i].PlayForward();
		}
	}
}
