// Stand-in for Audio Toolkit (ClockStone): AudioItem.
using System;

[Serializable]
public class AudioItem
{
	public string Name;
}
