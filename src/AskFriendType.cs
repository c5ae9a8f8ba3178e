/// <summary>
/// Two request kinds with fixed values: heart is 0 and key is 1.
/// </summary>
public enum AskFriendType
{
    heart = 0,
    key = 1,
}
