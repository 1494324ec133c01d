using System;
using System.Linq;
using TrueAPIPrivateAdapter;
using TrueAPIAdapter;

namespace TrueAPIPrivateAdapter.TrueSync
{
    /// <summary>
    /// A synchronization session, identified by its session ID.
    /// </summary>
    public class TAP_SyncSession : IDisposable
    {
        private UInt32 mSession;

        /// <summary>
        /// Takes ownership of the session ID; Dispose frees it through Free unless it is already 0.
        /// </summary>
        public TAP_SyncSession(UInt32 session)
        {
            mSession = session;
        }

        /// <summary>
        /// Dispose implementation
        /// </summary>
        /// <param name="disposing">If true, called from user code, otherwise GC</param>
        protected virtual void Dispose(bool disposing)
        {
            // Both branches do the same thing, since freeing the session is the only cleanup
            // needed.
            if (disposing)
            {
                // dispose any managed members
                if (mSession != 0)
                {
                    // Passes no object array, so native code frees the session alone; Free throws
                    // if the native call fails.
                    TAP_SyncObjArray noObjects = null; // see Free()
                    Free(ref noObjects);
                }
            }
            else
            {
                // finalize unmanaged resources
                if (mSession != 0)
                {
                    TAP_SyncObjArray noObjects = null; // see Free()
                    Free(ref noObjects);
                }
            }
        }

        /// <summary>
        /// Public dispose method, called by user
        /// </summary>
        public void Dispose()
        {
            // Perform dispose (true)
            Dispose(true);

            // No need for GC to call destructor after Dispose
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Perform or continue the sync process.
        ///
        /// Synchronize should be called repeatedly until it returns false, or until it throws on an error.
        ///
        /// If required, Synchronize should be called within a loop, as in the following example:
        /// <code>
        ///				int updates = 0;
        ///				while (session.Synchronize(buffer))
        ///				{
        ///					// applications will introduce their own functions here
        ///					ProcessRemoteUpdates(buffer);
        ///					UpdateLocalIDs(buffer);
        ///					NotifyUpdates(++updates);
        ///				}
        /// </code>
        /// </summary>
        /// <param name="objects"></param>
        /// <returns>true if the caller should call Synchronize again, false when synchronization has completed</returns>
        public bool Synchronize(TAP_SyncObjArray objects)
        {
            unsafe
            {
                // Negative results are errors except TA_Err_SyncFinished, which signals that
                // synchronization has finished.
                Int16 nResult = NativeAPI.TAHelpers.TA_Sync_Synchronize(mSession, objects.GetPtr());
                if (nResult >= 0) {
                    return true;
                }
                else if (nResult == (Int16)TA_ErrorKinds.TA_Err_SyncFinished)
                {
                    return false;
                }
                // Any other negative code is an error and is thrown.
                throw new TA_Exception(nResult);
            }
        }

        /// <summary>
        /// Free the synchronization session. On success the session ID is cleared and
        /// objects is set to null.
        /// </summary>
        /// <param name="objects">The object array used with the session, or null.</param>
        public void Free(ref TAP_SyncObjArray objects)
        {
            unsafe
            {
                // A null array is passed to native code as a null pointer.
                Int16 nResult = NativeAPI.TAHelpers.TA_Sync_Free(mSession, objects == null ? null : objects.GetPtr());
                if (nResult >= 0)
                {
                    // Cleared only on success, so a failed Free leaves the session ID set and a
                    // later Dispose tries again.
                    mSession = 0;
                    objects = null;
                }
                else
                {
                    throw new TA_Exception(nResult);
                }
            }
        }
        /// <summary>
        /// Returns the sync session's ID.
        /// </summary>
        public UInt32 ID
        {
            get { return mSession; }
        }
    }
}
