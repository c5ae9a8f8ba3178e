// Stand-in for NGUI (Tasharen UI kit): UILocalize.
using System.Collections.Generic;
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	static List<UILocalize> m_list = new List<UILocalize>();

	public string key;

	bool m_started = false;

	protected void OnEnable ()
	{
		m_list.Add(this);
		if (m_started) OnLocalize();
	}

	protected void OnDisable () { m_list.Remove(this); }

	protected void Start ()
	{
		m_started = true;
		OnLocalize();
	}

	// What UIRoot.Broadcast("OnLocalize") reaches in NGUI: every enabled UILocalize
	static internal void LocalizeAll ()
	{
		foreach (UILocalize loc in m_list.ToArray()) if (loc.m_started) loc.OnLocalize();
	}

	protected void OnLocalize ()
	{
		UILabel lbl = GetComponent<UILabel>();

		// No key: the label's own text is the key
		if (string.IsNullOrEmpty(key) && lbl != null) key = lbl.text;
		if (!string.IsNullOrEmpty(key) && lbl != null) lbl.text = Localization.Get(key);
	}
}
