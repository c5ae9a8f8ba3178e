// Stand-in for Google Play Games plugin: GooglePlayGames.BasicApi.OnStateLoadedListener.
namespace GooglePlayGames.BasicApi
{
	public interface OnStateLoadedListener
	{
	}
}
