/*
 * Mail panel listing friend requests. show blurs the game, plays the tween, resets select-all and
 * asks the platform for requests while a loading indicator shows. onGetRequest then rebuilds one
 * UIMailCell per request. They come in order: heart asks, received hearts, key asks, key gifts.
 * onRequest processes every selected cell. hide reports the count of still enabled cells to the
 * map as its mail number. Once the tween ends, the cells are destroyed and the panel is
 * deactivated.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMailPanel : MonoBehaviour
{
    public GameObject m_prefab;
    public UIButton m_close;

    public GameObject m_list;
    public UIGrid m_grid;

    public GameObject m_checkAll;

    public GameObject m_loading;
    public ShowSimpleUIEffect m_tween;
    bool m_isShow;
    bool m_isSelectAll;

    List<UIMailCell> m_cells = new List<UIMailCell>();

    public static UIMailPanel Instance
    {
        get;
        set;
    }

	void Awake () 
	{
        Instance = this;
        // The close button is bound here, so it works from the first show.
        EventDelegate.Set(m_close.onClick, onClose);
        m_tween.enabled = false;
	}
	
	void Start () 
	{
		
	}

    void Update()
    {

    }

    public void show()
    {
        CapsApplication.Singleton.BlurGameArea(true);
        // checkDay runs before the requests are fetched.
        LoginManager.Instance.checkDay();
        m_isShow = true;
        m_tween.ShowEffect();
        SocialManager.Instance.CurrentPlatform.getFriendsRequest(onGetRequest);
        m_isSelectAll = false;
        m_checkAll.SetActive(m_isSelectAll);
        m_loading.SetActive(true);
        m_list.SetActive(false);
    }

    void onGetRequest()
    {
        // A reply arriving after the panel closed is ignored, so no cells are built for a hidden
        // panel.
        if (m_isShow)
        {
            m_loading.SetActive(false);
            m_list.SetActive(true);
            foreach (UIMailCell cell in m_cells)
            {
                Destroy(cell.gameObject);
            }
            m_cells.Clear();

            // The request collections are refreshed before they are read below.
            LoginManager.Instance.refreshRequest();
            foreach (SocialRequest sr in LoginManager.Instance.AskHeartRequest.Values)
            {
                GameObject newObj = NGUITools.AddChild(m_grid.gameObject, m_prefab);
                UIMailCell c = newObj.GetComponent<UIMailCell>();
                m_cells.Add(c);
                c.setup(sr);
                // Each cell gets its panel reference and drag target after setup, so drags scroll
                // m_list.
                c.m_panel = this;
                c.m_event.target = m_list;
            }

            foreach (SocialRequest sr in LoginManager.Instance.ReceiveHeart.Values)
            {
                GameObject newObj = NGUITools.AddChild(m_grid.gameObject, m_prefab);
                UIMailCell c = newObj.GetComponent<UIMailCell>();
                m_cells.Add(c);
                c.setup(sr);
                c.m_panel = this;
                c.m_event.target = m_list;
            }
            foreach (SocialRequest sr in LoginManager.Instance.AskKeyRequest.Values)
            {
                GameObject newObj = NGUITools.AddChild(m_grid.gameObject, m_prefab);
                UIMailCell c = newObj.GetComponent<UIMailCell>();
                m_cells.Add(c);
                c.setup(sr);
                c.m_panel = this;
                c.m_event.target = m_list;
            }
            foreach (SocialRequest sr in LoginManager.Instance.GiveKeyRequest.Values)
            {
                GameObject newObj = NGUITools.AddChild(m_grid.gameObject, m_prefab);
                UIMailCell c = newObj.GetComponent<UIMailCell>();
                m_cells.Add(c);
                c.setup(sr);
                c.m_panel = this;
                c.m_event.target = m_list;
            }
            m_grid.repositionNow = true;
        }
    }

    public void onSelectAll()
    {
        // Select-all toggles; disabled cells ignore the new value because of IsSelect's setter.
        m_isSelectAll = !m_isSelectAll;
        for (int i = 0; i < m_cells.Count; i++)
        {
            m_cells[i].IsSelect = m_isSelectAll;
        }
        m_checkAll.SetActive(m_isSelectAll);
    }

    public void onRequest()
    {
        bool hasFull = false;
        // hasFull lets the notice show once even when several heart accepts fail, and the loop
        // still processes the remaining cells.
        for (int i = 0; i < m_cells.Count; i++)
        {
          
            if (!m_cells[i].onClick())
            {
                if (!hasFull)
                {                  
                    UIMessageBox messageBox = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
                    messageBox.setBtnNumber(1);
                    messageBox.SetString(Localization.Get("mail_Notice"));
                    messageBox.ShowWindow();
                }
                hasFull = true;
            }
        }
    }

    public void onDelete(UIMailCell cell)
    {
        // The cell is removed from the list before it is destroyed, so later loops never touch it.
        m_cells.Remove(cell);
        cell.clear();
        Destroy(cell.gameObject);
        m_grid.repositionNow = true;
    }

    public void hide()
    {
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
        CapsApplication.Singleton.BlurGameArea(false);
        m_isShow = false;
        m_tween.HideEffect(onTweenOver);

        // The count is the enabled cells only: with 5 cells of which 2 were processed, the map
        // shows 3.
        int number = 0;
        for (int i = 0; i < m_cells.Count; i++)
        {
            number += m_cells[i].IsEnable ? 1 : 0;
        }
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().setMailNumber(number);
	

    }

    void onTweenOver()
    {
        // If the panel was reopened during the hide tween, the cells are kept and the panel stays
        // active.
        if (!m_isShow)
        {
            for (int i = 0; i < m_cells.Count; i++)
            {
                m_cells[i].clear();
                Destroy(m_cells[i].gameObject);
            }
            m_cells.Clear();
            gameObject.SetActive(false);
        }
    }

    void onClose()
    {
        hide();
    }
}
