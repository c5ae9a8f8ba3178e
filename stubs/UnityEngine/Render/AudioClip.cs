// Stand-in for UnityEngine (Unity engine): AudioClip.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
