using System;
using TrueAPIPrivateAdapter;

namespace TrueAPIPrivateAdapter.TrueSync
{
    /// <summary>
    /// Holds info about an object we want to synchronize (upload, download, or delete)
    /// </summary>
    public partial class TAP_SyncObjInfo : SyncObjInfoHandle
    {
        /// <summary>
        /// default ctor - allocates a zeroed native struct
        /// </summary>
        public TAP_SyncObjInfo()
            : base()
        {
            // If InitZero throws after allocating, the finally block frees whatever was taken
            // before the exception leaves the constructor.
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
        public unsafe TAP_SyncObjInfo(NativeAPI.TA_SyncObjInfo* pNative) : base(pNative, false) { }

        /// <summary>
        /// State of the object with respect to synchronization.
        /// </summary>
        public TAP_SyncState State
        {
            get
            {
                // Reads native memory directly; mpNative must be non-null.
                unsafe { return (TAP_SyncState)(mpNative->state); }
            }
        }

        public bool IsNew
        {
            get
            {
                // The flag value 4 marks the object as new.
                return (Flags & 4u) != 0u;
            }
        }

        public bool IsMissing
        {
            get
            {
                // The flag value 8 marks the object as missing.
                return (Flags & 8u) != 0u;
            }
        }
    }
}
