// Stand-in for UnityEngine (Unity engine): Collider.
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		// A disabled collider is not hit by rays
		public bool enabled { get; set; } = true;

		// Distance along the ray to where it enters the collider
		internal abstract bool Raycast(Ray ray, out float distance);
	}
}
