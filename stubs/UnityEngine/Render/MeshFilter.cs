// Stand-in for UnityEngine (Unity engine): MeshFilter.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		Mesh m_sharedMesh;
		[System.NonSerialized] Mesh m_mesh;

		public Mesh sharedMesh
		{
			get { return m_sharedMesh; }
			set { m_sharedMesh = value; m_mesh = null; }
		}

		// The first access makes this filter's own copy of the shared mesh
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null)
				{
					m_mesh = new Mesh();
					if (m_sharedMesh != null)
					{
						m_mesh.name = m_sharedMesh.name + " Instance";
						m_mesh.vertices = m_sharedMesh.vertices;
						m_mesh.normals = m_sharedMesh.normals;
						m_mesh.uv = m_sharedMesh.uv;
						m_mesh.uv2 = m_sharedMesh.uv2;
						m_mesh.colors = m_sharedMesh.colors;
						m_mesh.triangles = m_sharedMesh.triangles;
					}
					m_sharedMesh = m_mesh;
				}
				return m_mesh;
			}
			set { m_mesh = value; m_sharedMesh = value; }
		}
	}
}
