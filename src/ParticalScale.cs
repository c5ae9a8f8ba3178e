/*
 * Sets up a particle renderer's material with the bump-texture shader and parameters, using the
 * render target as main texture, and also runs in the editor. Update re-runs initialisation if
 * Awake hasn't run, and sends the viewport center only in play mode.
 */
using UnityEngine;


[ExecuteInEditMode]
public class ParticalScale : MonoBehaviour
{
	public	Shader	m_shader;
	public	Texture2D	m_texture;
	
	public	Vector4	m_param	= new Vector4(0.5f, 0, 0, 0);
	
	Camera			m_camera;
	ParticleSystemRenderer	m_render;
	
	bool			m_hasInit;
	void Awake()
	{
		m_render	=	GetComponent<ParticleSystemRenderer>();
		// An existing material is kept and only gets the parameter and texture updates.
		if (m_render.sharedMaterial == null)
		{
			Material	mat	=	new Material(m_shader);
			mat.SetTexture("_BumpTex", m_texture);
			m_render.sharedMaterial	=	mat;
		}
		m_render.sharedMaterial.SetVector("_Param", m_param);
	
		Camera[]	cameras	=	Camera.allCameras;
		foreach (Camera c  in cameras)
		{
			if (c.name == "Camera")
			{
				m_camera	=	c;
				break;
			}
		}
	
		m_hasInit = true;
		m_render.sharedMaterial.mainTexture	=	CommonRenderTarget.m_texture;
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_hasInit == false)
			Awake();
		m_render.sharedMaterial.mainTexture	=	CommonRenderTarget.m_texture;
		
		Vector3	pos	= transform.position;
		pos	=	m_camera.WorldToViewportPoint(pos);
		if (Application.isPlaying)
			m_render.sharedMaterial.SetVector("_Center", pos); 
	}
}
