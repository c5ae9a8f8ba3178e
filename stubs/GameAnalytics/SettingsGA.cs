// Stand-in for GameAnalytics (old GA Unity SDK): GA.SettingsGA.
namespace GA
{
	public static class SettingsGA
	{
		public static bool IsSendToTwoTargets;
		public static string GameKey;
		public static string SecretKey;

		public static void SetKeys(string gameKey, string secretKey)
		{
			GameKey = gameKey;
			SecretKey = secretKey;
		}
	}
}
