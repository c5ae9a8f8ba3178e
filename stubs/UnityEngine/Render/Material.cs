// Stand-in for UnityEngine (Unity engine): Material.
using System.Collections.Generic;

namespace UnityEngine
{
	// Holds its shader and property values; nothing draws with them
	public class Material : Object
	{
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();
		Dictionary<string, float> m_floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();

		public Shader shader;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_vectors = new Dictionary<string, Vector4>(source.m_vectors);
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public void SetColor(string propertyName, Color color)
		{
			m_colors[propertyName] = color;
		}

		public Vector4 GetVector(string propertyName)
		{
			Vector4 v;
			return m_vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero;
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			m_vectors[propertyName] = vector;
		}

		public float GetFloat(string propertyName)
		{
			float f;
			return m_floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetFloat(string propertyName, float value)
		{
			m_floats[propertyName] = value;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_textures[propertyName] = texture;
		}
	}
}
