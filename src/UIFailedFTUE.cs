/// <summary>
/// Popup after a failed tutorial level; its help and retry buttons call the assigned delegates, and
/// do nothing while those are null.
/// </summary>
public class UIFailedFTUE : UIWindow
{
	public WindowEffectFinished RestartFunc;
	public WindowEffectFinished NeedHelpFunc;

	public override void OnCreate()
	{
		base.OnCreate();
		base.AddChildComponentMouseClick("NeedHelpBtn", delegate()
		{
			if ( NeedHelpFunc != null )
			{
				NeedHelpFunc();
			}
		});

		base.AddChildComponentMouseClick("TryAgainBtn", delegate()
		{
			if ( RestartFunc != null )
			{
				RestartFunc();
			}
		});
	}
}
