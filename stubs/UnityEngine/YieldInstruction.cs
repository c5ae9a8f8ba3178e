// Stand-in for UnityEngine (Unity engine): YieldInstruction.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
