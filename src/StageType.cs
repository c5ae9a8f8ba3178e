/// <summary>
/// Stage kinds numbered 0 to 6, from Time to ClearChoco.
/// </summary>
public enum StageType
{
    Time ,   //坚持一定时间
    Score,  //获得一定分数
    Jelly,
	Nut ,   //坚持一定步数，可能再指定时间
	Collect ,//收集:一些指定的物品，可能在指定的步数或则时间内
	Story ,   //实际上没有任何要求
	ClearChoco , //清除巧克力
	

}
