using System;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

public class LoginTests
{
	// What a new process of the player starts without: the services CapsApplication makes once
	static void NewProcess()
	{
		foreach (Type type in new[] { typeof(TextTable), typeof(PlayerLvlDataManager), typeof(NotificationManager), typeof(SkillManager), typeof(SocialManager), typeof(CloudStore) })
		{
			PropertyInfo property = type.GetProperty("Singleton") ?? type.GetProperty("Instance");
			FieldInfo field = type.GetField("Singleton") ?? type.GetField("Instance");
			if (property != null) property.SetValue(null, null);
			else field.SetValue(null, null);
		}
		typeof(SaveDataInJson).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		GlobalVars.CurAppFlow = TAppFlow.LoginScreen;
		typeof(FacebookPlatform).GetField("m_isinit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		typeof(FB).GetField("s_userId", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		KiiUser.LogOut();
	}

	static Play Start()
	{
		NewProcess();
		return new Play();
	}

	// The player started again on the same folder; without the save when fresh
	static void Restart(Play play, bool fresh)
	{
		play.Host.Stop();
		if (fresh)
		{
			File.Delete(Path.Combine(play.DataPath, "PlayerPrefs.json"));
		}
		NewProcess();
		play.Host = Host.Start(play.DataPath, play.Output);
	}

	// The Kii stand-in's store: what the server keeps
	static JsonObject Store(Play play)
	{
		return (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(play.DataPath, "kii_store.json")));
	}

	// The world outside the game: the social graph and the accounts already on the server
	static void World(Play play, string graph, string store)
	{
		File.WriteAllText(Path.Combine(play.DataPath, "facebook_graph.json"), graph);
		File.WriteAllText(Path.Combine(play.DataPath, "kii_store.json"), store);
	}

	const string Friends = "{\"me\":\"200\",\"users\":{\"200\":{\"name\":\"Ann\",\"friends\":[\"300\",\"400\"]},\"300\":{\"name\":\"Bob\",\"friends\":[\"200\"]},\"400\":{\"name\":\"Cid\",\"friends\":[\"200\"]}}}";
	const string BobsAccount = "{\"players\":{\"fb300\":{\"level\":7,\"cLevel\":7,\"gold\":420,\"device\":\"bobs-phone\",\"scores\":[900,800,700,600,500,400],\"stars\":[3,2,1,1,1,1]}}}";

	static JsonObject Player(Play play, string user)
	{
		return (JsonObject)Store(play)["players"][user];
	}

	[Fact]
	public void FirstStartShowsTheLoginScreen()
	{
		using (Play play = Start())
		{
			string screen = play.Run("show");
			Assert.Contains("[UILogin]", screen);
			Assert.Contains("(PlayBtn)", screen);
			Assert.Equal("login", Application.loadedLevelName);
		}
	}

