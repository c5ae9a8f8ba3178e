// Stand-in for UnityEngine (Unity engine): SpriteRenderer.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Vector2 size { get; set; }
	}
}
