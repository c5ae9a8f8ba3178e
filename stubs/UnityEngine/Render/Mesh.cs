// Stand-in for UnityEngine (Unity engine): Mesh.
namespace UnityEngine
{
	// Holds its arrays; the getters hand out copies as Unity does
	public class Mesh : Object
	{
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Vector2[] m_uv2 = new Vector2[0];
		Color[] m_colors = new Color[0];
		int[] m_triangles = new int[0];

		public Mesh()
		{
			name = "";
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set { m_vertices = (Vector3[])value.Clone(); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_normals.Clone(); }
			set { m_normals = (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_uv.Clone(); }
			set { m_uv = (Vector2[])value.Clone(); }
		}

		// Unity 4: uv1 is the old name of the second UV set, uv2
		public Vector2[] uv1
		{
			get { return uv2; }
			set { uv2 = value; }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])m_uv2.Clone(); }
			set { m_uv2 = (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])m_colors.Clone(); }
			set { m_colors = (Color[])value.Clone(); }
		}

		public int[] triangles
		{
			get { return (int[])m_triangles.Clone(); }
			set { m_triangles = (int[])value.Clone(); }
		}
	}
}
