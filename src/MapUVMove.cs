using UnityEngine;


public class MapUVMove : MonoBehaviour
{
	CustomMesh	m_mesh;

	public	float	m_factor;
	public	Transform m_offsetTarget;

	// Use this for initialization
	public	void Awake ()
	{
		m_mesh	=	GetComponent<CustomMesh>();
	}
	
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3	pos	= m_offsetTarget.localPosition;
		
		float	factor	=	pos.z * m_factor;
		
		m_mesh.m_yMax	=	factor;
		m_mesh.m_yMin	=	factor - 1;
		
		m_mesh.changeUV();
	}
}
