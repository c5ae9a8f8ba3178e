/*
 * Names game events from sugerRush to win, numbered 0 to 4.
 */
using UnityEngine;

public enum GameEventType
{
	sugerRush,
	finishMove ,
	eat	,
	produce	,
	win,
}
