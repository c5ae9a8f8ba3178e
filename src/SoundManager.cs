/*
 * Sound effects the game windows ask for by name of effect.
 */
public class SoundManager
{
    private static SoundManager m_instance;

    public static SoundManager getInstance()
    {
        if (m_instance == null)
        {
            m_instance = new SoundManager();
        }
        return m_instance;
    }

    /// <summary>
    /// The clock tick, when sound effects are on.
    /// </summary>
    public void playClockEffect()
    {
        if (GlobalVars.UseSFX)
        {
            AudioController.Play("Clock");
        }
    }
}
