/// <summary>
/// Called after a story stage is unlocked with coins; passes the purchase on to the
/// colour-difficulty player model, as the other purchase paths do.
/// </summary>
public class StoryStageUnlock
{
    private static StoryStageUnlock _mInstance;

    public static StoryStageUnlock mInstance
    {
        get
        {
            if (null == _mInstance)
            {
                _mInstance = new StoryStageUnlock();
            }
            return _mInstance;
        }
    }

    public void Record(int side)
    {
        PlayerModel.mInstance.AdjustFailCount(side);
    }
}
