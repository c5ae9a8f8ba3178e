/*
 * Sends functionName to target once on a short click, and repeatedly while held: every duration
 * seconds of unscaled time after the press.
 */
using UnityEngine;

public class UIOnPress : MonoBehaviour {
	public float duration;
	public GameObject target;
	public string functionName;
	private float elapsed;
	private bool isPressedSign;
	// Use this for initialization
	void Awake () {
		elapsed = 0;
	}
	
	// Update is called once per frame
	void Update () {
		elapsed += Time.unscaledDeltaTime;
		// While the press is held, the message fires each time elapsed reaches duration, and
		// elapsed restarts from zero.
		if (isPressedSign && elapsed >= duration) {
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			elapsed = 0;
		}
	}

	public void onPress() {
		elapsed = 0;
		isPressedSign = true;
	}
	public void onClick() {
		// On release, the message fires if no more than duration has passed since the press or the
		// last repeat.
		if (elapsed <= duration) {
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			elapsed = 0;
		}
		isPressedSign = false;
	}
}
