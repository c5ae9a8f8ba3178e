/*
 * UI tests that drive the map screen through a scripted Play session and then check the scene and
 * the game's global state. Helpers seed the player's progress and hearts in GlobalVars before a
 * run, and look up stage objects by name to read each map point's sprite, the stars shown and
 * whether the stage takes taps. Social sign-in and cloud data are faked by JSON files written into
 * the session's DataPath before the steps that sign in. Play.Run takes command strings (click,
 * wait, key, press, show) and returns a transcript, which the tests search for window anchors and
 * label texts.
 */
using System;
using System.IO;
using System.Reflection;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

public class MapTests
{
	/// <summary>
	/// Each test wraps its Play in a using block so the session is disposed at the end, and writes
	/// any fixture files before the first Run that signs in.
	/// </summary>
	static Play Start()
	{
		return new Play();
	}

	// The player's progress as the game keeps it (stages open, the head, stars won), before signing in
	static void Progress(int available, params int[] stars)
	{
		// HeadStagePos is set to the count of open stages, so the head stands on the newest open
		// stage. For example, Progress(4, 3, 2, 1) puts it on stage 4.
		GlobalVars.AvailabeStageCount = available;
		GlobalVars.HeadStagePos = available;
		// stars[i] belongs to stage i + 1, and the score is 1000 per star. Stages past the end of
		// stars keep whatever GlobalVars already held.
		for (int i = 0; i < stars.Length; i++)
		{
			GlobalVars.StageStarArray[i] = stars[i];
			GlobalVars.StageScoreArray[i] = 1000 * stars[i];
		}
	}

	// The hearts spent, the clock of the next one started the given seconds ago
	static void NoHearts(int secondsAgo)
	{
		GlobalVars.HeartCount = 0;
		// The clock is measured from the server's time, not the device clock, so the heart timer
		// counts from this moment minus secondsAgo.
		GlobalVars.GetHeartTime = LoginManager.Instance.ServerTime.AddSeconds(-secondsAgo);
	}

	static Transform Stage(int stage)
	{
		// GameObject.Find returns null for a missing or inactive object, so asking for an absent
		// stage throws here rather than returning a default.
		return GameObject.Find("Stage" + stage).transform;
	}

	static string Point(int stage)
	{
		return Stage(stage).Find("StageObj/Point").GetComponent<MeshAtlas>().spriteName;
	}

	static int Stars(int stage)
	{
		int stars = 0;
		// Counts how many of the children Star1 to Star3 are active, giving 0 to 3.
		for (int s = 1; s <= 3; s++)
		{
			stars += Stage(stage).Find("Star" + s).gameObject.activeSelf ? 1 : 0;
		}
		return stars;
	}

	static bool Tappable(int stage)
	{
		return Stage(stage).GetComponent<Collider>().enabled;
	}

	[Fact]
	public void EnteringTheMapShowsEachStageStateTheHeadAndTheFriends()
	{
		using (Play play = Start())
		{
			// Ann signs in with Facebook; her friend Bob plays on the server at stage 7
			File.WriteAllText(Path.Combine(play.DataPath, "facebook_graph.json"), "{\"me\":\"200\",\"users\":{\"200\":{\"name\":\"Ann\",\"friends\":[\"300\"]},\"300\":{\"name\":\"Bob\",\"friends\":[\"200\"]}}}");
			File.WriteAllText(Path.Combine(play.DataPath, "kii_store.json"), "{\"players\":{\"fb300\":{\"level\":7,\"cLevel\":7,\"device\":\"bobs-phone\"}}}");
			Progress(4, 3, 2, 1);
			// The player signs in and waits before pressing Play, so the friend data is loaded
			// when the map is built.
			string screen = play.Run("click FacebookBtn", "click ConnectBtn", "wait 2", "click PlayBtn", "wait 3", "show");
			Assert.Contains("[UIMapHeart]", screen);
			Assert.Contains("[UIMainMenu]", screen);
			Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
			// Stages 1 to 3 were won with 3, 2 and 1 stars and show won-point sprites. Stage 4,
			// the head stage, has the current-point sprite and takes taps, while later stages are
			// unopened and take no taps.
			Assert.Equal(new[] { "MapPoint_Type2Num1", "MapPoint_Type1Num1", "MapPoint_Type3Num1" }, new[] { Point(1), Point(2), Point(3) });
			Assert.Equal(new[] { 3, 2, 1 }, new[] { Stars(1), Stars(2), Stars(3) });
			Assert.Equal("CurMapPoint_Type4Num1", Point(4));
			Assert.True(Tappable(4));
			Assert.Equal("MapPoint_NotOpen_Type2", Point(5));
			Assert.False(Tappable(5));
			Assert.Equal("MapPoint_NotOpen_Type5", Point(7));
			// The head is drawn 3 units above its stage's local position.
			Assert.Equal(Stage(4).localPosition + new Vector3(0, 3, 0), GameObject.Find("HeadObj").transform.localPosition);
			Assert.NotNull(GameObject.Find("HeadObj/Point/UIFriendIconMe3D(Clone)"));
			Transform bob = GameObject.Find("FirstFriendIcon3D7").transform;
			// The friend's icon sits three levels below the stage it plays at (stage 7 on the
			// faked server record), so its great-grandparent is that stage.
			Assert.Equal(Stage(7), bob.parent.parent.parent);
		}
	}

