/*
 * Stores the camera's latest source image in a static field and copies it unchanged to the
 * destination each frame.
 */
using UnityEngine;

public class CommonRenderTarget : MonoBehaviour
{

	public static RenderTexture m_texture = null;
	public static CommonRenderTarget mInstance;
	void Awake()
	{
		if (mInstance == null)
		{
			mInstance = this;
		}
	}

	void Start()
	{
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		m_texture = source;
		Graphics.Blit(source, destination);
	}
}
