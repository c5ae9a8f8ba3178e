/*
 * The Audio object that AudioSubItem (Audio.cs) plays through: how a sub item is picked, the index
 * of the last one played, and the registered sub items by index.
 */
public class Audio
{
    private static Audio m_instance;

    public static Audio Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new Audio();
            }
            return m_instance;
        }
    }

    public AudioPickSubItemMode m_pickSubItemMode = AudioPickSubItemMode.Random;
    public int previousPlayedSubItemIndex = -1;
    public AudioSubItem[] m_subItems = new AudioSubItem[0];
}
