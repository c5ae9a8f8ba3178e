/*
 * Groups a sprite, its position tween and the time its life ends.
 */
using UnityEngine;

public struct FlyEffectData  {
	public UISprite sprite;
	public TweenPosition posTweener;
	public float lifeEndTime;
}
