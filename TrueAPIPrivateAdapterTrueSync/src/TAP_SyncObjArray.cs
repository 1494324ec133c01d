using TrueAPIPrivateAdapter;

namespace TrueAPIPrivateAdapter.TrueSync
{
    /// <summary>
    /// A wrapper for an array of objects to synchronize, with class-level summary information
    /// about the objects.
    /// </summary>
    public partial class TAP_SyncObjArray : SyncObjArrayHandle
    {
        /// <summary>
        /// default ctor - allocates a zeroed native struct
        /// </summary>
        public TAP_SyncObjArray()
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
        public unsafe TAP_SyncObjArray(NativeAPI.TA_SyncObjArray* pNative) : base(pNative, false) { }
        
        /// <summary>
        /// Uses an indexer keyed by class; the summary class gives the totals across classes.
        /// </summary>
        public TAP_SyncClassInfo Summary
        {
            get { return this[TAP_SyncClass.TA_SyncClass_Summary]; }
        }

        public TAP_SyncClassInfo Webcards
        {
            get { return this[TAP_SyncClass.TA_SyncClass_All]; }
        }
    }
}
