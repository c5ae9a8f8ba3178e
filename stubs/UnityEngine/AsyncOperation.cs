// Stand-in for UnityEngine (Unity engine): AsyncOperation.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;

		public bool isDone
		{
			get { return m_done; }
		}

		public float progress
		{
			get { return m_done ? 1f : 0f; }
		}
	}
}
