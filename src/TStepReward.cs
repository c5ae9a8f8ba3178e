/*
 * Two step reward kinds, with Dir at 0 and Eat at 1.
 */
using UnityEngine;

public enum TStepReward
{
	Dir,
	Eat,
}
