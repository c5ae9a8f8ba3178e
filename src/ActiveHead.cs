/*
 * Which speaker head is shown in a dialog line.
 */
public enum ActiveHead
{
	Left,
	Right,
	Both,
	None,
}
