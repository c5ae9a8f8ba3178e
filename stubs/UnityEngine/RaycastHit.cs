// Stand-in for UnityEngine (Unity engine): RaycastHit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		Collider m_collider;
		Vector3 m_point;
		float m_distance;

		internal RaycastHit(Collider collider, Vector3 point, float distance)
		{
			m_collider = collider;
			m_point = point;
			m_distance = distance;
		}

		public Collider collider
		{
			get { return m_collider; }
		}

		public Transform transform
		{
			get { return m_collider == null ? null : m_collider.transform; }
		}

		public Vector3 point
		{
			get { return m_point; }
		}

		public float distance
		{
			get { return m_distance; }
		}
	}
}
