/*
 * Whether a reward code works for everyone or only one time.
 */
using UnityEngine;

public enum RewardCodeType
{
	EverybodyCanGet,
	GetOneTime,

}
