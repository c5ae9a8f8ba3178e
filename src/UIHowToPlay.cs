/// <summary>
/// Help window: its text is set once from "HowToPlay_Text" at creation, and its close button only
/// hides it.
/// </summary>
public class UIHowToPlay : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        GetChildComponent<UILabel>("HelpText").text = Localization.Get("HowToPlay_Text");
        AddChildComponentMouseClick("CloseBtn", OnClose);
    }

    public void OnClose()
    {
        HideWindow();
    }
}
