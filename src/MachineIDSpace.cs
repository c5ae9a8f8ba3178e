/*
 * Plain data: a list name, a Min/Max range and two key strings.
 */
using UnityEngine;

public class MachineIDSpace
{
	public string StageChooserListName;
	public int Min;
	public int Max;
	
	public string GAKey_game;
	public string GAKey_secret;
}
