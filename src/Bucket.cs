/// <summary>
/// Two enums that pin their members to the numeric codes 0 to 2.
/// </summary>
public enum BucketOpt
{
    Add = 0,
    Edit = 1,
    Query = 2,
}

public enum BucketType
{
    Application = 0,
    Group = 1,
    User = 2,
}
