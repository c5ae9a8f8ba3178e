// Stand-in for NGUI (Tasharen UI kit): UIDragScrollView.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	// Without one set, the nearest scroll view up the hierarchy
	protected void OnEnable ()
	{
		for (Transform t = transform; scrollView == null && t != null; t = t.parent)
			scrollView = t.GetComponent<UIScrollView>();
	}
}
