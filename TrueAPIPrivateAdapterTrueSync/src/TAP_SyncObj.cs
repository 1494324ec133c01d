using TrueAPIPrivateAdapter;

namespace TrueAPIPrivateAdapter.TrueSync
{
    /// <summary>
    /// Proxy to native sync object.
    /// </summary>
    public class TAP_SyncObj : SyncObjHandle
    {
        /// <summary>
        /// default ctor - allocates a zeroed native struct
        /// </summary>
        public TAP_SyncObj()
            : base()
        {
            // If InitZero throws, the finally block releases any partial allocation before the
            // exception leaves the constructor.
            bool bSucceeded = false;
            try
            {
                InitZero();
                bSucceeded = true;
            }
            finally
            {
                if (!bSucceeded)
                {
                    Dispose(true);
                }
            }
        }

        /// <summary>
        /// ctor for encapsulation of pre-allocated struct ptr (this wrapper does not dealloc it).
        /// </summary>
        public unsafe TAP_SyncObj(NativeAPI.TA_SyncObj* pNative) : base(pNative, false) { }

        /// <summary>
        /// ID of this object.
        /// </summary>
        public int Id
        {
            // Reads native memory directly; mpNative must be non-null.
            get { unsafe { return mpNative->objID; } }
        }
    }
}
