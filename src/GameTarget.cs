/// <summary>
/// Stage goals numbered 0 to 4; Max, at 5, equals their count.
/// </summary>
public enum GameTarget
{
   ClearJelly,     //清除果冻
   BringFruitDown, //把东西拿下来 
   GetScore,       //得分
   Collect,        //收集物品
   ClearChoco,     //清除巧克力
	Max
}
