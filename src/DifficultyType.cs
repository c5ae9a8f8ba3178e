/*
 * Colour-spawn difficulty levels 0 to 4, Hard first; StageColorMode steps between neighbours and
 * StageColorModeMgr parses the names from TacticConfig.
 */
public enum DifficultyType
{
	Hard,
	Normal,
	Easy,
	VeryEasy,
	VVEasy,
}
