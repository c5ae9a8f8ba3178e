/*
 * Drives a bump-texture shader on this mesh, using the shared render target as main texture and
 * feeding it this object's viewport position under the camera named CameraUI each frame.
 */
using UnityEngine;


public class MeshShakeWave : MonoBehaviour
{
	public	Shader	m_shader;
	public	Texture2D	m_texture;
	
	public	float	m_param;
	
	Camera			m_camera;
	MeshRenderer	m_render;
	
	void Awake()
	{
		m_render	=	GetComponent<MeshRenderer>();
		Material	mat	=	new Material(m_shader);
		mat.SetTexture("_BumpTex", m_texture);
		m_render.sharedMaterial	=	mat;
		
		Camera[]	cameras	=	Camera.allCameras;
		foreach (Camera c  in cameras)
		{
			// Awake must find this camera, because Update uses it without a check.
			if (c.name == "CameraUI")
			{
				m_camera	=	c;
				break;
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		m_render.sharedMaterial.mainTexture	=	CommonRenderTarget.m_texture;
		
		Vector4	worldPos;
		
		Vector3	pos	=	transform.position;
		pos	=	m_camera.WorldToViewportPoint(pos);
		worldPos	= pos;
		
		// w carries the tunable parameter next to viewport x, y and depth.
		worldPos.w	= m_param;
		
		m_render.sharedMaterial.SetVector("_Center", worldPos);
	}
}
