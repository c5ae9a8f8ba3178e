using UnityEngine;

public class MachineIDSpace
{
	public string dssreweweName;
	public int Min;
	public int Max;
	
	public string GAKey_game;
	public string GAKey_secret;
}
