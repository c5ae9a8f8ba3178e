/// <summary>
/// Blast kinds numbered 0 to 9, with ENone at 0 and EOther at 9.
/// </summary>
public enum BlastType
{
	ENone = 0 ,
	ESingle = 1 ,
	ESingleBig = 2 ,
	EHorizontal = 3 ,  //横着炸开的
	EVertical = 4 ,  //竖着炸开的
	ECircle = 5 ,  //圆圈类型
	EHorizontalNDBomb = 6 ,  //横着炸开的,不会传递消除其他条纹泡泡
	EEffect = 7,   //特效类型
	ECross = 8,   // 十字消除特效
	EOther = 9 ,
}
