/*
 * Gives this mesh its own material built from m_shader with the bump texture, and each frame feeds
 * it the shared render target and this object's viewport position as _Center; the material is
 * destroyed with the object.
 */
using UnityEngine;

public class ShakeWave : MonoBehaviour 
{
	public Shader m_shader;
	MeshRenderer m_render;

	public Texture m_texture;

	public Camera m_camera;

	void Awake()
	{
		m_render = GetComponent<MeshRenderer>();

		m_render.sharedMaterial = new Material(m_shader);
        

		m_render.sharedMaterial.SetTexture("_BumpTex", m_texture);
	} 
	// Use this for initialization
	void Start () {
	    

	}
	
	// Update is called once per frame
	void Update () {

        m_render.sharedMaterial.mainTexture = CommonRenderTarget.m_texture;

		Vector3 v = transform.position;

		v = m_camera.WorldToViewportPoint(v);

		m_render.sharedMaterial.SetVector("_Center", v);
	}

	void OnDestroy()
	{
		Destroy(m_render.sharedMaterial);
	}
}
