/*
 * How the stage about to be played was unlocked: by bronze, gold key or search item (with the
 * item count), or none. clear sets it back to none.
 */
public class UnlockStageData
{
    public UnlockUseage m_useage = UnlockUseage.none;
    public int m_unlockItemNum = 0;

    public void clear()
    {
        m_useage = UnlockUseage.none;
        m_unlockItemNum = 0;
    }
}
