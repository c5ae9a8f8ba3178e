// Stand-in for UnityEngine (Unity engine): SocialPlatforms.ILocalUser.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}
}
