// Stand-in for NGUI (Tasharen UI kit): EventDelegate.
using System.Collections.Generic;

/// <summary>
/// Holds a code callback only; NGUI's EventDelegate also stores a target and method name chosen in
/// the inspector.
/// </summary>
[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	Callback m_callback;

	public EventDelegate (Callback call) { m_callback = call; }

	public bool Execute ()
	{
		if (m_callback == null) return false;
		m_callback();
		return true;
	}

	static public void Execute (List<EventDelegate> list)
	{
		if (list == null) return;

		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];

			if (del != null)
			{
				del.Execute();

				// The callback may have changed the list
				if (i >= list.Count) break;
				if (list[i] != del) continue;
			}
			++i;
		}
	}

	static public void Set (List<EventDelegate> list, Callback callback)
	{
		if (list == null) return;
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	static public EventDelegate Add (List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;

		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null && del.m_callback == callback) return del;
		}

		EventDelegate ed = new EventDelegate(callback);
		list.Add(ed);
		return ed;
	}

	static public bool Remove (List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;

		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];

			if (del != null && del.m_callback == callback)
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
