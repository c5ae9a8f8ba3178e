// Stand-in for UnityEngine (Unity engine): MonoBehaviour.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_started;

		// Flag only: OnGUI is never called here
		public bool useGUILayout { get; set; } = true;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		// Runs the routine up to its first yield at once, then once a frame after Update
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutine.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			IEnumerator routine = (IEnumerator)Messages.Find(GetType(), methodName).Invoke(this, null);
			return Coroutine.Start(this, routine, methodName);
		}

		// Stops only the coroutine running this very enumerator
		public void StopCoroutine(IEnumerator routine)
		{
			Coroutine.Stop(this, c => c.m_routine == routine);
		}

		public void StopCoroutine(string methodName)
		{
			Coroutine.Stop(this, c => c.m_methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			Coroutine.Stop(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			InvokeRepeating(methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.s_invokes.Add(new Invocation(this, methodName, Time.time + time, repeatRate));
		}

		public void CancelInvoke()
		{
			Engine.s_invokes.RemoveAll(i => i.m_owner == this);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.s_invokes.RemoveAll(i => i.m_owner == this && i.m_methodName == methodName);
		}
	}
}
