namespace GooglePlayGames.BasicApi.Multiplayer
{
    // Callback when a match is updated or turn is taken.
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}
