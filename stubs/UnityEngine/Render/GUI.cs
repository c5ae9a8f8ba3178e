// Stand-in for UnityEngine (Unity engine): GUI.
namespace UnityEngine
{
	// Draws nothing: no control is ever clicked or edited
	public class GUI
	{
		public static Color contentColor { get; set; } = Color.white;
		public static GUISkin skin { get; set; } = new GUISkin();

		public static bool Button(Rect position, string text)
		{
			return false;
		}

		public static void Label(Rect position, string text)
		{
		}

		public static string TextField(Rect position, string text)
		{
			return text;
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			return value;
		}
	}
}
