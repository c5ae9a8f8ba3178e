/*
 * Sets up the main map scene. On Start it creates the map's UI windows, may pop the VIP sale,
 * restores up to three saved activity entries from PlayerPrefs, starts the map music and sets the
 * app flow to Map. Instance is set in Awake and cleared in OnDestroy, so it is non-null only while
 * this object exists. Each frame, Update routes the Escape key to OnBackKey, which closes the
 * topmost open panel or shows the quit confirmation.
 */
using UnityEngine;

public class MainSceneState : MonoBehaviour
{
    public static MainSceneState Instance;

	// Use this for initialization
	void Start () {
        DoInitState();
        UICloudsDropItems.checkEveryDayGoldCloud();
	}
	
    void Awake()
    {
        MainSceneState.Instance = this;
    }

    void OnDestroy()
    {
        MainSceneState.Instance = null;
    }

    public void DoInitState()
    {
        UIWindowManager.Singleton.CreateWindow<UIMainMenu>(UIWindowManager.Anchor.BottomLeft, false, false);
        UIWindowManager.Singleton.CreateWindow<UIStageInfo>(UIWindowManager.Anchor.Center);
        UIWindowManager.Singleton.CreateWindow<UIWindow>("UIBuying", UIWindowManager.Anchor.Center);
        UIWindowManager.Singleton.CreateWindow<UIFriendStageInfo>(UIWindowManager.Anchor.Bottom);
        UIWindowManager.Singleton.CreateWindow<UIMapHeart>(UIWindowManager.Anchor.TopLeft);
        UIWindowManager.Singleton.CreateWindow<UIWindow>("UIServerNotice", UIWindowManager.Anchor.Center);
        UIWindowManager.Singleton.CreateWindow<UIMessageBox>();
        UIWindowManager.Singleton.CreateWindow<UIPurchaseNotEnoughMoney>();
        UIWindowManager.Singleton.CreateWindow<UIHowToPlay>();
        UIWindowManager.Singleton.CreateWindow<UIWait>();
        UIWindowManager.Singleton.CreateWindow<UIQuitConfirm>();
        UIWindowManager.Singleton.CreateWindow<UINoMoreHearts>();
        UIWindowManager.Singleton.CreateWindow<UIVIP>();

        // The sale popup appears only when VIP is enabled and the previous scene was "main", and
        // then only if a sale is due or a member above level 0 has not yet collected the daily
        // award.
        if (VIP.IsVipEnable() && CapsAppLaugher.Instance.m_preScene == "main")
        {
			if (VIP.Singleton.IsPopupSale() || (VIP.Singleton.GetCurrentLevel() > 0 && !VIP.Singleton.IsGotDailyAwards()))
            {
                UIWindowManager.Singleton.GetUIWindow<UIVIP>().PopSale();
            }
        }

		if (GlobalVars.UseKiiCloud)
		{
			GlobalVars.m_activityItems.Clear();
			// Reads ActivityStartDate0..2 with the matching EndDate and Name keys. The loop stops
			// at the first missing start date, so if index 0 is absent nothing loads even when
			// index 1 exists. Entries are added under their names.
			for (int i = 0; i < 3; i++)
			{
				ActivityItem item = new ActivityItem();
				if (!PlayerPrefs.HasKey("ActivityStartDate" + i.ToString()))
				{
					break;
				}
				item.StartDate = System.Convert.ToDateTime(PlayerPrefs.GetString("ActivityStartDate" + i.ToString()));
				item.EndDate = System.Convert.ToDateTime(PlayerPrefs.GetString("ActivityEndDate" + i.ToString()));
				item.Name = PlayerPrefs.GetString("ActivityName" + i.ToString());
				GlobalVars.m_activityItems.Add(item.Name, item);
			}
		}

        AudioController.PlayMusic("mainMap");

        GlobalVars.CurAppFlow = TAppFlow.Map;
    }

