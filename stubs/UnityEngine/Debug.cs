// Stand-in for UnityEngine (Unity engine): Debug.
using System;

namespace UnityEngine
{
	// Errors go to standard error; plain logs too when the GAME_LOG environment variable is set
	public static class Debug
	{
		static readonly bool s_verbose = Environment.GetEnvironmentVariable("GAME_LOG") != null;

		// The player is a release build
		public static bool isDebugBuild
		{
			get { return false; }
		}

		public static void Log(object message)
		{
			if (s_verbose) Console.Error.WriteLine(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			if (s_verbose) Console.Error.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("Exception: " + exception);
		}
	}
}
