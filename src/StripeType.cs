/// <summary>
/// Stripe directions numbered 0 to 5, with StripeLeft at 0.
/// </summary>
public enum StripeType
{
	StripeLeft = 0 , //向左的条纹
	StripeLeftRight = 1 , //向右的条纹
	StripeUpDown =  2 , //上下条纹
	StripeFourWay = 3 , //左右四个方向的条纹
	StripeDiagonalLeft = 4 , //左斜的条纹
	StripeDiagonalRight = 5 , //右斜的条纹
}
