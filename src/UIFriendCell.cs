/*
 * Shows one friend as a selectable row in a request list. setup binds a user and a request kind,
 * and the icon arrives later through a callback. Each click or setSelect changes m_checked and
 * calls updateBg, which asks LoginManager whether that kind of request is allowed before it picks
 * the background sprite and shows or hides the check mark.
 */
using UnityEngine;

public class UIFriendCell : MonoBehaviour
{
    public UISprite m_bg;
    public UITexture m_icon;
	public UILabel  m_name;
    public UIButton m_button;
    public UIForwardEvents m_drag;
    public GameObject m_checkObj;

    public bool m_checked;

    private SocialUser m_user;
    private AskFriendType m_type;

    public SocialUser User
    {
        get { return m_user; }
    }

    void Awake()
    {
        EventDelegate.Set(m_button.onClick, new EventDelegate.Callback(onClick));
    }

    // Use this for initialization
    void Start()
    {
    }

    public void updateBg()
    {

        // can_send stays false for any type other than heart or key, so such rows always get the
        // MailBoard_b sprite.
        bool can_send = false;
        if (m_type == AskFriendType.heart)
        {
            can_send = LoginManager.Instance.canAskForHeart(m_user);
        }
        else if (m_type == AskFriendType.key)
        {
            can_send = LoginManager.Instance.canAskForKey(m_user);
        }
        // When sending isn't allowed, the check mark is hidden even if m_checked is true, which
        // setSelect(true) can cause.
        if (!can_send)
        {
		    m_bg.spriteName = "MailBoard_b";
            m_checkObj.SetActive(false);
        }
        else
        {
            if (m_checked)
            {
                m_bg.spriteName = "MailBoard_a";
            }
            else
            {
                m_bg.spriteName = "MailBoard";
            }
            m_checkObj.SetActive(m_checked);
        }
        
    }

    public void setup(SocialUser user, AskFriendType type)
    {
        m_user = user;
        m_type = type;
        m_user.attachIcon(onGetIcon);

        m_name.text = m_user.Name;
        m_checked = false;

        updateBg();
    }


    void onGetIcon(Texture2D tex)
    {
        m_icon.mainTexture = tex;
    }

    public void clear()
    {
        m_icon.mainTexture = null;
    }


    void onClick()
    {
        // Clicks on heart or key rows that LoginManager won't allow are ignored, leaving m_checked
        // unchanged.
        if (m_type == AskFriendType.heart 
            && !LoginManager.Instance.canAskForHeart(m_user))
        {
            return;
        }
        if (m_type == AskFriendType.key
            && !LoginManager.Instance.canAskForKey(m_user))
        {
            return;
        }

        m_checked = !m_checked;
        updateBg();
    }

    public void  setSelect(bool select)
    {
        m_checked = select;
        updateBg();
    }

	// Update is called once per frame
	void Update () {
	
	}
}
