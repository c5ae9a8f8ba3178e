// Stand-in for NGUI (Tasharen UI kit): UIWidget.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
	public float aspectRatio = 1f;

	protected Color m_color = new Color(1f, 1f, 1f, 1f);
	protected int m_depth = 0;
	protected int m_width = 100;
	protected int m_height = 100;

	public Color color { get { return m_color; } set { m_color = value; } }

	public override float alpha
	{
		get { return m_color.a; }
		set { m_color.a = value; }
	}

	public int depth { get { return m_depth; } set { m_depth = value; } }

	/// <summary>
	/// NGUI raises a width below the widget's minimum and marks the widget changed; here any value,
	/// zero or negative too, is stored, and height behaves the same way.
	/// </summary>
	public int width { get { return m_width; } set { if (keepAspectRatio != AspectRatioSource.BasedOnHeight) SetDimensions(value, m_height); } }

	public int height { get { return m_height; } set { if (keepAspectRatio != AspectRatioSource.BasedOnWidth) SetDimensions(m_width, value); } }

	public void SetDimensions (int w, int h)
	{
		if (keepAspectRatio == AspectRatioSource.BasedOnWidth) h = Mathf.RoundToInt(w / aspectRatio);
		else if (keepAspectRatio == AspectRatioSource.BasedOnHeight) w = Mathf.RoundToInt(h * aspectRatio);
		m_width = w;
		m_height = h;
	}

	// Whole-pixel position and unit scale; sprites and textures also take their native size
	public virtual void MakePixelPerfect ()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 ls = transform.localScale;
		transform.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
	}
}
