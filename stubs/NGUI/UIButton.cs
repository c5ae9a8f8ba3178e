// Stand-in for NGUI (Tasharen UI kit): UIButton.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	UISprite m_sprite;
	string m_normalSprite;

	// Off when the script is disabled or its collider is; a button without a collider counts its script only
	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return (col == null || col.enabled);
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
			if (!m_initDone) OnInit();
			UpdateColor(value);
		}
	}

	// Sprite shown by the UISprite on this object
	public string normalSprite
	{
		get
		{
			if (!m_initDone) OnInit();
			return m_normalSprite;
		}
		set
		{
			if (!m_initDone) OnInit();
			m_normalSprite = value;
			if (m_sprite != null) m_sprite.spriteName = value;
		}
	}

	protected override void OnInit ()
	{
		base.OnInit();
		m_sprite = m_widget as UISprite;
		if (m_sprite != null) m_normalSprite = m_sprite.spriteName;
	}

	// Sent by UICamera (here: the host) when the object is clicked
	protected virtual void OnClick ()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
