/// <summary>
/// How a MeshAtlas colours its sprite: not at all, or with one constant colour.
/// </summary>
public enum Tinting
{
    None,
    Constant
}
