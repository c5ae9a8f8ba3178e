// Stand-in for UnityEngine (Unity engine): PrimitiveType.
namespace UnityEngine
{
	public enum PrimitiveType
	{
		Sphere = 0,
	}
}
