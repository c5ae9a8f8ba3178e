/*
 * Chooses whether a flying effect is drawn as a sprite or a particle.
 */
using UnityEngine;

public enum FlyEffectCase
{
	Sprite,
	Particle, 	

}
