namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// SelectUI Response values.
    /// </summary>
    public enum SelectUIStatus
    {
        // Response Values
        /// <summary>
        /// A saved game was selected.
        /// </summary>
        SavedGameSelected = 1,
        /// <summary>
        /// No saved game was selected, and the user has already closed the select UI.
        /// </summary>
        UserClosedUI = 2,
        // Errors
        /// <summary>
        /// There was a general error.
        /// </summary>
        InternalError = -1,
        /// <summary>
        /// The results timed out before any value was selected.
        /// </summary>
        TimeoutError = -2,
        /// <summary>
        /// The user is not signed in.
        /// </summary>
        AuthenticationError = -3,
        /// <summary>
        /// One or more of the parameters to the select call was invalid.
        /// </summary>
        BadInputError = -4,
    }
}
