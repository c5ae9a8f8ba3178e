// Stand-in for UnityEngine (Unity engine): SocialPlatforms.Impl.LocalUser.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
	// Never signed in: there is no game service to sign in to
	public class LocalUser : ILocalUser
	{
		public void Authenticate(Action<bool> callback)
		{
			callback(false);
		}
	}
}
