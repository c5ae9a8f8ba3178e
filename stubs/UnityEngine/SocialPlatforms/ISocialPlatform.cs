// Stand-in for UnityEngine (Unity engine): SocialPlatforms.ISocialPlatform.
namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}
}
