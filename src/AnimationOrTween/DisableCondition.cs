/*
 * Uses Direction's numbers: -1 goes with reverse, 0 with none, and 1 with forward.
 */
namespace AnimationOrTween
{
	/// <summary>
	/// What to do when the target game object finishes playing its animation.
	/// </summary>

	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
