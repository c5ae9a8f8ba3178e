/*
 * Four buff display flags, from target to count, numbered 0 to 3.
 */
using UnityEngine;

public enum ShowBuffFlag
{
	target,
	ftue,
	toturial,
	count,

}
