/*
 * Results of redeeming a reward code: already used, success, or not existing.
 */
using UnityEngine;

public enum RewardState
{
	CodeHasBeenUsed ,
	GetRewardSuccess,
	CodeNotExist
}
