// Stand-in for GameAnalytics (old GA Unity SDK): GA_Error.
public class GA_Error
{
	public enum SeverityType
	{
		critical,
		error,
		warning,
		info,
		debug
	}

	public void NewEvent(SeverityType severity, string message)
	{
		GA.API.Events.Add("Error " + severity + " " + message);
	}
}
