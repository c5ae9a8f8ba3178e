// Stand-in for UnityEngine (Unity engine): CameraClearFlags.
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		Depth = 3,
		Nothing = 4,
	}
}
