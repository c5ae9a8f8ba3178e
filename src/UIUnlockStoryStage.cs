/*
 * Offers to unlock the current story stage for coins, showing its star requirement and coin cost
 * over a blurred game area. Paying records the unlock and returns to the stage info windows.
 * Lacking coins opens the store with callbacks that return to stage info after a purchase or
 * reopen this window on cancel.
 */
using UnityEngine;


public class UIUnlockStoryStage : UIWindow
{
	UILabel m_starProgress;
	NumberDrawer m_moneyDrawer;

	public override void OnCreate()
	{
		base.OnCreate();
		AddChildComponentMouseClick("CloseBtn", OnCloseBtn);
		m_moneyDrawer = mUIObject.transform.FindComponent<NumberDrawer>("UnlockCost");
		AddChildComponentMouseClick("UnlockBtn", OnUnlockBtn);
		m_starProgress = GetChildComponent<UILabel>("StarProgress");
	}

	public override void OnShow(){
		base.OnShow();
		CapsApplication.Singleton.BlurGameArea(true);

		// Shown as needed stars over total stars, for example 30/45.
		m_starProgress.text = string.Format("{0}/{1}", GlobalVars.CurStageData.NeedStarToUnlock, GlobalVars.StarInTotal);
		m_moneyDrawer.SetNumberRapid(GlobalVars.CurStageData.NeedCoinsToUnlock);
	}

	public override void OnHide ()
	{
		base.OnHide ();
		CapsApplication.Singleton.BlurGameArea(false);
	}

	public void OnUnlockBtn()
	{
		// subGold's result picks the branch: UnlockedStoryStage is written only when the coins
		// were taken.
		if (DataManager.Instance.subGold(GlobalVars.CurStageData.NeedCoinsToUnlock))
		{
			StoryStageUnlock.mInstance.Record(-1);
			SaveDataInJson.Instance.SetInt("UnlockedStoryStage", GlobalVars.CurStageNum);
			HideWindow();
			UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().ShowWindow();
			// mCurrentStage is set before ShowWindow so the friend window opens on this stage.
			UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().mCurrentStage = GlobalVars.CurStageNum;
			UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().ShowWindow();

		}
		else
		{
			HideWindow();
			GlobalVars.UsingItem = PurchasedItem.Item_UnlockStage;
			UIStorePanel.Instance.show();
			GlobalVars.OnPurchaseFunc = () => {
				HideWindow();
				UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().ShowWindow();
				UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().mCurrentStage = GlobalVars.CurStageNum;
				UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().ShowWindow();
			};
			// Cancelling the store brings this unlock window back.
			GlobalVars.OnCancelFunc = () => {
				ShowWindow();
			};
		}
	}

	public void OnCloseBtn()
	{
		HideWindow();
		UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().ShowWindow();
		UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().mCurrentStage = GlobalVars.CurStageNum;
		UIWindowManager.Singleton.GetUIWindow<UIFriendStageInfo>().ShowWindow();
	}

	
}
