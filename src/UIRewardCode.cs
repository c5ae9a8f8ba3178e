/*
 * Runs the promo-code pop-up: OnCreate wires the OK and Close buttons, OnShow clears the input and
 * blurs the game area, and OnHide removes the blur. OK hides the window and rejects codes that are
 * not 8 characters long. It then registers a 10-second wait callback and asks LoginManager to
 * redeem the code, passing the wait window's EndWait as the completion handler. The callback turns
 * the state and reward into a localized message box, grants gold or hearts on success and logs an
 * analytics event.
 */
using UnityEngine;
using System;

public class UIRewardCode : UIWindow 
{
    private UILabel m_msgLabel;
    private UILabel m_codeLabel;

	public override void OnCreate() 
    {
		base.OnCreate();

        m_msgLabel = GetChildComponent<UILabel>("MessageLabel");
        m_codeLabel = GetChildComponent<UILabel>("CodeInput");

        AddChildComponentMouseClick("OKBtn", () =>
        {
            // Empty input does nothing and keeps the window open.
            if (m_codeLabel.text.Length == 0)
                return;

            HideWindow();

            // A 7- or 9-character code gets the same message as an unknown code, and no request is
            // sent.
            if (m_codeLabel.text.Length != 8)
            {
                UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get("RewardCodeNotExist"));
                UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
                return;
            }
			
			// The callback is registered before getRewardCode runs, so EndWait has a handler to
			// call.
			UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWaitRewardCode(10.0f, Localization.Get("WaitForRewardCode"), (state, reward) =>
                {
                    // A returned reward whose StartTime..EndTime range excludes the device's local
                    // time is reported as nonexistent.
                    if ((reward != null && (System.DateTime.Now < reward.StartTime || System.DateTime.Now > reward.EndTime)) ||
                        state == RewardState.CodeNotExist)
                    {
                        UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get("RewardCodeNotExist"));
                        UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
                    }
                    else if (state == RewardState.CodeHasBeenUsed)
                    {
                        UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get("RewardHasBeenUsed"));
                        UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
                    }
                    else if (state == RewardState.GetRewardSuccess)
                    {
                        if (reward.RewardTypeValue == RewardType.Gold)
                        {
                            // Both addGold and addLocalGold receive the amount.
                            int rewardGold = Convert.ToInt32(reward.Value1);
                            DataManager.Instance.addGold(rewardGold);
                            DataManager.Instance.addLocalGold(rewardGold);
                            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(string.Format(Localization.Get("RewardCodeGold"), reward.Value1));
                            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
                        }
                        else if (reward.RewardTypeValue == RewardType.Heart)
                        {
                            GlobalVars.AddHeart(Convert.ToInt32(reward.Value1));
                            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(string.Format(Localization.Get("RewardCodeHeart"), reward.Value1, GlobalVars.HeartCount));
                            UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
                        }
                        // The input is cleared only on success. OnShow also clears it on the next
                        // opening.
                        m_codeLabel.text = string.Empty;

                        if (CapsConfig.EnableGA)
                            GA.API.Design.NewEvent("RewardCode:" + reward.Name, (float)Convert.ToDouble(reward.Value1));
                }
            }, null);
            LoginManager.Instance.getRewardCode(m_codeLabel.text, UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait);
        });

        AddChildComponentMouseClick("CloseBtn", () =>
        {
            HideWindow();
        });
	}

    public override void OnShow()
    {
        base.OnShow();

        m_codeLabel.text = string.Empty;
        // This call is paired with BlurGameArea(false) in OnHide.
        CapsApplication.Singleton.BlurGameArea(true);
    }

    public override void OnHide()
    {
        base.OnHide();

        CapsApplication.Singleton.BlurGameArea(false);
    }
}
