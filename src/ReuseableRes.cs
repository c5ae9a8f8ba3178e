/// <summary>
/// Base whose virtual Update, IsFinish, Clone and LoadRes subclasses override; bFree and
/// freeStateStartTime hold free state.
/// </summary>
public class ReuseableRes
{
	public float freeStateStartTime = 0;
	public bool bFree = false;
	public string Name;
	public ReuseableRes()
	{
	}
	public virtual void Update()
	{
	}

	public virtual bool IsFinish()
	{
		return false;
	}

	public virtual ReuseableRes Clone()
	{
		return null;
	}

	public virtual void LoadRes()
	{
	}
}
