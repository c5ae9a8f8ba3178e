// Stand-in for UnityEngine (Unity engine): Physics.
using System.Collections.Generic;

namespace UnityEngine
{
	// Rays against the enabled colliders of active objects, nearest first
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return RaycastAll(ray, float.PositiveInfinity);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			// No layer is skipped here, whereas Unity's default layer mask leaves out the Ignore
			// Raycast layer.
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				float distance;
				if (c.enabled && c.Raycast(ray, out distance) && distance <= maxDistance)
				{
					hits.Add(new RaycastHit(c, ray.origin + ray.direction * distance, distance));
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
