using UnityEngine;

/// <summary>
/// The menu button at the bottom left of the login screen and the map. It opens the
/// "UIMainMenuExtend" window with the help, memory box and quit buttons. Quit goes back to the
/// login screen from the map and asks to close the game on the login screen.
/// </summary>
public class UIMainMenu : UIWindow
{
    private UIWindow m_extend;

    public override void OnCreate()
    {
        base.OnCreate();
        m_extend = UIWindowManager.Singleton.GetUIWindow("UIMainMenuExtend");
        if (m_extend == null)
        {
            m_extend = UIWindowManager.Singleton.CreateWindow<UIWindow>("UIMainMenuExtend", UIWindowManager.Anchor.BottomLeft, false, false);
        }
        AddChildComponentMouseClick("MenuBtn", OnMenuClicked);
        m_extend.AddChildComponentMouseClick("HelpBtn", OnHelpClicked);
        m_extend.AddChildComponentMouseClick("MemoryBtn", OnMemoryClicked);
        m_extend.AddChildComponentMouseClick("QuitBtn", OnQuitClicked);
    }

    public override void OnHide()
    {
        base.OnHide();
        m_extend.HideWindow();
    }

    public void HideExtend(bool hideMenu)
    {
        m_extend.HideWindow();
        if (hideMenu)
        {
            HideWindow();
        }
    }

    public void OnQuitClicked()
    {
        if (GlobalVars.CurAppFlow == TAppFlow.LoginScreen)
        {
            HideExtend(false);
            UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>().ShowWindow();
            return;
        }
        HideExtend(true);
        CapsAppLaugher.Instance.changeSceneToLogin();
    }

    private void OnMenuClicked()
    {
        if (m_extend.Visible)
        {
            HideExtend(false);
        }
        else
        {
            m_extend.ShowWindow();
        }
    }

    private void OnHelpClicked()
    {
        HideExtend(false);
        UIWindowManager.Singleton.GetUIWindow<UIHowToPlay>().ShowWindow();
    }

    private void OnMemoryClicked()
    {
        HideExtend(false);
        UIMemoryBox box = UIWindowManager.Singleton.GetUIWindow<UIMemoryBox>();
        if (box == null)
        {
            box = UIWindowManager.Singleton.CreateWindow<UIMemoryBox>(UIWindowManager.Anchor.Center, false, true);
        }
        box.ShowWindow();
    }
}
