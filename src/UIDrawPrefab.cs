/*
 * Prefab kinds for drawing labels, a common-atlas sprite or numbers.
 */
using UnityEngine;

public enum UIDrawPrefab
{
	DefaultLabel,
	OutlineTextLabel,
	ShadowTextLabel,
	BaseSpriteCommonAtlas,
	BaseNumber,
}
