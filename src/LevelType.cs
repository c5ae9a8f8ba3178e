/// <summary>
/// Level kinds numbered 0 to 5, from ice to ClearChoco.
/// </summary>
public enum LevelType
{
  ice,
  collect,
  diamond,
  score,
  time,
  ClearChoco
}