	[Fact]
	public void TappingAStageOpensItsInfoTheHeartsOrTheLock()
	{
		using (Play play = Start())
		{
			// Nine stages are won with three stars each, so stage 10 is open but locked.
			Progress(10, 3, 3, 3, 3, 3, 3, 3, 3, 3);
			play.Run("click PlayBtn", "wait 3");
			string screen = play.Run("click Stage9", "show");
			Assert.Contains("[UIStageInfo]", screen);
			Assert.Contains("StageNum: \"Stage 9\"", screen);
			Assert.Contains("[UIFriendStageInfo]", screen);
			Assert.Equal(9, GlobalVars.CurStageNum);
			screen = play.Run("click CloseBtn", "wait 1", "click Stage10", "show");
			// Tapping the locked stage 10 opens the unlock window instead of the stage info.
			Assert.Contains("[UnlockStageAnchor]", screen);
			Assert.DoesNotContain("[UIStageInfo]", screen);
			play.Run("click UnlockCloseBtn");
			NoHearts(0);
			screen = play.Run("click Stage9", "show");
			Assert.Contains("[UINoMoreHearts]", screen);
			// The heart clock started just now, so the 30-minute wait shows as 29 minutes and some
			// seconds.
			Assert.Contains("TimeNumber: \"29:", screen);
			Assert.DoesNotContain("[UIStageInfo]", screen);
		}
	}

	[Fact]
	public void PlayFromTheStageInfoGoesToTheGameWithOneHeartLess()
	{
		using (Play play = Start())
		{
			// The player starts from the default heart count, and playing stage 1 takes one heart
			// (5 to 4), both in memory and in the saved data.
			play.Run("click PlayBtn", "wait 3", "click Stage1", "click PlayBtn", "wait 5");
			Assert.Equal(4, GlobalVars.HeartCount);
			Assert.Equal(4, SaveDataInJson.Instance.GetInt("HeartCount"));
			Assert.Equal(TAppFlow.Game, GlobalVars.CurAppFlow);
			Assert.NotNull(GameLogic.Singleton);
			// After the switch to the game, the map's controller instance no longer exists.
			Assert.Null(MapController.Instance);
		}
	}

	[Fact]
	public void ComingBackFromANewWinPlaysTheAreaAnimationThenWalksTheHeadToTheNextStage()
	{
		using (Play play = Start())
		{
			// Stage 1 just won with two stars, as the game leaves it for the map (the head still on stage 1)
			Progress(2, 2);
			// Overrides the head position set by Progress, so the head is still on stage 1 while
			// stage 2 is open.
			GlobalVars.HeadStagePos = 1;
			GlobalVars.m_isWinNewLevel = true;
			string screen = play.Run("click PlayBtn", "wait 3", "show");
			Assert.Contains("[AreaAnchor]", screen);
			Assert.Contains("AreaSubTitle: \"Area 1\"", screen);
			// While the area animation shows, the heart bar is hidden.
			Assert.DoesNotContain("[UIMapHeart]", screen);
			Assert.Equal("MapPoint_NotOpen_Type5", Point(3));
			screen = play.Run("click AreaBtn", "wait 10", "show");
			Assert.DoesNotContain("[AreaAnchor]", screen);
			Assert.Contains("[UIMapHeart]", screen);
			Assert.Equal(2, Stars(1));
			Assert.Equal("CurMapPoint_Type1Num1", Point(2));
			Assert.Equal("MapPoint_NotOpen_Type3", Point(3));
			// Once the animation is dismissed, the head walks to stage 2 and the new position is
			// saved.
			Assert.Equal(2, GlobalVars.HeadStagePos);
			Assert.Equal(2, SaveDataInJson.Instance.GetInt("HeadStagePos"));
			Assert.Equal(Stage(2).localPosition + new Vector3(0, 3, 0), GameObject.Find("HeadObj").transform.localPosition);
		}
	}

