/*
 * Purchase popup that logs in if needed, runs the purchase and reports the result. show stores the
 * request and, if the network is reachable, shows the loading view and calls connect. onLoginIn
 * then starts a heart purchase or a general one, and onBuy either finishes through onClick on
 * success or shows the failure view. onClick passes m_isSuccess to the stored callback and then
 * hides; hide clears the callback first, so it fires at most once for each show.
 */
using UnityEngine;

public class UIBuyConnect : MonoBehaviour {
    public GameObject m_anchor;
    public ShowSimpleUIEffect m_tween;

    public UILabel m_text;
    public GameObject m_loading;
    public GameObject m_finish;

    public UISprite m_icon;
    public GameObject m_slash;

    private int m_extra;
    private bool m_needDiscount;
    static UIBuyConnect m_instance;
    public static UIBuyConnect Instance { get { return m_instance; } }
	private string m_buyId;
    private int m_num;
    private System.Action<bool> m_onFinish;
    private bool m_isSuccess;
	void Awake ()
    {
        m_instance = this;
        m_tween.CreateEffect();
        m_anchor.SetActive(false);
    }

	void Start () {
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// extra and needDiscount pass straight through to the purchase call. Without network only the
    /// failure view is shown and no login starts, so the callback waits for onClick.
    /// </summary>
    public void show(string sprite, string buyId, int num,  System.Action<bool> finish, int extra = 0, bool needDiscount = false)
    {
        m_buyId = buyId;
        m_num = num;
        m_anchor.SetActive(true);
        m_tween.ShowEffect();
        m_onFinish = finish;
        m_extra = extra;
        m_needDiscount = needDiscount;
        Debug.Log("internet " + Application.internetReachability);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // 没网络
            showNoNet();
        }
        else
        {
            showLoading(sprite);
        }
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    public void hide()
    {
        m_onFinish = null;
        m_tween.HideEffect(new UIWindow.WindowEffectFinished(doHide));
    }

    private void doHide()
    {
        m_anchor.SetActive(false);
    }

    private void connect()
    {
        if (LoginManager.Instance.IsKiiLogin)
        {
            onLoginIn(true);
        }
        else
        {
            LoginManager.Instance.loginKii(onLoginIn);
        }
    }

    private void onLoginIn(bool success)
    {
        if (success)
        {
			// For the heart purchase, num only matters as whether it is zero, which becomes
			// buyHeart's last argument.
			if(m_buyId == "heart")
			{
				LoginManager.Instance.buyHeart(onBuy, m_needDiscount, true, m_num == 0);
			}
			else
			{
            	LoginManager.Instance.startBuy(m_buyId, m_num, onBuy, m_extra, m_needDiscount);
			}
        }
        else
        {
            showFinish(false);
        }
    }

    /// <summary>
    /// Stored so that a later onClick still reports failure after a failed purchase.
    /// </summary>
    private void onBuy(bool success)
    {
        m_isSuccess = success;
        if (success)
        {
            onClick();
        }
        else
        {
            showFinish(false);
        }
    }

    private void showNoNet()
    {
        m_loading.SetActive(false);
        m_finish.SetActive(true);
        m_slash.SetActive(true);
        m_icon.spriteName = "Failure_connect";
        m_text.text = Localization.Get("Failure_Lnternet");
    }

    private void showLoading(string sprite)
    {
        m_loading.SetActive(true);
        m_finish.SetActive(false);
        m_icon.spriteName = sprite;
        m_text.text = Localization.Get("login_wating");
        connect();
    }

    private void showFinish(bool isSuccess)
    {
        m_loading.SetActive(false);
        m_finish.SetActive(true);
        m_slash.SetActive(!isSuccess);
        if (!isSuccess)
        {
            m_icon.spriteName = "Failure_connect_item";
        }
        m_text.text = Localization.Get(isSuccess ? string.Empty : "Failure_connect");
    }

    public void onClick()
    {
        if (m_onFinish != null)
        {
            m_onFinish(m_isSuccess);
        }
        hide();
    }
}
