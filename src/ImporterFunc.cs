/// <summary>
/// Delegates that turn one input value into another, untyped or typed.
/// </summary>
internal delegate object ImporterFunc (object input);

public delegate TValue ImporterFunc<TJson, TValue> (TJson input);
