/*
 * A cell of the stage grid: x is the column, y the row counted from the top.
 */
public struct Position
{
    public int x;
    public int y;

    public Position(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
