// Stand-in for NGUI (Tasharen UI kit): UIInput.
using System.Collections.Generic;
using UnityEngine;

// The host types by setting value
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public int characterLimit = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string m_value = "";

	public string value
	{
		get { return m_value; }
		set
		{
			if (value == null) value = "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (m_value == value) return;

			m_value = value;
			if (label == null) label = GetComponentInChildren<UILabel>();
			if (label != null) label.text = value;
			// Unlike NGUI, no UIInput.current is set while onChange runs.
			EventDelegate.Execute(onChange);
		}
	}
}
