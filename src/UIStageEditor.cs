/// <summary>
/// Developer panel over a stage being played (DeveloperMode, bottom bar's editor button): shows the
/// stage's config and moves left, and changes the moves left by one.
/// </summary>
public class UIStageEditor : UIWindow
{
    private UILabel m_info;

    public override void OnCreate()
    {
        base.OnCreate();
        m_info = GetChildComponent<UILabel>("EditorInfo");
        AddChildComponentMouseClick("EditorStepAddBtn", () => { ChangeSteps(1); });
        AddChildComponentMouseClick("EditorStepSubBtn", () => { ChangeSteps(-1); });
        AddChildComponentMouseClick("EditorCloseBtn", () => { HideWindow(); });
    }

    public override void OnShow()
    {
        base.OnShow();
        Refresh();
    }

    public override void OnHide()
    {
        base.OnHide();
        GlobalVars.EditStageMode = false;
    }

    private void ChangeSteps(int n)
    {
        StageData sd = GameLogic.Singleton.PlayingStageData;
        if (sd.StepLimit + n < 0)
        {
            return;
        }
        sd.StepLimit += n;
        UIWindowManager.Singleton.GetUIWindow<UIGameHead>().OnChangeStep(sd.StepLimit);
        Refresh();
    }

    private void Refresh()
    {
        StageData sd = GameLogic.Singleton.PlayingStageData;
        m_info.text = sd.mConfigFile + " " + sd.Target + " steps " + sd.StepLimit + " time " + sd.TimeLimit
            + " colours " + sd.ColorCount + " seed " + sd.Seed;
    }
}
