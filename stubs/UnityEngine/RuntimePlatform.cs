// Stand-in for UnityEngine (Unity engine): RuntimePlatform.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		LinuxPlayer = 13,
	}
}
