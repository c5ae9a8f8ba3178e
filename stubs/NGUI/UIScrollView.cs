// Stand-in for NGUI (Tasharen UI kit): UIScrollView.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	// Moves the contents; the clipping of the panel on this object follows so the view stays put
	public void MoveRelative (Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
		UIPanel panel = GetComponent<UIPanel>();

		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			panel.clipOffset = co;
		}
	}
}
