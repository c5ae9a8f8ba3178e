using UnityEngine;

public class SimpleInteractionPlayer : MonoBehaviour 
{
	public string				animatorState;
	
	private Animator 		m_animator;
	
	void Awake () 
	{
		// cache the animator component
		m_animator = GetComponent<Animator>();
	}
	
	void Start () 
	{
		
	}
	
	void OnTap()
	{
		// play the animation
		m_animator.Play (animatorState);
	}
	
	void OnDestroy()
	{
		
	}
}
