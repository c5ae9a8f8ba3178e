/*
 * Shows the achievement list as a scrolling grid of cells. Start builds one cell for each
 * achievement target whose group is active and records where the drag panel starts. Later, show
 * sorts the display list, scrolls back to that start, refills every cell by index and may scroll
 * to PointCell. Cells are created once and only set up again afterwards, so m_displayList and
 * m_cells must stay the same length and stay paired by index. hide plays the close tween, and
 * doHide, its callback, turns the anchors off; fly and onFlyFinish animate a reward icon and
 * refresh the moon-coin counts.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAchivePanel : MonoBehaviour 
{
	/// <summary>
	/// Targets in display order; entry i is drawn by m_cells[i], so this list may only be
	/// reordered, never grown or shrunk after Start.
	/// </summary>
	private List<AchiveState> m_displayList = new List<AchiveState>();
    /// <summary>
    /// Set in Start rather than Awake, so Instance stays null until this panel's first frame, and
    /// OnDestroy clears it again.
    /// </summary>
    private static UIAchivePanel m_instance;
    public static UIAchivePanel Instance { get { return m_instance; } }

    public GameObject   m_cellPrefab;
    private List<UIAchiveCell> m_cells = new List<UIAchiveCell>();
    public GameObject m_scroll;
    public GameObject m_anchor;
    public ShowSimpleUIEffect m_tween;
    public GameObject m_loading;
    public GameObject m_list;

// 月亮
	public Transform m_moonPos;
	public UILabel m_moonNum;
	public UIPanel m_dragPanel;
    public GameObject m_moonAnchor;
    public ShowSimpleUIEffect m_moonTween;

	public FlyIcon m_flyGold;
	public UISprite m_flyTexture;
	public TweenPosition m_flyTween;

	/// <summary>
	/// Achievement to scroll to on the next show; AchievementType.max means none, and both Start
	/// and hide reset it to that.
	/// </summary>
	public AchievementType PointCell { get; set; }

	public GameObject m_failAnchor;
	public GameObject m_loadingAnchor;
    public Transform m_coinPos;
    public Transform m_heartPos;
    /// <summary>
    /// Not a point: x holds the drag panel's starting local y and y holds its starting clip offset
    /// y, both captured in Start and restored by show.
    /// </summary>
    private Vector2 m_gridStartPos;
    public UIGrid m_grid;
    public bool IsShow { get; set; }

    /// <summary>
    /// Besides swapping loading and list, this always resets the status anchors to loading, undoing
    /// any earlier syncFail.
    /// </summary>
    public void setLoadingVisible(bool visible)
    {
        m_loading.SetActive(visible);
        m_list.SetActive(!visible);
        m_loadingAnchor.SetActive(true);
        m_failAnchor.SetActive(false);
    }
    void Start() 
    {
        m_instance = this;
        m_tween.CreateEffect();
        m_anchor.SetActive(false);
        // The group's m_isActive flag is read in the loop below, so enabled states are refreshed
        // first to decide which targets get a cell.
        DataManager.Instance.m_achives.RefreshEnable();
        foreach (AchiveState d in DataManager.Instance.m_achiveTarget.Values)
        {
            AchiveGroup group = DataManager.Instance.m_achives.m_dict[d.m_type];
            if (group.m_isActive)
            {
                m_displayList.Add(d);
                GameObject obj = (GameObject)GameObject.Instantiate(m_cellPrefab);
                obj.transform.parent = this.m_grid.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
                UIAchiveCell cell = obj.GetComponent<UIAchiveCell>();
                m_cells.Add(cell);
                cell.m_forwardEvent.target = m_scroll;
            }
        }
        m_grid.repositionNow = true;
        m_gridStartPos.x = m_dragPanel.transform.localPosition.y;
        m_gridStartPos.y = m_dragPanel.clipOffset.y;
		PointCell = AchievementType.max;
        m_moonAnchor.SetActive(false);
        m_moonTween.CreateEffect();
    }

	/// <summary>
	/// Turns on the hand marker for the cell whose type matches (the first cell if none does) and
	/// scrolls that row toward the top. Panel y and clip offset y move by the same amount in
	/// opposite directions, which keeps the clipped area over the grid. For example, with 10
	/// entries and a match at index 8 the clamp gives 6, so the panel moves up by 6 * cellHeight.
	/// </summary>
	public void pointToCell(AchievementType type)
	{
		int i = 0;
		for (int j = 0; j < m_displayList.Count; j++)
		{
			if (m_displayList[j].m_type == type)
			{
				i = j;
				break;
			}
		}
		m_cells[i].m_hand.SetActive(true);
        // 让后几个可以反弹
        i = Mathf.Max(0, Mathf.Min(i, m_displayList.Count - 4));
		Vector3 pos = m_dragPanel.transform.localPosition;
		pos.y = m_gridStartPos.x + i * m_grid.cellHeight;
		m_dragPanel.transform.localPosition = pos;
		Vector2 vec = m_dragPanel.clipOffset;
		vec.y =  m_gridStartPos.y - i * m_grid.cellHeight;
		m_dragPanel.clipOffset = vec;
	}
    /// <summary>
    /// Swaps the loading anchor for the failure anchor; onRetry swaps them back and starts another
    /// login.
    /// </summary>
    public void syncFail()
    {
        m_loadingAnchor.SetActive(false);
        m_failAnchor.SetActive(true);
    }

    public void onRetry()
    {
        UIMapHeart map = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
        // The login result goes to the map window's onShowArchivement callback and is not handled
        // by this panel.
        LoginManager.Instance.loginKii(map.onShowArchivement);

        m_loadingAnchor.SetActive(true);
        m_failAnchor.SetActive(false);
    }
    /// <summary>
    /// Comparison for m_displayList: higher m_state comes first, because r minus l is negative when
    /// l's state is larger; equal states fall back to ascending group m_order.
    /// </summary>
    private int sort(AchiveState l, AchiveState r)
    {
		if(l.m_state == r.m_state)
		{
			AchiveGroup lGroup = DataManager.Instance.m_achives.m_dict[l.m_type];
			AchiveGroup rGroup = DataManager.Instance.m_achives.m_dict[r.m_type];
			return lGroup.m_order - rGroup.m_order;
		}
        return  r.m_state - l.m_state;
    }
    /// <summary>
    /// Result of a reward request: the wait window is hidden in both cases, then the cells are
    /// either refreshed or a one-button connection-failure message appears.
    /// </summary>
    public void onReceiveAchive(bool success)
    {
        UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
        wait.HideWindow();
        if (success)
        {
            refresh();
        }
        else
        {
            UIMessageBox m = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
            m.SetString(Localization.Get("connect_Failure"));
            m.setBtnNumber(1);
            m.ShowWindow();
        }
    }
    void OnDestroy()
    {
        m_instance = null;
    }

    public void show()
    {
        // Runs before the IsShow check, so this call happens even when the panel is already open.
        DataManager.Instance.addBanTip(0);
        if (IsShow)
        {
            return;
        }
        CapsApplication.Singleton.BlurGameArea(true);
        m_moonAnchor.SetActive(true);
        m_moonTween.ShowEffect();
        m_displayList.Sort(new System.Comparison<AchiveState>(sort));
        Vector3 position = m_dragPanel.transform.localPosition;
        position.y = m_gridStartPos.x;
        m_dragPanel.transform.localPosition = position;
        Vector2 vec = m_dragPanel.clipOffset;
        vec.y = m_gridStartPos.y;
        // The moon-coin count is read from saved data on every show rather than cached.
        m_moonNum.text =  SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0).ToString();
        m_dragPanel.clipOffset = vec;
        // Fly targets are looked up again on each show from the map window's StoreBtn and
        // HeartBtn; fly compares against m_coinPos to choose its sound.
        m_coinPos = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().GetChildComponent<UIButton>("StoreBtn").transform;
        m_heartPos = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().GetChildComponent<UIButton>("HeartBtn").transform;
        m_anchor.SetActive(true);
        IsShow = true;
        m_tween.ShowEffect();
        m_displayList.Sort(new System.Comparison<AchiveState>(sort));
        // Cells are set up in the new sorted order and all hand markers are cleared before
        // pointToCell may turn one back on.
        for (int i = 0; i < m_displayList.Count; i++)
        {
            m_cells[i].setup(m_displayList[i].m_type);
            m_cells[i].m_hand.SetActive(false);
        }
		if(PointCell != AchievementType.max)
		{
			pointToCell(PointCell);
		}
    }

    public void resortDisplay()
    {
        m_displayList.Sort(new System.Comparison<AchiveState>(sort));
    }

	/// <summary>
	/// Puts the fly icon at to's position and sets its m_target to from; the tween's end point is
	/// the icon's local position taken at to. The moonCoin sound plays only when to is m_coinPos,
	/// and onFlyFinish runs when the flight ends.
	/// </summary>
	public void fly(Transform from, Transform to, string sprite)
	{
		m_flyGold.m_target = from;
		m_flyGold.transform.position = to.position;
		m_flyTween.to = m_flyGold.transform.localPosition;
        m_flyTexture.spriteName = sprite;
        m_flyTexture.MakePixelPerfect();
        if (GlobalVars.UseSFX)
        {
            AudioController.Play(to == m_coinPos ? "moonCoin" : "Button");
        }
		m_flyGold.m_finishCallback = new System.Action(onFlyFinish);
		m_flyGold.startFly();
	}

    /// <summary>
    /// Lets the map window refresh its numbers again, refreshes its achievement count and rereads
    /// the moon-coin total.
    /// </summary>
    public void onFlyFinish()
    {
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().m_blockRefreshNum = false;
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().refreshAchiveNum();
        m_moonNum.text = SaveDataInJson.Instance.getAntiCheatValue("moonCoin", 0).ToString();
    }
    
    /// <summary>
    /// Sets up the cells again without sorting, so they keep the order from the last sort.
    /// </summary>
    public void refresh()
    {
        for (int i = 0; i < m_displayList.Count; i++)
        {
            m_cells[i].setup(m_displayList[i].m_type);
            
        }
    }

    /// <summary>
    /// IsShow is cleared before the close tween starts, and doHide turns the anchors off only once
    /// the tween ends.
    /// </summary>
    public void hide()
    {
        if (!IsShow)
        {
            return;
        }
		IsShow = false;
        CapsApplication.Singleton.BlurGameArea(false);
        m_tween.HideEffect(new UIWindow.WindowEffectFinished(doHide));
        m_moonTween.HideEffect(null);
		PointCell = AchievementType.max;
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
    }

    public void doHide()
    {
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().m_blockRefreshNum = false;
        m_anchor.SetActive(false);
        IsShow = false;
        m_moonAnchor.SetActive(false);
    }
    void Update()
    {

    }
}