	[Fact]
	public void HeartsAreBoughtWithGoldComeBackOverTimeAndAreRefusedWithoutGold()
	{
		using (Play play = Start())
		{
			play.Run("click PlayBtn", "wait 3");
			NoHearts(0);
			string screen = play.Run("click Stage1", "click Buy5HeartBtn", "wait 2", "show");
			Assert.Equal(5, GlobalVars.HeartCount);
			// The asserts across the tests imply a starting balance of 150 coins, and buying five
			// hearts costs 60: 150 - 60 = 90.
			Assert.Equal(90, DataManager.Instance.Gold);
			Assert.Contains("[UIStageInfo]", screen);

			// The next heart is due in two seconds of the server's clock
			NoHearts(1798);
			screen = play.Run("click CloseBtn", "wait 1", "click Stage1", "show");
			Assert.Contains("[UINoMoreHearts]", screen);
			Assert.Contains("TimeNumber: \"00:0", screen);
			// Sleeps in real time for 2.5 seconds, past the 2 seconds the heart is due in, so the
			// next update grants it.
			System.Threading.Thread.Sleep(2500);
			screen = play.Run("wait 1", "show");
			Assert.Equal(1, GlobalVars.HeartCount);
			// The transcript keeps the output of earlier show commands, so only the text after the
			// last show is checked.
			Assert.Contains("[UIStageInfo]", screen.Substring(screen.LastIndexOf("> show")));

			play.Run("click CloseBtn");
			NoHearts(0);
			play.Run("click HeartBtn", "click Buy5HeartBtn", "wait 2");
			// A second purchase takes another 60: 90 - 60 = 30.
			Assert.Equal(30, DataManager.Instance.Gold);
			NoHearts(0);
			screen = play.Run("click HeartBtn", "click Buy5HeartBtn", "wait 2", "show");
			// With 30 coins the 60-coin purchase is refused. The hearts stay at 0, the store
			// opens, and the no-more-hearts window is gone.
			Assert.Equal(0, GlobalVars.HeartCount);
			Assert.Equal(30, DataManager.Instance.Gold);
			Assert.True(UIStorePanel.Instance.IsShow);
			Assert.DoesNotContain("[UINoMoreHearts]", screen);
		}
	}

	[Fact]
	public void TheDiscountedHeartsAreBoughtOnceTheGoldReachesTheirPrice()
	{
		using (Play play = Start())
		{
			File.WriteAllText(Path.Combine(play.DataPath, "facebook_graph.json"), "{\"me\":\"200\",\"users\":{\"200\":{\"name\":\"Ann\",\"friends\":[]}}}");
			// The cloud record holds this device's identifier and 40 coins, so signing in loads
			// that balance.
			File.WriteAllText(Path.Combine(play.DataPath, "kii_store.json"), "{\"players\":{\"fb200\":{\"level\":1,\"cLevel\":1,\"gold\":40,\"device\":\"" + SystemInfo.deviceUniqueIdentifier + "\"}}}");
			play.Run("click FacebookBtn", "click ConnectBtn", "wait 2", "click PlayBtn", "wait 3");
			NoHearts(0);
			// The price shown for the hearts is 45, five more than the 40 coins held.
			Assert.Contains("coinNum: \"45\"", play.Run("click Stage1", "show"));
			// Five coins more, as from a gold pack: the 45 coins are there
			DataManager.Instance.addGold(5);
			// Both the server balance and the local balance are raised, bringing the coins to
			// exactly 45.
			DataManager.Instance.addLocalGold(5);
			play.Run("click Buy5HeartBtn", "wait 2");
			Assert.False(UIStorePanel.Instance.IsShow);
			Assert.Equal(5, GlobalVars.HeartCount);
			// 45 - 45 = 0, and the purchase goes through without opening the store.
			Assert.Equal(0, DataManager.Instance.Gold);
		}
	}

