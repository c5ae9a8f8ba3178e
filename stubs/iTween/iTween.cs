// Stand-in for iTween (tweening library): iTween.
using System;
using UnityEngine;

// Added to the target, it moves the target's world position to the given point over the given time
// with iTween's default easing (easeOutExpo), then removes itself
public class iTween : MonoBehaviour
{
	Vector3 m_from;
	Vector3 m_to;
	float m_time;
	float m_elapsed;
	bool m_started;

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		// a new move replaces the one running on the same object
		foreach (iTween old in target.GetComponents<iTween>())
		{
			old.enabled = false;
			Destroy(old);
		}
		iTween tween = target.AddComponent<iTween>();
		tween.m_to = position;
		tween.m_time = time;
	}

	void Update()
	{
		if (!m_started)
		{
			m_from = transform.position;
			m_started = true;
		}
		m_elapsed += Time.deltaTime;
		if (m_time <= 0f || m_elapsed >= m_time)
		{
			transform.position = m_to;
			enabled = false;
			Destroy(this);
			return;
		}
		float t = m_elapsed / m_time;
		transform.position = Vector3.LerpUnclamped(m_from, m_to, 1f - (float)Math.Pow(2, -10 * t));
	}
}
