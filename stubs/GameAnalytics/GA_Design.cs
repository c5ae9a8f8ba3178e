// Stand-in for GameAnalytics (old GA Unity SDK): GA_Design.
public class GA_Design
{
	public void NewEvent(string eventName, float? eventValue)
	{
		GA.API.Events.Add("Design " + eventName + (eventValue.HasValue ? " " + eventValue.Value : ""));
	}
}
