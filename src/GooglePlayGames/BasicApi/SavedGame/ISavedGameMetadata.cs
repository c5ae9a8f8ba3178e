/*
 * A read-only description of one saved game for the Google Play Games saved-game API. It reports
 * whether the save is open, its file name, its description, a cover image address, the total play
 * time as a TimeSpan and the last change time as a DateTime. Every member is a getter only, so
 * callers can read metadata but cannot change it through this interface. The same metadata type is
 * what ConflictCallback passes in for both the original and the unmerged save, and it is the type
 * that IConflictResolver.ChooseMetadata accepts.
 */
using System;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Metadata about a saved game. This information is associated with ISavedGameMetadata objects that 
    /// tell client code what savegames are available to be loaded or written.  
    /// </summary>
    public interface ISavedGameMetadata
    {
        /// <summary>
        /// Whether this save game is currently open.
        /// </summary>
        bool IsOpen
        {
            get;
        }

        /// <summary>
        /// The filename for this save game.
        /// </summary>
        string Filename
        {
            get;
        }

        /// <summary>
        /// The description of this save.  
        /// </summary>
        string Description
        {
            get;
        }

        /// <summary>
        /// A URL for an image that represents the savegame state when this 
        /// metadata was saved.  This is the game's way of allowing the player
        /// to identify a specific save.  
        /// </summary>
        string CoverImageURL
        {
            get;
        }

        /// <summary>
        /// Gets the total amount of time played.
        /// </summary>
        TimeSpan TotalTimePlayed
        {
            get;
        }

        /// <summary>
        /// Gets the last modified timestamp.
        /// </summary>
        DateTime LastModifiedTimestamp
        {
            get;
        }
    }
}
