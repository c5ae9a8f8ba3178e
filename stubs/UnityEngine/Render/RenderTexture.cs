// Stand-in for UnityEngine (Unity engine): RenderTexture.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			Resize(width, height);
		}
	}
}
