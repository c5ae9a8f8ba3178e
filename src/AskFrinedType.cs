public enum AskFrinedType
{
    heart = 0,
    key = 1,
}
