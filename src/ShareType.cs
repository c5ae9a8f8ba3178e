/*
 * Four share kinds, from firstInFriends to firstThisStage, numbered 0 to 3.
 */
using UnityEngine;

public enum ShareType
{
    firstInFriends,
    rand3InFriends,
    storyStage,
    firstThisStage

}
