// Stand-in for UnityEngine (Unity engine): Animation.
namespace UnityEngine
{
	// Holds whether its default clip plays; no clip moves anything
	public class Animation : Behaviour
	{
		bool m_playing;

		public bool isPlaying
		{
			get { return m_playing; }
		}

		public bool Play()
		{
			m_playing = true;
			return true;
		}
	}
}
