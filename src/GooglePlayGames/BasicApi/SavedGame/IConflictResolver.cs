namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// This interface is implemented internally and passed to ConflictCallback so client code
    /// can resolve the conflicting save.
    /// </summary>
    public interface IConflictResolver
    {
        /// <summary>
        /// Resolves a conflicting save game by choosing the specified metadata.  
        /// If the contents need to be modified, passing new content with the commit 
        /// call can do this operation.  
        /// </summary>
        /// <param name='chosenMetadata'>The metadata to choose.</param>
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }
}
