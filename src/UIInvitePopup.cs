/*
 * Popup that asks the player to invite friends. Its visibility is the active state of the tween's
 * object. That object is switched on before the show effect and off only after the hide effect
 * completes.
 */
using UnityEngine;


public class UIInvitePopup : MonoBehaviour
{
    static UIInvitePopup m_instance;
    public ShowSimpleUIEffect m_tween;

    public bool IsShow
    {
        get
        {
            // This stays true during the hide tween, until onHide deactivates the object.
            return m_tween.gameObject.activeSelf;
        }
    }


    public static UIInvitePopup Instance
    {
        get { return m_instance; }
    }

	// Use this for initialization
    void Awake()
    {
        m_instance = this;
        m_tween.CreateEffect();
        m_tween.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        m_instance = null;
    }

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    public void show()
    {
        m_tween.gameObject.SetActive(true);
        m_tween.ShowEffect();
    }

    public void onOk()
    {
        // The platform invite is requested first and the popup then closes.
        SocialManager.Instance.CurrentPlatform.inviteFriends();
        onClose();
    }

    public void onClose()
    {
        m_tween.HideEffect(onHide);
    }

    void onHide()
    {
        m_tween.gameObject.SetActive(false);
    }
}
