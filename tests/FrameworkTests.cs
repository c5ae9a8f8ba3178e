/*
 * Each test opens a Play, which the using block disposes, drives it with text commands through
 * Run, then checks the game's static singletons, save and windows directly. Run takes commands
 * such as "wait", "key", "click", "drag" and "show"; after "show", the string it returns lists the
 * visible windows with their labels and buttons. NextRun starts the same save over, so assertions
 * made after it read what the game loaded back rather than what the test set. The two purchase
 * tests share BuyGold, and the paid one also starts a ReceiptServer, which answers the game's
 * receipt check on a background thread until it is disposed.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using UnityEngine;
using Webgame.Utility;
using Xunit;

// The rules the game's own framework keeps: the start bringing every service and data file up, the
// save across runs, the anti-cheat value, config files, delayed calls, windows and purchase results.
public class FrameworkTests
{
	[Fact]
	public void TheStartBringsEveryServiceUpAndLoadsEveryDataFile()
	{
		using (Play play = new Play())
		{
			Assert.NotNull(CapsApplication.Singleton);
			Assert.NotNull(CapsApplication.Singleton.mCoroutineStarter);
			Assert.NotNull(SocialManager.Instance);
			Assert.NotNull(LoginManager.Instance);
			Assert.NotNull(CloudStore.Instance);
			Assert.NotNull(TextTable.Singleton);
			Assert.NotNull(SkillManager.Singleton);
			Assert.NotNull(VIP.Singleton);
			Assert.NotNull(PlayerLvlDataManager.Singleton);
			Assert.NotNull(NotificationManager.Singleton);

			DataManager data = DataManager.Instance;
			// Every public field of DataManager whose type derives from UnityEngine.Object is
			// found by reflection, so a data asset added as such a field is checked without
			// editing this test; the field's name is the failure message.
			foreach (FieldInfo field in typeof(DataManager).GetFields().Where(f => typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)))
			{
				Assert.True(field.GetValue(data) as UnityEngine.Object != null, field.Name);
			}
			// The start money of 150 is also what ASaveFromAnotherDeviceIsWiped expects a wiped
			// save to fall back to.
			Assert.Equal(150, data.m_const.m_startMoney);
			Assert.Equal(60, data.getItemById("Gold_60").m_coinPriceSafe.RealValue);
			Assert.NotEmpty(data.m_loadingTips.m_allTips);

			Assert.NotEmpty(SkillManager.m_Configs);
			Assert.NotEmpty(SkillManager.m_wardConfigs);
			Assert.Equal(1800, CapsConfig.Instance.GetHeartInterval);
			// The three VIP levels match the keys 1, 2 and 3 that
			// AConfigKeepsItsKeysInFileOrderWithCommentsAsKeys reads from VIPConfig.
			Assert.Equal(new[] { 1, 2, 3 }, VIP.mConfigs.Select(c => c.level));
			Assert.Equal(100, PlayerLvlDataManager.Singleton.GetLvlDataFromConfig(1));
			Assert.Equal(25, LevelsExpSPConfig.GetConfig(1).exp);
			Assert.Contains("TestTactic1", StageColorModeMgr.GetConfigNames());
			Assert.NotNull(LMN.Singleton());
			Assert.Equal("Do you want to close the game?", Localization.Get("QuitConfirm"));
		}
	}

	[Fact]
	public void ProgressIsSavedAndReadBackOnTheNextRun()
	{
		using (Play play = new Play())
		{
			Assert.Equal(1, GlobalVars.AvailabeStageCount);
			Assert.Equal(5, GlobalVars.HeartCount);
			// Stars and the stage count are written to the save under the keys the next run reads,
			// because the GlobalVars statics start over after NextRun.
			GlobalVars.StageStarArray[0] = 3;
			GlobalVars.StageStarArray[1] = 2;
			SaveDataInJson.Instance.SetIntArray("StageStars", GlobalVars.StageStarArray);
			SaveDataInJson.Instance.SetInt("StageAvailableCount", 3);
			SaveDataInJson.Instance.SetInt("ward", 2);
			// Hearts are spent through AddHeart, so the 5 − 2 = 3 read back after the restart
			// shows that this path saves as well.
			GlobalVars.AddHeart(-2);

			NextRun(play);

			// After the restart the values come back from the save: 3 stages, 3 + 2 = 5 stars in
			// total, and a heart interval of 1560 instead of the 1800 of a fresh start.
			Assert.Equal(3, GlobalVars.AvailabeStageCount);
			Assert.Equal(3, GlobalVars.HeartCount);
			Assert.Equal(5, GlobalVars.StarInTotal);
			Assert.Equal(2, GlobalVars.StageStarArray[1]);
			Assert.Equal(2, GlobalVars.m_Player.m_curLevel);
			Assert.Equal(1560, CapsConfig.Instance.GetHeartInterval);
		}
	}

	[Fact]
	public void ASaveFromAnotherDeviceIsWiped()
	{
		using (Play play = new Play())
		{
			// Progress and gold go into the save first, then the stored DeviceID is changed, so
			// after the restart every value must be back at its fresh default: 1 stage, 5 hearts
			// and the 150 start gold.
			SaveDataInJson.Instance.SetInt("StageAvailableCount", 4);
			DataManager.Instance.addGold(500);
			SaveDataInJson.Instance.SetString("DeviceID", "another-device");

			NextRun(play);

			Assert.Equal(1, GlobalVars.AvailabeStageCount);
			Assert.Equal(5, GlobalVars.HeartCount);
			Assert.Equal(150, DataManager.Instance.Gold);
		}
	}

	[Fact]
	public void ATamperedValueFallsBackToItsDefaultPlusOffset()
	{
		using (Play play = new Play())
		{
			AntiCheat price = DataManager.Instance.getItemById("Hammer").m_coinPriceSafe;
			int real = price.RealValue;
			// m_value is private, so reflection writes 1 into it directly, without going through
			// any member of the wrapper.
			FieldInfo value = typeof(AntiCheat).GetField("m_value", BindingFlags.Instance | BindingFlags.NonPublic);
			value.SetValue(price, 1);

			Assert.NotEqual(1, real);
			// RealValue must not hand back the written 1: the test expects 999999 + 200. Asserting
			// first that the real price is not 1 makes sure the write actually changed the stored
			// value.
			Assert.Equal(999999 + 200, price.RealValue);
		}
	}

	[Fact]
	public void AConfigKeepsItsKeysInFileOrderWithCommentsAsKeys()
	{
		using (Play play = new Play())
		{
			ConfigOperator config = new ConfigOperator("VIPConfig");
			config.Read();

			string[] keys = config.GetKeys();
			// A comment line of the file is kept as a key of its own, with an empty value, ahead
			// of the level keys, so a caller walking GetKeys meets it first.
			Assert.StartsWith("// Level=GoodsId", keys[0]);
			Assert.Equal("", config.GetStringValue(keys[0]));
			Assert.Equal(new[] { "1", "2", "3" }, keys.Skip(1));
			// The value comes back as the raw text after the key, spaces included; for level 2
			// that is ten fields.
			Assert.Equal("116 0.2 2 3 10 2 1 1 1 0", config.GetStringValue("2"));
		}
	}

	[Fact]
	public void ADelayedCallRunsOnceAfterItsDelayUnlessCleared()
	{
		using (Play play = new Play())
		{
			int runs = 0;
			// A delay of 1 s: no run after 0.8 s, one run once 0.8 + 0.4 = 1.2 s have passed, and
			// no repeat in the 2 s after that.
			Timer.AddDelayFunc(1f, () => runs++);
			play.Run("wait 0.8");
			Assert.Equal(0, runs);
			play.Run("wait 0.4");
			Assert.Equal(1, runs);
			play.Run("wait 2");
			Assert.Equal(1, runs);

			Timer.AddDelayFunc(0.5f, () => runs++);
			// clear drops the 0.5 s call before it is due, so a full second later the count is
			// still 1.
			Timer.clear();
			play.Run("wait 1");
			Assert.Equal(1, runs);
		}
	}

	[Fact]
	public void AWindowOpensFromItsViewShowsAndHides()
	{
		using (Play play = new Play())
		{
			// Windows are made on demand: neither the typed lookup nor the named one returns a
			// window before it is created, unlike UIQuitConfirm below, which exists but is hidden
			// from the start.
			Assert.Null(UIWindowManager.Singleton.GetUIWindow<UIVIP>());
			Assert.Null(UIWindowManager.Singleton.GetUIWindow("UIReport"));

			UIQuitConfirm quit = UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>();
			Assert.False(quit.Visible);
			// Escape opens the quit confirm, whose message is the localised QuitConfirm text
			// checked in the start test.
			string screen = play.Run("key Escape", "show");
			Assert.True(quit.Visible);
			Assert.Contains("[UIQuitConfirm]\n  MessageLabel: \"Do you want to close the game?\"\n  (OKBtn)\n  (CancelBtn)", screen.Replace("\r", ""));
			screen = play.Run("click CancelBtn", "show");
			Assert.False(quit.Visible);
			Assert.DoesNotContain("[UIQuitConfirm]", screen);

			UIWindow notice = UIWindowManager.Singleton.GetUIWindow("UIServerNotice");
			Assert.False(notice.Visible);
			notice.ShowWindow();
			Assert.Contains("[UIServerNotice]", play.Run("wait 0.5", "show"));
			Assert.True(notice.Visible);
		}
	}

	[Fact]
	public void AnUnpaidPurchaseRunsTheCancelCallbackAndGrantsNothing()
	{
		using (Play play = new Play())
		{
			int gold = DataManager.Instance.Gold;
			UIWindow buying = BuyGold(play, out int[] calls);

			Assert.False(buying.Visible);
			// calls holds the purchase and cancel counts: an unpaid purchase runs only the cancel
			// callback, and only once.
			Assert.Equal(new[] { 0, 1 }, calls);
			// Both callbacks and all three result flags are reset after the cancel, so a later
			// purchase does not start with leftovers.
			Assert.Null(GlobalVars.OnCancelFunc);
			Assert.Null(GlobalVars.OnPurchaseFunc);
			Assert.False(GlobalVars.PurchaseFailed || GlobalVars.PurchaseCancel || GlobalVars.PurchaseSuc);
			Assert.Equal(gold, DataManager.Instance.Gold);
			Assert.Contains("MessageLabel: \"The purchase did not go through.", play.Run("show"));
		}
	}

	[Fact]
	public void APaidPurchaseIsGrantedOnceTheServerConfirmsItsReceipt()
	{
		using (Play play = new Play())
		using (ReceiptServer server = new ReceiptServer())
		{
			int gold = DataManager.Instance.Gold;
			// TestPaid is static, so the finally block resets it even when an assertion fails;
			// otherwise the paid setting would carry into other tests.
			Unibiller.TestPaid = true;
			try
			{
				UIWindow buying = BuyGold(play, out int[] calls);

				Assert.False(buying.Visible);
				// When paid, the purchase callback runs once and the cancel callback never runs.
				Assert.Equal(new[] { 1, 0 }, calls);
				// The gold gained is checked as twice the product's 60. The Charge achievement
				// target is checked at 1, and the receipt the server saw must carry the product
				// id.
				Assert.Equal(gold + 2 * 60, DataManager.Instance.Gold);
				Assert.Equal(1, DataManager.Instance.getAchivementState(AchievementType.Charge).m_target);
				Assert.StartsWith("test-receipt-com.ark.jellycraft.gold60", server.Receipt);
				// The save's "rece" table must be empty once the server has confirmed the receipt.
				Assert.Empty((Hashtable)SaveDataInJson.Instance.m_ht["rece"]);
			}
			finally
			{
				Unibiller.TestPaid = false;
			}
		}
	}

	[Fact]
	public void ALineDraggedOverATargetRunsThroughIt()
	{
		using (Play play = new Play())
		{
			Camera camera = new GameObject("LineCamera").AddComponent<Camera>();
			// With the camera at z −10, ScreenToWorldPoint at depth 10 puts the target at world z
			// 0, under screen point (480, 480).
			camera.transform.position = new Vector3(0, 0, -10);
			GameObject model = new GameObject("LineModel");
			model.AddComponent<LineRenderer>();
			GameObject target = new GameObject("LineTarget");
			target.transform.position = camera.ScreenToWorldPoint(new Vector3(480, 480, 10));
			Test test = new GameObject("LineTest").AddComponent<Test>();
			test.mCamera = camera;
			test.linemodel = model;
			test.targets = new[] { target };

			// The drag runs along screen row 480 from x 320 to x 480, ending on the target.
			play.Run("drag 320 480 480 480");
			// The drawn line is the clone of LineModel. Its private m_positions, read by
			// reflection, must hold three points, with the target's position as the middle one.
			Vector3[] points = (Vector3[])typeof(LineRenderer).GetField("m_positions", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameObject.Find("LineModel(Clone)").GetComponent<LineRenderer>());
			Assert.Equal(3, points.Length);
			Assert.Equal(target.transform.position, points[1]);
		}
	}

	[Fact]
	public void TacticBreakpointsReadTheSameWhereTheDecimalMarkIsAComma()
	{
		using (Play play = new Play())
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			// de-DE reads a comma as the decimal mark, so parsing the dotted numbers with the
			// current culture would go wrong. The culture is restored in finally, whatever
			// SetRangeConfig throws, and before anything is asserted.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			StageColorMode mode = new StageColorMode("TestTactic7");
			try
			{
				// Within each argument the commas separate values; the last argument, "0,0.5,1",
				// is what becomes processPoints.
				mode.SetRangeConfig("0.75,0.8,0.8", "0.7,0.75,0.75", "0.9,0.95,0.95", "0.85,0.9,0.9", "1.0,1.05,1.05", "0.95,1.0,1.0", "1.2,1.25,1.25", "1.15,1.2,1.2", "0,0.5,1");
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
			Assert.Equal(new[] { 0f, 0.5f, 1f }, (float[])typeof(StageColorMode).GetField("processPoints", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mode));
		}
	}

	// What the map's buying popup and a store cell do: the purchase callbacks set, "UIBuying" shown, the
	// 60 gold product asked of the billing; returns the popup and the purchase / cancel callback counts
	static UIWindow BuyGold(Play play, out int[] calls)
	{
		// counts[0] counts purchase callbacks and counts[1] cancel callbacks; calls hands the same
		// array back to the caller.
		int[] counts = new int[2];
		UIWindow buying = UIWindowManager.Singleton.CreateWindow<UIWindow>("UIBuying", UIWindowManager.Anchor.Center);
		GlobalVars.OnPurchaseFunc = () => counts[0]++;
		GlobalVars.OnCancelFunc = () => counts[1]++;
		buying.ShowWindow();
		play.Run("wait 0.5");
		Unibiller.initiatePurchase("com.ark.jellycraft.gold60");
		// Frames run faster than real time: give a server answer real time to come
		for (int i = 0; i < 50 && buying.Visible; i++)
		{
			// At most 50 rounds of 20 ms sleep and 0.1 s of frames, about 1 s of real time and 5 s
			// of game time, stopping as soon as the purchase hides the popup; the caller checks
			// Visible to learn whether it did.
			Thread.Sleep(20);
			play.Run("wait 0.1");
		}
		calls = counts;
		return buying;
	}

	// The same save started again by a new run of the player: the game's statics start over as in a new process
	static void NextRun(Play play)
	{
		play.Restart();
	}

	// The receipt check the game asks of its server (ServerAddress/yhzh/invite): a receipt the billing
	// stand-in issued for a paid test purchase is valid
	class ReceiptServer : IDisposable
	{
		HttpListener m_listener = new HttpListener();
		public string Receipt;

		public ReceiptServer()
		{
			// HttpListener prefixes end in a slash; this one catches every path under /yhzh/,
			// including the invite path the game posts to.
			m_listener.Prefixes.Add(ServerAddress.Url + "/yhzh/");
			m_listener.Start();
			// The thread is a background thread, so a GetContext still waiting for a request does
			// not keep the test process alive.
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = m_listener.GetContext();
					string body = new StreamReader(context.Request.InputStream).ReadToEnd();
					// The game posts a form body of data= followed by URL-encoded JSON, so the
					// five characters of "data=" are cut off before decoding.
					Hashtable request = (Hashtable)JSON.JsonDecode(WebUtility.UrlDecode(body.Substring("data=".Length)));
					Hashtable answer = new Hashtable();
					// Only the check operation gets content: the token is echoed back, and the
					// receipt is valid when it starts with test-receipt-. Any other operation gets
					// an empty JSON object.
					if ((string)request["opid"] == "check")
					{
						Receipt = (string)request["Receipt"];
						answer["Token"] = request["Token"];
						answer["VerifyStatus"] = Receipt.StartsWith("test-receipt-");
					}
					byte[] bytes = Encoding.UTF8.GetBytes(JSON.JsonEncode(answer));
					context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					context.Response.Close();
				}
			}
			catch (HttpListenerException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}

		public void Dispose()
		{
			// Closing the listener makes the blocked GetContext throw, and the catches in Serve
			// turn that into the end of the serving thread.
			m_listener.Close();
		}
	}
}
