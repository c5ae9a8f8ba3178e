// Stand-in for UnityEngine (Unity engine): GUIStyle.
namespace UnityEngine
{
	public class GUIStyle
	{
		public int fontSize { get; set; }
	}
}
