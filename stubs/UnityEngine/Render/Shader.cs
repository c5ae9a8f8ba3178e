// Stand-in for UnityEngine (Unity engine): Shader.
namespace UnityEngine
{
	public class Shader : Object
	{
	}
}
