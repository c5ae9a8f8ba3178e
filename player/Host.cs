// The host's loop: boots the game, runs frames at a fixed step and turns typed commands into input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class Host
{
	public const float Step = 1f / 30f;

	TextWriter m_out;

	public bool Quitted { get; private set; }

	public static Host Start(string dataPath, TextWriter output)
	{
		// The device's runtime parses numbers with a dot whatever its language; the language stays the UI culture's
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Directory.CreateDirectory(dataPath);
		EngineHost.Reset();
		EngineHost.PersistentDataPath = dataPath;
		Scenes.Register();
		Host host = new Host();
		host.m_out = output;
		Application.LoadLevel("boot");
		host.Wait(3f);
		host.m_out.WriteLine("started, scene " + Application.loadedLevelName);
		return host;
	}

	public void Stop()
	{
		EngineHost.Pause(true);
		EngineHost.Quit();
	}

	public void Wait(float seconds)
	{
		for (float t = 0; t < seconds && !EngineHost.QuitRequested; t += Step)
		{
			EngineHost.Frame(Step);
		}
		Quitted = EngineHost.QuitRequested;
	}

	// One command a line: click, press, type, tap, drag, key, wait, show, quit
	public void Run(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
		{
			return;
		}
		string rest = words.Length > 1 ? words[1] : "";
		string[] args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		m_out.WriteLine("> " + line.Trim());
		switch (words[0])
		{
			case "click": Click(rest); break;
			case "press": Press(rest); break;
			case "type": Enter(args[0], rest.Substring(args[0].Length).Trim()); break;
			case "tap": Tap(Num(args[0]), Num(args[1])); break;
			case "drag": Drag(Num(args[0]), Num(args[1]), Num(args[2]), Num(args[3])); break;
			case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
			case "wait": Wait(Num(rest)); break;
			case "show": ScreenText.Show(m_out); break;
			case "quit": Quitted = true; break;
			default: m_out.WriteLine("unknown command " + words[0]); break;
		}
	}

	static float Num(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	// Press and release on the active object of that name ("NAME N": the Nth of that name that show
	// numbers); an object with a collider and no NGUI handler is pressed at its place on the screen, so
	// the game's own raycast finds it
	public void Click(string name)
	{
		string[] words = name.Split(' ');
		int n;
		GameObject go = words.Length == 2 && int.TryParse(words[1], out n) ? ScreenText.Named(words[0]).ElementAtOrDefault(n - 1) : GameObject.Find(name);
		if (go == null)
		{
			m_out.WriteLine("no active object " + name);
			return;
		}
		Collider collider = go.GetComponent<Collider>();
		if (collider != null && go.GetComponents<MonoBehaviour>().All(m => m.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null))
		{
			Camera camera = Camera.allCameras.FirstOrDefault(c => c.gameObject.activeInHierarchy && OnScreen(c.WorldToScreenPoint(go.transform.position)));
			if (camera != null)
			{
				Vector3 point = camera.WorldToScreenPoint(go.transform.position);
				Tap(point.x, point.y);
				return;
			}
		}
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Wait(0.5f);
	}

	static bool OnScreen(Vector3 point)
	{
		return point.x >= 0 && point.y >= 0 && point.x <= Screen.width && point.y <= Screen.height;
	}

	// What an inspector-wired button does: calls that public handler on the active object carrying the script
	public void Press(string handler)
	{
		string[] parts = handler.Split('.');
		MonoBehaviour script = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(m => m.GetType().Name == parts[0] && m.gameObject.activeInHierarchy);
		if (script == null)
		{
			m_out.WriteLine("no active " + parts[0]);
			return;
		}
		script.GetType().GetMethod(parts[1], Type.EmptyTypes).Invoke(script, null);
		Wait(0.5f);
	}

	public void Enter(string name, string text)
	{
		GameObject go = GameObject.Find(name);
		UIInput input = go == null ? null : go.GetComponent<UIInput>();
		if (input == null)
		{
			m_out.WriteLine("no input " + name);
			return;
		}
		input.value = text;
		Wait(0.1f);
	}

	public void Tap(float x, float y)
	{
		EngineHost.SetMouse(new Vector3(x, y, 0), true);
		Wait(Step);
		EngineHost.SetMouse(new Vector3(x, y, 0), false);
		Wait(0.5f);
	}

	public void Drag(float x1, float y1, float x2, float y2)
	{
		EngineHost.SetMouse(new Vector3(x1, y1, 0), true);
		Wait(Step);
		for (int i = 1; i <= 5; i++)
		{
			EngineHost.SetMouse(new Vector3(x1 + (x2 - x1) * i / 5, y1 + (y2 - y1) * i / 5, 0), true);
			Wait(Step);
		}
		EngineHost.SetMouse(new Vector3(x2, y2, 0), false);
		Wait(1f);
	}

	public void Key(KeyCode key)
	{
		EngineHost.SetKey(key, true);
		Wait(Step);
		EngineHost.SetKey(key, false);
		Wait(0.5f);
	}
}
