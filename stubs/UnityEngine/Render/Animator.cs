// Stand-in for UnityEngine (Unity engine): Animator.
namespace UnityEngine
{
	// Holds the state it was sent to and its speed; no clip moves anything
	public class Animator : Behaviour
	{
		public float speed { get; set; } = 1f;

		string m_stateName;
		int m_layer;
		float m_normalizedTime;

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			m_stateName = stateName;
			m_layer = layer;
			m_normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}
	}
}
