using UnityEngine;

/// <summary>
/// Shown while a hammer (GlobalVars.UsingItem) waits for its cell: GameLogic.OnTap hits the tapped
/// cell and hides this window; cancel gives the item back unused. showFtue puts the item tutorial
/// mask (PurchaseFtue) over the board with its hole on the tutorial's cell.
/// </summary>
public class UIPurchaseTarget : UIWindow
{
    private UISprite m_icon;
    private UILabel m_text;
    private PurchaseFtue m_ftue;

    public override void OnCreate()
    {
        base.OnCreate();
        m_icon = GetChildComponent<UISprite>("TargetIcon");
        m_text = GetChildComponent<UILabel>("TargetText");

        // The tutorial mask reads its parts in Awake, so they are given before it wakes.
        GameObject ftue = GetChildComponent<Transform>("PurchaseFtue").gameObject;
        ftue.SetActive(false);
        m_ftue = ftue.AddComponent<PurchaseFtue>();
        m_ftue.m_anchor = GetChildComponent<Transform>("FtueAnchor").gameObject;
        m_ftue.m_text = GetChildComponent<UILabel>("FtueText");
        m_ftue.m_blackTexture = GetChildComponent<UITexture>("FtueMask");
        m_ftue.m_blackTexture.material = new Material((Shader)null);
        m_ftue.m_blackTween = GetChildComponent<TweenAlpha>("FtueMask");
        m_ftue.m_tween = GetChildComponent<ShowSimpleUIEffect>("FtueAnchor");
        m_ftue.m_hand = GetChildComponent<Transform>("FtueHand");
        m_ftue.m_closeBtn = GetChildComponent<UIButton>("TargetCancelBtn");
        m_ftue.m_radius = 60f;
        ftue.SetActive(true);

        AddChildComponentMouseClick("TargetCancelBtn", OnCancelClicked);
    }

    public override void OnShow()
    {
        base.OnShow();
        DataItem item = DataManager.Instance.getItemFromPurchase(GlobalVars.UsingItem);
        m_icon.spriteName = item.m_texture;
        m_text.text = Localization.Get("Target_" + item.m_id);
    }

    public override void OnHide()
    {
        base.OnHide();
        if (m_ftue.IsShow)
        {
            m_ftue.hide();
        }
    }

    public void OnCancelClicked()
    {
        GlobalVars.UsingItem = PurchasedItem.None;
        HideWindow();
    }

    public void showFtue(UnlockInGameFtue data)
    {
        m_ftue.show(data, this);
    }

    /// <summary>
    /// A tap on (x, y) may use the hammer: always, or only on the tutorial's cell while it shows.
    /// </summary>
    public bool isAllow(int x, int y)
    {
        return !m_ftue.IsShow || m_ftue.isAllow(x, y);
    }

    /// <summary>
    /// The cell's centre as a fraction of the screen (the mask's hole).
    /// </summary>
    public Vector3 getScreenFtuePos(int x, int y)
    {
        Vector3 pos = GameLogic.Singleton.GetCellScreenPos(x, y);
        return new Vector3(pos.x / Screen.width, pos.y / Screen.height, 0f);
    }

    /// <summary>
    /// Where a point given as a fraction of the screen lies in the UI (the tutorial hand).
    /// </summary>
    public Vector3 getWorldFtuePos(Vector3 screenPos)
    {
        Camera ui = null;
        foreach (Camera c in Camera.allCameras)
        {
            if (c.name == "CameraUI")
            {
                ui = c;
            }
        }
        Vector3 v = ui.ViewportToWorldPoint(screenPos);
        v.z = 0f;
        return v;
    }
}
