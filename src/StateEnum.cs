/// <summary>
/// Two top-level states, with Login at 0 and Game at 1.
/// </summary>
public enum StateEnum
{
    Login,
    Game,
}
