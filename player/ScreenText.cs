// A text picture of the screen: each visible window or panel with its labels, buttons and sprites, and
// the board's blocks in rows.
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
		Board.Show(output);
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
				output.WriteLine(indent + "(" + node.name + ")" + (node.GetComponent<UIButton>().isEnabled ? "" : " disabled"));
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
