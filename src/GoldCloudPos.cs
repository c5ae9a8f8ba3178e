/*
 * Adds this object's local position to UICloudsDropItems.goldCloudPositions when it wakes.
 */
using UnityEngine;

public class GoldCloudPos : MonoBehaviour {

	void Awake () {
        UICloudsDropItems.goldCloudPositions.Add(transform.localPosition);
	}
}
