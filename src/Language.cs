/// <summary>
/// Language choices: Chinese at 0, then English and Chinese_th.
/// </summary>
public enum Language
{
    Chinese,
    English,
    Chinese_th,
}
