namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Represents a method to call when a conflict is encountered.
    /// </summary>
    public delegate void ConflictCallback(
        IConflictResolver resolver,
        ISavedGameMetadata original,
        byte[] originalData,
        ISavedGameMetadata unmerged,
        byte[] unmergedData);
}
