/// <summary>
/// SK_Invalid is 0, the enum's default value, so an unset SkillType field holds it; the other
/// skills follow in declared order.
/// </summary>
public enum SkillType
{
	SK_Invalid,
	AddLinear, //增加首消出的条纹泡泡数量
	BonusExp, //通关时额外获得经验
	BonusMoonScrap, //通关时额外获得月亮碎片
	AddBomb, //增加首消出的炸弹泡泡数量
	Retreat, //第一次失败能后退1步
	Charity, //第一次失败时，撒果冻
	ShockBomb,
	MedicRainbow,
	BonusScore, //通关获得比目标分略高的分数
	FirstShot ,   // 第一次射出的颜色是彩虹可发射。		
	SuperLinear  ,    //是在战斗开始就使用首消出条纹的效果		
	SuperBomb  , //是在战斗开始就使用首消出炸圈的效果
	AddRainbow ,  //增加第一次发射的是彩虹的数量
	SK_Max
}
