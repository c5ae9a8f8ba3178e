namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Specifies where saved game data should be loaded from.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Read from the local cache of saved games and only
        /// go to the server if there is a problem (conflict).
        /// </summary>
        ReadCacheOrNetwork = 0,
        /// <summary>
        /// Read from the network and fall back on the local cache of saved games if the device is not connected.
        /// </summary>
        ReadNetworkOnly = 1,
    }
}
