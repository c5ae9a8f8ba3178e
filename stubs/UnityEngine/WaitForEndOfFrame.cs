// Stand-in for UnityEngine (Unity engine): WaitForEndOfFrame.
namespace UnityEngine
{
	// Resumes the coroutine at the end of the frame, after LateUpdate
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
