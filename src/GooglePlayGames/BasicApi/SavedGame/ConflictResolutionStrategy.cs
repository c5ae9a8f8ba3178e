namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// This enum specifies how to resolve a conflict on a saved game.
    /// </summary>
    public enum ConflictResolutionStrategy
    {
        /// <summary>
        /// Use the version of the save with the longest play time.
        /// </summary>
        UseLongestPlaytime = 0,

        /// <summary>
        /// Use the original version of the save.
        /// </summary>
        UseOriginal = 1,

        /// <summary>
        /// Use the version of the save being committed.
        /// </summary>
        UseUnmerged = 2,
    }
}
