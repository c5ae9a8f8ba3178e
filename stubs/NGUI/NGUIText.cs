// Stand-in for NGUI (Tasharen UI kit): NGUIText.
static public class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}
}
