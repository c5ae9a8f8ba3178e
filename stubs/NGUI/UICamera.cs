// Stand-in for NGUI (Tasharen UI kit): UICamera.
using System.Collections.Generic;
using UnityEngine;

// Holds the event cameras only; the host delivers clicks as OnPress(true), OnPress(false), OnClick
public class UICamera : MonoBehaviour
{
	static List<UICamera> m_list = new List<UICamera>();

	// Camera of the first enabled UICamera
	static public Camera mainCamera
	{
		get
		{
			for (int i = 0; i < m_list.Count; ++i)
			{
				UICamera cam = m_list[i];
				if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy) return cam.GetComponent<Camera>();
			}
			return null;
		}
	}

	protected void Awake () { m_list.Add(this); }

	protected void OnDestroy () { m_list.Remove(this); }
}
