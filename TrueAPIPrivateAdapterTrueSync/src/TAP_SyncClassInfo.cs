using TrueAPIPrivateAdapter;

namespace TrueAPIPrivateAdapter.TrueSync
{
    /// <summary>
    /// Sync object class-level summary
    /// </summary>
    public class TAP_SyncClassInfo : SyncClassInfoHandle
    {
        /// <summary>
        /// Holds no native struct until Reset is called, so reading Class before that dereferences
        /// null.
        /// </summary>
        public TAP_SyncClassInfo():base() {}

        /// <summary>
        /// Identifies the class of objects
        /// </summary>
        public TAP_SyncClass Class
        {
            // Casts the raw native value to the enum without checking it.
            get { unsafe { return (TAP_SyncClass)mpNative->objClass; } }
        }
    }
}
