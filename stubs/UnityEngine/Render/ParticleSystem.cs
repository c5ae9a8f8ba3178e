// Stand-in for UnityEngine (Unity engine): ParticleSystem.
namespace UnityEngine
{
	// Holds its settings and whether it plays; no particle is simulated
	public class ParticleSystem : Component
	{
		bool m_playing;

		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;

		public bool isPlaying
		{
			get { return m_playing; }
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			if (!withChildren)
			{
				m_playing = true;
				return;
			}
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
			{
				ps.m_playing = true;
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			if (!withChildren)
			{
				m_playing = false;
				return;
			}
			foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
			{
				ps.m_playing = false;
			}
		}
	}
}
