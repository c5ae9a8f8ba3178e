// Stand-in for UnityEngine (Unity engine): Coroutine.
using System;
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal bool m_done;
		// What the routine last yielded, the frame it did and, for WaitForSeconds, the time to resume
		internal object m_wait;
		int m_frame;
		float m_until;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_owner = owner;
			m_routine = routine;
			m_methodName = methodName;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine, methodName);
			Engine.s_coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in Engine.s_coroutines)
			{
				if (c.m_owner == owner && match(c)) c.m_done = true;
			}
		}

		internal bool Ready(bool endOfFrame)
		{
			if (m_wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || m_frame >= Time.frameCount) return false;
			if (m_wait is WaitForSeconds) return Time.time >= m_until;
			if (m_wait is Coroutine) return ((Coroutine)m_wait).m_done;
			if (m_wait is AsyncOperation) return ((AsyncOperation)m_wait).isDone;
			if (m_wait is WWW) return ((WWW)m_wait).isDone;
			// Unity resumes after WaitForFixedUpdate right after FixedUpdate; this stub treats
			// that and any other unlisted yielded value as a one-frame wait, resumed after Update.
			return true;
		}

		internal void Step()
		{
			bool more;
			try
			{
				more = m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				m_done = true;
				return;
			}
			object current = m_routine.Current;
			m_frame = Time.frameCount;
			if (current is WaitForSeconds) m_until = Time.time + ((WaitForSeconds)current).m_seconds;
			// A nested routine runs as a coroutine of its own that this one waits for
			if (current is IEnumerator) current = m_owner.StartCoroutine((IEnumerator)current);
			m_wait = current;
		}
	}
}
