/*
 * On Awake, if a UIStretch is present, it is set to stretch horizontally and the UITexture keeps a
 * fixed aspect ratio driven by width.
 */
using UnityEngine;

public class AdjustStretchType : MonoBehaviour {

	// Use this for initialization
	void Awake () 
	{
		UIStretch aStretch = gameObject.GetComponent<UIStretch>();

		UITexture texture = gameObject.GetComponent<UITexture>();

		if( aStretch != null)
		{
			aStretch.style = UIStretch.Style.Horizontal;

			texture.aspectRatio = 0.5649123f;

			texture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		}
	}
}
