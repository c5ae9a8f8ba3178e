// Stand-in for GameAnalytics (old GA Unity SDK): GA_Business.
public class GA_Business
{
	public void NewEvent(string eventName, string currency, int amount)
	{
		GA.API.Events.Add("Business " + eventName + " " + currency + " " + amount);
	}
}
