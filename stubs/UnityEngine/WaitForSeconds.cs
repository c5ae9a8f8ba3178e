// Stand-in for UnityEngine (Unity engine): WaitForSeconds.
namespace UnityEngine
{
	// Resumes the coroutine after the given seconds of scaled time
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}
}
