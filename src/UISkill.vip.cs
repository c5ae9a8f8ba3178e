/*
 * Fills the skill panel's VIP block and handles its button. When the SDK check passes, the block
 * shows the level's title and skill description, plus a buy button with the level-1 price at level
 * 0; otherwise it is hidden. The button closes this panel and opens the VIP window for members, or
 * starts a purchase.
 */
using UnityEngine;

public partial class UISkill
{
    public Transform m_vipRoot;
	public UILabel m_vipTitle;
	public UILabel m_vipDesc;
	public UILabel m_vipPrice;
	
	public UIButton m_vipBuyBtn;
	public UIButton m_vipBtn;

    public void refreshVIP()
    {
        if (ZalsaRixSDK.IsEnable())
        {
            m_vipRoot.gameObject.SetActive(true);
            int level = VIP.Singleton.GetCurrentLevel();



            m_vipRoot.gameObject.SetActive(true);
            m_vipTitle.text = VIP.GetTitleOfLevel(level);
            m_vipDesc.text = VIP.GetDescAboutSkillOfLevel(level);
            
            if (level > 0)
            {
                m_vipBtn.gameObject.SetActive(true);
                m_vipBuyBtn.gameObject.SetActive(false);
                m_vipPrice.text = string.Empty;
            }
            else
            {
                m_vipBtn.gameObject.SetActive(false);
                m_vipBuyBtn.gameObject.SetActive(true);
                m_vipPrice.text = string.Format(Localization.Get("VipPrice"), VIP.Singleton.GetUpgradePrice(level + 1));
            }
        }
        else
        {
            m_vipRoot.gameObject.SetActive(false);
        }
    }

	public void OnClickVipBtn()
	{
		int level = VIP.Singleton.GetCurrentLevel();
		if (level > 0)
		{
			hide();
			UIVIP win = UIWindowManager.Singleton.GetUIWindow<UIVIP>();
			win.ShowWindow();
		}
		else
		{
            VIP.Singleton.OperationUpgrade(OnUpgradeResult);
		}
	}

    /// <summary>
    /// Only a successful purchase records the upgrade and redraws the block; a failure changes
    /// nothing here.
    /// </summary>
    void OnUpgradeResult(bool result)
    {
        if (result)
        {
            VIP.Singleton.OnUpgradeSuccess();
            refreshVIP();
        }
    }

}
