/*
 * Quest target kinds for a level, from eat to score.
 */
using UnityEngine;

public enum LevelQuestTargetType
{
	eat,
	produce,
	produceByMove,
	notUse,
	notEat,
	win,
	score,
}
