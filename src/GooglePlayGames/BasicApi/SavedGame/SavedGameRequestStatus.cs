namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Possible return values for saved game requests.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        /// <summary>
        /// The request succeeded
        /// </summary>
        Success = 1,
        /// <summary>
        /// The request timed out.
        /// </summary>
        TimeoutError = -1,
        /// <summary>
        /// The request failed due to an internal error.
        /// </summary>
        InternalError = -2,
        /// <summary>
        /// The request was rejected due to an authorization error.
        /// </summary>
        AuthenticationError = -3,
        /// <summary>
        /// The request was rejected because of bad input.
        /// </summary>
        BadInputError = -4
    }
}
