/// <summary>
/// Area lock states numbered 0 to 4, with Normal at 0.
/// </summary>
public enum AreaLockState
{
    Normal, //普通状态
    Locked,             //市区未解锁状态
    LockedWithProgress,  //顶部显示未解锁，并有进度
    QuickUnlock,     //市区未解锁状态，然后又快捷解锁
    DirectUnlock     //直接解锁
}
