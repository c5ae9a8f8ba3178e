/*
 * Drives the store, inventory, skill, achievement, gift, VIP and reminder screens of a fresh save
 * through Play. It clicks buttons by name, reads the printed "show" output and checks gold, items,
 * moon scraps, skills and alarm calls in the game's singletons. Each test makes its own Play,
 * mostly through Start, which sets the unlocked stages before the login click. Disposing the Play
 * at the end of the using block stops the host and deletes the save folder. Several tests preset
 * save values or static fields just before the click that reads them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using KiiCorp.Cloud.Storage;
using UnityEngine;
using Xunit;

public class StoreTests
{
	// A new process of the player (the services CapsApplication makes once), signed in as a guest on the map
	static Play Start()
	{
		// With one stage the star loop in Start runs zero times.
		return Start(1);
	}

	/// <summary>
	/// Sets both the stage count and the head position to availableStages, and gives three stars to
	/// every earlier stage, so Start(3) sets StageStarArray[0] and [1]. These values are set before
	/// "click PlayBtn", and "wait 3" lets the sign-in reach the map.
	/// </summary>
	static Play Start(int availableStages)
	{
		Play play = new Play();
		GlobalVars.AvailabeStageCount = availableStages;
		GlobalVars.HeadStagePos = availableStages;
		for (int i = 0; i < availableStages - 1; i++)
		{
			GlobalVars.StageStarArray[i] = 3;
		}
		play.Run("click PlayBtn", "wait 3");
		return play;
	}

	[Fact]
	public void StoreListsGoldPacksAndAnUnpaidPurchaseGrantsNothing()
	{
		using (Play play = Start())
		{
			// Gold is read first so the unpaid purchase can be shown to leave it unchanged.
			int gold = DataManager.Instance.Gold;
			string store = play.Run("click StoreBtn", "show");
			Assert.Contains("StoreName: \"60 Coins\"", store);
			Assert.Contains("StorePrice: \"$ 0.99\"", store);
			Assert.Contains("StoreName: \"4000 Coins\"", store);
			Assert.Contains("StorePrice: \"$ 49.99\"", store);

			// NewProcess leaves Unibiller.TestPaid false, so clicking a store cell ends in the
			// failure message and the buying window is hidden again.
			string bought = play.Run("click StoreCell(Clone)", "wait 1", "show");
			Assert.Contains("The purchase did not go through.", bought);
			Assert.False(UIWindowManager.Singleton.GetUIWindow("UIBuying").Visible);
			Assert.Equal(gold, DataManager.Instance.Gold);

			bool cancelled = false;
			// The callback is set only after the failure, so it records whether OK and the close
			// button run the store's cancel path.
			GlobalVars.OnCancelFunc = () => cancelled = true;
			play.Run("click OKBtn", "click StoreCloseBtn");
			Assert.True(cancelled);
			Assert.False(UIStorePanel.Instance.IsShow);
		}
	}

	[Fact]
	public void BuyingAnItemWithGoldSpendsGoldAndCountsIt()
	{
		using (Play play = Start())
		{
			int gold = DataManager.Instance.Gold;
			// One press of BuyAddBtn shows two items for 120 gold.
			string buy = play.Run("click InventoryBtn", "click ItemCell(Clone)", "click BuyAddBtn", "show");
			Assert.Contains("BuyName: \"+20 Seconds\"", buy);
			Assert.Contains("BuyNum: \"2\"", buy);
			Assert.Contains("BuyPrice: \"120\"", buy);
			// Sub then Add returns the count to two, so the buy must take exactly 120 gold and add
			// two PlusTime.
			play.Run("click BuySubBtn", "click BuyAddBtn", "click BuyBtn", "wait 3");
			Assert.Equal(2, DataManager.Instance.getItemNumber("PlusTime"));
			Assert.Equal(gold - 120, DataManager.Instance.Gold);
			Assert.Contains("ItemNumText: \"2\"", play.Run("show"));

			// Too little gold for three more: the store opens instead
			play.Run("click ItemCell(Clone)", "click BuyAddBtn", "click BuyAddBtn", "click BuyBtn");
			// The store opens in place of the purchase, so the owned count stays at two.
			Assert.True(UIStorePanel.Instance.IsShow);
			Assert.Equal(2, DataManager.Instance.getItemNumber("PlusTime"));
			// Closing the store runs its cancel callback, which brings the purchase back
			Assert.Contains("[UIBuyItemAnchor]", play.Run("click StoreCloseBtn", "show"));
			// Closes the buy panel so the next cell click starts from the inventory.
			play.Run("click BuyCloseBtn");

			// At 99 owned the inventory refuses
			DataManager.Instance.giveItemIns("PlusTime", 97);
			// The two bought plus the 97 given make 99, so the cell click gives a popup and no buy
			// panel.
			string full = play.Run("click ItemCell(Clone)", "show");
			Assert.DoesNotContain("[UIBuyItemAnchor]", full);
			Assert.Contains("PopupText: \"You already have 99 of this item.\"", full);
		}
	}

	[Fact]
	public void SkillsUpgradeWithMoonScrapsAndEquipInTheSlots()
	{
		using (Play play = Start(3))
		{
			// First open: the tutorial gives moon scraps and upgrades the ward for free; hearts come sooner
			int interval = CapsConfig.Instance.GetHeartInterval;
			// The heart interval is read before the tutorial so the free ward upgrade can be shown
			// to shorten it.
			Assert.Contains("(TutorialGetItBtn)", play.Run("click SkillBtn", "wait 2", "show"));
			play.Run("click TutorialGetItBtn", "wait 1", "click TutorialMoonBtn", "wait 2");
			// The tutorial's moon button grants 50 moon scraps.
			Assert.Equal(50, SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0));
			Assert.Contains("WardLevel: \"Lv.1\"", play.Run("click TutorialWardUpgradeBtn", "wait 3", "show"));
			Assert.True(CapsConfig.Instance.GetHeartInterval < interval);
			play.Run("click TutorialWardTipBtn", "wait 1");
			// skillFtue is 2 after the ward tip; other tests preset 2 or 3 to start from those
			// points.
			Assert.Equal(2, SaveDataInJson.Instance.GetInt("skillFtue"));

			// Select the first skill (level 1): level 2 costs 80 moon scraps, so with 50 the moon packs are offered
			Assert.Contains("SkillPrice: \"80\"", play.Run("click SkillCell(Clone)", "wait 1", "show"));
			Assert.Equal(1, SkillManager.GetSkill(SkillType.AddLinear).m_curLevel);
			// With 50 of the 80 needed, the upgrade button offers the moon pack and the level
			// stays at 1.
			Assert.Contains("BuyName: \"100 Moon Scraps\"", play.Run("click SkillUpgradeBtn", "wait 1", "show"));
			Assert.Equal(1, SkillManager.GetSkill(SkillType.AddLinear).m_curLevel);
			play.Run("click BuyCloseBtn");

			// With 100 the server upgrades it and keeps the 20 left
			SaveDataInJson.Instance.saveAntiCheat("moonCoin", new AntiCheat(100));
			// 100 minus the 80 cost leaves 20, and the level goes to 2.
			play.Run("click SkillUpgradeBtn", "wait 3");
			Assert.Equal(2, SkillManager.GetSkill(SkillType.AddLinear).m_curLevel);
			Assert.Equal(20, SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0));

			// Equip it in the first slot, then unequip it
			play.Run("click SkillEquipBtn", "wait 2");
			// The same button toggles: the first press fills slot 0, the second sets it back to
			// SK_Invalid.
			Assert.Equal(SkillType.AddLinear, GlobalVars.m_Player.m_SkillSlot[0]);
			play.Run("click SkillEquipBtn", "wait 2");
			Assert.Equal(SkillType.SK_Invalid, GlobalVars.m_Player.m_SkillSlot[0]);
		}
	}

	[Fact]
	public void TheSkillTutorialShowsItsHandAtTheCellTheUpgradeAndTheEquip()
	{
		using (Play play = Start(3))
		{
			// The first skill's tutorial, as it opens once the player reaches its stage
			UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().m_stUI.m_skillLevel = 3;
			SaveDataInJson.Instance.SetInt("skillFtue", 2);
			// The hand is taken before the panel opens and must stay active after each of the
			// three tutorial steps.
			Transform hand = UISkill.Instance.m_toturial.m_hand;
			Assert.Contains("(TutorialMoonBtn)", play.Run("click SkillBtn", "wait 2", "show"));
			play.Run("click TutorialMoonBtn", "wait 2");
			Assert.True(hand.gameObject.activeSelf);
			play.Run("click TutorialCellBtn", "wait 2");
			Assert.True(hand.gameObject.activeSelf);
			play.Run("click TutorialUpgradeBtn", "wait 3");
			Assert.True(hand.gameObject.activeSelf);
		}
	}

	[Fact]
	public void AFinishedAchievementIsClaimedOnceThroughTheServer()
	{
		using (Play play = Start())
		{
			string list = play.Run("click AchiveBtn", "wait 3", "show");
			Assert.Contains("AchiveTitle: \"Daily Visit\"", list);
			Assert.Contains("AchiveProgress: \"0/5\"", list);
			// Moon scraps are read before claiming, so the 5-scrap reward can be counted exactly
			// once.
			int moon = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0);

			// The first cell is the finished daily visit: its 5 moon scraps come once
			string claimed = play.Run("click AchiveClaimBtn", "wait 3", "show");
			Assert.Equal(moon + 5, SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0));
			Assert.Contains("AchiveReward: \"Collected\"", claimed);
			// A second claim on the collected cell must add nothing.
			play.Run("click AchiveClaimBtn", "wait 3");
			Assert.Equal(moon + 5, SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0));

			// Reopened, the claimed one sinks below the one ready next
			string again = play.Run("click AchiveCloseBtn", "wait 1", "click AchiveBtn", "wait 3", "show");
			// On reopening, the claimed cell prints after "Stargazer I".
			Assert.True(again.IndexOf("Stargazer I") < again.IndexOf("Daily Visit"));
		}
	}

	[Fact]
	public void TheGiftPackBoughtBySmsIsAnsweredUnpaid()
	{
		using (Play play = Start())
		{
			Assert.Contains("[GiftAnchor]", play.Run("click GiftBtn", "wait 1", "show"));
			string answer = play.Run("click GiftClaimBtn", "wait 2", "show");
			Assert.Contains("MessageLabel: \"The purchase did not go through.\"", answer);
			Assert.False(UIWindowManager.Singleton.GetUIWindow("UIBuying").Visible);
			// The unpaid answer grants no hammer and leaves buyPack at 0.
			Assert.Equal(0, DataManager.Instance.getItemNumber("Hammer"));
			Assert.Equal(0, SaveDataInJson.Instance.GetInt("buyPack"));
		}
	}

	[Fact]
	public void VipIsSoldThroughTheSmsChannelAndAnsweredUnpaid()
	{
		using (Play play = Start())
		{
			// A build whose payment channel is SMS: the skill panel then shows the VIP strip
			ZalsaRixSDK.Singleton.enabled = true;
			// skillFtue 3 starts the skill panel past its tutorial, so the VIP strip can be
			// clicked at once.
			SaveDataInJson.Instance.SetInt("skillFtue", 3);
			string strip = play.Run("click SkillBtn", "wait 2", "show");
			Assert.Contains("(SkillVipBuyBtn)", strip);
			string answer = play.Run("click SkillVipBuyBtn", "wait 2", "show");
			Assert.Contains("MessageLabel: \"The purchase did not go through.\"", answer);
			// After the unpaid answer there is no VIP level, and the heart cap is still 5.
			Assert.Equal(0, VIP.Singleton.GetCurrentLevel());
			Assert.Equal(5, GlobalVars.MaxHeartCount);
		}
	}

	[Fact]
	public void VipDailyItemsAreClaimedOncePerServerDay()
	{
		using (Play play = Start())
		{
			ZalsaRixSDK.Singleton.enabled = true;
			SaveDataInJson.Instance.SetInt("skillFtue", 3);
			// VIP level 1 is preset in the save so the VIP window offers its daily items.
			SaveDataInJson.Instance.SetInt("vip", 1);
			int hammers = DataManager.Instance.getItemNumber("Hammer");
			string vip = play.Run("click SkillBtn", "wait 2", "click SkillVipBtn", "wait 2", "show");
			Assert.Contains("[UIVIP]", vip);
			play.Run("click ReceiveBtn", "wait 4");
			Assert.Equal(hammers + 1, DataManager.Instance.getItemNumber("Hammer"));
			Assert.True(VIP.Singleton.IsGotDailyAwards());
			// A second receive on the same day must not add another hammer.
			play.Run("click ReceiveBtn", "wait 4");
			Assert.Equal(hammers + 1, DataManager.Instance.getItemNumber("Hammer"));
		}
	}

	[Fact]
	public void ACharacterGivesAnItemAtItsStage()
	{
		using (Play play = Start(3))
		{
			int resorts = DataManager.Instance.getItemNumber("Resort");
			// With Start(3), Stage3 is the newest stage, and opening it shows the character's gift
			// of two items.
			string given = play.Run("click Stage3", "wait 2", "show");
			Assert.Contains("UnlockItemTip: \"2 x ", given);
			play.Run("click UnlockItemOkBtn", "wait 2");
			Assert.Equal(resorts + 2, DataManager.Instance.getItemNumber("Resort"));
			// Accepting the gift adds two Resort and raises unlockLevel to 3.
			Assert.Equal(3, SaveDataInJson.Instance.GetInt("unlockLevel"));
		}
	}

	[Fact]
	public void RemindersAreScheduledOnPauseAndCancelledOnResume()
	{
		using (Play play = Start())
		{
			// Earlier Android calls are cleared so only those made by the pause and resume are
			// checked.
			AndroidJavaObject.Calls.Clear();
			EngineHost.Pause(true);
			Assert.Contains(AndroidJavaObject.Calls, c => c.StartsWith("com.bb.plugin.LocalMessage.setAlarm(259200-604800-1209600,1-2-3,"));
			EngineHost.Pause(false);
			// The last call after resuming must be the cancelAlarm.
			Assert.StartsWith("com.bb.plugin.LocalMessage.cancelAlarm(0-1-2-3,", AndroidJavaObject.Calls[AndroidJavaObject.Calls.Count - 1]);
		}
	}

	[Fact]
	public void NoRemindersAreScheduledOnPauseWhenTurnedOff()
	{
		using (Play play = Start())
		{
			// The notify toggle in settings turns reminders off, so pausing must not set an alarm.
			play.Run("click SettingBtn", "click NotifyBtn");
			AndroidJavaObject.Calls.Clear();
			EngineHost.Pause(true);
			Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.Contains("setAlarm"));
		}
	}

	[Fact]
	public void AddingItemsAfterSomeWereUsedRaisesTheCountByThatMany()
	{
		// No login here: DataManager is used directly on the fresh save.
		using (Play play = new Play())
		{
			DataManager data = DataManager.Instance;
			data.giveItemIns("Hammer", 3);
			data.subItemNumber("Hammer", 1);
			data.addItemNumber("Hammer", 2);
			// 3 given, minus 1 used, plus 2 added gives 4.
			Assert.Equal(4, data.getItemNumber("Hammer"));
		}
	}

	[Fact]
	public void TheHammerTipShowsOnceWhenFewMovesAndJellyAreLeft()
	{
		using (Play play = Start(7))
		{
			SaveDataInJson.Instance.SetInt("unlockLevel", 7);
			play.Run("click Stage7", "wait 1");
			// The seed is set after the stage info opens and before play, so the board and the
			// found swaps are repeatable.
			GlobalVars.CurStageData.Seed = 7;
			play.Run("press UIStageInfo.OnPlayClicked", "wait 1", "click Background", "wait 1");
			Assert.Equal(GameState.PlayingUpdate, GameLogic.Singleton.GetGameFlow());
			// Six moves and three jellies left, away from the line the next drag makes
			StageData board = GameLogic.Singleton.PlayingStageData;
			List<Position> line;
			// s holds the two cells passed to Drag, and line lists the cells that move will clear,
			// which must get no jelly.
			int[] s = GameTests.FindSwap(true, out line);
			int jelly = 0;
			for (int x = 0; x < board.Width; x++)
			{
				for (int y = 0; y < board.Height; y++)
				{
					// Every jelly is cleared first; then the first three non-empty, non-stone
					// cells outside the line get a single jelly.
					board.Grid[x, y] &= ~(GridFlag.Jelly | GridFlag.JellyDouble);
					if (jelly < 3 && board.Grid[x, y] != 0 && !line.Exists(p => p.x == x && p.y == y) && (board.Grid[x, y] & GridFlag.Stone) == 0)
					{
						board.Grid[x, y] |= GridFlag.Jelly;
						jelly++;
					}
				}
			}
			board.StepLimit = 6;
			Assert.DoesNotContain("itemTipLabel", play.Run("show"));
			// After the move the tip shows; hidden after its time, it does not come back this stage
			string tip = play.Run(GameTests.Drag(s[0], s[1], s[2], s[3]), "wait 1", "show");
			Assert.Contains("itemTipLabel: \"Only a few moves left: a hammer clears any cell.\"", tip);
			Assert.DoesNotContain("itemTipLabel", play.Run("wait 3", "show"));
			// A second swap on the same board must not bring the tip back.
			s = GameTests.FindSwap(true, out line);
			Assert.DoesNotContain("itemTipLabel", play.Run(GameTests.Drag(s[0], s[1], s[2], s[3]), "wait 1", "show"));
		}
	}
}
