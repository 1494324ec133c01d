namespace TrueAPIPrivateAdapter.TrueSync
{
    /// <summary>
    /// Classes of synchronized objects; the summary class gives the totals across classes.
    /// </summary>
    public enum TAP_SyncClass
    {
        TA_SyncClass_Summary = 0,
        TA_SyncClass_All = 1
    }

    /// <summary>
    /// State of an object with respect to synchronization.
    /// </summary>
    public enum TAP_SyncState
    {
        TA_SyncState_Synchronized = 0,
        TA_SyncState_Modified = 1,
        TA_SyncState_Conflict = 2
    }
}
