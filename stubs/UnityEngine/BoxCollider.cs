// Stand-in for UnityEngine (Unity engine): BoxCollider.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		// The ray, taken into the box's local space, against the box's slabs
		internal override bool Raycast(Ray ray, out float distance)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			// A ray starting inside the box hits it at distance 0 here; Unity's raycasts miss
			// colliders they start inside.
			float near = 0f, far = float.PositiveInfinity;
			distance = 0f;
			for (int axis = 0; axis < 3; axis++)
			{
				float min = center[axis] - size[axis] * 0.5f, max = center[axis] + size[axis] * 0.5f;
				if (d[axis] == 0f)
				{
					if (o[axis] < min || o[axis] > max) return false;
					continue;
				}
				float t1 = (min - o[axis]) / d[axis], t2 = (max - o[axis]) / d[axis];
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				if (t1 > near) near = t1;
				if (t2 < far) far = t2;
				if (near > far) return false;
			}
			distance = near;
			return true;
		}
	}
}
