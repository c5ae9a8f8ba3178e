// Starts the game as the player does, on a fresh save in a folder of its own, and feeds it commands.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable
{
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	public readonly StringWriter Output = new StringWriter();
	public Host Host;

	public Play()
	{
		Host = Host.Start(DataPath, Output);
	}

	// Runs the commands, one a line, and returns what they printed
	public string Run(params string[] lines)
	{
		int start = Output.GetStringBuilder().Length;
		foreach (string line in lines)
		{
			Host.Run(line);
		}
		return Output.ToString().Substring(start);
	}

	// The same save started again, as a second run of the player
	public void Restart()
	{
		Host.Stop();
		Host = Host.Start(DataPath, Output);
	}

	public void Dispose()
	{
		Host.Stop();
		EngineHost.Reset();
		Directory.Delete(DataPath, true);
	}
}
