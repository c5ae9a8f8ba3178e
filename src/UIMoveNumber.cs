/*
 * On Start, shifts this object by the configured x and y offsets, but only when the current
 * language is English.
 */
using UnityEngine;

public class UIMoveNumber : MonoBehaviour {
	public float m_offset;
	public float m_yOffset;
	private Transform m_tran;
	// Use this for initialization
	void Start () {
		m_tran = transform;
		if (CapsAppLaugher.Instance.CurLanguage == Language.English) {
			Vector3 w = m_tran.localPosition;
			w.x += m_offset;
			w.y += m_yOffset;
			m_tran.localPosition = w;
		}
	}
}
