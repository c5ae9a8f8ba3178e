/// <summary>
/// Tutorial overlay. LoadAndShowFTUE shows the localized text "{name}_{step}". During the map
/// tutorial the map may be touched while no stage panel is open; tapping a stage takes that
/// permission away (MapController.OnStageClicked). EndFTUE ends the tutorial.
/// </summary>
public class UIFTUE : UIWindow
{
    public bool m_canTouchMap;

    private UILabel m_text;

    public override void OnCreate()
    {
        base.OnCreate();
        m_text = GetChildComponent<UILabel>("FTUEText");
    }

    public void LoadAndShowFTUE(string name, int step)
    {
        m_text.text = Localization.Get(name + "_" + step);
        m_canTouchMap = GlobalVars.InMapFTUE;
        ShowWindow();
    }

    public void EndFTUE()
    {
        m_canTouchMap = false;
        GlobalVars.InMapFTUE = false;
        HideWindow();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (GlobalVars.InMapFTUE && !UIWindowManager.Singleton.GetUIWindow<UIStageInfo>().Visible)
        {
            m_canTouchMap = true;
        }
    }
}
