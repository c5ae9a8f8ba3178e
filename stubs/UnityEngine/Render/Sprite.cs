// Stand-in for UnityEngine (Unity engine): Sprite.
namespace UnityEngine
{
	public class Sprite : Object
	{
	}
}
