/*
 * Reward kinds gold, heart and prop, numbered 0 to 2.
 */
using UnityEngine;

public enum RewardType
{
	Gold,
	Heart,
	Prop
}
