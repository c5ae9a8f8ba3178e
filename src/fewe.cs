/*
 * The player model's colour difficulty, with the levels of DifficultyType.
 */
public enum fewe
{
	Hard,
	Normal,
	Easy,
	VeryEasy,
	VVEasy,
}
