// A text picture of the screen: each visible window or panel with its labels, buttons and sprites, the
// map's stages, and the board's blocks in rows.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class ScreenText
{
	public static void Show(TextWriter output)
	{
		foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
		{
			Walk(root, output, null);
		}
		ShowMap(output);
		Board.Show(output);
	}

	// The active objects of that name in the order the screen is walked; `click NAME N` takes the Nth
	public static List<GameObject> Named(string name)
	{
		return Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(t => t.GetComponentsInChildren<Transform>()).Where(t => t.name == name).Select(t => t.gameObject).ToList();
	}

	// The 3D map's stage nodes: each stage's map point and the stars lit on it
	static void ShowMap(TextWriter output)
	{
		GameObject stages = GameObject.Find("StageObjs");
		if (stages == null)
		{
			return;
		}
		output.WriteLine("[Map]");
		foreach (Transform stage in stages.transform)
		{
			Transform point = stage.Find("StageObj/Point");
			int stars = Enumerable.Range(1, 3).Count(s => stage.Find("Star" + s) != null && stage.Find("Star" + s).gameObject.activeSelf);
			output.WriteLine("  " + stage.name + " <" + (point == null ? "" : point.GetComponent<MeshAtlas>().spriteName) + ">" + (stars > 0 ? " " + stars + " stars" : ""));
		}
	}

	static void Walk(Transform node, TextWriter output, string indent)
	{
		if (!node.gameObject.activeInHierarchy)
		{
			return;
		}
		UIWindow window = node.GetComponent<UIWindow>();
		if (window != null && !window.Visible)
		{
			return;
		}
		if (window != null || node.GetComponent<UIPanel>() != null)
		{
			output.WriteLine("[" + node.name + "]");
			indent = "  ";
		}
		if (indent != null)
		{
			UILabel label = node.GetComponent<UILabel>();
			UISprite sprite = node.GetComponent<UISprite>();
			if (node.GetComponent<UIButton>() != null)
			{
				List<GameObject> same = Named(node.name);
				output.WriteLine(indent + "(" + node.name + (same.Count > 1 ? " " + (same.IndexOf(node.gameObject) + 1) : "") + ")" + (node.GetComponent<UIButton>().isEnabled ? "" : " disabled"));
			}
			if (label != null && !string.IsNullOrEmpty(label.text))
			{
				output.WriteLine(indent + node.name + ": \"" + label.text.Replace("\n", "\\n") + "\"");
			}
			if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
			{
				output.WriteLine(indent + node.name + " <" + sprite.spriteName + ">");
			}
		}
		foreach (Transform child in node)
		{
			Walk(child, output, indent);
		}
	}
}
