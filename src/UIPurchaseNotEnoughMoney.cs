/// <summary>
/// Tells the player the gold is not enough; Buy opens the store, Close hides.
/// </summary>
public class UIPurchaseNotEnoughMoney : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        GetChildComponent<UILabel>("MessageLabel").text = Localization.Get("NotEnoughGold");
        AddChildComponentMouseClick("BuyBtn", OnBuyBtn);
        AddChildComponentMouseClick("CloseBtn", OnCloseBtn);
    }

    public void OnCloseBtn()
    {
        HideWindow();
    }

    private void OnBuyBtn()
    {
        HideWindow();
        UIStorePanel.Instance.show();
    }
}
