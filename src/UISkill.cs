/*
 * Drives the skill panel: the player's equipped skill slots, a scrollable list of visible skills
 * with a detail cell for the selected one, the ward level with its moon price and refill times,
 * and a VIP block. show() plays the background, panel and cell tweens, centres the background
 * shader on a world transform, then calls refresh(), which redraws slots, ward, the selected cell,
 * the list, the coin count and VIP. hide() saves the slots and reverses the tweens, then after
 * m_hideTime runs doHide(), whose back tween ends in onHideFinish. Awake must run first: it sets
 * the static instance and builds one list cell per visible skill, and Update, refreshList and the
 * arrow logic index into those cells. A ward upgrade goes to the server and is finished in
 * onFinishUpgrade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class UISkill : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; read through Instance.
	/// </summary>
	private static UISkill m_instance = null;

	/// <summary>
	/// One button per skill slot, indexed like GlobalVars.m_Player.m_SkillSlot; refreshSlot uses
	/// the same index for the description, level and unlock arrays below, and flyEquipIcon aims at
	/// these buttons.
	/// </summary>
	public UIButton[] m_currentSkillIcons;

    //new gui
	public GameObject m_anchor;
	public UISprite[] m_currentSkillDesIcons;
	public UILabel[] m_currentSkillDes;
	public UILabel[] m_currentSkillLevels;
	public GameObject[] m_desUnlockAnchor;

	public UILabel m_moonPrice;
	public UILabel m_currentTime;
	public UILabel m_nextTime;
	public UILabel m_moonCount;

	public UILabel m_wardDes;
    public SkillPanelTutorial m_toturial;

	/// <summary>
	/// Indexed by slot; onUnloadSkill flashes the entry of the slot that was emptied.
	/// </summary>
	public GameObject[] m_skillEffects;

	public UITexture m_bgTexture;
	public Material m_bgMaterial;
	public UITweener m_bgTween;
	public UITweener m_bgBackTween;
	public TweenAlpha m_bgAlpha;
	public GameObject m_bg;
	public Camera m_camera;

    /// <summary>
    /// Seconds between hide() starting the reversed show tweens and doHide() starting the
    /// background close.
    /// </summary>
    public float m_hideTime;
    /// <summary>
    /// Added once to each show tween's delay in Awake.
    /// </summary>
    public float m_showTweenDelay;
	public UITweener[] m_showTweens;
	public GameObject m_skillListAnchor;
	public GameObject m_skillDesAnchor;

    public GameObject m_upgradeEffect;
	public float m_upgradeTime;
	
	public float m_unloadTime;
	public FlyIcon m_flyIcon;
	public UISprite m_flySprite;

	public UIButton m_upgradeBtn;
	public GameObject[] m_currentSkillAnchor;

    public GameObject m_dragTarget;

	public GameObject m_timeAnchor;
	public GameObject m_maxAnchor;

	static public UISkill Instance
	{
		get{return m_instance;}
	}

	public bool IsShow { get; set; }
	public TweenPosition[] m_skillCellTweens;
	public GameObject m_cellPrefab;

	public TweenPosition m_vipTween;

	/// <summary>
	/// Minimum player level for each slot, same index as the slot arrays; slot i is open when
	/// m_curLevel &gt;= m_slotLevel[i].
	/// </summary>
	public int[] m_slotLevel;
	public UIPanel m_layout;
	public Transform m_listTran;
	public UIDragScrollView m_drag;

	public GameObject m_tip;
	public float m_tipTime;
	public float m_cellSize;
	public UITweener[] m_tipTweens;

	private float m_tipShowTime;

	/// <summary>
	/// Vector sent to the background shader as _Pos: x,y are the viewport point given to show(), w
	/// the eased tween progress, z that progress scaled by the texture's height/width ratio.
	/// </summary>
	private Vector4 m_matPos;
	/// <summary>
	/// Local x range, in m_listTran space, inside which a cell counts as fully visible; set in
	/// Start.
	/// </summary>
	private Vector2 m_listShowRange;
	void Start()
	{
		// Half the clip width minus half a cell on each side: a clip width (z) of 800 and a cell
		// size of 100 give -350 to 350.
		m_listShowRange.x = (-m_layout.baseClipRegion.z + m_cellSize)/2;
		m_listShowRange.y = (m_layout.baseClipRegion.z - m_cellSize)/2;
	}

	/// <summary>
	/// Level-up flag per visible list cell, in list order; refreshList fills it and reports whether
	/// any entry is set.
	/// </summary>
	public bool[] m_currentSkillRedpoint = new bool[13];

	//UI
	public UILabel m_playerLevelText;

    /// <summary>
    /// One cell per skill whose level-0 config is visible, built by createList in
    /// SkillManager.m_Skills order; refreshList uses the same order and filter to match cells to
    /// skills.
    /// </summary>
    private List<UISkillIconCell> m_cellList = new List<UISkillIconCell>();

	public UISkillCell m_skillCell;

	public UIGrid m_listGrid;

	public GameObject m_leftArrow;
	public GameObject m_rightArrow;
	/// <summary>
	/// Redraws the detail cell for the current selection; does nothing while nothing is selected.
	/// </summary>
	void refreshSkillCell()
	{
		if (m_selectSkill == SkillType.SK_Invalid)
		{
			return;
		}

		m_skillCell.setup(m_selectSkill);
	}

	/// <summary>
	/// Rebinds each cell by walking m_Skills with the same visibility filter as createList, so the
	/// n-th visible skill lands in the n-th cell. Returns true if any flag is set; callers store it
	/// in GlobalVars.isRedpoint, and Update calls this every frame.
	/// </summary>
	public bool refreshList()
	{
		int cellIndex = 0;
		for(int i = 0; i < SkillManager.m_Skills.Count; i++)
		{
			if (SkillManager.GetSkillConfig(SkillManager.m_Skills[i].m_skName, 0).m_visible)
			{
				m_cellList[cellIndex].setup(SkillManager.m_Skills[i], m_dragTarget);
				m_currentSkillRedpoint[cellIndex] = SkillManager.m_Skills[i].m_isLevelUp;
				cellIndex++;
			}
		}

		for (int i = 0; i < m_currentSkillRedpoint.Length; i++)
		{
			if (m_currentSkillRedpoint[i])
			{
				return true;
			}
		}

		return false;
	}

	private SkillType m_selectSkill;
	private UITweener m_currentBgTween;

	public void onClickSlot1()
	{
		clickSlot(0);
	}

	public void onClickSlot2()
	{
		clickSlot(1);
	}

	public void onClickSlot3()
	{
		clickSlot(2);
	}

	/// <summary>
	/// Maps a slot index to the skill equipped there and selects its list cell; an empty slot holds
	/// SK_Invalid and is ignored.
	/// </summary>
	void clickSlot(int i)
	{
		SkillType t = GlobalVars.m_Player.m_SkillSlot[i];
		clickSlot(t);
	}

	public void clickSlot(SkillType t)
	{
		if (t == SkillType.SK_Invalid)
		{
			return;
		}

		// Selects the cell whose skill id matches t; if no cell matches, nothing changes.
		for(int i = 0; i < m_cellList.Count; i++)
		{
			UISkillIconCell cell = m_cellList[i];
			if (cell.SkillData.m_skill_id == t)
			{
				onSelectCell(cell);
			}
		}
	}

	/// <summary>
	/// Called after slot i was emptied: redraws slots and list, updates the red-point flag and
	/// flashes that slot's effect for m_unloadTime seconds.
	/// </summary>
	public void onUnloadSkill(int i)
	{
		refreshSlot();
		refreshList();
		GlobalVars.isRedpoint = refreshList();

		StartCoroutine(playEffect(m_skillEffects[i], m_unloadTime));
	}


    /// <summary>
    /// Deactivates go and waits one frame before reactivating it, so its effect restarts even if it
    /// was already active; keeps it on for time seconds, hides it, then runs call if one was given.
    /// </summary>
    IEnumerator playEffect(GameObject go,float time, System.Action call = null)
    {
        go.SetActive(false);
        yield return null;
        go.SetActive(true);
        yield return new WaitForSeconds(time);
        go.SetActive(false);
        if (call != null)
        {
            call.Invoke();
        }
    }


	/// <summary>
	/// Saves the current slot layout before closing. Each show tween is reversed, rewound and
	/// reversed again, so it plays backwards from its start state wherever it was; the background
	/// closes later through startHide.
	/// </summary>
	public void hide()
	{
		IsShow = false;
		SkillManager.Singleton.SaveCurSkillSlot();
		for (int i = 0; i < m_showTweens.Length; i++)
		{
			m_showTweens[i].PlayReverse();
			m_showTweens[i].ResetToBeginning();
			m_showTweens[i].PlayReverse();
		}

		StartCoroutine(startHide());
		refresh ();
	}

	IEnumerator startHide()
	{
		yield return new WaitForSeconds(m_hideTime);
		doHide();
	}

	/// <summary>
	/// Fades the background and plays the back tween in reverse. Making it m_currentBgTween lets
	/// Update keep the shader in step, and its finish callback onHideFinish deactivates the panel.
	/// </summary>
	public void doHide()
	{
		m_bgAlpha.PlayReverse();

		m_bgBackTween.ResetToBeginning();
		m_bgBackTween.PlayReverse();
		m_currentBgTween = m_bgBackTween;

		m_bgBackTween.SetOnFinished(onHideFinish);
	}


	/// <summary>
	/// Stops this component's running coroutines, including effect flashes, so none reactivates an
	/// object after the panel is gone.
	/// </summary>
	public void onHideFinish()
	{
		StopAllCoroutines();
		m_bgBackTween.enabled = false;
		m_bg.SetActive(false);
		m_anchor.SetActive(false);
	}

	/// <summary>
	/// Shows the tip and replays every tip tween from its start.
	/// </summary>
	void tipShow()
	{
		m_tip.SetActive(true);
		for(int i = 0; i < m_tipTweens.Length; i++)
		{
			m_tipTweens[i].ResetToBeginning();
			m_tipTweens[i].PlayForward();
		}
	}

	public void onTipFinish()
	{
		m_tip.SetActive(false);
	}

	public void showTip()
	{
		tipShow();
	}

	/// <summary>
	/// Price and refill times come from m_wardConfigs at the player's current level. At VIP level
	/// above 0 the shown price is cut by that level's discount and truncated: 50 with a discount of
	/// 0.15 shows 42.
	/// </summary>
	public void refreshWard()
	{
		//UI
		m_playerLevelText.text = "Lv." + GlobalVars.m_Player.m_curLevel;
		int price = SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel].m_moon;
		m_moonPrice.text = price.ToString();

        if (VIP.Singleton.GetCurrentLevel()>0)
        {
            float discount = VIP.GetConfig(VIP.Singleton.GetCurrentLevel()).moonscrap_discount;
            m_moonPrice.text = ((int)(price*(1-discount))).ToString();
        }

		m_wardDes.text = converTimeString(SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel].m_time, "UI_HeartRefillTimeModifyA", "UI_HeartRefillTimeModifyB");

		// A next-level time exists only below the last config entry; at the last entry the max
		// marker replaces the time block.
		if (GlobalVars.m_Player.m_curLevel < SkillManager.m_wardConfigs.Count - 1)
		{
			m_nextTime.text = converTimeString(SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel+1].m_time, "UI_NextModifyA", "UI_NextModifyB");
			m_maxAnchor.SetActive(false);
			m_timeAnchor.SetActive(true);
		}
		else
		{
			m_maxAnchor.SetActive(true);
			m_timeAnchor.SetActive(false);
		}
	}

	/// <summary>
	/// Splits seconds into minutes and seconds for a localized pattern, using the second key on
	/// whole minutes: 150 gives 2 and 30 with text, 120 gives 2 and 0 with textNoSecond.
	/// </summary>
	string converTimeString(int time, string text, string textNoSecond)
	{
		int min = time/60;
		int sec = time%60;
		return string.Format(Localization.Get(sec == 0 ? textNoSecond : text), min, sec);
	}

	/// <summary>
	/// Recounts GlobalVars.m_AvailableSlotNum from zero and redraws each slot. Locked slots get the
	/// lock sprite and empty labels, open empty slots hide their button, and open filled slots show
	/// the skill's icon, level text and description.
	/// </summary>
	public void refreshSlot()
	{
		GlobalVars.m_AvailableSlotNum = 0;
		for (int i = 0; i < GlobalVars.m_Player.m_SkillSlot.Length; i++ )
		{
			if (GlobalVars.m_Player.m_curLevel>= m_slotLevel[i])
			{
				GlobalVars.m_AvailableSlotNum++;
				m_desUnlockAnchor[i].SetActive(false);

				if (GlobalVars.m_Player.m_SkillSlot[i] != SkillType.SK_Invalid)
				{
					m_currentSkillIcons[i].gameObject.SetActive(true);
					SkillStatus status = SkillManager.GetSkill(GlobalVars.m_Player.m_SkillSlot[i]);
					DataSkill config = SkillManager.GetSkillConfig(status.m_skName, status.m_curLevel);

					m_currentSkillIcons[i].normalSprite = "Skill_" + status.m_skName;
					m_currentSkillDesIcons[i].spriteName = "Skill_" + status.m_skName;
					// m_Data is scaled by 100 for the description, so 0.25 is formatted as 25.
					m_currentSkillDes[i].text = string.Format(Localization.Get(config.m_skDes), config.m_Data*100);
					m_currentSkillLevels[i].text = Localization.Get("SkillLevel_"+status.m_curLevel);
				}
				else
				{
					m_currentSkillIcons[i].gameObject.SetActive(false);
					m_currentSkillDesIcons[i].spriteName = string.Empty;
					m_currentSkillDes[i].text = string.Empty;
					m_currentSkillLevels[i].text = string.Empty;
				}
			}
			else
			{
				m_desUnlockAnchor[i].SetActive(true);
				m_currentSkillIcons[i].normalSprite = "SkillLock";
				m_currentSkillDesIcons[i].spriteName = "SkillLock";
				m_currentSkillLevels[i].text = string.Empty;
				m_currentSkillDes[i].text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Full redraw in this order: slots, ward, selected cell, list (which also sets
	/// GlobalVars.isRedpoint), coin count, VIP block.
	/// </summary>
	public void refresh()
	{
		refreshSlot();
		refreshWard();
		refreshSkillCell();
		refreshList();
		GlobalVars.isRedpoint = refreshList();
		refreshMoon();
		refreshVIP();
	}

	/// <summary>
	/// Starts with the panel and background hidden and the back tween rewound. createList runs
	/// here, so the cell count is fixed when the panel loads, and the show tween delays are
	/// extended once per instance.
	/// </summary>
	void Awake()
	{
		m_instance = this;
		m_anchor.SetActive(false);
		m_bg.SetActive(false);
		m_bgBackTween.PlayReverse();
		m_bgBackTween.ResetToBeginning();
		createList();

		for(int i = 0; i < m_showTweens.Length; i++)
		{
			m_showTweens[i].delay += m_showTweenDelay;
		}
	}

	/// <summary>
	/// Creates a cell for each visible skill under the grid, links it back to this panel, resets
	/// its scale and local position, and has the grid lay the cells out on its next update.
	/// </summary>
	void createList()
	{
		m_cellList.Clear();
		for(int i = 0; i < SkillManager.m_Skills.Count; i++)
		{
			if (SkillManager.GetSkillConfig(SkillManager.m_Skills[i].m_skName, 0).m_visible)
			{
				GameObject go = Instantiate(m_cellPrefab) as GameObject;
                UISkillIconCell com = go.GetComponent<UISkillIconCell>();
                com.m_skillPanel = this;
				go.transform.parent = m_listGrid.transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
				m_cellList.Add(com);
			}
		}

		m_listGrid.repositionNow = true;
	}

	void OnDestroy()
	{
		m_instance = null;
	}

	/// <summary>
	/// Each frame this recomputes the red-point flag, refreshes the coin count and keeps the
	/// background shader in sync while its tween runs. It shows the left or right arrow when the
	/// first or last cell lies outside m_listShowRange, so at least one cell must exist.
	/// </summary>
	void Update()
	{
		GlobalVars.isRedpoint = refreshList();
		m_moonCount.text = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0).ToString();

		if (m_currentBgTween != null && m_currentBgTween.enabled)
		{
			setMaterial();
		}

		Vector3 pos = m_cellList[0].transform.position;
		pos = m_listTran.InverseTransformPoint(pos);

		m_leftArrow.SetActive(pos.x<m_listShowRange.x);

		pos = m_cellList[m_cellList.Count-1].transform.position;
		pos = m_listTran.InverseTransformPoint(pos);

		m_rightArrow.SetActive(pos.x>m_listShowRange.y);
	}

	public void clearSelect()
	{
		for (int i = 0; i < m_cellList.Count; i++)
		{
			m_cellList[i].m_highLight.SetActive(false);
		}
	}

	/// <summary>
	/// Opens the detail cells when nothing was selected before, then highlights only this cell,
	/// records its skill and redraws the detail cell.
	/// </summary>
	public void onSelectCell(UISkillIconCell cell)
	{
		if (m_selectSkill == SkillType.SK_Invalid)
		{
			showCell();
		}

		for (int i = 0; i < m_cellList.Count; i++)
		{
			m_cellList[i].m_highLight.SetActive(cell == m_cellList[i]);
		}
		m_selectSkill = cell.SkillData.m_skill_id;
		m_skillCell.setup(m_selectSkill);


		//自动移动列表
		Vector3 pos = cell.transform.position;
		pos = m_listTran.InverseTransformPoint(pos);
		// Scrolls the list by exactly the distance the cell lies outside m_listShowRange: with a
		// range of -350 to 350, a cell at -420 moves the list 70 right, and one at 400 moves it 50
		// left.
		if (pos.x < m_listShowRange.x)
		{
			float offset = Mathf.Abs(pos.x - m_listShowRange.x);
			moveList(offset);
		}
		else if (pos.x > m_listShowRange.y)
		{
			float offset = Mathf.Abs(pos.x - m_listShowRange.y);
			moveList(-1*offset);
		}
	}

	void moveList(float offset)
	{
		Vector3 mov = new Vector3(offset, 0, 0);
		m_drag.scrollView.MoveRelative(mov);
	}

	public void refreshMoon()
	{
		m_moonCount.text = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0).ToString();
	}

	/// <summary>
	/// Aims the fly icon at this slot's button with the given sprite; when it lands, onFlyEnd
	/// redraws the whole panel.
	/// </summary>
	public void flyEquipIcon(int slot, string sprite)
	{
		m_flyIcon.m_target = m_currentSkillIcons[slot].transform;
		m_flySprite.spriteName = sprite;
		m_flyIcon.m_finishCallback = onFlyEnd;
		m_flyIcon.startFly();
	}

	void onFlyEnd()
	{
		refresh();
	}

	/// <summary>
	/// Without a network connection this opens the connect window. The cost is the current level's
	/// moon price after any VIP discount, as in refreshWard. A shortfall opens the moon purchase
	/// for the missing amount: 100 coins against a cost of 130 asks for 30. Otherwise a wait window
	/// is shown and the server upgrade is sent with the heart anchor time, the cost and the next
	/// level's refill time, with onFinishUpgrade as the callback.
	/// </summary>
	public void onUpgrade()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			UISkillConnect.Instance.show();
			return;
		}

		int total = SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel].m_moon;
		if(VIP.Singleton.GetCurrentLevel()>0)
		{
			float discount = VIP.GetConfig(VIP.Singleton.GetCurrentLevel()).moonscrap_discount;
			total = (int)(total*(1-discount));
		}

		int coin = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0);
		coin -= total;
		if (coin < 0)
		{
			UIBuyItem.MoonInstance.openBuyMoon(-coin);
			UIBuyItem.MoonInstance.m_isShowBuyCoin = false;
			return;
		}

        UIWait waiter = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        waiter.StartWait(-1,Localization.Get("login_wating"),null,null);

        // Reads the next level's entry, so the player's level must be below the last config entry.
        int time = SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel+1].m_time;

		LoginManager.Instance.upgradePlayer(computeHeartTime(), total, time, onFinishUpgrade);
    }

    /// <summary>
    /// Local upgrade: finishes the tutorial if it is showing, else raises the level and plays the
    /// sound; then stores the level, sets the heart interval to that level's time, redraws and
    /// writes the save file.
    /// </summary>
    void onLocalUpgrade()
    {
        m_upgradeBtn.isEnabled = true;

		//游戏内改变
		if (m_toturial.IsShow)
		{
			m_toturial.finishToturial();
		}
		else
		{
	        GlobalVars.m_Player.m_curLevel++;

	        //音效
	        if (GlobalVars.UseSFX)
	        {
	            AudioController.Play("WandUpgrade");
	        }
		}

        SaveDataInJson.Instance.SetInt("ward", GlobalVars.m_Player.m_curLevel);
        //心跳相关

		CapsConfig.Instance.GetHeartInterval = SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel].m_time;

		m_moonCount.text = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0).ToString();

		refreshWard();
		refreshSlot();
		SaveDataInJson.Instance.SaveFile("ArkEncodingData");
    }

	/// <summary>
	/// Returns the last whole heart tick before server time, counted in GetHeartInterval steps from
	/// GlobalVars.GetHeartTime, so time already earned toward the next heart is kept. With 1000 s
	/// elapsed and an interval of 300: 3 ticks, 100 s left over, so the result is server time minus
	/// 100 s. A server time before the stored time returns the stored time.
	/// </summary>
	System.DateTime computeHeartTime()
	{
		System.DateTime heartTime = LoginManager.Instance.ServerTime;
		if (heartTime < GlobalVars.GetHeartTime)
		{
			return GlobalVars.GetHeartTime;
		}

		float totalSeconds = (float)(heartTime - GlobalVars.GetHeartTime).TotalSeconds;
		int heart = (int)(totalSeconds / CapsConfig.Instance.GetHeartInterval);

		totalSeconds -= heart * CapsConfig.Instance.GetHeartInterval;

		heartTime = LoginManager.Instance.ServerTime.Subtract(new System.TimeSpan(0, 0, (int)totalSeconds));
		return heartTime;
	}

	/// <summary>
	/// Server reply: the tutorial and wait window are closed in both cases. On success this plays
	/// the sound, sets the heart interval from the current level's config, updates the coin label
	/// and flashes the upgrade effect; on failure it shows the connect window. Both paths redraw
	/// and save.
	/// </summary>
	void onFinishUpgrade(bool success)
	{
		m_toturial.finishToturial();
		//游戏内改变
		UIWait waiter = UIWindowManager.Singleton.GetUIWindow<UIWait>();
		waiter.EndWait();

		if (success)
		{
		    //音效
		    if (GlobalVars.UseSFX)
		    {
		        AudioController.Play("WandUpgrade");
		    }

			//心跳相关
			CapsConfig.Instance.GetHeartInterval = SkillManager.m_wardConfigs[GlobalVars.m_Player.m_curLevel].m_time;
			m_moonCount.text = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0).ToString();

		    StartCoroutine(playEffect(m_upgradeEffect, m_upgradeTime));
		}
		else
		{
			UISkillConnect.Instance.show();
		}

		refreshWard();
		refreshSlot();
		SaveDataInJson.Instance.SaveFile("ArkEncodingData");
	}

	/// <summary>
	/// Opens the panel from tran, whose world position, mapped to viewport space through m_camera,
	/// becomes the shader's centre. Plays the background, fade and panel tweens from their start
	/// and hides the slot effects. Checks the slots, clears the selection and parks the detail-cell
	/// tweens at their from position, disabled. Then it redraws, starts the tutorial and puts the
	/// VIP block in its shown position.
	/// </summary>
	public void show(Transform tran)
	{
		IsShow = true;
		m_bg.SetActive(true);
		m_bgTween.ResetToBeginning();
		m_bgTween.PlayForward();
		m_bgTween.SetOnFinished(doShow);
		m_currentBgTween = m_bgTween;
		m_bgAlpha.PlayForward();

		m_anchor.SetActive(true);

		for (int i = 0; i < m_showTweens.Length; i++)
		{
			m_showTweens[i].PlayForward();
			m_showTweens[i].ResetToBeginning();
			m_showTweens[i].PlayForward();
		}

		for(int i = 0; i < m_skillEffects.Length; i++)
		{
			m_skillEffects[i].SetActive(false);
		}

		Vector3 v3 = tran.position;
		v3 = m_camera.WorldToViewportPoint(v3);
		m_matPos.x = v3.x;
		m_matPos.y = v3.y;

		setMaterial();

		SkillManager.Singleton.checkSlot();

		m_anchor.SetActive(true);

		//列表
		m_selectSkill = SkillType.SK_Invalid;
		for (int i = 0; i < m_skillCellTweens.Length; i++)
		{
			m_skillCellTweens[i].transform.localPosition = m_skillCellTweens[i].from;
			m_skillCellTweens[i].PlayForward();
			m_skillCellTweens[i].ResetToBeginning();
			m_skillCellTweens[i].enabled = false;
		}

		m_upgradeEffect.SetActive(false);
		clearSelect();
        refresh();

        m_toturial.startTutorial();

        showSkill();

		m_vipTween.transform.localPosition = m_vipTween.to;
	}

	/// <summary>
	/// Writes the active background tween's eased progress to w and that value times height/width
	/// to z: progress 0.5 on a 1024x512 texture gives w 0.5 and z 0.25. The material is cleared and
	/// set again so the texture takes the updated vector.
	/// </summary>
	void setMaterial()
	{
		if (m_currentBgTween == null)
		{
			return;
		}

		m_matPos.w = m_currentBgTween.animationCurve.Evaluate(m_currentBgTween.tweenFactor);
		m_matPos.z = (float)m_bgTexture.height*m_matPos.w / (float)m_bgTexture.width;
		m_bgMaterial.SetVector("_Pos", m_matPos);

		m_bgTexture.material = null;
		m_bgTexture.material = m_bgMaterial;
	}

	public void doShow()
	{}

    public void showSkill()
    {
        bool showSkill = true;
        UIMapHeart mapHeart = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
        if (mapHeart.m_stUI.m_skillLevel > GlobalVars.AvailabeStageCount)
        {
            showSkill = false;
        }
        else if (m_toturial.IsShow && SaveDataInJson.Instance.GetInt("skillFtue") == 0)
        {
            showSkill = false;
        }

		showSkill = true;
        m_skillListAnchor.SetActive(showSkill);
		m_skillCell.gameObject.SetActive(showSkill);
        m_skillDesAnchor.SetActive(showSkill);
    }

	/// <summary>
	/// Slides the detail cells in and moves the VIP block out; hideCell does the reverse and also
	/// clears the selection.
	/// </summary>
	public void showCell()
	{
		for (int i = 0; i < m_skillCellTweens.Length; i++)
		{
			m_skillCellTweens[i].PlayForward();
		}

		HideVip();
	}

	public void hideCell()
	{
		m_selectSkill = SkillType.SK_Invalid;
		for (int i = 0; i < m_skillCellTweens.Length; i++)
		{
			m_skillCellTweens[i].PlayReverse();
		}

		clearSelect();
		ShowVip();
	}

	private void HideVip()
	{
		m_vipTween.PlayReverse();
	}
	
	private void ShowVip()
	{
		m_vipTween.PlayForward();
	}
}
