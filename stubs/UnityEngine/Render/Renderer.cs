// Stand-in for UnityEngine (Unity engine): Renderer.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_sharedMaterial;
		[System.NonSerialized] Material m_material;

		public Material sharedMaterial
		{
			get { return m_sharedMaterial; }
			set { m_sharedMaterial = value; m_material = null; }
		}

		// The first access makes this renderer's own copy of the shared material (a fresh one when none is set)
		public Material material
		{
			get
			{
				if (m_material == null)
				{
					if (m_sharedMaterial != null)
					{
						m_material = new Material(m_sharedMaterial);
						m_material.name = m_sharedMaterial.name + " (Instance)";
					}
					else
					{
						m_material = new Material((Shader)null);
						m_material.name = "Default-Material (Instance)";
					}
					m_sharedMaterial = m_material;
				}
				return m_material;
			}
			set { m_material = value; m_sharedMaterial = value; }
		}
	}
}
