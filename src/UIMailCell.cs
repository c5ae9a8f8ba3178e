/*
 * One row of the mail list, standing for a social request from a friend. setup looks up the sender
 * and sets the description and button sprite by request type. Selection toggles the background and
 * check icon. onClick carries out a selected request: it gives a heart, accepts a heart or gives a
 * key. It then deletes the request and disables the row. It returns false only when a heart cannot
 * be accepted because hearts are full.
 */
using UnityEngine;

public class UIMailCell : MonoBehaviour
{
    public UISprite m_btn;
    public UITexture m_icon;
    public UILabel m_name;
    public UIMailPanel m_panel;
    public GameObject m_checkIcon;
    public UIForwardEvents m_event;
    public UILabel m_des;
    public GameObject m_checkBox;
    public UISprite m_bg;

    bool m_isSelect;
    /// <summary>
    /// The setter does nothing on a disabled row, so select-all leaves processed and key-received
    /// rows unselected.
    /// </summary>
    public bool IsSelect
    {
        set
        {
            if (m_isEnable)
            {
                m_isSelect = value;
                updateBg();
            }
        }
        get
        {
            return m_isSelect;
        }
    }
    SocialRequest m_request;
    SocialUser m_user;

    bool m_isEnable;
    public bool IsEnable
    {
        get
        {
            return m_isEnable;
        }
    }
	// Use this for initialization
	void Awake () 
	{
		
	}
	
	void Start () 
	{
		
	}

    void Update()
    {

    }

    void updateBg()
    {
        if (m_isSelect)
        {
            m_bg.spriteName = "Achievement_BG_Completed";
        }
        else
        {

            // Heart requests get the plain unclaimed background; key requests and any other type
            // get the highlighted one.
            if (m_request.m_idType == "askheart")
            {
                m_bg.spriteName = "Achievement_BG_Unclaimed";
            }
            else if (m_request.m_idType == "giveheart")
            {
                m_bg.spriteName = "Achievement_BG_Unclaimed";
            }
            else if (m_request.m_idType.Contains("askKey_"))
            {
                m_bg.spriteName = "Achievement_BG_Unclaimed_Highlight";
            }
            else
            {
                m_bg.spriteName = "Achievement_BG_Unclaimed_Highlight";
            }
        }
        m_checkIcon.SetActive(m_isSelect);
    }

    /// <summary>
    /// Once disabled, the row cannot be selected or processed again, and it drops out of the
    /// panel's mail count.
    /// </summary>
    void disable()
    {
        m_btn.spriteName = "Heart_a_a";
        m_isEnable = false;
    }
    public void setup(SocialRequest sr)
    {
        m_isSelect = false;
        m_isEnable = true;
        m_request = sr;
        m_user = null;
        // If the sender is not in SocialFriends, m_user stays null and the row shows no name, icon
        // or text, yet remains enabled.
        LoginManager.Instance.SocialFriends.TryGetValue(sr.m_fromId, out m_user);
        if (m_user != null)
        {
            updateBg();
            
            // The avatar arrives through the onLoadIcon callback.
            m_user.attachIcon(onLoadIcon);
            m_name.text = m_user.Name;
            m_checkBox.SetActive(true);
            if (sr.m_idType == "askheart")
            {
                m_des.text = Localization.Get("Asking_for_heart");
                m_btn.spriteName = "Heart_c";
            }
            else if (sr.m_idType == "giveheart")
            {
                m_des.text = Localization.Get("Have_given_heart");
                m_btn.spriteName = "Heart_b";
            }
            else if (sr.m_idType.Contains("askKey_"))
            {
                m_des.text = Localization.Get("Asking_for_key");
                m_btn.spriteName = "Heart_e";
            }
            else if (sr.m_idType.Contains("giveKey_"))
            {
                // Received-key rows have no checkbox and start disabled, so they are informational
                // only.
                m_checkBox.SetActive(false);
                m_des.text = Localization.Get("UiText_recievekey");
                m_btn.spriteName = "CuKey";
                m_isEnable = false;
            }
        }
    }

    void onLoadIcon(Texture2D tex)
    {
        m_icon.mainTexture = tex;
    }

    public void clear()
    {
        m_icon.mainTexture = null;
    }

    public void onSelect()
    {
        if (!m_isEnable)
        {
            return;
        }
        m_isSelect = !m_isSelect;
        updateBg();
    }

    /// <summary>
    /// This shows the notice only when onClick reports false, meaning hearts are full.
    /// </summary>
    void onClickBtn()
    {
        if (!onClick())
        {
            UIMessageBox messageBox = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
            messageBox.setBtnNumber(1);
            messageBox.SetString(Localization.Get("mail_Notice"));
            messageBox.ShowWindow();
            
        }
    }

    public bool onClick()
    {
        // Unselected or disabled rows return true so callers do not show the full-hearts notice
        // for them.
        if (!m_isEnable || !m_isSelect)
        {
            return true;
        }
        if (m_request.m_idType == "askheart")
        {
            LoginManager.Instance.giveHeart(m_user, null);
        }
        else if (m_request.m_idType == "giveheart")
        {
            if (GlobalVars.HeartCount < GlobalVars.MaxHeartCount)
            {
                GlobalVars.AddHeart(1);
                // Clearing SyncHeart marks the heart count as changed.
                LoginManager.Instance.SyncHeart = false;
            }
            else
            {               
                return false;
            }
        }
        else if (m_request.m_idType.Contains("askKey_"))
        {
            // The stage name is everything after the first underscore: "askKey_abc" gives "abc",
            // and later underscores stay in the name.
            int index = m_request.m_idType.IndexOf("_");
            string stageName = m_request.m_idType.Substring(index + 1);
            LoginManager.Instance.giveKey(m_user, stageName, null);
        }
        // Any selected, enabled request that gets this far is deleted, including types that no
        // branch above matched.
        SocialManager.Instance.CurrentPlatform.deleteRequest(m_request);
        disable();
        return true;
    }
}
