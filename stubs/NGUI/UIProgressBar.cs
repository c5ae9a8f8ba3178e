// Stand-in for NGUI (Tasharen UI kit): UIProgressBar.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	// The bar whose onChange is running
	static public UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	float m_value = 1f;

	public float value
	{
		get { return m_value; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (m_value == val) return;

			m_value = val;

			if (enabled && gameObject.activeInHierarchy)
			{
				UIProgressBar before = current;
				current = this;
				EventDelegate.Execute(onChange);
				current = before;
			}
		}
	}
}
