/*
 * Shows a popup that gives the player a free item when a set level is reached, either inside a
 * level or on the map, and records progress so each unlock shows once. tryToShowInGame and
 * tryToshow compare the level with the saved key and the available stage count, then look up the
 * matching UnlockItem. show then loads the item data, fills the labels in setup, and reveals the
 * panel after a delay. onClick grants the item, saves the level key and calls hide, which plays
 * the fly animation. finishHide then refreshes item counts on the stage info or game bottom
 * window.
 */
using UnityEngine;
using System.Collections;

public class UIUnlockItem : MonoBehaviour {

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so the most recently awakened instance is the one
    /// returned.
    /// </summary>
    private static UIUnlockItem m_instance;
    public UISprite m_icon;                     //道具icon
    public UILabel m_name;                      //道具名
    public UILabel m_des;                       //道具描述
    public UILabel m_giveTip;                   //{0}个{1}
    public GameObject m_anchor;                 //锚点
    public UISprite m_flySprite;                //飞动icon
    public float m_delay;                       //延迟时间
    public GameObject m_mask;                   //遮罩
    //偷取的人
    public UITexture m_spriteTex;               //人物
    public UILabel m_text;                      //人物说的话
    //动画相关
    public FlyIcon m_fly;
    public ShowSimpleUIEffect m_tween;
    public ShowSimpleUIEffect m_bottomTween;

    DataItem m_data;                            //数据
    UnlockItem m_unlockItem;                    //解救道具数据

    int m_unlockLevel;
    int m_unlockLevelInGame;                    //当前的关卡(mapmode to gamemode)
    int m_unlockPos;
    bool m_isInGame;                            //关卡mode or map mode
    bool m_isShow;
    int m_lastShowLevel;  

    //getter setter
    #region getter setter
    public static UIUnlockItem Instance
    {
        get { return m_instance; }
    }

    public DataItem Data
    {
        get { return m_data; }
    }
    #endregion

