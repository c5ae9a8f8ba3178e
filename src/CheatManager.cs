/*
 * Provides a cheat panel that works only in debug builds. Update opens the panel after the mouse
 * is held for one second in the top-left corner, and pauses time while it is open. OnGUI then
 * draws a grid of buttons that edit gold, hearts, stages, levels, experience and saved keys. The
 * Cheat* properties expose the win, fail and purchase toggles to other code, and they read false
 * whenever m_useCheat is off. Instance is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;

public class CheatManager : MonoBehaviour
{

	/// <summary>
	/// True while the panel is open; Update sets it after the corner hold, and the close and bg
	/// cheat buttons clear it.
	/// </summary>
	private bool m_enableCheat;
	public bool m_useCheat = true;

	private int m_moneyNum = 10000;
	private int m_levelNum;
	private int m_levelUp = 1;
	private int m_addExp;
	public bool m_failLogout = false;
	private static CheatManager m_instance;
	private int m_page;
	private string[] _PLAYER_MODEL_OPTIONS;
	/// <summary>
	/// Built once, on first use: slot 0 is "No cheat" and the stage colour config names follow, so
	/// index i+1 holds config name i.
	/// </summary>
	private string[] PLAYER_MODEL_OPTIONS
	{
		get
		{
			if (_PLAYER_MODEL_OPTIONS == null)
			{
				string[] names = StageColorModeMgr.GetConfigNames();
				_PLAYER_MODEL_OPTIONS = new string[names.Length + 1];
				_PLAYER_MODEL_OPTIONS[0] = "No cheat";
				System.Array.Copy(names, 0, _PLAYER_MODEL_OPTIONS, 1, names.Length);
			}
			return _PLAYER_MODEL_OPTIONS;
		}
	}
	private int m_player_model_setting = 0;
	private bool m_isFailGame;
	private bool m_isWinGame;
	private float m_timeScale;
	private bool m_forcePurchase;
	public static CheatManager Instance
	{
		get { return m_instance; }
	}
	/// <summary>
	/// Converts screen fractions to pixels: on a 1920x1080 screen, getRect(0.2, 0.1, 0.2, 0.1)
	/// gives a 384x108 rectangle at (384, 108), so the panel is a grid of five 0.2-wide columns and
	/// 0.1-high rows.
	/// </summary>
	Rect getRect(float x, float y, float w, float h)
	{
		return new Rect(x * Screen.width, y * Screen.height, w * Screen.width, h * Screen.height);
	}

	public bool CheatPurchase
	{
		get
		{
			if (!m_useCheat)
			{
				return false;
			}
			return m_forcePurchase;
		}
	}

	public bool CheatFail
	{
		get
		{
			if (!m_useCheat)
			{
				return false;
			}
			return m_isFailGame;
		}
		set { m_isFailGame = value; }
	}

	public bool CheatWin
	{
		get
		{
			if (!m_useCheat)
			{
				return false;
			}
			return m_isWinGame;
		}
		set { m_isWinGame = value; }
	}

	void Awake()
	{
		m_instance = this;

		// Outside debug builds the cheats are switched off and the component is disabled, so
		// Update and OnGUI stop running and every Cheat* property reads false.
		if (!UnityEngine.Debug.isDebugBuild)
		{
			m_useCheat = false;
			this.enabled = false;
		}
	}

	void OnDestroy()
	{
		m_instance = null;
	}

	void drawPage1()
	{

	}

	void OnGUI()
	{
		if (!m_useCheat)
		{
			return;
		}

		GUI.contentColor = Color.black;

		if (GlobalVars.DeveloperMode)
		{
			string tacticDebugReport = string.Empty;
			string s1 = string.Empty;
			if (PlayerModel.mInstance.mCurrentTactic == null)
			{
				tacticDebugReport = "PlayerModel.mInstance.mCurrentTactic is null. \n";
			}
			else
			{
				tacticDebugReport = "Tactic is " + PlayerModel.mInstance.mCurrentTactic.mName;
				// Any exception while gathering tactic details is caught and ignored, so the
				// labels below still draw with whatever text was collected.
				try
				{
					tacticDebugReport += ". Resource:" + PlayerModel.mInstance.mCurrentTactic.mColorCalc.GetResourceProcess()
						+ "   CV: " + PlayerModel.mInstance.mCurrentTactic.mColorCalc.GetValue() + "  Range:" + PlayerModel.mInstance.mCurrentTactic.GetDebugRange()
						+ "\n";

					float[] array = PlayerModel.mInstance.mCurrentTactic.GetRelativeColorRates();
					if (array != null)
					{
						for (int i = 0; i < array.Length; i++)
						{
							int mapCount = 0;
							if (GameLogic.Singleton.mColorSpawnCounts.ContainsKey(i))
							{
								mapCount = GameLogic.Singleton.mColorSpawnCounts[i];
							}
							// Each colour entry reads rate_namepart_count/spawned, where namepart
							// is the second '_'-separated piece of the colour's string form and
							// spawned is 0 when the colour has no spawn count yet.
							s1 += array[i].ToString("0.0") + "_" + GameLogic.Singleton.PlayingStageData.GetColor(i).ToString().Split(new char[]
					{
						'_'
					})[1] + "_" + GameLogic.Singleton.mColorsCountForDebug[GameLogic.Singleton.PlayingStageData.GetColor(i)] + "/" +
						mapCount + "   ";
						}
					}
				}
				catch
				{

				}
			}
			GUILayout.Label(tacticDebugReport + "ColorDifficulty:" + PlayerModel.mInstance.mDifficulty.ToString() + " (" + s1 + ")");
			GUILayout.Label("KiiName:" + LoginManager.Instance.UserName);
			if (VIP.Singleton != null && VIP.Singleton.IsHeartUnlimited())
			{
				GUILayout.Label("VipUnlimitHeart:" + VIP.Singleton.GetHeartUnlimitedTime().ToString());
				GUILayout.Label("RealHearts:" + GlobalVars.HeartCount.ToString() + "/" + GlobalVars.MaxHeartCount.ToString());
			}
		}

		// The developer-mode labels above draw even while the panel is closed; everything below
		// needs the panel open.
		if (!m_enableCheat)
		{
			return;
		}

		GUI.skin.button.fontSize = 20;

		float y = 0f;

		if (GUI.Button(getRect(0f, y, 0.2f, 0.1f), "close"))
		{
			m_enableCheat = false;
			Time.timeScale = m_timeScale;
		}

		if (GUI.Button(getRect(0.2f, y, 0.2f, 0.1f), "player info"))
		{
			m_page = 1;
		}

		GUI.Label(getRect(0.5f, y, 0.2f, 0.1f), "fps:" + m_fps);

		// Page 1 stops after the top row; any other page moves down one row and draws the full
		// grid.
		if (m_page == 1)
		{
			drawPage1();
			return;
		}
		else
		{
			y += 0.1f;
		}

		// TryParse sets the field to 0 when the text is not a whole number, so clearing the box
		// shows 0 on the next frame.
		int.TryParse(GUI.TextField(getRect(0.0f, y, 0.2f, 0.1f), m_moneyNum.ToString()), out m_moneyNum);
		if (GUI.Button(getRect(0.2f, y, 0.2f, 0.1f), "add\nmoney"))
		{
			DataManager.Instance.addGold(m_moneyNum);
			DataManager.Instance.addLocalGold(m_moneyNum);
		}
		if (GUI.Button(getRect(0.4f, y, 0.2f, 0.1f), "sub\nmoney"))
		{
			// Clamps the amount to the current gold so gold cannot go below zero; this also
			// rewrites the value shown in the text box.
			m_moneyNum = Mathf.Min(m_moneyNum, DataManager.Instance.Gold);
			DataManager.Instance.subGold(m_moneyNum);
			DataManager.Instance.subLocalGold(m_moneyNum);
		}

		if (GUI.Button(getRect(0.6f, y, 0.2f, 0.1f), "win\ngame\n" + (m_isWinGame ? "yes" : "no")))
		{
			m_isWinGame = !m_isWinGame;
		}

		if (GUI.Button(getRect(0.8f, y, 0.2f, 0.1f), "fail\ngame\n" + (m_isFailGame ? "yes" : "no")))
		{
			m_isFailGame = !m_isFailGame;
		}

		y += 0.1f;
		if (GUI.Button(getRect(0.0f, y, 0.2f, 0.1f), "fail\nnormal"))
		{
			GameLogic.Singleton.cheatFinish();
		}

		if (GUI.Button(getRect(0.2f, y, 0.2f, 0.1f), "purchase\nsuccess\n" + (m_forcePurchase ? "yes" : "no")))
		{
			m_forcePurchase = !m_forcePurchase;
		}

		if (GUI.Button(getRect(0.4f, y, 0.2f, 0.1f), "develop\nmode\n" + (GlobalVars.DeveloperMode ? "yes" : "no")))
		{
			GlobalVars.DeveloperMode = !GlobalVars.DeveloperMode;

			if (MapController.Instance != null)
			{
				MapController.Instance.RefreshButtons();
			}
		}

		if (GUI.Button(getRect(0.6f, y, 0.2f, 0.1f), "clear\nheart"))
		{
			GlobalVars.HeartCount = 0;
			VIP.Singleton.CheatClearHeart();
		}

		if (GUI.Button(getRect(0.8f, y, 0.2f, 0.1f), "open\nbg cheat"))
		{
			m_enableCheat = false;
			Time.timeScale = m_timeScale;
			BGCheat.m_isUse = true;
			BGCheat.refresh();
		}

		y += 0.1f;

		if (GUI.Button(getRect(0.0f, y, 0.2f, 0.1f), "skip\nsearch"))
		{
			SaveDataInJson.Instance.DeleteKey("lastSearchTime", "ArkEncodingData");
		}

		if (GUI.Button(getRect(0.2f, y, 0.2f, 0.1f), "clear\naccount"))
		{
			GlobalVars.isClearAccount = true;
			LoginManager.Instance.clearAccount();
		}

		// Each press advances to the next option. Once the index passes the last config name the
		// array read throws, and the catch wraps back to 0 and clears the forced tactic.
		if (GUI.Button(getRect(0.4f, y, 0.2f, 0.1f), "PlayerModel\n" + PLAYER_MODEL_OPTIONS[m_player_model_setting]))
		{
			m_player_model_setting++;
			try
			{
				PlayerModel.mInstance.ForceTactic(PLAYER_MODEL_OPTIONS[m_player_model_setting]);
			}
			catch (System.Exception)
			{
				m_player_model_setting = 0;
				PlayerModel.mInstance.ClearForcedTactic();
			}
		}

		if (GUI.Button(getRect(0.6f, y, 0.2f, 0.1f), "add one\nheart"))
		{
			GlobalVars.AddHeart(1);
		}

		if (GUI.Button(getRect(0.8f, y, 0.2f, 0.1f), "Always\nFTUE" + (GlobalVars.AlwaysFTUEMode ? "yes" : "no")))
		{
			GlobalVars.AlwaysFTUEMode = !GlobalVars.AlwaysFTUEMode;
		}

		y += 0.1f;

		int.TryParse(GUI.TextField(getRect(0.0f, y, 0.2f, 0.1f), m_levelNum.ToString()), out m_levelNum);
		if (GUI.Button(getRect(0.2f, y, 0.2f, 0.1f), "set \nstage"))
		{
			// The available stage count is only ever raised, while the head position is set to
			// exactly the entered stage.
			GlobalVars.AvailabeStageCount = Mathf.Max(m_levelNum, GlobalVars.AvailabeStageCount);
			GlobalVars.HeadStagePos = m_levelNum;

			if (MapController.Instance != null)
			{
				MapController.Instance.RefreshButtons();
			}
		}

		int.TryParse(GUI.TextField(getRect(0.6f, y, 0.2f, 0.1f), m_levelUp.ToString()), out m_levelUp);
		if (GUI.Button(getRect(0.8f, y, 0.2f, 0.1f), "Add \nLevel"))
		{
			GlobalVars.m_Player.m_curLevel += m_levelUp;
			GlobalVars.m_Player.m_TotalExp += GlobalVars.m_Player.m_curNeedExp;
			SaveDataInJson.Instance.SaveFile("ArkEncodingData");

			if (MapController.Instance != null)
			{
				MapController.Instance.RefreshButtons();
			}
		}

		y += 0.1f;
		int.TryParse(GUI.TextField(getRect(0.0f, y, 0.2f, 0.1f), m_addExp.ToString()), out m_addExp);
		if (GUI.Button(getRect(0.2f, y, 0.2f, 0.1f), "Add \nPlayerExp"))
		{
			GlobalVars.m_Player.m_TotalExp += m_addExp;
			PlayerLvlDataManager.Singleton.CalcPlayerLevel(GlobalVars.m_Player.m_TotalExp);
			SaveDataInJson.Instance.SaveFile("ArkEncodingData");

			if (MapController.Instance != null)
			{
				MapController.Instance.RefreshButtons();
			}
		}

		if (GUI.Button(getRect(0.4f, y, 0.2f, 0.1f), "cheat key\n" + m_cheatUnlockKey))
		{
			m_cheatUnlockKey = !m_cheatUnlockKey;
		}
		if (GUI.Button(getRect(0.6f, y, 0.2f, 0.1f), "clear cloud\n"))
		{
			SaveDataInJson.Instance.DeleteKey("EveryDayGoldCloud", "ArkEncodingData");
			UICloudsDropItems.checkEveryDayGoldCloud();
		}

		if (GUI.Button(getRect(0.8f, y, 0.2f, 0.1f), "cheat loading\n" + m_cheatLoadingIndex))
		{
			m_cheatLoadingIndex = 0;
		}
		y += 0.1f;

		if (GUI.Button(getRect(0.0f, y, 0.2f, 0.1f), "cheat map\n" + m_cheatMapAnim))
		{
			m_cheatMapAnim = !m_cheatMapAnim;
		}

		if (GUI.Button(getRect(0.2f, y, 0.2f, 0.1f), "cheat heart\n" + m_cheatNoUseHeart))
		{
			m_cheatNoUseHeart = !m_cheatNoUseHeart;
		}

		if (GUI.Button(getRect(0.4f, y, 0.2f, 0.1f), "add moon"))
		{
			// Moon coins are read from saved data through an AntiCheat wrapper, defaulting to 0;
			// the value is changed by 10000 and saved back, and subtraction is clamped at zero.
			AntiCheat a = new AntiCheat(0);
			SaveDataInJson.Instance.readAntiCheat("moonCoin", a, 0);
			a.RealValue += 10000;
			SaveDataInJson.Instance.saveAntiCheat("moonCoin", a);
		}

		if (GUI.Button(getRect(0.6f, y, 0.2f, 0.1f), "sub moon"))
		{
			AntiCheat a = new AntiCheat(0);
			SaveDataInJson.Instance.readAntiCheat("moonCoin", a, 0);
			a.RealValue -= 10000;
			a.RealValue = Mathf.Max(a.RealValue, 0);
			SaveDataInJson.Instance.saveAntiCheat("moonCoin", a);
		}
	}

	void Start()
	{

	}

	public bool m_cheatUnlockKey;
	public bool m_cheatMapAnim;
	public bool m_cheatNoUseHeart;
	public int m_cheatLoadingIndex = -1;
	private int m_fpsCount;
	private float m_fpsTime;
	private float m_fps;


	float m_pressTime;
	bool m_isPress;
	void Update()
	{
		// Averages over 11 frames using unscaled time, so the reading keeps updating while the
		// panel has time paused; for example, 11 frames in 0.2 seconds give 55 fps.
		m_fpsCount++;
		m_fpsTime += Time.unscaledDeltaTime;
		if (m_fpsCount > 10)
		{
			m_fps = 1.0f / m_fpsTime * m_fpsCount;
			m_fpsCount = 0;
			m_fpsTime = 0;
		}

		if (m_enableCheat)
		{
			m_pressTime = 0;
			return;
		}

		if (Input.GetMouseButton(0))
		{
			Vector2 pos = Input.mousePosition;
			// Mouse positions start at the bottom-left, so this check covers a 100-pixel square in
			// the top-left corner.
			if (pos.x < 100 && pos.y > Screen.height - 100)
			{
				m_isPress = true;
			}
			else
			{
				m_isPress = false;
			}
		}
		else
		{
			m_isPress = false;
		}

		if (m_isPress)
		{
			// Scaled time is used here, so while Time.timeScale is 0 the hold never reaches one
			// second.
			m_pressTime += Time.deltaTime;
			if (m_pressTime >= 1f)
			{
				m_enableCheat = true;
				m_page = 0;
				// Saves the current time scale before pausing, and the close buttons restore it;
				// because Update returns early once the panel is open, this runs once per opening.
				m_timeScale = Time.timeScale;
				Time.timeScale = 0f;
			}
		}
		else
		{
			m_pressTime = 0;
		}
	}
}
