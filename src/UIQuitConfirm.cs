/*
 * Confirmation opened by the main menu on the login screen: OK closes the application, Cancel only
 * hides the window.
 */
using UnityEngine;

public class UIQuitConfirm : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        GetChildComponent<UILabel>("MessageLabel").text = Localization.Get("QuitConfirm");
        AddChildComponentMouseClick("OKBtn", OnOKClicked);
        AddChildComponentMouseClick("CancelBtn", OnCancelClicked);
    }

    private void OnOKClicked()
    {
        Application.Quit();
    }

    private void OnCancelClicked()
    {
        HideWindow();
    }
}
