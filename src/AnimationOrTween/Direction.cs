/*
 * Reverse, Toggle and Forward map to -1, 0 and 1 in AnimationOrTween.
 */
namespace AnimationOrTween
{
	/// <summary>
	/// Used by GetActiveAnimation, animations are only returned if matching the specified direction.
	/// </summary>

	public enum Direction
	{
		Reverse = -1,
		Toggle  = 0,
		Forward = 1,
	}
}
