// Stand-in for UnityEngine (Unity engine): Social.
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	// The active platform; a plugin (Google Play Games) replaces the local one by setting Active
	public static class Social
	{
		static ISocialPlatform s_active;

		public static ISocialPlatform Active
		{
			get
			{
				if (s_active == null) s_active = new Local();
				return s_active;
			}
			set { s_active = value; }
		}

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}
	}
}
