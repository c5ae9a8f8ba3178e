// Stand-in for Facebook SDK (namespace Facebook): the callback delegates.
namespace Facebook
{
    public delegate void FacebookDelegate(FBResult result);
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
}
