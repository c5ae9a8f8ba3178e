/*
 * Blocks UI input with a full-screen collider while Block is true, and releases it by itself after
 * three seconds of unscaled time.
 */
using UnityEngine;

public class UIMask : MonoBehaviour {
	#region static
	static int m_count = 0;
	public BoxCollider m_collider;
	private static bool m_isBlock = false;
	#endregion

	/// <summary>
	/// The setter uses the live instance, so it may only be set once an instance has woken.
	/// </summary>
	public static bool Block {
		get {
			return m_isBlock;
		}
		set {
			m_isBlock = value;
			m_instance.updateVisible();
		}
	}

	private static UIMask m_instance = null;

	private float m_time;

	private void Awake() {
		m_instance = this;
		Block = false;
	}
	private void OnDestroy() {
		m_instance = null;
	}

	private void updateVisible() {
		m_collider.enabled = m_isBlock;
		// The timer resets only on unblocking. Setting Block to true again while already blocked
		// does not restart the three-second limit.
		if (!m_isBlock) {
			m_time = 0;
		}
	}

	private void Update() {
		if (m_isBlock) {
			// Unscaled time keeps the timeout running even when Time.timeScale is zero.
			m_time += Time.unscaledDeltaTime;
			if (m_time >= 3) {
				m_isBlock = false;
				m_count = 0;
				updateVisible();
			}
		}
	}
}
