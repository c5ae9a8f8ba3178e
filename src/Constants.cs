/*
 * Save keys shared by several classes.
 */
public class Constants
{
    /// <summary>
    /// Save key of the time the current heart refill started (GlobalVars.GetHeartTime as text).
    /// </summary>
    public const string GetHeartTimeData = "GetHeartTime";
}
