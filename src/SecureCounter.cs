/// <summary>
/// Called after a paid heart refill; passes the purchase on to the colour-difficulty player model,
/// as the other purchase paths do.
/// </summary>
public class SecureCounter
{
    private static SecureCounter _mInstance;

    public static SecureCounter mInstance
    {
        get
        {
            if (null == _mInstance)
            {
                _mInstance = new SecureCounter();
            }
            return _mInstance;
        }
    }

    public void Add(int side)
    {
        PlayerModel.mInstance.AdjustFailCount(side);
    }
}
