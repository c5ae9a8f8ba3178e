/*
 * Phases of an effect: showing, delaying, idle or hiding.
 */
using UnityEngine;

public enum EffectState
{
	Showing,
	Delay,
	Idle,
	Hiding,
}
