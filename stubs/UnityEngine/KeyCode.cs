// Stand-in for UnityEngine (Unity engine): KeyCode.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		Mouse0 = 323,
	}
}
