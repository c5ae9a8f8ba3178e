// Stand-in for UnityEngine (Unity engine): SocialPlatforms.Local.
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
	// The platform when no plugin is active: no game service behind it
	public class Local : ISocialPlatform
	{
		LocalUser m_user = new LocalUser();

		public ILocalUser localUser
		{
			get { return m_user; }
		}
	}
}