    //update
    #region update
    // Use this for initialization
    void Awake()
    {
        m_instance = this;
        m_tween.CreateEffect();
        m_bottomTween.CreateEffect();
        m_anchor.SetActive(false);
        m_mask.SetActive(false);
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    void Start()
    {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
    #endregion


    //逻辑
    #region logic
    public bool tryToShowInGame(int level)
    {
        if (GlobalVars.CurAppFlow != TAppFlow.Game)
        {
            return false;
        }

        int curLev = -1;
        if (SaveDataInJson.Instance.HasKeyInt("unlockLevelInGame"))
        {
            curLev = SaveDataInJson.Instance.GetInt("unlockLevelInGame");
        }
        // Example: saved value 3 and AvailabeStageCount 6 give curLev 5, so level 5 returns false
        // and level 6 goes on.
        curLev = Mathf.Max(curLev, GlobalVars.AvailabeStageCount - 1);
        if (curLev >= level)
        {
            return false;
        }

        if (m_lastShowLevel == level)
        {
            return false;
        }

        // Stored before the search, so it changes even when no item matches; it is only saved to
        // disk in onClick.
        m_unlockLevelInGame = level;


        // Only the first entry for this level counts: if its m_giveNumber is 0 or less, the method
        // returns false without checking later entries.
        foreach (UnlockItem unlockitem in DataManager.Instance.m_toturialDB.m_unlockItemsInGame)
        {
            if (unlockitem.m_unlockLevel == level)
            {
                if (unlockitem.m_giveNumber > 0)
                {
                    m_unlockItem = unlockitem;
                    this.show(unlockitem.m_id , true);
                    return true;
                } 
                else
                {
                    return false;
                }
            }
        }

        return false;
    }

    //引导解救
    public void tryToshow(int level)
    {
        int curLev = -1;
        if (SaveDataInJson.Instance.HasKeyInt("unlockLevel"))
        {
            curLev = SaveDataInJson.Instance.GetInt("unlockLevel");
        }
        // Same rule as the in-game check, but with the map key, with no app flow check and with no
        // result.
        curLev = Mathf.Max(curLev, GlobalVars.AvailabeStageCount - 1);
        if (curLev >= level)
        {
            return;
        }

        m_unlockLevel = level;

        foreach (UnlockItem unlockitem in DataManager.Instance.m_toturialDB.m_unlockItems)
        {
            if (unlockitem.m_unlockLevel == level)
            {
                if (unlockitem.m_giveNumber > 0)
                {
                    m_unlockItem = unlockitem;
                    this.show(unlockitem.m_id, false);
                } 
                return;
            }
        }
        return;
    }

    //显示解救
    public void show(string id, bool isInGame)
    {
        //防止提前点返回ew 
        m_isShow = true;
        // This flag picks the branch later taken in startAnim, hide, finishHide and onClick.
        m_isInGame = isInGame;
        // Callers set m_unlockItem before calling show, because setup reads both it and m_data.
        m_data = DataManager.Instance.getItemById(id);      
        setup();
        m_mask.SetActive(true);
        StartCoroutine(startAnim());
    }
    #endregion

    IEnumerator startAnim()
    {
        // The delay runs before the pause; in game mode timeScale stays 0 until hide sets it back
        // to 1.
        yield return new WaitForSeconds(m_delay);
        if (m_isInGame)
        {
            Time.timeScale = 0f;
        }       
        m_anchor.SetActive(true);
        m_tween.ShowEffect();
        m_bottomTween.ShowEffect();
    }

    //初始化
    #region init
    void setup()
    {
        m_icon.spriteName = m_data.m_texture;
        m_name.text = Localization.Get(m_data.m_name);
        m_des.text = Localization.Get(m_data.m_des);
        // The localized template gets the give count as {0} and the localized item name as {1}.
        m_giveTip.text = string.Format(Localization.Get("give_item_tip"),m_unlockItem.m_giveNumber, m_name.text);
        m_flySprite.spriteName = m_data.m_texture;
        Texture2D tex = Resources.Load<Texture2D>(m_unlockItem.m_sprite);
        m_spriteTex.mainTexture = tex;
        float fixScale = UIDialog.getCharacterScale(m_unlockItem.m_sprite);
        // Example: a 256x512 texture with fixScale 0.5 is shown at 128x256.
        m_spriteTex.SetDimensions((int)(tex.width * fixScale), (int)(tex.height * fixScale));
        m_text.text = Localization.Get(m_unlockItem.m_textId);
    }
    #endregion

    #region callback

    //隐藏引导
    public void hide()
    {
        m_isShow = false;
        // In game mode, timeScale is set back to 1, undoing the pause from startAnim.
        if (m_isInGame)
        {
            //开始动画
            UIGameBottom gameBottom = UIWindowManager.Singleton.GetUIWindow<UIGameBottom>();
            gameBottom.startGetItemFly();
            Time.timeScale = 1f;
        }
        else
        {
            UIStageInfo info =UIWindowManager.Singleton.GetUIWindow<UIStageInfo>();
            m_fly.m_target = info.getItemTrans(m_data.m_purchaseEnum);
            m_fly.startFly();
        }


        m_tween.HideEffect(null);
        // Only the bottom tween gets finishHide as its callback, so the cleanup runs when that
        // tween ends.
        m_bottomTween.HideEffect(finishHide);
    }

    void finishHide()
    {
        m_anchor.SetActive(false);
        m_mask.SetActive(false);
        // On the map, counts are refreshed before the tutorial for this item's purchase type
        // starts.
        if (!m_isInGame)
        {
            UIStageInfo info = UIWindowManager.Singleton.GetUIWindow<UIStageInfo>();
            info.refreshNum();

            info.startTouturial(m_data.m_purchaseEnum);
        }
        else
        {
            UIGameBottom gameBottom = UIWindowManager.Singleton.GetUIWindow<UIGameBottom>();
            gameBottom.refreshNum();
            UIGameHead head = UIWindowManager.Singleton.GetUIWindow<UIGameHead>();
            //引导框出现 下面隐藏
            if (head != null)
            {
                head.m_uiBuff.setCanShowBuff(ShowBuffFlag.toturial);
            }
        }
    }

    public void onClick()
    {
        // m_isShow is true only between show and hide, so clicks outside that window do nothing
        // and repeated clicks grant the item once.
        if (m_isShow)
        {
            DataManager.Instance.giveItemIns(m_data.m_id, m_unlockItem.m_giveNumber);
            UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().unlockNewItem();

            if (m_isInGame)
            {
                UIGameBottom gameBottom = UIWindowManager.Singleton.GetUIWindow<UIGameBottom>();
                gameBottom.showUseItmeFtue(m_data.m_id);
                
                // Once saved, this level and any lower one fail the curLev check, so the popup
                // does not show for them again.
                SaveDataInJson.Instance.SetInt("unlockLevelInGame", m_unlockLevelInGame);
            }
            else
            {
                SaveDataInJson.Instance.SetInt("unlockLevel", m_unlockLevel);
            }

            hide();

            // Writes the SetInt change above to the save file, after the item has been given.
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
        }
    }
    #endregion
}
