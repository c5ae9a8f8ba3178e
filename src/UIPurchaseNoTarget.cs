/// <summary>
/// Asks before an item that acts at once (resort, time stopper, choco stopper; GlobalVars.UsingItem)
/// is used; the stage waits meanwhile. Use hands it to GameLogic.UseItem, which takes it from the
/// player's items.
/// </summary>
public class UIPurchaseNoTarget : UIWindow
{
    private UISprite m_icon;
    private UILabel m_name;
    private UILabel m_des;
    private PurchasedItem m_item;

    public bool IsShow
    {
        get { return Visible; }
    }

    public override void OnCreate()
    {
        base.OnCreate();
        m_icon = GetChildComponent<UISprite>("NoTargetIcon");
        m_name = GetChildComponent<UILabel>("NoTargetName");
        m_des = GetChildComponent<UILabel>("NoTargetDes");
        AddChildComponentMouseClick("UseItemBtn", OnUseClicked);
        AddChildComponentMouseClick("NoTargetCancelBtn", OnCancelClicked);
    }

    public override void OnShow()
    {
        base.OnShow();
        m_item = GlobalVars.UsingItem;
        DataItem item = DataManager.Instance.getItemFromPurchase(m_item);
        m_icon.spriteName = item.m_texture;
        m_name.text = Localization.Get(item.m_name);
        m_des.text = Localization.Get(item.m_des);
        GameLogic.Singleton.PauseGame();
    }

    public void OnUseClicked()
    {
        HideWindow();
        GameLogic.Singleton.ResumeGame();
        GameLogic.Singleton.UseItem(m_item);
    }

    public void OnCancelClicked()
    {
        HideWindow();
        GlobalVars.UsingItem = PurchasedItem.None;
        GameLogic.Singleton.ResumeGame();
    }
}
