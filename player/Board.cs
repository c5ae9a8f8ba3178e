// The board in rows for the text picture: a cell is its block's colour letter, its special and its grid flags.
using System.IO;
using System.Text;
using UnityEngine;

public static class Board
{
	/// <summary>
	/// Looked up by the int value of the block's colour and special enums, so each enum value must
	/// stay below its string's length; every cell takes one character from each string.
	/// </summary>
	const string Colors = ".PGBYROC12W";
	const string Specials = " +-/\\*@W#";

	public static void Show(TextWriter output)
	{
		GameLogic logic = GameLogic.Singleton;
		if (logic == null || logic.PlayingStageData == null || logic.PlayingStageData.Grid == null)
		{
			return;
		}
		StageData stage = logic.PlayingStageData;
		output.WriteLine("[Board] " + stage.Width + "x" + stage.Height + ", screen of cell (0,0) " + Cell(logic, 0, 0) + ", (1,0) " + Cell(logic, 1, 0) + ", (0,1) " + Cell(logic, 0, 1));
		for (int y = 0; y < stage.Height; y++)
		{
			StringBuilder row = new StringBuilder("  " + y + ":");
			for (int x = 0; x < stage.Width; x++)
			{
				GridFlag flag = stage.Grid[x, y];
				// Each cell is four characters: colour, special, a jelly mark where double jelly
				// wins over single, then one obstacle mark checked stone, cage, chocolate, so a
				// cage on chocolate shows 'c'.
				row.Append(' ').Append(Colors[(int)stage.BlockColors[x, y]]).Append(Specials[(int)stage.BlockSpecials[x, y]]);
				row.Append((flag & GridFlag.JellyDouble) != 0 ? 'J' : (flag & GridFlag.Jelly) != 0 ? 'j' : ' ');
				row.Append((flag & GridFlag.Stone) != 0 ? 's' : (flag & GridFlag.Cage) != 0 ? 'c' : (flag & GridFlag.Chocolate) != 0 ? 'x' : ' ');
			}
			output.WriteLine(row.ToString().TrimEnd());
		}
	}

	static string Cell(GameLogic logic, int x, int y)
	{
		Vector3 p = logic.GetCellScreenPos(x, y);
		return "(" + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y) + ")";
	}
}
