// Stand-in for UnityEngine (Unity engine): Graphics.
namespace UnityEngine
{
	public static class Graphics
	{
		// Copies the source pixels into the destination, stretched to its size
		public static void Blit(Texture source, RenderTexture dest)
		{
			if (source == null || dest == null || source.m_width == 0 || source.m_height == 0) return;
			for (int y = 0; y < dest.m_height; y++)
			{
				int sy = y * source.m_height / dest.m_height;
				for (int x = 0; x < dest.m_width; x++)
				{
					int sx = x * source.m_width / dest.m_width;
					dest.m_pixels[y * dest.m_width + x] = source.m_pixels[sy * source.m_width + sx];
				}
			}
		}
	}
}
