/// <summary>
/// Tells, the first time moon scraps come in, what they are for. During a stage the stage waits
/// until it is closed.
/// </summary>
public class UIMoonScrapFTUE : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("MoonFtueOkBtn", OnOkClicked);
    }

    public override void OnShow()
    {
        base.OnShow();
        if (GameLogic.Singleton != null)
        {
            GameLogic.Singleton.PauseGame();
        }
    }

    public void OnOkClicked()
    {
        HideWindow();
        if (GameLogic.Singleton != null)
        {
            GameLogic.Singleton.ResumeGame();
        }
    }
}
