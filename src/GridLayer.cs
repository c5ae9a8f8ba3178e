/// <summary>
/// Grid layer numbers 0, 1, 2, 5 and 6, with gaps between them.
/// </summary>
public enum GridLayer
{
    GRID_LAYER_NORMAL = 0 ,   //普通的
	GRID_LAYER_PORTAL=1 ,   //传送门通道
    GRID_lAYER_SHINE = 2,
    GRID_LAYER_5 = 5,
    GRID_PORTAL_OR_FRUITEXIT =6,
}
