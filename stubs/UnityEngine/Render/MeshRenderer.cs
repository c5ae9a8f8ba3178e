// Stand-in for UnityEngine (Unity engine): MeshRenderer.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
