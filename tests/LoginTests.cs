/*
 * Drives the game end to end through a Play harness: play.Run takes scripted commands (click,
 * type, wait, press, show), and "show" returns a text dump of the screen that the tests match
 * against, next to checks on the game's static singletons. The server and the social graph are
 * JSON files in play.DataPath: kii_store.json and facebook_graph.json. World writes them before a
 * step, and Store, Player and Requests read them back after it. Restart relaunches on the same
 * folder so a test can check what survives. Each test owns one Play inside a using block, so it is
 * disposed even when an assertion throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

public class LoginTests
{
	/// <summary>
	/// Every test builds its own Play, so no screen or file state is shared between tests through
	/// this helper.
	/// </summary>
	static Play Start()
	{
		return new Play();
	}

	// The player started again on the same folder; without the save when fresh
	static void Restart(Play play, bool fresh)
	{
		// The steps run in this order: stop the old host, optionally delete PlayerPrefs.json,
		// reset process-wide state with Play.NewProcess, then start a new host on the same
		// DataPath and Output. kii_store.json and facebook_graph.json are left alone, so a fresh
		// restart loses only the local save.
		play.Host.Stop();
		if (fresh)
		{
			File.Delete(Path.Combine(play.DataPath, "PlayerPrefs.json"));
		}
		Play.NewProcess();
		play.Host = Host.Start(play.DataPath, play.Output);
	}

	// The Kii stand-in's store: what the server keeps
	static JsonObject Store(Play play)
	{
		// Reads the file again on every call, so it reflects whatever the game wrote since the
		// last read. The cast throws if the root is not a JSON object.
		return (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(play.DataPath, "kii_store.json")));
	}

	// The world outside the game: the social graph and the accounts already on the server
	static void World(Play play, string graph, string store)
	{
		// Both files are replaced whole. Call this before the click or wait that should read them;
		// "{}" gives an empty graph or store.
		File.WriteAllText(Path.Combine(play.DataPath, "facebook_graph.json"), graph);
		File.WriteAllText(Path.Combine(play.DataPath, "kii_store.json"), store);
	}

	/// <summary>
	/// Graph in which the signed-in user is "200" (Ann), with friends "300" (Bob) and "400" (Cid),
	/// each of whom lists "200" back.
	/// </summary>
	const string Friends = "{\"me\":\"200\",\"users\":{\"200\":{\"name\":\"Ann\",\"friends\":[\"300\",\"400\"]},\"300\":{\"name\":\"Bob\",\"friends\":[\"200\"]},\"400\":{\"name\":\"Cid\",\"friends\":[\"200\"]}}}";
	/// <summary>
	/// Server record keyed "fb300", the Facebook id with an "fb" prefix, the same form the game
	/// uses for "fb200" below. Its device is not this one, and it holds level 7 and 420 gold, which
	/// the user-switch test checks after loading it.
	/// </summary>
	const string BobsAccount = "{\"players\":{\"fb300\":{\"level\":7,\"cLevel\":7,\"gold\":420,\"device\":\"bobs-phone\",\"scores\":[900,800,700,600,500,400],\"stars\":[3,2,1,1,1,1]}}}";

	static JsonObject Player(Play play, string user)
	{
		// Returns null when the user has no entry, because the JsonObject indexer gives null for a
		// missing key. Assert.Null(Player(...)) relies on this. A store without "players" throws
		// instead.
		return (JsonObject)Store(play)["players"][user];
	}

	[Fact]
	public void FirstStartShowsTheLoginScreen()
	{
		using (Play play = Start())
		{
			// In the dump, window names appear in square brackets, buttons in parentheses and
			// labels as Name: "text", which is what every Contains check below matches.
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
			// The three waited seconds give the guest login, the upload and the map load time to
			// finish before the store is read.
			play.Run("click PlayBtn", "wait 3");
			// The guest's user name and its store key are both the device ID.
			string guest = GlobalVars.GetDeviceID();
			JsonObject record = Player(play, guest);
			Assert.True(LoginManager.Instance.IsKiiLogin);
			Assert.Equal(guest, LoginManager.Instance.UserName);
			Assert.Equal(guest, (string)record["device"]);
			Assert.Equal(GlobalVars.AvailabeStageCount, (int)record["level"]);
			Assert.Equal(DataManager.Instance.Gold, (int)record["gold"]);
			Assert.Equal(GlobalVars.HeartCount, (int)record["heart"]);
			Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);

			// Restarting without fresh keeps the save, so the second Play must reuse the same
			// guest: Assert.Single proves no second record was created.
			Restart(play, false);
			Assert.Contains("[UILogin]", play.Run("show"));
			play.Run("click PlayBtn", "wait 3");
			Assert.Single(Store(play)["players"].AsObject());
			Assert.Equal(guest, LoginManager.Instance.UserName);
			// record was read before the restart, so these checks compare the reloaded state with
			// the first upload.
			Assert.Equal((int)record["level"], GlobalVars.AvailabeStageCount);
			Assert.Equal((int)record["gold"], DataManager.Instance.Gold);
		}
	}

	[Fact]
	public void AnEmailAccountIsRegisteredForTheGuestAndSignsInOnAFreshSave()
	{
		using (Play play = Start())
		{
			// Progress is set before the account is registered so that, after the fresh restart
			// deletes the local save, 5 and 3 can only come back from the cloud.
			GlobalVars.AvailabeStageCount = 5;
			GlobalVars.StageStarArray[0] = 3;
			// The confirmation differs from the password only in the case of one letter ("secreT"
			// against "secret"), so the error shows only if the comparison is case-sensitive.
			play.Run("click EmailBtn", "type EmailInput jo@example.com", "type PasswordInput secret", "type ConfirmInput secreT");
			Assert.Contains("MessageLabel: \"" + Localization.Get("PasswordConfirmError") + "\"", play.Run("click OKBtn", "show"));
			// Only the confirmation is retyped; the address and password typed earlier stay in
			// their inputs.
			play.Run("type ConfirmInput secret", "click OKBtn", "wait 1");
			Assert.Contains("AccountLabel: \"jo@example.com\"", play.Run("show"));
			Assert.DoesNotContain("[UILoginWithEmail]", play.Run("show"));

			// The save is deleted, so the login screen must fall back to showing Guest until the
			// e-mail sign-in.
			Restart(play, true);
			Assert.Contains("AccountLabel: \"Guest\"", play.Run("show"));
			// LoginBtn switches the e-mail window from its default register mode to sign-in. The
			// wrong password must leave the window open with AccountPwdError.
			play.Run("click EmailBtn", "click LoginBtn", "type EmailInput jo@example.com", "type PasswordInput wrong", "click OKBtn", "wait 1");
			Assert.Contains("MessageLabel: \"" + Localization.Get("AccountPwdError") + "\"", play.Run("show"));
			play.Run("type PasswordInput secret", "click OKBtn", "wait 1");
			string screen = play.Run("show");
			Assert.Contains("AccountLabel: \"jo@example.com\"", screen);
			Assert.DoesNotContain("[UILoginWithEmail]", screen);
			Assert.Equal(KiiState.LoginSuccess, CloudStore.Instance.State);
			// Both values were lost with the local save, so they come from the cloud record of the
			// signed-in account.
			Assert.Equal(5, GlobalVars.AvailabeStageCount);
			Assert.Equal(3, GlobalVars.StageStarArray[0]);
			play.Run("click PlayBtn", "wait 3");
			Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
			Assert.Equal(5, GlobalVars.AvailabeStageCount);
		}
	}

	// The e-mail window's register mode: the guest's cloud account takes this address and password
	static void LinkEmail(Play play, string email)
	{
		// Every call uses the same password "secret" and waits one second for the cloud reply.
		play.Run("click EmailBtn", "type EmailInput " + email, "type PasswordInput secret", "type ConfirmInput secret", "click OKBtn", "wait 1");
	}

	[Fact]
	public void TheDevicesCloudAccountIsFoundAgainAndUnlinkedWhenAnEmailIsLinked()
	{
		using (Play play = Start())
		{
			LinkEmail(play, "jo");
			Restart(play, false);
			LinkEmail(play, "jo@example.com");
			JsonObject store = Store(play);
			Assert.Single(store["users"].AsObject());
			Assert.Empty(store["buckets"]["JellyCraftGameMacBucket"].AsArray());
		}
	}

	[Fact]
	public void ASecondEmailForTheSameAccountIsLinkedAndFound()
	{
		using (Play play = Start())
		{
			LinkEmail(play, "jo@example.com");
			LinkEmail(play, "ann@example.com");
			string screen = play.Run("show");
			Assert.Contains("AccountLabel: \"ann@example.com\"", screen);
			Assert.DoesNotContain("[UILoginWithEmail]", screen);
			// This Assert.Contains overload checks that some element of the bucket's array matches
			// the predicate, here the second address.
			Assert.Contains(Store(play)["buckets"]["JellyCraftGameEmailBucket"].AsArray(), e => (string)e["email"] == "ann@example.com");
		}
	}

	[Fact]
	public void AFacebookUserNewToTheCloudIsKeptAndTheCallerAnswered()
	{
		using (Play play = Start())
		{
			LinkEmail(play, "jo@example.com");
			bool done = false;
			// The callback only sets a flag; "wait 1" lets the game's update loop run it before
			// the check.
			CloudStore.Instance.LoadOrCreateSocialplatformData(SocialPlatformEnum.Facebook, "200", "Ann", () => done = true);
			play.Run("wait 1");
			Assert.True(done);
			Assert.Equal("Ann", CloudStore.Instance.CurrentSocialplatformData.Name);
		}
	}

	[Fact]
	public void AStagesRankingNamesTheFriendsFromTheCloud()
	{
		using (Play play = Start())
		{
			// Bob's platform id "300" maps to cloud account "7" in the Facebook bucket. His
			// stage-1 score row carries the same userAccount, which is the link the ranking needs
			// to find his display name.
			World(play, "{}", "{\"buckets\":{\"JellyCraftFacebookBucket\":[{\"userAccount\":\"7\",\"platformId\":\"300\",\"displayName\":\"Bob\"}],"
				+ "\"JellyCraftGameLevelDataBucket\":[{\"Level\":1,\"Score\":900,\"StarNum\":3,\"userAccount\":\"7\"}]}}");
			LinkEmail(play, "jo@example.com");
			CloudStore.Instance.LoadOrCreateSocialplatformData(SocialPlatformEnum.Facebook, "200", "Ann");
			play.Run("wait 1");
			List<CloudLevelData> ranks = null;
			// ranks stays null until the callback runs. If it never does, Assert.Single throws on
			// the null list and the test fails.
			CloudStore.Instance.GetLevelRankData(1, new List<SocialUser> { new SocialUser { Id = "300" } }, r => ranks = r);
			play.Run("wait 1");
			Assert.Equal("Bob", Assert.Single(ranks).DisplayName);
		}
	}

	[Fact]
	public void TheConfigDownloadAnswersItsCaller()
	{
		using (Play play = Start())
		{
			bool done = false;
			// The store holds no config, yet the callback must still set done within one waited
			// second.
			CloudStore.Instance.TryToDownloadConfig(() => done = true);
			play.Run("wait 1");
			Assert.True(done);
		}
	}

	[Fact]
	public void FacebookConnectBindsTheGuestAndFetchesFriendsAndSwitchingUserAsksFirst()
	{
		using (Play play = Start())
		{
			// FB.TestUser is static, so the finally block clears it even when an assertion fails
			// and stops it leaking into later tests.
			try
			{
				// Bob's account exists on the server before Ann ever connects.
				World(play, Friends, BobsAccount);
				play.Run("click PlayBtn", "wait 3");
				string guest = GlobalVars.GetDeviceID();
				Assert.NotNull(Player(play, guest));

				Restart(play, false);
				// Connecting after the guest's upload binds that progress to Facebook: the guest
				// record disappears and an fb200 record takes its place.
				play.Run("click FacebookBtn", "click ConnectBtn", "wait 2");
				string screen = play.Run("show");
				Assert.Contains("AccountLabel: \"Ann\"", screen);
				Assert.Contains("TipText: \"" + Localization.Get("login_facebook") + "\"", screen);
				Assert.DoesNotContain("(FacebookBtn)", screen);
				Assert.Equal("fb200", LoginManager.Instance.UserName);
				Assert.False(LoginManager.Instance.IsAnonymous);
				Assert.NotNull(Player(play, "fb200"));
				Assert.Null(Player(play, guest));
				// SocialFriends holds both graph friends, but m_kiiFriends only Bob, because only
				// fb300 has a server record. His m_totalLevel of 7 comes from that record's level.
				Assert.Equal(2, LoginManager.Instance.SocialFriends.Count);
				FriendData bob = Assert.Single(LoginManager.Instance.m_kiiFriends);
				Assert.Equal("fb300", bob.m_userId);
				Assert.Equal(7, bob.m_totalLevel);

				// From the next restart, the Facebook login answers as user "300". The saved user
				// is fb200, so PlayBtn first raises the change_user_alert popup.
				FB.TestUser = "300";
				Restart(play, false);
				play.Run("click PlayBtn", "wait 1");
				Assert.Contains("PopupText: \"" + Localization.Get("change_user_alert") + "\"", play.Run("show"));
				// Confirming switches to fb300 and loads his record: level 7 and 420 gold from
				// BobsAccount.
				play.Run("click PopupYes", "wait 3");
				Assert.Equal("fb300", LoginManager.Instance.UserName);
				Assert.Equal(7, GlobalVars.AvailabeStageCount);
				Assert.Equal(420, DataManager.Instance.Gold);
				Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);

				// Logging out from the settings goes back to the device guest with starting
				// values: stage count 1 and 150 gold. The guest's server record is written at
				// level 1 again.
				play.Run("click SettingBtn", "click LogoutBtn", "wait 4");
				screen = play.Run("show");
				Assert.Contains("AccountLabel: \"Guest\"", screen);
				Assert.Contains("(FacebookBtn)", screen);
				Assert.True(LoginManager.Instance.IsAnonymous);
				Assert.False(FB.IsLoggedIn);
				Assert.Equal(guest, LoginManager.Instance.UserName);
				Assert.Equal(1, GlobalVars.AvailabeStageCount);
				Assert.Equal(150, DataManager.Instance.Gold);
				Assert.Equal(1, (int)Player(play, guest)["level"]);
			}
			finally
			{
				FB.TestUser = null;
			}
		}
	}

	[Fact]
	public void TwitterOrWechatKeepsFacebookAsThePlatform()
	{
		using (Play play = Start())
		{
			// Neither a Wechat switch at run time nor a Twitter value saved under
			// "socialplateform" and read after the restart moves the platform off Facebook. The
			// connect below then still signs Ann in.
			SocialManager.Instance.ChangePlatform(SocialPlatformEnum.Wechat);
			Assert.True(SocialManager.Instance.IsPlatform(SocialPlatformEnum.Facebook));
			PlayerPrefs.SetInt("socialplateform", (int)SocialPlatformEnum.Twitter);
			World(play, Friends, "{}");
			Restart(play, false);
			play.Run("click FacebookBtn", "click ConnectBtn", "wait 2");
			Assert.Contains("AccountLabel: \"Ann\"", play.Run("show"));
		}
	}

	[Fact]
	public void AFailedFacebookLoginEndsTheWait()
	{
		using (Play play = Start())
		{
			// No graph file is written, so the Facebook login fails; the wait screen must still be
			// closed after two seconds.
			play.Run("click FacebookBtn", "click ConnectBtn", "wait 2");
			Assert.DoesNotContain("[UIWait]", play.Run("show"));
		}
	}

	[Fact]
	public void AFacebookLoginWithoutACallbackSignsIn()
	{
		using (Play play = Start())
		{
			World(play, Friends, "{}");
			// Console.Error is redirected to catch any exception text the null callback would
			// cause. The finally block restores it even when Run throws.
			StringWriter errors = new StringWriter();
			TextWriter stderr = Console.Error;
			Console.SetError(errors);
			try
			{
				SocialManager.Instance.CurrentPlatform.Login(null);
				play.Run("wait 1");
			}
			finally
			{
				Console.SetError(stderr);
			}
			// Login(null) must still complete: FB ends up logged in and nothing containing
			// "Exception" was written.
			Assert.True(FB.IsLoggedIn);
			Assert.DoesNotContain("Exception", errors.ToString());
		}
	}

	[Fact]
	public void FailedFacebookQueriesStillCallBack()
	{
		using (Play play = Start())
		{
			// Without a graph both queries fail, and each callback must still run so its flag
			// turns true.
			bool user = false, requests = false;
			SocialManager.Instance.CurrentPlatform.getUser(() => user = true);
			SocialManager.Instance.CurrentPlatform.getFriendsRequest(() => requests = true);
			play.Run("wait 1");
			Assert.True(user);
			Assert.True(requests);
		}
	}

	[Fact]
	public void AShareWhoseLoginFailsEndsTheWaitAndFails()
	{
		using (Play play = Start())
		{
			bool? shared = null;
			// shared stays null unless the callback runs, and Assert.False fails on null. So the
			// test needs an explicit false, not just no call.
			SocialManager.Instance.CurrentPlatform.share(string.Empty, "won", ok => shared = ok);
			string screen = play.Run("wait 2", "show");
			Assert.DoesNotContain("[UIWait]", screen);
			Assert.Contains("MessageLabel: \"" + Localization.Get("share_fail") + "\"", screen);
			Assert.False(shared);
		}
	}

	[Fact]
	public void AFailedFacebookBindLeavesAGuestAfterARestart()
	{
		using (Play play = Start())
		{
			// Ann's server record carries an empty vipTime, like the unreadable-value test below,
			// and another device. After the connect the session must stay anonymous, and must
			// still be anonymous after a restart.
			World(play, Friends, "{\"players\":{\"fb200\":{\"level\":3,\"device\":\"anns-phone\",\"vipTime\":\"\"}}}");
			play.Run("click FacebookBtn", "click ConnectBtn", "wait 2");
			Assert.True(LoginManager.Instance.IsAnonymous);
			Restart(play, false);
			Assert.True(LoginManager.Instance.IsAnonymous);
			Assert.Contains("AccountLabel: \"Guest\"", play.Run("show"));
		}
	}

	// Ann on the map with her Facebook account, which then moves to another device: the next sync
	// shows the change-device panel
	static Play MovedAway()
	{
		// The returned Play is not disposed here; the calling test takes ownership through its
		// using block.
		Play play = Start();
		World(play, Friends, "{}");
		play.Run("click FacebookBtn", "click ConnectBtn", "wait 2", "click PlayBtn", "wait 3");
		Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
		JsonObject store = Store(play);
		// The store is edited on disk behind the game's back, so the next sync finds fb200
		// registered to another device.
		store["players"]["fb200"]["device"] = "anns-new-phone";
		File.WriteAllText(Path.Combine(play.DataPath, "kii_store.json"), store.ToJsonString());

		// The click on AchiveBtn and the wait lead to that sync. It opens the change-device panel,
		// sets IsChangeDevice and sends the flow back to the login screen.
		play.Run("click AchiveBtn", "wait 3");
		string screen = play.Run("show");
		Assert.Contains("[ChangeDevicePanel]", screen);
		Assert.True(LoginManager.Instance.IsChangeDevice);
		Assert.Equal(TAppFlow.LoginScreen, GlobalVars.CurAppFlow);
		return play;
	}

	[Fact]
	public void AnAccountMovedToAnotherDeviceAsksToMoveItBack()
	{
		using (Play play = MovedAway())
		{
			// Moving the account back writes this device's ID into fb200's record and clears
			// IsChangeDevice.
			play.Run("click MoveAccountBtn", "wait 2");
			Assert.DoesNotContain("[ChangeDevicePanel]", play.Run("show"));
			Assert.False(LoginManager.Instance.IsChangeDevice);
			Assert.Equal(GlobalVars.GetDeviceID(), (string)Player(play, "fb200")["device"]);
			play.Run("click PlayBtn", "wait 3");
			Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
		}
	}

	[Fact]
	public void ClosingTheChangeDevicePanelGoesOnHereAsAGuest()
	{
		using (Play play = MovedAway())
		{
			// Playing as guest leaves fb200 on the other phone and continues under the device ID.
			play.Run("click PlayAsGuestBtn", "wait 2", "click FacebookCloseBtn", "click PlayBtn", "wait 3");
			Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
			Assert.False(LoginManager.Instance.IsChangeDevice);
			Assert.Equal(GlobalVars.GetDeviceID(), LoginManager.Instance.UserName);
			Assert.Equal("anns-new-phone", (string)Player(play, "fb200")["device"]);
		}
	}

	[Fact]
	public void AFreshSaveOnTheSameDeviceGetsTheGuestsProgressBackFromTheCloud()
	{
		using (Play play = Start())
		{
			string guest = GlobalVars.GetDeviceID();
			// Server record for this device's guest, with level 3, 200 gold, two scores and two
			// star counts. Locally, the save is new.
			World(play, "{}", "{\"players\":{\"" + guest + "\":{\"level\":3,\"cLevel\":3,\"gold\":200,\"device\":\"" + guest + "\",\"scores\":[900,800],\"stars\":[3,2]}}}");
			// Coins won on this device since its last sync
			DataManager.Instance.addGold(5);
			DataManager.Instance.addLocalGold(5);
			play.Run("click PlayBtn", "wait 3");
			JsonObject record = Player(play, guest);
			Assert.Equal(3, GlobalVars.AvailabeStageCount);
			Assert.Equal(2, GlobalVars.StageStarArray[1]);
			Assert.Equal(3, (int)record["level"]);
			Assert.Equal(800, (int)record["scores"][1]);
			// Result: the cloud's 200 plus the 5 coins won here gives 205, not 210, even though
			// both addGold(5) and addLocalGold(5) ran. The same 205 is written back to the record.
			Assert.Equal(205, (int)record["gold"]);
			Assert.Equal(205, DataManager.Instance.Gold);
		}
	}

	[Fact]
	public void AnUnreadableValueInTheCloudRecordEndsTheSyncAndTheMapOpens()
	{
		using (Play play = Start())
		{
			string guest = GlobalVars.GetDeviceID();
			// The guest's record has an empty vipTime. The sync has to stop at it, and PlayBtn
			// must still reach the map.
			World(play, "{}", "{\"players\":{\"" + guest + "\":{\"level\":3,\"device\":\"" + guest + "\",\"vipTime\":\"\"}}}");
			play.Run("click PlayBtn", "wait 3");
			Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
		}
	}

	// The cloud's REST client of this device, on the save's settings
	static KiiRest Rest()
	{
		// Each call makes a separate client with the same settings. They share only what sits in
		// PlayerPrefs, such as the "kiitoken" key.
		KiiRest rest = new KiiRest();
		rest.Init("game", "key", "us");
		return rest;
	}

	// Runs the REST client's callbacks until done, five seconds at most
	static void Pump(KiiRest rest, Func<bool> done)
	{
		// 500 rounds of 10 ms make about five seconds. Update runs the client's pending callbacks,
		// and the loop stops early once done returns true. On timeout it returns silently and the
		// caller's assertion fails.
		for (int i = 0; i < 500 && !done(); i++)
		{
			rest.Update();
			System.Threading.Thread.Sleep(10);
		}
	}

	[Fact]
	public void ARestDeviceAccountIsCreatedKeepsItsTokenAndSignsInAgainWithoutIt()
	{
		using (Play play = Start())
		{
			KiiRest first = Rest();
			bool done = false;
			// The first login creates the device account and must store its token under
			// "kiitoken".
			first.LoginOrCreateUser(() => done = true);
			Pump(first, () => done);
			Assert.True(first.IsLogin);
			Assert.Equal(first.KiiToken, PlayerPrefs.GetString("kiitoken"));
			// With the token gone, a new client has to sign in by other means and still arrive at
			// the same UserId.
			PlayerPrefs.DeleteKey("kiitoken");
			KiiRest again = Rest();
			// done is still true from the first login, so this callback flips it to false, and the
			// pump waits for !done.
			again.Login(r => done = false);
			Pump(again, () => !done);
			Assert.True(again.IsLogin);
			Assert.Equal(first.UserId, again.UserId);
		}
	}

	[Fact]
	public void AFailedRestSignInAnswersItsCaller()
	{
		using (Play play = Start())
		{
			KiiRest rest = Rest();
			bool called = false;
			// No account has been created in this folder yet, so Login must fail and hand null to
			// its callback.
			rest.Login(r => called = r == null);
			Pump(rest, () => called);
			Assert.True(called);
			Assert.False(rest.IsLogin);
		}
	}

	[Fact]
	public void ARestQueryAnswersItsCallerBeforeSignInAndWhenItFails()
	{
		using (Play play = Start())
		{
			KiiRest rest = Rest();
			bool called = false;
			// Before any sign-in the query cannot run, yet it must call back with null.
			rest.QueryVersion(v => called = v == null);
			Pump(rest, () => called);
			Assert.True(called);
			// Signed in on a token the server no longer knows: the query itself fails
			PlayerPrefs.SetString("kiitoken", "expired");
			rest = Rest();
			// The login callback is empty and not pumped; the query below is pumped and must still
			// end with null.
			rest.LoginOrCreateUser(() => { });
			called = false;
			rest.QueryVersion(v => called = v == null);
			Pump(rest, () => called);
			Assert.True(called);
		}
	}

	[Fact]
	public void ADeviceClockHalfAnHourOffTheServerOpensTheClockCheck()
	{
		using (Play play = Start())
		{
			// clockOffsetMs of 3600000 is 60 minutes between device and server. The login must
			// stop on CheckTimePanel, stay on the login screen and count one in "cheatN".
			World(play, "{}", "{\"clockOffsetMs\":3600000}");
			play.Run("click PlayBtn", "wait 2");
			string screen = play.Run("show");
			Assert.Contains("[CheckTimePanel]", screen);
			Assert.Contains("(ClearDataBtn)", screen);
			Assert.Equal(TAppFlow.LoginScreen, GlobalVars.CurAppFlow);
			Assert.Equal(1, SaveDataInJson.Instance.GetInt("cheatN"));

			JsonObject store = Store(play);
			// With the offset back to 0, ClearDataBtn resets the save and the login goes through
			// to the map at stage count 1.
			store["clockOffsetMs"] = 0;
			File.WriteAllText(Path.Combine(play.DataPath, "kii_store.json"), store.ToJsonString());
			play.Run("click ClearDataBtn", "wait 3");
			Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
			Assert.Equal(1, GlobalVars.AvailabeStageCount);
		}
	}

	/// <summary>
	/// Two codes are valid from 2020 to 2099: GOLD1234, whose Value1 gives 100 gold, and HEART123,
	/// whose Value1 gives 2 hearts.
	/// </summary>
	const string Codes = "{\"rewardCodes\":[{\"RewardCode\":\"GOLD1234\",\"RewardType\":0,\"CodeType\":1,\"Name\":\"launch\",\"Value1\":\"100\",\"Value2\":\"0\",\"StartTime\":\"2020-01-01\",\"EndTime\":\"2099-01-01\"},"
		+ "{\"RewardCode\":\"HEART123\",\"RewardType\":1,\"CodeType\":0,\"Name\":\"hearts\",\"Value1\":\"2\",\"Value2\":\"0\",\"StartTime\":\"2020-01-01\",\"EndTime\":\"2099-01-01\"}]}";

	// The reward code window from the map's settings; what the message box says about the code
	static string Redeem(Play play, string code)
	{
		// The dump is taken while the result message is showing. The second OKBtn click dismisses
		// it, so the next Redeem starts from the map.
		play.Run("click SettingBtn", "click RewardCodeBtn", "type CodeInput " + code, "click OKBtn", "wait 1");
		string screen = play.Run("show");
		play.Run("click OKBtn", "wait 1");
		return screen;
	}

	[Fact]
	public void ARewardCodeFromTheServerGrantsItsGoldOrHeartsOnce()
	{
		using (Play play = Start())
		{
			World(play, "{}", Codes);
			// OKBtn with an empty input must leave the reward code window open.
			play.Run("click PlayBtn", "wait 3", "click SettingBtn", "click RewardCodeBtn", "click OKBtn");
			Assert.Contains("[UIRewardCode]", play.Run("show"));
			play.Run("click CloseBtn");
			Assert.Contains(Localization.Get("RewardCodeNotExist"), Redeem(play, "GOLD"));
			Assert.Contains(Localization.Get("RewardCodeNotExist"), Redeem(play, "NONE1234"));
			// The gold code adds 100 to the starting 150, so the gold is 250.
			Assert.Contains(string.Format(Localization.Get("RewardCodeGold"), 100), Redeem(play, "GOLD1234"));
			Assert.Equal(250, DataManager.Instance.Gold);
			// The message reports 2 hearts added and 7 in total, so the count was 5 before.
			Assert.Contains(string.Format(Localization.Get("RewardCodeHeart"), 2, 7), Redeem(play, "HEART123"));
			Assert.Equal(7, GlobalVars.HeartCount);
			// The same gold code a second time is refused, and the gold stays at 250.
			Assert.Contains(Localization.Get("RewardHasBeenUsed"), Redeem(play, "GOLD1234"));
			Assert.Equal(250, DataManager.Instance.Gold);
		}
	}

	[Fact]
	public void ABugReportFromTheRateUsWindowReachesTheServer()
	{
		using (Play play = Start())
		{
			// Button2 of the rate-us window opens the report window, which shows the user_id text
			// filled with the device ID.
			play.Run("click PlayBtn", "wait 3", "click SettingBtn", "click RateBtn", "click Button2");
			Assert.Contains("Id: \"" + string.Format(Localization.Get("user_id"), GlobalVars.GetDeviceID()) + "\"", play.Run("show"));
			play.Run("type InputLabel The jelly does not fall", "click OKBtn", "wait 1");
			string screen = play.Run("show");
			Assert.Contains("MessageLabel: \"" + Localization.Get("SendReportSuccess") + "\"", screen);
			Assert.DoesNotContain("[UIReport]", screen);
			// Exactly one report is stored, holding the typed text and the device ID as its
			// account.
			JsonObject report = (JsonObject)Assert.Single(Store(play)["buckets"]["JellyCraftGameBugBucket"].AsArray());
			Assert.Equal("The jelly does not fall", (string)report["Content"]);
			Assert.Equal(GlobalVars.GetDeviceID(), (string)report["userNumAccount"]);
		}
	}

	/// <summary>
	/// Bob asks Ann for a heart and Cid gives her one; lastId records the highest request id.
	/// </summary>
	const string FriendsAndRequests = "{\"me\":\"200\",\"users\":{\"200\":{\"name\":\"Ann\",\"friends\":[\"300\",\"400\"]},\"300\":{\"name\":\"Bob\",\"friends\":[\"200\"]},\"400\":{\"name\":\"Cid\",\"friends\":[\"200\"]}},"
		+ "\"requests\":[{\"id\":\"1_200\",\"from\":\"300\",\"to\":\"200\",\"data\":\"askheart\"},{\"id\":\"2_200\",\"from\":\"400\",\"to\":\"200\",\"data\":\"giveheart\"}],\"lastId\":2}";
	/// <summary>
	/// Bob at level 7 and Cid at level 3, which is why map icons named FirstFriendIcon3D7 and
	/// FirstFriendIcon3D3 appear.
	/// </summary>
	const string FriendsAccounts = "{\"players\":{\"fb300\":{\"level\":7,\"cLevel\":7,\"device\":\"bobs-phone\",\"scores\":[900,800],\"stars\":[3,2]},"
		+ "\"fb400\":{\"level\":3,\"cLevel\":3,\"device\":\"cids-phone\",\"scores\":[500,400],\"stars\":[1,1]}}}";

	// The app requests the social graph holds from one user to another, by their data
	static string[] Requests(Play play, string from, string to)
	{
		// Rereads the graph file on each call and returns the matching data values in stored
		// order, so repeated sends show up as repeated entries.
		JsonArray requests = JsonNode.Parse(File.ReadAllText(Path.Combine(play.DataPath, "facebook_graph.json")))["requests"].AsArray();
		return requests.Where(r => (string)r["from"] == from && (string)r["to"] == to).Select(r => (string)r["data"]).ToArray();
	}

	[Fact]
	public void FriendsShowOnTheMapAndTheStageAndTheMailboxGivesAndTakesHeartsAndKeys()
	{
		using (Play play = Start())
		{
			// Cid also asks Ann for a key to stage 10
			World(play, FriendsAndRequests.Replace("],\"lastId\":2", ",{\"id\":\"3_200\",\"from\":\"400\",\"to\":\"200\",\"data\":\"askKey_10\"}],\"lastId\":3"), FriendsAccounts);
			// The Replace puts a third request, Cid's askKey_10, before the array's closing
			// bracket and raises lastId to 3.
			play.Run("click FacebookBtn", "click ConnectBtn", "wait 2");
			// Three hearts and a 700 score on stage 1 put Ann between Bob's 900 and Cid's 500 in
			// the ranking checked below.
			GlobalVars.HeartCount = 3;
			GlobalVars.GetHeartTime = DateTime.UtcNow;
			GlobalVars.StageScoreArray[0] = 700;
			play.Run("click PlayBtn", "wait 3");
			Assert.NotNull(GameObject.Find("FirstFriendIcon3D7"));
			Assert.NotNull(GameObject.Find("FirstFriendIcon3D3"));

			string screen = play.Run("click Stage1", "wait 1", "show");
			Assert.Matches("name: \"Bob\"\\s+index_number: \"1\"\\s+score_number: \"900\"", screen);
			Assert.Matches("name: \"Ann\"\\s+index_number: \"2\"\\s+score_number: \"700\"", screen);
			Assert.Matches("name: \"Cid\"\\s+index_number: \"3\"\\s+score_number: \"500\"", screen);
			// The pattern counts "(status_btn)" and numbered copies such as "(status_btn 2)": one
			// button for each of the two friends. Clicking one sends Bob a giveheart and leaves
			// one button.
			Assert.Equal(2, Regex.Matches(screen, "\\(status_btn( \\d)?\\)").Count);
			screen = play.Run("click status_btn", "wait 1", "show");
			Assert.Equal(new[] { "giveheart" }, Requests(play, "200", "300"));
			Assert.Single(Regex.Matches(screen, "\\(status_btn( \\d)?\\)"));

			screen = play.Run("click CloseBtn", "wait 1", "click MailBtn", "wait 1", "show");
			Assert.Contains("MailName: \"Bob\"", screen);
			Assert.Contains("MailText: \"" + Localization.Get("Asking_for_heart") + "\"", screen);
			Assert.Contains("MailName: \"Cid\"", screen);
			Assert.Contains("MailText: \"" + Localization.Get("Have_given_heart") + "\"", screen);
			Assert.Contains("MailText: \"" + Localization.Get("Asking_for_key") + "\"", screen);
			// Accepting every mail gives the following: Cid's gift raises hearts from 3 to 4,
			// Bob's ask is answered with a second giveheart, and Cid's key ask with giveKey_10.
			// Both friends' requests to Ann are removed.
			play.Run("click MailSelectAllBtn", "click MailAcceptBtn", "wait 1", "click MailCloseBtn", "wait 1");
			Assert.Equal(4, GlobalVars.HeartCount);
			Assert.Equal(new[] { "giveheart", "giveheart" }, Requests(play, "200", "300"));
			Assert.Empty(Requests(play, "300", "200"));
			Assert.Empty(Requests(play, "400", "200"));
			Assert.Equal(new[] { "giveKey_10" }, Requests(play, "200", "400"));
			screen = play.Run("show");
			Assert.Contains("(MailBtn)", screen);
			// Once all mail is handled, the mail button stays but its MailNum badge is gone.
			Assert.DoesNotContain("MailNum", screen);
		}
	}

	[Fact]
	public void FriendsAreAskedForHeartsAndKeysAndInvitedFromTheMap()
	{
		using (Play play = Start())
		{
			World(play, Friends, FriendsAccounts);
			play.Run("click FacebookBtn", "click ConnectBtn", "wait 2");
			// Stage 10 is unlocked and stages 1 to 9 hold three stars, which brings up the invite
			// panel on the map.
			GlobalVars.AvailabeStageCount = 10;
			GlobalVars.HeadStagePos = 10;
			for (int i = 0; i < 9; i++)
			{
				GlobalVars.StageStarArray[i] = 3;
			}
			GlobalVars.HeartCount = 4;
			GlobalVars.GetHeartTime = DateTime.UtcNow;
			play.Run("click PlayBtn", "wait 3");
			Assert.Contains("[InvitePanel]", play.Run("show"));
			play.Run("click InviteBtn", "wait 1");
			Assert.Equal(new[] { "" }, Requests(play, "200", "400"));
			Assert.DoesNotContain("[InvitePanel]", play.Run("show"));

			string screen = play.Run("click HeartBtn", "click Buy1HeartBtn", "wait 1", "show");
			Assert.Contains("[AskFriendsAnchor]", screen);
			Assert.Contains("FriendName: \"Bob\"", screen);
			Assert.Contains("FriendName: \"Cid\"", screen);
			play.Run("click AskSelectAllBtn", "click AskBtn", "wait 1");
			Assert.Equal(new[] { "", "askheart" }, Requests(play, "200", "400"));
			Assert.Equal(new[] { "", "askheart" }, Requests(play, "200", "300"));
			// After asking, Bob can no longer be asked for a heart.
			Assert.False(LoginManager.Instance.canAskForHeart(LoginManager.Instance.SocialFriends["fb300"]));
			Assert.DoesNotContain("[AskFriendsAnchor]", play.Run("show"));

			play.Run("click CloseBtn", "wait 1", "click Stage10", "click AskFriendBtn", "wait 1", "click AskSelectAllBtn", "click AskBtn", "wait 1");
			// Asking from stage 10 sends Bob askKey_10 after the invite and the heart ask.
			Assert.Equal(new[] { "", "askheart", "askKey_10" }, Requests(play, "200", "300"));
		}
	}

	// A helper of the game tests, which play the board as the player drags
	static object GameHelper(string name, Type[] types, object[] args)
	{
		// Finds a private static method of GameTests by its exact parameter types. If none
		// matches, GetMethod returns null and the Invoke call throws.
		return typeof(GameTests).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static, null, types, null).Invoke(null, args);
	}

	[Fact]
	public void WinningAStagePastAFriendOffersToShareIt()
	{
		using (Play play = Start())
		{
			// Bob has 900 points on stage 1, so Ann winning that stage ranks her past him and
			// leads to the share offer.
			World(play, Friends, "{\"players\":{\"fb300\":{\"level\":1,\"cLevel\":1,\"device\":\"bobs-phone\",\"scores\":[900],\"stars\":[1]}}}");
			play.Run("click FacebookBtn", "click ConnectBtn", "wait 2", "click PlayBtn", "wait 3", "click Stage1", "wait 1", "press UIStageInfo.OnPlayClicked", "wait 6");
			Assert.Equal(GameState.PlayingUpdate, GameLogic.Singleton.GetGameFlow());
			// At most 25 rounds, each making a move when the board accepts input, and ending early
			// once the game-end window shows.
			for (int i = 0; i < 25 && !UIWindowManager.Singleton.GetUIWindow<UIGameEnd>().Visible; i++)
			{
				if (GameLogic.Singleton.GetGameFlow() == GameState.PlayingUpdate)
				{
					// The second slot receives the by-ref list that FindSwap fills with the
					// positions of the swap it found.
					object[] args = { true, null };
					int[] s = (int[])GameHelper("FindSwap", new[] { typeof(bool), typeof(List<Position>).MakeByRefType() }, args);
					// On the first move only, all Jelly and JellyDouble flags are cleared and
					// Jelly is set on exactly the cells FindSwap returned.
					if (i == 0)
					{
						GameHelper("ClearFlag", new[] { typeof(GridFlag) }, new object[] { GridFlag.Jelly | GridFlag.JellyDouble });
						foreach (Position p in (List<Position>)args[1])
						{
							GameLogic.Singleton.PlayingStageData.Grid[p.x, p.y] |= GridFlag.Jelly;
						}
					}
					// Drag turns the swap's two cells into a command string that play.Run
					// executes.
					play.Run((string)GameHelper("Drag", new[] { typeof(int), typeof(int), typeof(int), typeof(int) }, new object[] { s[0], s[1], s[2], s[3] }));
				}
				play.Run("wait 2");
			}
			string screen = play.Run("wait 20", "show");
			Assert.Contains("ShareText: \"" + string.Format(Localization.Get("SocialShareRankFirst"), "Bob") + "\"", screen);
			Assert.Contains("(ShareBtn)", screen);
			screen = play.Run("click ShareBtn", "wait 2", "show");
			Assert.Contains("MessageLabel: \"" + Localization.Get("share_success") + "\"", screen);
			Assert.DoesNotContain("(ShareBtn)", screen);
			// Sharing posts one photo to the graph, from user "200", and the share button
			// disappears.
			JsonObject photo = (JsonObject)Assert.Single(JsonNode.Parse(File.ReadAllText(Path.Combine(play.DataPath, "facebook_graph.json")))["photos"].AsArray());
			Assert.Equal("200", (string)photo["from"]);
		}
	}
}
