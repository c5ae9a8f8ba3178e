// Stand-in for Google Play Games plugin: GooglePlayGames.BasicApi.Multiplayer.Invitation.
namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}
}
