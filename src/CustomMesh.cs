/*
 * Builds a vertical strip of m_cells cells. Each cell has eight vertices, in two rows of four,
 * which form separate left and right quads coloured by a gradient. Awake creates the mesh, and in
 * the editor, outside play mode, Update rebuilds it every frame. changeAngle folds cells
 * progressively by moving their outer vertices inward and back and darkening them, while changeUV
 * rewrites the UVs without touching the geometry.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomMesh : MonoBehaviour
{
	public float m_yMax = 1;
	public float m_yMin;
	public int m_cells = 20;
	public float m_uvWidth = 1;
	public bool m_hasSecondUV;
	public float m_yPivot = 0.5f;
	public Color m_topColor;
	public Color m_bottomColor;

	[Range(0, 1)]
	public float m_currentFactor = 1;
	/// <summary>
	/// Base vertex colours from the last rebuild; changeAngle always scales from these, so repeated
	/// calls do not compound.
	/// </summary>
	private Color[] m_colors;
	private MeshFilter m_filter;
	private Mesh m_mesh;
	void Awake()
	{
		m_filter = GetComponent<MeshFilter>();
		m_mesh = new Mesh();

		updateUV();

		m_filter.sharedMesh = m_mesh;
	}
	/// <summary>
	/// Last applied factor; it starts at 0, so a first changeAngle(0) leaves the mesh unchanged.
	/// </summary>
	float m_lastFactor;
	public void changeAngle(float f)
	{
		if (f > 2)
		{
			f = 2;
		}
		if (m_lastFactor != f)
		{
			Vector3[] vertices = m_mesh.vertices;
			Color[] colors = m_mesh.colors;
			for (int i = 0; i < m_cells; i++)
			{
				// Cells start folding 0.1 apart: with f = 0.5, cell 2 gets factor 0.3, so its
				// outer vertices move to x = ±0.15 and back to z = 0.35.
				float factor = f - i * 0.1f;
				factor = Mathf.Clamp(factor, 0, 1);
				float offset = 0.5f * factor;
				float depth = 0.5f * (1 - factor);
				int start = i * 8;
				// Only the outer vertices (0, 3, 4, 7) move, and the centre vertices stay on the
				// centre line; each cell's upper row uses that cell's factor, so rows at the same
				// height can differ.
				vertices[start] = new Vector3(-offset, vertices[start].y, depth);
				vertices[start + 3] = new Vector3(offset, vertices[start + 3].y, depth);

				vertices[start + 4] = new Vector3(-offset, vertices[start + 4].y, depth);
				vertices[start + 7] = new Vector3(offset, vertices[start + 7].y, depth);


				// The left half dims to at most half brightness, while the right half goes all the
				// way to black at factor 0.
				float colorFactor = factor / 2.0f + 0.5f;
				colors[start] = m_colors[start] * colorFactor;
				colors[start + 1] = m_colors[start + 1] * colorFactor;

				colors[start + 4] = m_colors[start + 4] * colorFactor;
				colors[start + 5] = m_colors[start + 5] * colorFactor;

				colors[start + 2] = m_colors[start + 2] * factor;
				colors[start + 3] = m_colors[start + 3] * factor;

				colors[start + 6] = m_colors[start + 6] * factor;
				colors[start + 7] = m_colors[start + 7] * factor;

			}
			m_mesh.vertices = vertices;
			m_mesh.colors = colors;
			m_lastFactor = f;
		}

	}


	public void changeUV()
	{
		float step = (m_yMax - m_yMin) / m_cells;
		float current = m_yMin;

		// Reads the existing UV array, so the mesh must already be built and m_cells must still
		// match its vertex count.
		Vector2[] uvs = m_mesh.uv;
		int j = 0;
		for (int i = 0; i < m_cells; i++)
		{
			uvs[j++] = new Vector2(0, current);
			uvs[j++] = new Vector2(m_uvWidth / 2, current);
			uvs[j++] = new Vector2(m_uvWidth / 2, current);
			uvs[j++] = new Vector2(m_uvWidth, current);

			current += step;
			uvs[j++] = new Vector2(0, current);
			uvs[j++] = new Vector2(m_uvWidth / 2, current);
			uvs[j++] = new Vector2(m_uvWidth / 2, current);
			uvs[j++] = new Vector2(m_uvWidth, current);
		}

		m_mesh.uv = uvs;


		if (m_hasSecondUV)
		{
			current = 0;
			step = 1.0f / m_cells;
			uvs = m_mesh.uv2;
			j = 0;
			for (int i = 0; i < m_cells; i++)
			{
				uvs[j++] = new Vector2(0, current);
				uvs[j++] = new Vector2(0.50f, current);
				uvs[j++] = new Vector2(0.50f, current);
				uvs[j++] = new Vector2(1, current);

				current += step;
				uvs[j++] = new Vector2(0, current);
				uvs[j++] = new Vector2(0.5f, current);
				uvs[j++] = new Vector2(0.5f, current);
				uvs[j++] = new Vector2(1, current);
			}

			m_mesh.uv1 = uvs;
		}
	}

	private void updateUV()
	{
		Vector3[] vertices = new Vector3[m_cells * 8];
		Vector2[] uv = new Vector2[vertices.Length];
		m_colors = new Color[vertices.Length];
		Vector3[] normals = new Vector3[vertices.Length];
		// Geometry is one unit tall, starting at -m_yPivot; with the default pivot of 0.5 it spans
		// -0.5 to 0.5, while v runs from m_yMin to m_yMax.
		float step = 1.0f / m_cells;
		float step_y = (m_yMax - m_yMin) / m_cells;
		float current = -m_yPivot;
		float current_y = m_yMin;
		int j = 0;
		int k = 0;
		for (int i = 0; i < m_cells; i++)
		{
			Color color = Color.Lerp(m_topColor, m_bottomColor, (float)i / (float)m_cells);

			vertices[k] = new Vector3(-0.5f, current, 0);
			uv[k] = new Vector2(0, current_y);
			m_colors[k] = color;
			normals[k] = new Vector3(0, 0, -1);
			k++;

			vertices[k] = new Vector3(0, current, 0);
			uv[k] = new Vector2(m_uvWidth / 2, current_y);
			m_colors[k] = color;
			normals[k] = new Vector3(0, 0, -1);
			k++;

			vertices[k] = new Vector3(0, current, 0);
			uv[k] = new Vector2(m_uvWidth / 2, current_y);
			m_colors[k] = color;
			normals[k] = new Vector3(0, 0, -1);
			k++;


			vertices[k] = new Vector3(0.5f, current, 0);
			uv[k] = new Vector2(m_uvWidth, current_y);
			m_colors[k] = color;
			normals[k] = new Vector3(0, 0, -1);

			current += step;

			current_y += step_y;

			color = Color.Lerp(m_topColor, m_bottomColor, (float)(i + 1) / (float)m_cells);

			k++;

			vertices[k] = new Vector3(-0.5f, current, 0);
			uv[k] = new Vector2(0, current_y);
			m_colors[k] = color;
			normals[k] = new Vector3(0, 0, -1);
			k++;

			vertices[k] = new Vector3(0, current, 0);
			uv[k] = new Vector2(m_uvWidth / 2, current_y);
			m_colors[k] = color;
			normals[k] = new Vector3(0, 0, -1);
			k++;

			vertices[k] = new Vector3(0, current, 0);
			uv[k] = new Vector2(m_uvWidth / 2, current_y);
			m_colors[k] = color;
			normals[k] = new Vector3(0, 0, -1);
			k++;

			vertices[k] = new Vector3(0.5f, current, 0);
			uv[k] = new Vector2(m_uvWidth, current_y);
			m_colors[k] = color;
			normals[k] = new Vector3(0, 0, -1);


			j++;
			k++;
		}

		// Each cell gets four triangles: the left quad from vertices 0, 1, 4 and 5, and a copy
		// shifted by 2 for the right quad from vertices 2, 3, 6 and 7; cells are emitted from last
		// to first.
		int[] tris = new int[m_cells * 4 * 3];
		j = m_cells - 1;
		k = 0;
		for (int i = j; i >= 0; i--)
		{
			int start = i * 8;
			tris[k++] = start;
			tris[k++] = start + 4;
			tris[k++] = start + 1;

			tris[k++] = start + 4;
			tris[k++] = start + 5;
			tris[k++] = start + 1;

			for (int xx = 0; xx < 6; xx++)
			{
				tris[k + xx] = tris[k + xx - 6] + 2;
			}


			k += 6;
		}

		m_mesh.vertices = vertices;
		m_mesh.uv = uv;
		m_mesh.colors = m_colors;
		m_mesh.normals = normals;
		m_mesh.triangles = tris;

		// The uv array is refilled only after it was assigned to the mesh above; when
		// m_hasSecondUV is false, the secondary channel receives the primary UVs.
		if (m_hasSecondUV)
		{
			current = 0.0f;
			step_y = 1.0f / m_cells;
			j = 0;
			k = 0;
			for (int i = 0; i < m_cells; i++)
			{
				uv[k++] = new Vector2(0, current);
				uv[k++] = new Vector2(0.50f, current);
				uv[k++] = new Vector2(0.50f, current);
				uv[k++] = new Vector2(1, current);

				current += step_y;

				uv[k++] = new Vector2(0, current);
				uv[k++] = new Vector2(0.5f, current);
				uv[k++] = new Vector2(0.5f, current);
				uv[k] = new Vector2(1, current);

				j++;
				k++;
			}
		}

		m_mesh.uv1 = uv;
	}

	void Start()
	{

	}

	void Update()
	{
		if (!Application.isPlaying)
		{
			updateUV();
		}
	}

	void OnDestroy()
	{
		DestroyImmediate(m_mesh);
	}
}