	[Fact]
	public void PlayLogsInAsGuestUploadsTheProgressAndOpensTheMap()
	{
		using (Play play = Start())
		{
			play.Run("click PlayBtn", "wait 3");
			string guest = GlobalVars.GetDeviceID();
			JsonObject record = Player(play, guest);
			Assert.True(LoginManager.Instance.IsKiiLogin);
			Assert.Equal(guest, LoginManager.Instance.UserName);
			Assert.Equal(guest, (string)record["device"]);
			Assert.Equal(GlobalVars.AvailabeStageCount, (int)record["level"]);
			Assert.Equal(DataManager.Instance.Gold, (int)record["gold"]);
			Assert.Equal(GlobalVars.HeartCount, (int)record["heart"]);
			Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);

			Restart(play, false);
			Assert.Contains("[UILogin]", play.Run("show"));
			play.Run("click PlayBtn", "wait 3");
			Assert.Single(Store(play)["players"].AsObject());
			Assert.Equal(guest, LoginManager.Instance.UserName);
			Assert.Equal((int)record["level"], GlobalVars.AvailabeStageCount);
			Assert.Equal((int)record["gold"], DataManager.Instance.Gold);
		}
	}

	[Fact]
	public void AnEmailAccountIsRegisteredForTheGuestAndSignsInOnAFreshSave()
	{
		using (Play play = Start())
		{
			play.Run("click EmailBtn", "type EmailInput jo@example.com", "type PasswordInput secret", "type ConfirmInput secreT");
			Assert.Contains("MessageLabel: \"" + Localization.Get("PasswordConfirmError") + "\"", play.Run("click OKBtn", "show"));
			play.Run("type ConfirmInput secret", "click OKBtn", "wait 1");
			Assert.Contains("AccountLabel: \"jo@example.com\"", play.Run("show"));
			Assert.DoesNotContain("[UILoginWithEmail]", play.Run("show"));

			Restart(play, true);
			Assert.Contains("AccountLabel: \"Guest\"", play.Run("show"));
			play.Run("click EmailBtn", "click LoginBtn", "type EmailInput jo@example.com", "type PasswordInput wrong", "click OKBtn", "wait 1");
			Assert.Contains("MessageLabel: \"" + Localization.Get("AccountPwdError") + "\"", play.Run("show"));
			play.Run("type PasswordInput secret", "click OKBtn", "wait 1");
			string screen = play.Run("show");
			Assert.Contains("AccountLabel: \"jo@example.com\"", screen);
			Assert.DoesNotContain("[UILoginWithEmail]", screen);
			Assert.Equal(KiiState.LoginSuccess, CloudStore.Instance.State);
		}
	}

	[Fact]
	public void FacebookConnectBindsTheGuestAndFetchesFriendsAndSwitchingUserAsksFirst()
	{
		using (Play play = Start())
		{
			try
			{
				World(play, Friends, BobsAccount);
				play.Run("click PlayBtn", "wait 3");
				string guest = GlobalVars.GetDeviceID();
				Assert.NotNull(Player(play, guest));

				Restart(play, false);
				play.Run("click FacebookBtn", "click ConnectBtn", "wait 2");
				string screen = play.Run("show");
				Assert.Contains("AccountLabel: \"Ann\"", screen);
				Assert.Contains("TipText: \"" + Localization.Get("login_facebook") + "\"", screen);
				Assert.DoesNotContain("(FacebookBtn)", screen);
				Assert.Equal("fb200", LoginManager.Instance.UserName);
				Assert.False(LoginManager.Instance.IsAnonymous);
				Assert.NotNull(Player(play, "fb200"));
				Assert.Null(Player(play, guest));
				Assert.Equal(2, LoginManager.Instance.SocialFriends.Count);
				FriendData bob = Assert.Single(LoginManager.Instance.m_kiiFriends);
				Assert.Equal("fb300", bob.m_userId);
				Assert.Equal(7, bob.m_totalLevel);

				FB.TestUser = "300";
				Restart(play, false);
				play.Run("click PlayBtn", "wait 1");
				Assert.Contains("PopupText: \"" + Localization.Get("change_user_alert") + "\"", play.Run("show"));
				play.Run("click PopupYes", "wait 3");
				Assert.Equal("fb300", LoginManager.Instance.UserName);
				Assert.Equal(7, GlobalVars.AvailabeStageCount);
				Assert.Equal(420, DataManager.Instance.Gold);
				Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
			}
			finally
			{
				FB.TestUser = null;
			}
		}
	}

	[Fact]
	public void AnAccountMovedToAnotherDeviceAsksToMoveItBack()
	{
		using (Play play = Start())
		{
			World(play, Friends, "{}");
			play.Run("click FacebookBtn", "click ConnectBtn", "wait 2", "click PlayBtn", "wait 3");
			Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
			JsonObject store = Store(play);
			store["players"]["fb200"]["device"] = "anns-new-phone";
			File.WriteAllText(Path.Combine(play.DataPath, "kii_store.json"), store.ToJsonString());

			Restart(play, false);
			play.Run("click PlayBtn", "wait 2");
			string screen = play.Run("show");
			Assert.Contains("[ChangeDevicePanel]", screen);
			Assert.True(LoginManager.Instance.IsChangeDevice);
			Assert.Equal(TAppFlow.LoginScreen, GlobalVars.CurAppFlow);

			play.Run("click MoveAccountBtn", "wait 2");
			Assert.DoesNotContain("[ChangeDevicePanel]", play.Run("show"));
			Assert.False(LoginManager.Instance.IsChangeDevice);
			Assert.Equal(GlobalVars.GetDeviceID(), (string)Player(play, "fb200")["device"]);
			play.Run("click PlayBtn", "wait 3");
			Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
		}
	}

	[Fact]
	public void ADeviceClockHalfAnHourOffTheServerOpensTheClockCheck()
	{
		using (Play play = Start())
		{
			World(play, "{}", "{\"clockOffsetMs\":3600000}");
			play.Run("click PlayBtn", "wait 2");
			string screen = play.Run("show");
			Assert.Contains("[CheckTimePanel]", screen);
			Assert.Contains("(ClearDataBtn)", screen);
			Assert.Equal(TAppFlow.LoginScreen, GlobalVars.CurAppFlow);
			Assert.Equal(1, SaveDataInJson.Instance.GetInt("cheatN"));

			JsonObject store = Store(play);
			store["clockOffsetMs"] = 0;
			File.WriteAllText(Path.Combine(play.DataPath, "kii_store.json"), store.ToJsonString());
			play.Run("click ClearDataBtn", "wait 3");
			Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
			Assert.Equal(1, GlobalVars.AvailabeStageCount);
		}
	}
}
