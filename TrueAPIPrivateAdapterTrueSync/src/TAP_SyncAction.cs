using TrueAPIPrivateAdapter;

namespace TrueAPIPrivateAdapter.TrueSync
{
    /// <summary>
    /// The synchronization actions to perform on each object to synchronize.
    /// </summary>
    public enum TAP_SyncAction
    {
        /// <summary>
        /// Values must match the native action codes, so they cannot be renumbered.
        /// </summary>
        TA_SyncAction_None = 0,
        TA_SyncAction_Upload = 1,
        TA_SyncAction_Download = 2,
        TA_SyncAction_Delete = 3
    }
}
