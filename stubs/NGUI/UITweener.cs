// Stand-in for NGUI (Tasharen UI kit): UITweener.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool m_started = false;
	float m_delayLeft = 0f;
	float m_duration = 0f;
	float m_amountPerDelta = 1000f;
	float m_factor = 0f;

	// Signed step per second: +1/duration forward, -1/duration in reverse
	float amountPerDelta
	{
		get
		{
			if (m_duration != duration)
			{
				m_duration = duration;
				m_amountPerDelta = Mathf.Abs((duration > 0f) ? 1f / duration : 1000f) * Mathf.Sign(m_amountPerDelta);
			}
			return m_amountPerDelta;
		}
	}

	public float tweenFactor { get { return m_factor; } set { m_factor = Mathf.Clamp01(value); } }

	protected void Update ()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;

		// The delay counts from the first update after a start or reset
		if (!m_started)
		{
			m_started = true;
			m_delayLeft = delay;
		}
		else if (m_delayLeft > 0f) m_delayLeft -= delta;

		if (m_delayLeft > 0f) return;

		m_factor += amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (m_factor > 1f) m_factor -= Mathf.Floor(m_factor);
		}
		else if (style == Style.PingPong)
		{
			if (m_factor > 1f)
			{
				m_factor = 1f - (m_factor - Mathf.Floor(m_factor));
				m_amountPerDelta = -m_amountPerDelta;
			}
			else if (m_factor < 0f)
			{
				m_factor = -m_factor;
				m_factor -= Mathf.Floor(m_factor);
				m_amountPerDelta = -m_amountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || m_factor > 1f || m_factor < 0f))
		{
			m_factor = Mathf.Clamp01(m_factor);
			Sample(m_factor, true);
			enabled = false;
			// NGUI points UITweener.current at this tween while these callbacks run; no such field
			// is set here.
			EventDelegate.Execute(new List<EventDelegate>(onFinished));
		}
		else Sample(m_factor, false);
	}

	protected void OnDisable () { m_started = false; }

	public void SetOnFinished (EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }

	public void AddOnFinished (EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }

	public void Sample (float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		OnUpdate((animationCurve != null) ? animationCurve.Evaluate(val) : val, isFinished);
	}

	public void Play () { Play(true); }

	public void PlayForward () { Play(true); }

	public void PlayReverse () { Play(false); }

	public void Play (bool forward)
	{
		m_amountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) m_amountPerDelta = -m_amountPerDelta;
		enabled = true;
		Update();
	}

	// Back to the start of the current direction, applied at once
	public void ResetToBeginning ()
	{
		m_started = false;
		m_factor = (amountPerDelta < 0f) ? 1f : 0f;
		Sample(m_factor, false);
	}

	// Gets or adds a T on go, set to run once forward from the start over duration
	static protected T Begin<T> (GameObject go, float duration) where T : UITweener
	{
		// NGUI prefers a T whose tweenGroup is 0, adding one if there is none; this takes the
		// first T, whatever its group.
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();

		// NGUI's Begin also clears onFinished, but here handlers added by an earlier use stay and
		// run again when this tween ends.
		comp.m_started = false;
		comp.duration = duration;
		comp.m_factor = 0f;
		comp.m_amountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
		comp.enabled = true;
		return comp;
	}

	abstract protected void OnUpdate (float factor, bool isFinished);
}
