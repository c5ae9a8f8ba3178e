// Stand-in for UnityEngine (Unity engine): Application.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static string s_persistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
		internal static string s_loadedLevelName = "";
		internal static bool s_quitRequested;

		// What OpenURL was asked to open (no browser here)
		public static readonly List<string> OpenedURLs = new List<string>();

		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }

		public static bool isPlaying
		{
			get { return true; }
		}

		// Set through EngineHost.PersistentDataPath
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(s_persistentDataPath);
				return s_persistentDataPath;
			}
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
				return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		// The language of the current culture
		public static SystemLanguage systemLanguage
		{
			get
			{
				CultureInfo c = CultureInfo.CurrentUICulture;
				while (!c.IsNeutralCulture && !c.Equals(CultureInfo.InvariantCulture)) c = c.Parent;
				SystemLanguage language;
				string name = c.EnglishName.Split(' ')[0];
				return Enum.TryParse(name, out language) ? language : SystemLanguage.Unknown;
			}
		}

		public static string loadedLevelName
		{
			get { return s_loadedLevelName; }
		}

		public static bool isLoadingLevel
		{
			get { return Engine.IsLoading; }
		}

		// Scenes are the builders registered with EngineHost.RegisterScene; a load takes effect at the end of the frame
		public static void LoadLevel(string name)
		{
			Engine.LoadScene(name, false);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return Engine.LoadScene(levelName, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Engine.LoadScene(levelName, true);
		}

		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
		}

		// The host ends its loop when it sees EngineHost.QuitRequested
		public static void Quit()
		{
			s_quitRequested = true;
		}
	}
}