	[Fact]
	public void PlacingStagesOnTheRoadSkipsStagesMissingFromTheScene()
	{
		using (Play play = Start())
		{
			GameObject road = new GameObject("Road");
			road.AddComponent<MeshFilter>();
			road.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { mainTexture = new Texture2D(4, 4) };
			road.AddComponent<CustomMesh>();
			StagePos stages = road.AddComponent<StagePos>();
			// Stages 100 to 102 do not exist in the scene.
			stages.m_stageBegin = 100;
			stages.m_stageEnd = 102;
			// position runs once with the default m_splitByDis and once with it false. The test
			// has no assert, so it passes as long as neither call throws on the absent stages.
			stages.position();
			stages.m_splitByDis = false;
			stages.position();
		}
	}

	[Fact]
	public void AStoryStageIsUnlockedWithAGoldKeyBoughtWithGold()
	{
		using (Play play = Start())
		{
			Progress(10, 3, 3, 3, 3, 3, 3, 3, 3, 3);
			DataManager.Instance.addGold(100);
			DataManager.Instance.addLocalGold(100);
			play.Run("click PlayBtn", "wait 3");
			// Adding 100 to the starting 150 gives 250.
			Assert.Equal(250, DataManager.Instance.Gold);
			string screen = play.Run("click Stage10", "click GoldKeyBtn", "show", "click BuyGoldKeyBtn", "wait 4", "show");
			Assert.Contains("GoldKeyPrice: \"200\"", screen);
			// The gold key costs 200: 250 - 200 = 50, and stage 10 becomes unlocked.
			Assert.Equal(50, DataManager.Instance.Gold);
			Assert.Equal(10, GlobalVars.getUnlockStageCount());
			Assert.Contains("[UIStageInfo]", screen.Substring(screen.LastIndexOf("> show")));
			Assert.DoesNotContain("[UnlockStageAnchor]", screen.Substring(screen.LastIndexOf("> show")));
		}
	}

	[Fact]
	public void AStoryStageIsUnlockedByTheItemSearchAfterItsDailyWait()
	{
		using (Play play = Start())
		{
			Progress(10, 3, 3, 3, 3, 3, 3, 3, 3, 3);
			play.Run("click PlayBtn", "wait 3");
			// The character's item of stage 10 was given before
			SaveDataInJson.Instance.SetInt("unlockLevelInGame", 10);
			string screen = play.Run("click Stage10", "click SearchBtn", "show");
			Assert.Contains("[UnlockSearch]", screen);
			Assert.DoesNotContain("(SearchStartBtn) disabled", screen);
			screen = play.Run("click SearchStartBtn", "wait 1", "show");
			Assert.Contains("[UIStageInfo]", screen);
			Assert.Equal(UnlockUseage.item, GlobalVars.m_unlockData.m_useage);

			// The search stage won: the first item is found and the next search waits a day
			play.Run("press UIStageInfo.OnPlayClicked", "wait 1", "click Background", "wait 1");
			// Writes the private score through reflection so the search stage ends as won once the
			// game finishes.
			typeof(GameLogic).GetField("m_score", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameLogic.Singleton, 4000);
			play.Run("wait 20", "click NextBtn", "wait 10");
			Assert.Equal(1, SaveDataInJson.Instance.GetInt("unlockItemNumber"));
			// One item of three is found, so stage 10 stays locked.
			Assert.Equal(0, GlobalVars.getUnlockStageCount());
			screen = play.Run("click Stage10", "show");
			Assert.Contains("ItemNum: \"1/3\"", screen);
			screen = play.Run("click SearchBtn", "show");
			// Either text is accepted, because the one-day wait may already have ticked past its
			// first second when the window is shown.
			Assert.Matches("SearchTimer: \"(24:0:0|23:59:)", screen);
			Assert.Contains("(SearchStartBtn) disabled", screen);

			// A day later the next search starts
			SaveDataInJson.Instance.SetString("lastSearchTime", DateTime.Now.AddSeconds(-86410).ToString());
			screen = play.Run("click SearchCloseBtn", "wait 1", "click SearchBtn", "show");
			Assert.DoesNotContain("(SearchStartBtn) disabled", screen);

			// The third item found unlocks the stage
			SaveDataInJson.Instance.SetInt("unlockItemNumber", 3);
			screen = play.Run("click SearchCloseBtn", "wait 1", "click UnlockCloseBtn", "wait 1", "click Stage10", "click UnlockItemBtn", "wait 4", "show");
			Assert.Equal(10, GlobalVars.getUnlockStageCount());
			Assert.False(SaveDataInJson.Instance.HasKeyInt("unlockItemNumber"));
			Assert.Contains("[UIStageInfo]", screen.Substring(screen.LastIndexOf("> show")));
			Assert.DoesNotContain("[UnlockStageAnchor]", screen.Substring(screen.LastIndexOf("> show")));
		}
	}

