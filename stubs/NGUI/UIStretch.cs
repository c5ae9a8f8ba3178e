// Stand-in for NGUI (Tasharen UI kit): UIStretch.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
		BasedOnHeight,
		FillKeepingRatio,
		FitInternalKeepingRatio,
	}

	public Style style = Style.None;

	// Sizes the widget on this object to the screen, as NGUI does without a container
	protected void Update ()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (style == Style.None || widget == null) return;

		float rectWidth = Screen.width;
		float rectHeight = Screen.height;
		float w = widget.width;
		float h = widget.height;

		if (style == Style.BasedOnHeight)
		{
			w = rectHeight;
			h = rectHeight;
		}
		else if (style == Style.FillKeepingRatio || style == Style.FitInternalKeepingRatio)
		{
			float sx = rectWidth / w;
			float sy = rectHeight / h;
			float s = ((sx > sy) == (style == Style.FillKeepingRatio)) ? sx : sy;
			w *= s;
			h *= s;
		}
		else
		{
			if (style != Style.Vertical) w = rectWidth;
			if (style != Style.Horizontal) h = rectHeight;
		}

		if (style != Style.Vertical) widget.width = Mathf.RoundToInt(w);
		if (style != Style.Horizontal) widget.height = Mathf.RoundToInt(h);
	}
}
