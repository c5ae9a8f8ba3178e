// Stand-in for NGUI (Tasharen UI kit): UIForwardEvents.
using UnityEngine;

// Passes the press and click events this object receives on to target
public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;

	protected void OnPress (bool isPressed)
	{
		if (target != null) target.SendMessage("OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
	}

	protected void OnClick ()
	{
		if (target != null) target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}
