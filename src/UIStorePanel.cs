/*
 * Singleton store panel with two pages, the regular list and an SMS list, both built once in Start
 * from DataManager's store items. show opens the panel, blurs the game area, refreshes every
 * cell's price and picks the starting page. hide reverses this, resumes the game when in game
 * flow, and runs any pending cancel callback. A skill header with the gold count appears only
 * while the skill panel is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStorePanel : MonoBehaviour
{
    public GameObject m_anchor;
    public ShowSimpleUIEffect m_tween;
    public GameObject m_prefab;
    public UIGrid m_grid;
    public string m_topId;
    public Transform m_topAnchor;
    public BoxCollider m_collider;
    public Transform m_restorePayBtn;
    public UIButton[] m_toggleBtns;
    public GameObject[] m_listAnchors;
    public GameObject[] m_pageBtns;
    public GameObject m_skillAnchor;
    public UITweener[] m_skillTweens;
    public UILabel m_goldNum;
    public Color m_toggleColor;
    public UIGrid m_smsGrid;

    private static UIStorePanel m_instance;
    private List<UIStoreCell> m_cells = new List<UIStoreCell>();
    private List<UIStoreCell> m_smsCells = new List<UIStoreCell>();
    private bool m_show = false;
    /// <summary>
    /// 0 is the regular list and 1 the SMS list. The value indexes m_toggleBtns and m_listAnchors.
    /// </summary>
    private int m_currentPage = 0;

    public static UIStorePanel Instance
    {
        get { return m_instance; }
    }
    public bool IsShow { get { return m_show; } }
    /// <summary>
    /// Set back to true on every hide.
    /// </summary>
    public bool m_isCloseWhenPurchase = true;
    void Awake()
    {
        m_show = false;
        m_instance = this;
        m_collider.enabled = false;
        m_tween.CreateEffect();
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    // Use this for initialization
    void Start()
    {
        // The inspector value is replaced by the child named okBtn, which is hidden unless
        // verified pay is enabled.
        m_restorePayBtn = UIToolkits.FindChild(this.transform, "okBtn");

        if (!PayVerification.IsEnable())
        {
            m_restorePayBtn.gameObject.SetActive(false);
        }
        createList();
        m_anchor.SetActive(false);
    }

    /// <summary>
    /// Highlights the current page's toggle and shows only its list. m_listAnchors needs at least
    /// as many entries as m_toggleBtns.
    /// </summary>
    public void refreshPage()
    {
        for (int i = 0; i < m_toggleBtns.Length; i++)
        {
            string spriteName = (i == m_currentPage) ? "Achievement_BG_Completed" : "Item_Large_Disable";
            Color c = (i == m_currentPage) ? Color.white : m_toggleColor;
            m_toggleBtns[i].normalSprite = spriteName;
            m_toggleBtns[i].defaultColor = c;
            m_listAnchors[i].SetActive(i == m_currentPage);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onClickSms()
    {
        m_currentPage = 1;
        refreshPage();
    }

    public void onClickPage()
    {
        m_currentPage = 0;
        refreshPage();
    }

    void createList()
    {
        for (int i = 0; i < DataManager.Instance.m_storeItems.Length; i++)
        {
            DataItem item = DataManager.Instance.getStoreItem(i);
            GameObject go = NGUITools.AddChild(m_grid.gameObject, m_prefab);
            UIStoreCell cell = go.GetComponent<UIStoreCell>();
            cell.setup(item, false);
            m_cells.Add(cell);

            // Only the first three store items also get an SMS cell.
            if (i < 3)
            {
                go = NGUITools.AddChild(m_smsGrid.gameObject, m_prefab);
                cell = go.GetComponent<UIStoreCell>();
                cell.setup(item, true);
                m_smsCells.Add(cell);
            }
        }

        // Both grids lay out their new children on the next update.
        m_smsGrid.repositionNow = true;
        m_grid.repositionNow = true;
    }

    public void show()
    {
        m_show = true;
        m_anchor.SetActive(true);
        m_tween.ShowEffect();
        m_collider.enabled = true;
        CapsApplication.Singleton.BlurGameArea(true);
        refreshPrice();

        // The page resets to 0 on each show. With the SDK enabled and store_other_pay_way closed,
        // the SMS page is forced. The page buttons show only when that function is open, so they
        // are hidden whenever the SDK is disabled.
        m_currentPage = 0;
        bool hasSeconPage = false;
        if (ZalsaRixSDK.IsEnable())
        {
            hasSeconPage = ZalsaRixSDK.Singleton.IsFunctionOpen("store_other_pay_way");
            if (!hasSeconPage)
                m_currentPage = 1;
        }

        foreach (GameObject p in m_pageBtns)
        {
            p.SetActive(hasSeconPage);
        }
        refreshPage();

        PlayerModel.mInstance.AddWantToPurchaseCount();
        SetRestorePay();

        if (UISkill.Instance != null && UISkill.Instance.IsShow)
        {
            m_skillAnchor.SetActive(true);
            // Each tween is reset and replayed, so it runs again on every show. hide plays the
            // tweens in reverse.
            for (int i = 0; i < m_skillTweens.Length; i++)
            {
                m_skillTweens[i].PlayForward();

                m_skillTweens[i].ResetToBeginning();
                m_skillTweens[i].Play();
            }
            // The gold count comes from the anti-cheat "gold" value.
            m_goldNum.text = SaveDataInJson.Instance.getAntiCheatValue("gold", 0).ToString();
        }
        else
        {
            m_skillAnchor.SetActive(false);
        }
    }

    public void refreshPrice()
    {
        foreach (UIStoreCell uisc in m_cells)
        {
            uisc.refreshPrice();
        }

        foreach (UIStoreCell uisc in m_smsCells)
        {
            uisc.refreshPrice();
        }
    }

    /// <summary>
    /// OnCancelFunc also runs here. onClose calls it first and clears it, so it fires only once.
    /// </summary>
    public void hide()
    {
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
        m_show = false;
        m_tween.HideEffect(onTweenOver);
        m_collider.enabled = false;
        m_isCloseWhenPurchase = true;
        CapsApplication.Singleton.BlurGameArea(false);

        if (GlobalVars.CurAppFlow == TAppFlow.Game)
        {
            GameLogic.Singleton.ResumeGame();
        }

        if (GlobalVars.OnCancelFunc != null)
        {
            GlobalVars.OnCancelFunc();
            GlobalVars.OnCancelFunc = null;
        }

        for (int i = 0; i < m_skillTweens.Length; i++)
        {
            m_skillTweens[i].PlayReverse();
        }
    }

    public void onTweenOver()
    {
        // The root is deactivated only if show was not called again while the hide tween ran.
        if (!this.m_show)
        {
            m_anchor.SetActive(false);
        }
    }

    public void onClose()
    {
        if (GlobalVars.OnCancelFunc != null)
        {
            GlobalVars.OnCancelFunc();
            GlobalVars.OnCancelFunc = null;
        }
        hide();
    }

    public void onClickOKBtn()
    {
        // Relies on the UISupplement window that SetRestorePay creates during show.
        UIWindow ks = UIWindowManager.Singleton.GetUIWindow("UISupplement");
        ks.ShowWindow();
    }

    /// <summary>
    /// Creates the UISupplement window on the first show. Later calls find it and do nothing. Its
    /// okBtn restores orders through PayVerification and hides the window, and CloseBtn only hides
    /// it.
    /// </summary>
    public void SetRestorePay()
    {
        UIWindow win = UIWindowManager.Singleton.GetUIWindow("UISupplement");
        if (win == null)
        {
            win = UIWindowManager.Singleton.CreateWindow<UIWindow>("UISupplement",
                UIWindowManager.Anchor.Center, false, true);
            win.AddChildComponentMouseClick("okBtn", () =>
            {
                PayVerification.Singleton.RestoreOrder();
                win.HideWindow();
            });

            win.AddChildComponentMouseClick("CloseBtn", () =>
            {
                win.HideWindow();
            });
        }
    }
}
