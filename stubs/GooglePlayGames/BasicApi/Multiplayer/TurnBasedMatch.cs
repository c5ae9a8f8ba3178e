// Stand-in for Google Play Games plugin: GooglePlayGames.BasicApi.Multiplayer.TurnBasedMatch.
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class TurnBasedMatch
	{
	}
}
