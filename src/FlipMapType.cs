/*
 * Kinds of map transition: flip, move, rotate, alpha fade and scale.
 */
using UnityEngine;

public enum FlipMapType
{
	flip,
	move,
	rotate,
	alpha,
	scale,
}
