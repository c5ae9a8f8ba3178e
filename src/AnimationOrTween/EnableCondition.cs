/*
 * Two choices in AnimationOrTween; DoNothing is 0, the default value.
 */
namespace AnimationOrTween
{
	/// <summary>
	/// What to do if the target game object is disabled.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
	}
}
