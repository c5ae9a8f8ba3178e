/*
 * Game settings. The instance holds the values that change while playing (seconds per heart,
 * set from the ward table; the developer game speed); the statics hold the stage layout of the
 * map and fixed switches.
 */
public class CapsConfig
{
    private static CapsConfig m_instance;

    public static CapsConfig Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new CapsConfig();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Seconds until the next heart comes back.
    /// </summary>
    public int GetHeartInterval = 1800;
    /// <summary>
    /// Developer speed factor of the board animations, 0 to 1 (the developer slider).
    /// </summary>
    public float GameSpeed = 1f;

    /// <summary>
    /// One StageType value a stage, index = stage - 1 (5 = Story).
    /// </summary>
    public static int[] StageTypeArray = { 2, 1, 3, 4, 2, 0, 2, 6, 4, 5, 3, 0 };

    public static float FacebookIcon3dMoveTime = 0.5f;
    public static bool EnableGA = true;

    /// <summary>
    /// The number printed on the stage at index: story stages and the other stages are counted
    /// apart, so the third story stage prints 3.
    /// </summary>
    public static int GetStageNumber(int index)
    {
        bool isStory = StageTypeArray[index] == (int)StageType.Story;
        int number = 0;
        for (int i = 0; i <= index; i++)
        {
            if ((StageTypeArray[i] == (int)StageType.Story) == isStory)
            {
                number++;
            }
        }
        return number;
    }
}