	[Fact]
	public void AStoryStageIsUnlockedWithTheKeysOfThreeFriends()
	{
		using (Play play = Start())
		{
			// Ann's three friends each sent her a key to stage 10, Bob twice
			string key = "\"to\":\"200\",\"data\":\"giveKey_10\"}";
			File.WriteAllText(Path.Combine(play.DataPath, "facebook_graph.json"), "{\"me\":\"200\",\"users\":{\"200\":{\"name\":\"Ann\",\"friends\":[\"300\",\"400\",\"500\"]},"
				+ "\"300\":{\"name\":\"Bob\",\"friends\":[\"200\"]},\"400\":{\"name\":\"Cid\",\"friends\":[\"200\"]},\"500\":{\"name\":\"Dee\",\"friends\":[\"200\"]}},"
				+ "\"requests\":[{\"id\":\"1_200\",\"from\":\"300\"," + key + ",{\"id\":\"2_200\",\"from\":\"300\"," + key + ",{\"id\":\"3_200\",\"from\":\"400\"," + key + "],\"lastId\":3}");
			Progress(10, 3, 3, 3, 3, 3, 3, 3, 3, 3);
			play.Run("click FacebookBtn", "click ConnectBtn", "wait 2", "click PlayBtn", "wait 3");
			string screen = play.Run("click Stage10", "wait 2", "show");
			// With 2 of 3 keys, the window offers asking friends rather than the bronze unlock.
			Assert.Contains("BronzeKeyNum: \"2/3\"", screen);
			Assert.Contains("(AskFriendBtn)", screen);
			Assert.DoesNotContain("(UnlockBronzeBtn)", screen);

			string graph = File.ReadAllText(Path.Combine(play.DataPath, "facebook_graph.json"));
			// Inserts a fourth request, from a third friend, before the array's closing bracket
			// and moves lastId to 4. Reopening the stage then reloads the requests and counts 3 of
			// 3.
			File.WriteAllText(Path.Combine(play.DataPath, "facebook_graph.json"), graph.Replace("],\"lastId\":3", ",{\"id\":\"4_200\",\"from\":\"500\"," + key + "],\"lastId\":4"));
			screen = play.Run("click UnlockCloseBtn", "wait 1", "click Stage10", "wait 2", "show");
			Assert.Contains("BronzeKeyNum: \"3/3\"", screen);
			screen = play.Run("click UnlockBronzeBtn", "wait 4", "show");
			Assert.Equal(10, GlobalVars.getUnlockStageCount());
			Assert.Contains("[UIStageInfo]", screen.Substring(screen.LastIndexOf("> show")));
		}
	}

	[Fact]
	public void TheStoryStageUnlockWindowTakesItsCoinsOrOpensTheStore()
	{
		using (Play play = Start())
		{
			Progress(10, 3, 3, 3, 3, 3, 3, 3, 3, 3);
			play.Run("click PlayBtn", "wait 3", "click Stage10", "click UnlockCloseBtn", "wait 1");
			// Opens the story-stage unlock window directly instead of through a stage tap.
			UIUnlockStoryStage unlock = UIWindowManager.Singleton.CreateWindow<UIUnlockStoryStage>();
			unlock.ShowWindow();
			string screen = play.Run("wait 1", "show");
			Assert.Contains("StarProgress: \"15/27\"", screen);
			Assert.Contains("UnlockCost: \"100\"", screen);
			screen = play.Run("click UnlockBtn", "wait 1", "show");
			// The unlock costs 100: 150 - 100 = 50, and stage 10 is saved as the unlocked story
			// stage.
			Assert.Equal(50, DataManager.Instance.Gold);
			Assert.Equal(10, SaveDataInJson.Instance.GetInt("UnlockedStoryStage"));
			Assert.Contains("[UIStageInfo]", screen);

			// Too few coins: the store opens, and cancelling it brings the window back
			unlock.ShowWindow();
			// Opening it again with 50 coins against the 100 cost opens the store and leaves the
			// coins untouched.
			play.Run("wait 1", "click UnlockBtn", "wait 1");
			Assert.True(UIStorePanel.Instance.IsShow);
			Assert.Equal(50, DataManager.Instance.Gold);
			// Closing the store brings the unlock window back.
			UIStorePanel.Instance.onClose();
			Assert.Contains("[UIUnlockStoryStage]", play.Run("wait 2", "show"));
		}
	}

