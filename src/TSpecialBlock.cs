/// <summary>
/// Special bubble kinds numbered 0 to 8, with MAX equal to 9, the number of kinds.
/// </summary>
public enum TSpecialBlock
{
	ESpecial_Normal = 0 ,
	ESpecial_NormalPlus6 = 1,
	ESpecial_StripeDir0 = 2 ,
	ESpecial_StripeDir1 = 3 ,
	ESpecial_StripeDir2 = 4 ,
	ESpecial_Bomb = 5 ,
	ESpecial_EatAColor = 6 ,
    ESpecial_WenXiang = 7,

    ESpecial_NormalCountDown = 8,

    MAX
}