    public void Update()
    {
		// A back press while the wait window is shown does nothing.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
            if (UIWindowManager.Singleton.GetUIWindow<UIWait>().m_isShow)
            {
                return;
            }
			OnBackKey();
		}
    }

    /// <summary>
    /// Each press closes exactly one thing. The how-to-play window or invite popup goes first in
    /// any flow; on the map, the first visible panel in the chain below closes. Outside the map,
    /// the quit confirmation, then the email login, is closed before the quit confirmation is
    /// shown.
    /// </summary>
    public void OnBackKey()
    {
		if (UIWindowManager.Singleton.GetUIWindow<UIHowToPlay>() != null
            && UIWindowManager.Singleton.GetUIWindow<UIHowToPlay>().Visible)
		{
			UIWindowManager.Singleton.GetUIWindow<UIHowToPlay>().OnClose();
			return;
		}

		if (UIInvitePopup.Instance != null && UIInvitePopup.Instance.IsShow)
		{
			UIInvitePopup.Instance.onClose();
			return;
		}

		if (GlobalVars.CurAppFlow == TAppFlow.Map)
		{
			// During the map tutorial the key is ignored entirely.
			if (GlobalVars.InMapFTUE)
			{
				return;
			}

            // The order of checks sets priority: with both the store panel and the message box
            // open, the store closes first.
            if (UIMaxHeartPop.Instance.IsShow)
            {
                UIMaxHeartPop.Instance.close();
            }
            else if (UISkill.Instance.IsShow)
            {
                UISkill.Instance.hide();
            }
			else if (UIStorePanel.Instance.IsShow)
			{
				UIStorePanel.Instance.onClose();
			}
			else if (UIWindowManager.Singleton.GetUIWindow<UIPurchaseNotEnoughMoney>().Visible)
			{
				UIWindowManager.Singleton.GetUIWindow<UIPurchaseNotEnoughMoney>().OnCloseBtn();
			}
			else if (UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>().Visible)
			{
				UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>().Close();
			}
			else if (UIWindowManager.Singleton.GetUIWindow<UIMemoryBox>() != null && UIWindowManager.Singleton.GetUIWindow<UIMemoryBox>().Visible)
			{
				UIWindowManager.Singleton.GetUIWindow<UIMemoryBox>().OnCloseBtn();
			}
			else if (UIAchivePanel.Instance.IsShow)
			{
				UIAchivePanel.Instance.hide();
			}
			else if (UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().Visible)
			{
				// Closing stage info also moves the map camera through CameraMove(false, 0) and
				// shows the main menu again.
				MapController.Instance.Map.CameraMove(false, 0);

				UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().HideWindow();
				UIWindowManager.Singleton.GetUIWindow<UIMainMenu>().ShowWindow();
			}
			else if (UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().Visible)
			{
				return;
			}
			else if (UIBuyItem.Instance.m_isShow)
			{
				UIBuyItem.Instance.onClose();
			}
			else if (UIInventory.Instance.m_isShow)
			{
				UIInventory.Instance.hide();
			}
			else if (UIUnlockStage.Instance.m_searchPanel.m_isShow)
			{ 
				UIUnlockStage.Instance.m_searchPanel.onClickClose();
			}
			else if (UIUnlockStage.Instance.m_isShow)
			{
				UIUnlockStage.Instance.onClose();
			}
            else if(UIWindowManager.Singleton.GetUIWindow("UIReport") != null && UIWindowManager.Singleton.GetUIWindow("UIReport").Visible)
            {
                 UIWindowManager.Singleton.GetUIWindow("UIReport").HideWindow();
            }
            else if (UIWindowManager.Singleton.GetUIWindow<UIVIP>() != null &&
                UIWindowManager.Singleton.GetUIWindow<UIVIP>().Visible)
            {
                UIWindowManager.Singleton.GetUIWindow<UIVIP>().OnClose();
            }
            else if (UIWindowManager.Singleton.GetUIWindow<UISetting>() != null &&
                  UIWindowManager.Singleton.GetUIWindow<UISetting>().Visible)
            {
                UIWindowManager.Singleton.GetUIWindow<UISetting>().HideWindow();
            }
			else if (UIGift.Instance != null && UIGift.Instance.IsVisible())
			{
				UIGift.Instance.hide();
			}
            else if (UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>().Visible)
            {
                UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>().HideWindow();
            }
			else
			{
                UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>().ShowWindow();
			}
		}
		else
		{
			if (UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>().Visible)
			{
                UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>().HideWindow();
				return;
			}

			if (UIWindowManager.Singleton.GetUIWindow<UILoginWithEmail>() != null && UIWindowManager.Singleton.GetUIWindow<UILoginWithEmail>().Visible)
			{
				UIWindowManager.Singleton.GetUIWindow<UILoginWithEmail>().HideWindow();
				return;
			}

            UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>().ShowWindow();
		}
    }
}
