using LitJson;

/// <summary>
/// Parameterless delegate that returns an IJsonWrapper.
/// </summary>
public delegate IJsonWrapper WrapperFactory ();
