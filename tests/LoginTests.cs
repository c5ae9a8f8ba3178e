using UnityEngine;
using Xunit;

public class LoginTests
{
	[Fact]
	public void FirstStartShowsTheLoginScreen()
	{
		using (Play play = new Play())
		{
			string screen = play.Run("show");
			Assert.Contains("[UILogin]", screen);
			Assert.Contains("(PlayBtn)", screen);
			Assert.Equal("login", Application.loadedLevelName);
		}
	}
}
