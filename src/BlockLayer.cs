/// <summary>
/// Layer numbers for the parts of a block, ranging from 2 to 6.
/// </summary>
public enum BlockLayer
{
	BLOCK = 2 , //direct child
	BLOCK_ADD_COLOR = 3 , //direct child
    BLOCK_FOREST = 4,   //direct child
    BLOCK_COUNT_DOWN = 6 ,
	BLOCK_HIGH_LIGHT = 5 ,
}
