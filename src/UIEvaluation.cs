/*
 * Shows the rate-us popup. Rating and feedback both record the player as rated, in GlobalVars and
 * under "IsRate", log an analytics event and hide the popup. Rating then opens the store page.
 * Feedback builds the report window: its OK button starts the wait popup with success and failure
 * callbacks, then uploads the input text with EndWait as the completion action. A counter shows
 * how many characters are left.
 */
using UnityEngine;

public class UIEvaluation : UIWindow
{
	private UILabel m_rateLabel;

	private UILabel m_suggestLabel;

	private UIButton m_rateButton;

	private UIButton m_suggestButton;

	public override void OnCreate()
	{
		base.OnCreate();
		this.m_rateLabel = base.GetChildComponent<UILabel>("Label1");
		this.m_suggestLabel = base.GetChildComponent<UILabel>("Label2");
		this.m_rateButton = base.GetChildComponent<UIButton>("Button1");
		this.m_suggestButton = base.GetChildComponent<UIButton>("Button2");
		// Both buttons are found by child name, so the prefab must have children called Button1
		// and Button2.
		base.AddChildComponentMouseClick("Button1", this.OnRateClick);
		base.AddChildComponentMouseClick("Button2", this.OnSuggestClick);
	}

	public override void OnShow()
	{
		base.OnShow();
		GA.API.Design.NewEvent("Rate:Show", 1f);
	}

	public void OnRateClick()
	{
		// The flag is set in memory and written to saved data, so both places agree.
		GlobalVars.isRate = true;
		SaveDataInJson.Instance.SetInt("IsRate", 1);
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.puzzlegame");
		this.HideWindow();
		CapsApplication.Singleton.BlurGameArea(false);
		GA.API.Design.NewEvent("Rate:OK", 1f);
	}

	public void OnSuggestClick()
	{
		GA.API.Design.NewEvent("Rate:Feed back", 1f);
		GlobalVars.isRate = true;
		SaveDataInJson.Instance.SetInt("IsRate", 1);
		this.HideWindow();
		UIWindowManager.Singleton.GetUIWindow("UIReport");

		// A report window is created on every feedback click, and its handlers are attached to
		// that new instance.
		UIWindow uiwindow = UIWindowManager.Singleton.CreateWindow<UIWindow>("UIReport", UIWindowManager.Anchor.Center, false, true);
		uiwindow.AddChildComponentMouseClick("OKBtn", delegate()
		{
			// Which of the two callbacks runs, success or failure, is decided inside UIWait; both
			// close the report and show a message.
			UIWindowManager.Singleton.GetUIWindow<UIWait>().StartWait(5f, Localization.Get("WaitForRport"), delegate()
			{
				uiwindow.HideWindow();
				CapsApplication.Singleton.BlurGameArea(false);
				UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
				UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get("SendReportSuccess"));
			}, delegate()
			{
				uiwindow.HideWindow();
				CapsApplication.Singleton.BlurGameArea(false);
				UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().ShowWindow();
				UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().SetString(Localization.Get("SendReportFail"));
			});
			// The text comes from the label on InputLabel, the same child that holds the UIInput.
			string text = uiwindow.GetChildComponent<UILabel>("InputLabel").text;
			// EndWait runs when the upload finishes, which ends the wait that was started above.
			CloudStore.Instance.UploadBug(text, 0, UIWindowManager.Singleton.GetUIWindow<UIWait>().EndWait);
		});
		// The input is cleared so no earlier text is shown in the form.
		uiwindow.GetChildComponent<UIInput>("InputLabel").value = string.Empty;
		uiwindow.GetChildComponent<UILabel>("Id").text = string.Format(Localization.Get("user_id"), LoginManager.Instance.UserName);
		uiwindow.AddChildComponentMouseClick("CloseBtn", delegate()
		{
			uiwindow.HideWindow();
			CapsApplication.Singleton.BlurGameArea(false);
		});

		UIInput input_text = uiwindow.GetChildComponent<UIInput>("InputLabel");
		UILabel label = uiwindow.GetChildComponent<UILabel>("InputLabel");
		UILabel rest_comment = uiwindow.GetChildComponent<UILabel>("Text");
		// The counter starts at 256 before any typing.
		rest_comment.text = string.Format(Localization.Get("Text_Report"), "256");
		input_text.onChange.Add(new EventDelegate(delegate () 
		{ 
			// With a characterLimit of 256 and 10 characters typed, the counter shows 246.
			int rest_num = input_text.characterLimit - label.text.Length;
			rest_comment.text = string.Format(Localization.Get("Text_Report"), rest_num.ToString());
		}));

		uiwindow.ShowWindow();
		CapsApplication.Singleton.BlurGameArea(true);
	}

	public UIEvaluation()
	{
	}
}
