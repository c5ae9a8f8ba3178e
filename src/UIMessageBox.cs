using UnityEngine;

/// <summary>
/// Modal message with an OK button and, for two buttons, a Cancel button. Text, button number and
/// the OK action may be set before or after showing; the OK action runs once, after the hide.
/// </summary>
public class UIMessageBox : UIWindow
{
    private UILabel m_text;
    private GameObject m_cancelBtn;
    private System.Action m_func;

    public override void OnCreate()
    {
        base.OnCreate();
        m_text = GetChildComponent<UILabel>("MessageLabel");
        m_cancelBtn = GetChildComponent<Transform>("CancelBtn").gameObject;
        AddChildComponentMouseClick("OKBtn", OnOKClicked);
        AddChildComponentMouseClick("CancelBtn", OnCancelClicked);
        setBtnNumber(1);
    }

    public void SetString(string text)
    {
        m_text.text = text;
    }

    public void setBtnNumber(int number)
    {
        m_cancelBtn.SetActive(number > 1);
    }

    public void SetFunc(System.Action func)
    {
        m_func = func;
    }

    public override void OnHide()
    {
        base.OnHide();
        m_func = null;
    }

    private void OnOKClicked()
    {
        System.Action func = m_func;
        HideWindow();
        if (func != null)
        {
            func();
        }
    }

    private void OnCancelClicked()
    {
        HideWindow();
    }
}
