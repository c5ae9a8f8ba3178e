// Stand-in for UnityEngine (Unity engine): ParticleSystemRenderer.
namespace UnityEngine
{
	public class ParticleSystemRenderer : Renderer
	{
	}
}
