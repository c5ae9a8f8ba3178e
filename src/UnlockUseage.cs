/*
 * What unlocks something: bronze, gold key, item, or none.
 */
using UnityEngine;

public enum UnlockUseage
{
	bronze,
    goldKey,
	item,
    none
}
