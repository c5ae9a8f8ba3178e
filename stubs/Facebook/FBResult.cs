// Stand-in for Facebook SDK: FBResult, the answer text (Graph JSON) or error of a call.
public class FBResult
{
    public string Text { get; private set; }
    public string Error { get; private set; }

    internal FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }
}
