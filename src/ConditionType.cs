/*
 * Chooses whether a goal limit counts time, steps, or neither.
 */
using UnityEngine;

public enum ConditionType
{
	withInTime,
	withInStep,

	none
}
