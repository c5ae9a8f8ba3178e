// Stand-in for UnityEngine (Unity engine): GUILayout.
namespace UnityEngine
{
	// Draws nothing
	public class GUILayout
	{
		public static void Label(string text)
		{
		}
	}
}
