using UnityEngine;

public class UIOnPress : MonoBehaviour {
	public float duration;
	public GameObject target;
	public string functionName;
	private float temp;
	private bool isPressedSign;
	// Use this for initialization
	void Awake () {
		temp = 0;
	}
	
	// Update is called once per frame
	void Update () {
		temp += Time.unscaledDeltaTime;
		if (isPressedSign && temp >= duration) {
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			temp = 0;
		}
	}

	public void onPress() {
		temp = 0;
		isPressedSign = true;
	}
	public void onClick() {
		if (temp <= duration) {
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			temp = 0;
		}
		isPressedSign = false;
	}
}
