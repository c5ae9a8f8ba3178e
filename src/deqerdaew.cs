/*
 * One colour tactic as the player model (asdfewq) uses it: the StageColorMode of that name, its
 * members under the names asdfewq and CheatManager call.
 */
public class deqerdaew
{
    private StageColorMode m_mode;

    public deqerdaew(StageColorMode mode)
    {
        m_mode = mode;
    }

    public string mName
    {
        get { return m_mode.mName; }
    }

    public CrazeColorCalc wqqw1q
    {
        get { return m_mode.mColorCalc; }
    }

    /// <summary>
    /// Cumulative colour thresholds out of 10000.
    /// </summary>
    public int[] dsqwq
    {
        get { return m_mode.mColorRate; }
    }

    public string GetDebugRange()
    {
        return m_mode.GetDebugRange();
    }

    public float[] dswqqw()
    {
        return m_mode.GetRelativeColorRates();
    }

    public void Refreshfewe()
    {
        m_mode.RefreshDifficulty();
    }

    public void dsqwqwqqq21()
    {
        m_mode.ResetDifficulty();
    }

    public void sdwewewwwy()
    {
        m_mode.InitColorRate();
    }
}
