/// <summary>
/// Game modes with explicit, non-sequential values 0, 10, 21, 40, 50 and 60.
/// </summary>
public enum GameMode
{
    NORMAL,
    HELP = 10,
    MODE_40 = 40,
    MODE_50 = 50,
    FTUE = 21,
    MODE_60 = 60,
}
