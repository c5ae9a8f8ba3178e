using System.Linq;

namespace GooglePlayGames.Native
{
    /// <summary>
    /// Persists and retrieves state from a service.
    /// </summary>
    internal interface AppStateClient
    {
        /// <summary>
        /// Loads the state from the slot. 
        /// </summary>
        /// <param name="slot">Slot number</param>
        /// <param name="listener">Listener to callback on load</param>
        void LoadState(int slot, BasicApi.OnStateLoadedListener listener);

        /// <summary>
        /// Updates the state.
        /// </summary>
        /// <param name="slot">Slot number</param>
        /// <param name="data">State data.</param>
        /// <param name="listener">Listener to callback on update</param>
        void UpdateState(int slot, byte[] data, BasicApi.OnStateLoadedListener listener);
    }
}
