/*
 * Presents a gift pack that is bought through an SDK payment call. show plays the icon tweens only
 * during the game flow and hides the map's store and mail buttons. hide reverses the icon tweens
 * and restores those buttons. A successful payment records the purchase, grants three items and
 * saves the file. It then flies icons one after another and closes the popup.
 */
using UnityEngine;
using System.Collections;


public class UIGift : MonoBehaviour
{
    public ShowSimpleUIEffect m_tween;
    public GameObject m_anchor;
    public UITweener[] m_iconTweens;

    public FlyIcon[] m_flys;
    public UIButton[] m_buttons;


    public static UIGift Instance
    {
        get;
        set;
    }

	// Use this for initialization
    void Awake()
    {
        Instance = this;
		m_anchor.SetActive(false);
        // The icons start hidden so they appear only when show decides to play them.
        foreach (UITweener t in m_iconTweens)
        {
            t.gameObject.SetActive(false);
        }
        m_tween.CreateEffect();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void show()
    {
        m_anchor.SetActive(true);

        foreach (UITweener t in m_iconTweens)
        {
            // Outside the game flow the icons stay inactive, so only the panel's own effect plays.
            if (GlobalVars.CurAppFlow == TAppFlow.Game)
            {
                t.gameObject.SetActive(true);
                t.ResetToBeginning();
                t.Play();
            }
            else
            {
                t.gameObject.SetActive(false);
            }
        }
        m_tween.ShowEffect();

        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().HideStoreAndMailBtn(true);
    }

    public void hide()
    {
        m_tween.HideEffect(doHide);
        foreach (UITweener t in m_iconTweens)
        {
            t.PlayReverse();
        }

        // While the retry window is visible, the store and mail buttons are left hidden and hide
        // returns early.
        if (UIWindowManager.Singleton.GetUIWindow<UIRetry>() != null && UIWindowManager.Singleton.GetUIWindow<UIRetry>().Visible)
        {
            return;
        }
        UIWindowManager.Singleton.GetUIWindow<UIMapHeart>().ShowStoreAndMailBtn();
    }

    private void doHide()
    {
        m_anchor.SetActive(false);
        foreach (UITweener t in m_iconTweens)
        {
            t.gameObject.SetActive(false);
        }
    }


    public bool IsVisible()
    {
        return m_anchor.activeSelf;
    }

    /// <summary>
    /// This is the callback handed to Pay; a false result changes nothing and leaves the buttons
    /// usable.
    /// </summary>
    private void doClaim(bool result)
    {
        if (result)
        {
            
            
            // Every button is disabled at once so the pack cannot be claimed again while the icons
            // fly.
            for (int i = 0; i < m_buttons.Length; i++)
            {
                m_buttons[i].isEnabled = false;
            }
            // The buyPack flag is set before SaveFile so that it is written together with the
            // granted items.
            SaveDataInJson.Instance.SetInt("buyPack", 1);
            DataManager.Instance.giveItemIns("Hammer", 1);
            DataManager.Instance.giveItemIns("Resort", 1);
            DataManager.Instance.giveItemIns("HammerBig", 1);
            SaveDataInJson.Instance.SaveFile("ArkEncodingData");
            StartCoroutine(fly());
        }
    }
    IEnumerator fly()
	{
		UIMessageBox mb = UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
		// The coroutine waits frame by frame until the message box closes before any icon flies.
		while(mb.Visible)
		{
			yield return null;
		}
        for (int i = 0; i < m_flys.Length; i++)
        {
            m_flys[i].gameObject.SetActive(true);
            m_flys[i].startFly();
            // Each icon waits its own m_flyTime before the next starts; three icons of 0.5s each
            // take 1.5s before hide runs.
            yield return new WaitForSeconds(m_flys[i].m_flyTime);
        }

        UIMapHeart mh = UIWindowManager.Singleton.GetUIWindow<UIMapHeart>();
        if (mh != null)
        {
            mh.hideGift();
        }
        hide();
    }

    public void onClaim()
    {
        ZalsaRixSDK.Singleton.Pay("120", ZalsaRixSDK.PayType.SMS, doClaim);
    }
}
