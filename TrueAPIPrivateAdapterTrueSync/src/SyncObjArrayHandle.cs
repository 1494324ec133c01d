using System;
using System.Runtime.InteropServices;

namespace TrueAPIPrivateAdapter.TrueSync
{
    /// <summary>
    /// Owns or wraps a native sync object array struct.
    /// </summary>
    public unsafe class SyncObjArrayHandle : IDisposable
    {
        /// <summary>
        /// Byte count allocated and zeroed by InitZero; it has to cover the whole native struct, or
        /// native code reads past the block.
        /// </summary>
        private const int NativeSize = 40;

        protected NativeAPI.TA_SyncObjArray* mpNative;
        protected bool mbAttached;

        public SyncObjArrayHandle(NativeAPI.TA_SyncObjArray* ptr, bool bAttach)
        {
            mpNative = ptr;
            mbAttached = bAttach;
        }

        public SyncObjArrayHandle()
        {
            mpNative = null;
            mbAttached = false;
        }

        /// <summary>
        /// Returns the raw pointer, or null after Reset; it stays valid only while this wrapper is
        /// alive and has not been reset.
        /// </summary>
        public NativeAPI.TA_SyncObjArray* GetPtr()
        {
            return mpNative;
        }

        /// <summary>
        /// Frees the owned struct, if any, and takes ownership of ptr.
        /// </summary>
        public void Reset(NativeAPI.TA_SyncObjArray* ptr)
        {
            // A borrowed pointer is never freed here, only dropped.
            if (mbAttached)
            {
                Marshal.FreeHGlobal((IntPtr)mpNative);
            }
            mpNative = ptr;
            // Any non-null ptr passed here becomes owned and is later freed with FreeHGlobal.
            mbAttached = ptr != null;
        }

        public void Reset()
        {
            Reset(null);
        }

        /// <summary>
        /// Allocates a zeroed native struct and takes ownership of it.
        /// </summary>
        protected void InitZero()
        {
            byte* ptr = (byte*)Marshal.AllocHGlobal(NativeSize).ToPointer();
            for (int i = 0; i < NativeSize; i++)
            {
                // AllocHGlobal does not clear memory, so every byte is set to zero by hand.
                ptr[i] = 0;
            }
            Reset((NativeAPI.TA_SyncObjArray*)ptr);
        }

        /// <summary>
        /// There is no finalizer, so an owned struct is freed only through Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Reset();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
