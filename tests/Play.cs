// Starts the game as the player does, on a fresh save in a folder of its own, and feeds it commands.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Facebook;
using KiiCorp.Cloud.Storage;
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
		NewProcess();
		Host = Host.Start(DataPath, Output);
	}

	// What a new process of the player starts with: every static field of the game from its declared
	// value, no Facebook or Kii session, billing unpaid
	public static void NewProcess()
	{
		Type[] types = typeof(GlobalVars).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToArray();
		foreach (Type type in types)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!field.IsLiteral && !field.IsInitOnly)
				{
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				}
			}
		}
		foreach (Type type in types.Where(t => t.TypeInitializer != null))
		{
			DynamicMethod init = new DynamicMethod("Init" + type.Name, null, Type.EmptyTypes, typeof(Play).Module, true);
			ILGenerator il = init.GetILGenerator();
			il.Emit(OpCodes.Call, type.TypeInitializer);
			il.Emit(OpCodes.Ret);
			init.Invoke(null, null);
		}
		typeof(FB).GetField("s_userId", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		KiiUser.LogOut();
		foreach (FieldInfo field in typeof(Unibiller).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
		{
			if (typeof(Delegate).IsAssignableFrom(field.FieldType))
			{
				field.SetValue(null, null);
			}
		}
		Unibiller.TestPaid = false;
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
		NewProcess();
		Host = Host.Start(DataPath, Output);
	}

	public void Dispose()
	{
		Host.Stop();
		EngineHost.Reset();
		Directory.Delete(DataPath, true);
	}
}
