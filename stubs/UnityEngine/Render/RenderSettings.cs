// Stand-in for UnityEngine (Unity engine): RenderSettings.
namespace UnityEngine
{
	/// <summary>
	/// Values are only stored; nothing renders fog or ambient light.
	/// </summary>
	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogStartDistance { get; set; } = 0f;
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}
}
