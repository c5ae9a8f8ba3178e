/*
 * Shakes a set of transforms for a fixed span of real time. AddAShake sets the strength, duration
 * and step interval, and Update, called repeatedly, removes the previous offset before it applies
 * a new one, so the elements end where they started.
 */
using UnityEngine;

public class UIShaker {
	public Transform[] ShakeTransforms;
	
	float m_shakeStartTime;
	float m_shakeTime;
	float m_shakeLevel;
	float m_shakeInterval;
	float m_lastShakeTime;
	Vector2 m_lastShakePos;
	int m_lastShakeDir;
	bool m_bStart;

	public UIShaker ()
	{
		
	}
	
	/// <summary>
	/// Frequency is steps per second, so 20 gives a 0.05-second interval; setting the last step
	/// time to zero lets the first Update step at once.
	/// </summary>
	public void AddAShake(float level, float time, float frequency)
	{
		m_shakeStartTime = Timer.GetRealTimeSinceStartUp();
		m_shakeLevel = level;
		m_shakeTime = time;
		m_lastShakeTime = 0.0f;
		m_bStart = true;
		m_lastShakeDir = 1;
		m_shakeInterval = 1.0f / frequency;
		
		foreach(Transform t in ShakeTransforms)
		{
			t.localPosition = new Vector3(t.localPosition.x - m_lastShakePos.x, t.localPosition.y - m_lastShakePos.y, t.localPosition.z);
		}
		m_lastShakePos = Vector2.zero;
	}
	
	public void Update()
	{
		if(m_bStart)
		{
			if(Timer.GetRealTimeSinceStartUp() - m_shakeStartTime < m_shakeTime)
			{
				if(Timer.GetRealTimeSinceStartUp() - m_lastShakeTime > m_shakeInterval)
				{
					foreach(Transform t in ShakeTransforms)
					{
						t.localPosition = new Vector3(t.localPosition.x - m_lastShakePos.x, t.localPosition.y - m_lastShakePos.y, t.localPosition.z);
					}
					
					m_lastShakeTime = Timer.GetRealTimeSinceStartUp();
					if(m_lastShakeDir == 1)
					{
						m_lastShakeDir = -1;
					}
					else
					{
						m_lastShakeDir = 1;
					}
					
					int randX = Random.Range(-1, 2);
					// With level 0.5 the vertical offset is ±10 and the sideways offset is at most
					// 5 units.
					m_lastShakePos = new Vector2(randX * m_shakeLevel * 10, m_lastShakeDir * m_shakeLevel * 20);
					foreach(Transform t in ShakeTransforms)
					{
						t.localPosition = new Vector3(t.localPosition.x + m_lastShakePos.x, t.localPosition.y + m_lastShakePos.y, t.localPosition.z);
					}
				}
			}
			else
			{
				// Time has run out, so the last offset is undone and the shake stops.
				foreach(Transform t in ShakeTransforms)
				{
					t.localPosition = new Vector3(t.localPosition.x - m_lastShakePos.x, t.localPosition.y - m_lastShakePos.y, t.localPosition.z);
				}
				m_bStart = false;
				m_lastShakePos = Vector2.zero;
			}
		}
	}
}
