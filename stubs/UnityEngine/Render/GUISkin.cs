// Stand-in for UnityEngine (Unity engine): GUISkin.
namespace UnityEngine
{
	public class GUISkin : Object
	{
		public GUIStyle button { get; set; } = new GUIStyle();
	}
}
