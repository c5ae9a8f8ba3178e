/*
 * Shows an in-game hint that pins a button over a given transform and offers one item with its
 * icon and owned count. show fills and reveals the hint, Update follows the target while IsShow
 * holds, and hide fades it out before doHide deactivates the anchor.
 */
using UnityEngine;

public class GameBottomFTUE : MonoBehaviour {

    public GameObject m_anchor;
    public UILabel m_text;
    public ShowSimpleUIEffect m_tween;
    public Transform m_btnTrans;
    public UISprite m_itemIcon;
    public UINumWithBg m_num;
    private UnlockInGameFtue m_ftueData;
    private DataItem m_item;
    private Transform m_targetTran;

    public bool IsShow
    {
        get;
        set;
    }

	// Use this for initialization
	void Awake () {
        m_anchor.SetActive(false);
	}

    void Start() { }

    // Update is called once per frame
    void Update()
    {
        if (IsShow)
        {
            // m_targetTran is only set by show, so IsShow must stay false until show has run.
            m_btnTrans.position = m_targetTran.position;
        }
    }

    public void show(UnlockInGameFtue data,Transform tran)
    {
        m_ftueData=data;
        m_anchor.SetActive(true);
        m_tween.ShowEffect();
        m_text.text = Localization.Get(m_ftueData.m_text1);
        m_targetTran = tran;
        DataItem item = DataManager.Instance.getItemById(data.m_id);
        m_itemIcon.spriteName = item.m_texture;
        m_num.setNum(DataManager.Instance.getItemNumber(data.m_id));
        m_item = item;
        IsShow=true;
    }

    public void hide()
    {
        IsShow=false;
        m_tween.HideEffect(doHide);
    }

    private void doHide()
    {
        m_anchor.SetActive(false);
    }


    public void onClick()
    {
        // Clicking hides the hint, then uses or buys the item and opens the purchase target hint
        // with the same data.
        hide();
        UIGameBottom ui = UIWindowManager.Singleton.GetUIWindow<UIGameBottom>();
        ui.UserOrBuyItem(m_item.m_purchaseEnum);
        UIPurchaseTarget uiPt = UIWindowManager.Singleton.GetUIWindow<UIPurchaseTarget>();
        uiPt.showFtue(m_ftueData);
    }
}
