/*
 * States of the map screen, from cameraMove to animation.
 */
using UnityEngine;

public enum MapState
{
	cameraMove,
	headMove,
	openBtn,
	free,
	animation,
}
