using UnityEngine;

public class GoldCloudPos : MonoBehaviour {

	void Awake () {
        UICloudsDropItems.vecArray.Add(transform.localPosition);
	}
}
