// Stand-in for UnityEngine (Unity engine): Screen.
namespace UnityEngine
{
	// A portrait phone screen
	public static class Screen
	{
		public static int width
		{
			get { return 640; }
		}

		public static int height
		{
			get { return 960; }
		}
	}
}
