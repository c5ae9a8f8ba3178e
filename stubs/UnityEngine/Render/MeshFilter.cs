// Stand-in for UnityEngine (Unity engine): MeshFilter.
namespace UnityEngine
{
	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}
}
