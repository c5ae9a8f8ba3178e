// Stand-in for Google Play Games plugin: GooglePlayGames.PlayGamesPlatform.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace GooglePlayGames
{
	// No Google Play service is reachable from here: the player is never signed in, so nothing is
	// reported or shown
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform m_instance;

		LocalUser m_localUser = new LocalUser();

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (m_instance == null) m_instance = new PlayGamesPlatform();
				return m_instance;
			}
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser
		{
			get { return m_localUser; }
		}

		public bool IsAuthenticated()
		{
			return false;
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null) callback(false);
		}

		public void ShowLeaderboardUI()
		{
			Debug.LogError("ShowLeaderboardUI can only be called after authentication.");
		}

		public void SignOut()
		{
			Debug.Log("Not signed in: nothing to sign out of.");
		}
	}
}