	[Fact]
	public void TheStageInfoOpensTheStageQuestsWithTheOnesMet()
	{
		using (Play play = Start())
		{
			Progress(2, 3);
			// Marks the first quest of stage 1 as met.
			GlobalVars.StageQuestStarArray[0] = 1;
			string screen = play.Run("click PlayBtn", "wait 3", "click Stage1", "click QuestDetailBtn", "wait 1", "show");
			Assert.Contains("[QuestAnchor]", screen);
			Assert.Contains("QuestIcon0 <Quest_Win>", screen);
			Assert.Contains("QuestDes0: \"Win within 15 moves\"", screen);
			// Only the met quest shows its finished mark and hides its gold reward. The unmet
			// second quest lists its reward of 10.
			Assert.NotNull(GameObject.Find("QuestFinished0"));
			Assert.Null(GameObject.Find("QuestFinished1"));
			Assert.DoesNotContain("QuestGold0", screen);
			Assert.Contains("QuestGold1: \"10\"", screen);
			Assert.DoesNotContain("[QuestAnchor]", play.Run("click QuestCloseBtn", "wait 1", "show"));
		}
	}

	[Fact]
	public void TheBackKeyClosesTheTopWindowAndOtherwiseAsksToQuit()
	{
		using (Play play = Start())
		{
			play.Run("click PlayBtn", "wait 3", "click Stage1");
			// The first back key closes the top window, the stage info, and does not ask to quit.
			string screen = play.Run("key Escape", "show");
			Assert.DoesNotContain("[UIStageInfo]", screen);
			Assert.Contains("[UIMainMenu]", screen);
			Assert.DoesNotContain("[UIQuitConfirm]", screen);
			Assert.Contains("[UIQuitConfirm]", play.Run("key Escape", "show"));
			// With the quit dialog on top, the back key closes it.
			Assert.DoesNotContain("[UIQuitConfirm]", play.Run("key Escape", "show"));
		}
	}

	[Fact]
	public void TheGoldCloudAndTheWindmillCountTowardTheirAchievements()
	{
		using (Play play = Start())
		{
			play.Run("click PlayBtn", "wait 3", "click GoldCloud", "wait 2");
			Assert.Equal(1, GlobalVars.CloudCollectNum);
			Assert.Equal(GlobalVars.CloudCollectNum, DataManager.Instance.getAchivementState(AchievementType.CloudChaser).m_target);
			// Collecting the cloud adds 5 coins to the 150 (155) and removes the cloud from the
			// scene. The collect count and the achievement's target both become 1.
			Assert.Equal(155, DataManager.Instance.Gold);
			Assert.Null(GameObject.Find("GoldCloud"));
			play.Run("click mission01_windmill1");
			Assert.Equal(1, GlobalVars.WindMillRotaion);
			Assert.Equal(1, DataManager.Instance.getAchivementState(AchievementType.WindMill).m_target);
		}
	}

	[Fact]
	public void AShakeStartedDuringAnotherPutsTheCameraBack()
	{
		using (Play play = Start())
		{
			Transform camera = new GameObject("ShakenCamera").transform;
			UIShaker shaker = new UIShaker();
			shaker.ShakeTransforms = new Transform[] { camera };
			play.Run("wait 1");
			// The first shake moves the camera away from zero on its first update.
			shaker.AddAShake(0.3f, 1f, 20f);
			shaker.Update();
			Assert.NotEqual(Vector3.zero, camera.localPosition);
			// A second shake started while the first runs, differing only in its second argument,
			// leaves the camera back at zero after the next update.
			shaker.AddAShake(0.3f, 0f, 20f);
			shaker.Update();
			Assert.Equal(Vector3.zero, camera.localPosition);
		}
	}

	[Fact]
	public void APopupOpenedFromTheOkOfAnotherKeepsItsCallback()
	{
		using (Play play = Start())
		{
			bool second = false;
			// The first popup's confirm callback opens a second popup. The test checks that the
			// second keeps its own callback, even though it is shown while the first is closing.
			UIPopup.Instance.show("first", true, () => UIPopup.Instance.show("second", false, () => second = true));
			play.Run("click PopupYes", "wait 1");
			Assert.Contains("PopupText: \"second\"", play.Run("show"));
			play.Run("click PopupOK", "wait 1");
			Assert.True(second);
		}
	}
}
