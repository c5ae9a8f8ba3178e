// The start: a console host doing Unity's part for the game (boot object, scenes, frames, input).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string data = args.Length > 0 ? args[0] : (Environment.GetEnvironmentVariable("GAME_DATA") ?? "save");
		Host host = Host.Start(Path.GetFullPath(data), Console.Out);
		string line;
		while (!host.Quitted && (line = Console.ReadLine()) != null)
		{
			host.Run(line);
		}
		host.Stop();
		return 0;
	}
}
