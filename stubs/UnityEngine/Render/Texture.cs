// Stand-in for UnityEngine (Unity engine): Texture.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;
		// Pixels row by row from the bottom; nothing draws them
		internal Color[] m_pixels = new Color[0];

		public int width
		{
			get { return m_width; }
		}

		public int height
		{
			get { return m_height; }
		}

		internal void Resize(int w, int h)
		{
			m_width = Math.Max(0, w);
			m_height = Math.Max(0, h);
			m_pixels = new Color[m_width * m_height];
		}
	}
}
