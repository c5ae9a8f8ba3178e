/*
 * Shows a list of social friends to pick from and send a heart or key request to. show rebuilds
 * one cell per friend and opens the panel with a tween. onAsk sends the checked users and then
 * closes the panel. Closing plays the hide tween, whose callback destroys the cells and hides the
 * anchor. Instance points at the most recently awakened panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAskFriends : MonoBehaviour
{
	private static UIAskFriends m_instance = null;

	public GameObject m_prefab;
    public GameObject m_anchor;
    public UIGrid m_grid;
    public ShowSimpleUIEffect m_tween;
    public UIButton m_closeBtn;
    public UIButton m_askBtn;
	public GameObject m_listTrans;
	public BoxCollider m_collider;
	public GameObject m_checkAll;
    private bool m_isShow = false;
	private bool m_isSelectAll = false;

	private AskFriendType m_type;

    private List<UIFriendCell> m_cells = new List<UIFriendCell>();
	public static UIAskFriends Instance
	{
		get { return m_instance;}
	}

	/// <summary>
	/// Awake must run before show, because it wires both buttons and creates the effect that the
	/// later ShowEffect and HideEffect calls use.
	/// </summary>
	void Awake()
	{
		m_instance = this;
		EventDelegate.Set(m_closeBtn.onClick, onClose);
		EventDelegate.Set(m_askBtn.onClick, onAsk);
        m_anchor.SetActive(false);
        m_tween.CreateEffect();
	}
	// Use this for initialization
	void Start ()
	{
		
	}

    public void show(AskFriendType type)
    {
		m_type = type;
		LoginManager.Instance.checkDay();
        m_anchor.SetActive(true);
        m_tween.ShowEffect();
        m_isShow = true;

        // Cells from an earlier show are destroyed first so each friend gets exactly one cell.
        // Destroy takes effect at frame end, and the list is emptied now so onAsk and onSelectAll
        // see only the new cells.
        foreach (UIFriendCell cell in m_cells)
        {
            GameObject.Destroy(cell.gameObject);
        }
        m_cells.Clear();

		m_collider.enabled = false;

        var dic = LoginManager.Instance.SocialFriends;

        foreach (var item in dic.Values)
        {
            GameObject go = NGUITools.AddChild(m_grid.gameObject, m_prefab);
            UIFriendCell cell = go.GetComponent<UIFriendCell>();
            m_cells.Add(cell);
			cell.setup(item,m_type);
			cell.m_drag.target = m_listTrans;
        }
        // Asks the grid to lay out the new children. Select-all starts off, with its checkmark
        // hidden.
        m_grid.repositionNow = true;
		m_isSelectAll = false;
		m_checkAll.SetActive(m_isSelectAll);
    }
	
	public void onSelectAll()
	{
		m_isSelectAll = !m_isSelectAll;
		m_checkAll.SetActive(m_isSelectAll);
		
		for (int i = 0; i < m_cells.Count; i++) 
		{
			m_cells[i].setSelect(m_isSelectAll);
		}
		
	}

    private void onTweenOver()
    {
        // Teardown is skipped when show was called again before the hide tween finished, so the
        // newly built cells survive.
        if (!m_isShow)
        {
            for (int i = 0; i < m_cells.Count; i++)
            {
                m_cells[i].clear();
                GameObject.Destroy(m_cells[i].gameObject);
            }
            m_cells.Clear();
            m_anchor.SetActive(false);
        }
    }
	// Update is called once per frame
	void Update ()
	{
	
	}

	private void onClose()
	{
		m_isShow = false;
		UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
		m_tween.HideEffect(onTweenOver);
	}

	private void onAsk()
	{
		
		List<SocialUser> Asks = new List<SocialUser>();
		for (int i = 0; i < m_cells.Count; i++) 
		{
			if(m_cells[i].m_checked == true)
				Asks.Add(m_cells[i].User);
		}
		
		// Only the heart and key types send a request; any other type just closes the panel.
		if (m_type == AskFriendType.heart) {
			LoginManager.Instance.askForHeart(Asks, null);
		}else if(m_type == AskFriendType.key)
		{
			LoginManager.Instance.askForKey(Asks, null);
		}
		

		onClose();
        
	}


}
