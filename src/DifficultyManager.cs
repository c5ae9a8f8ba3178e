/*
 * The one current colour difficulty that every StageColorMode reads and writes.
 */
public class DifficultyManager
{
    public static DifficultyManager mInstance = new DifficultyManager();

    public DifficultyType mDifficulty = DifficultyType.Normal;
}
