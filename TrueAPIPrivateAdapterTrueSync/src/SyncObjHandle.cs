using System;
using System.Runtime.InteropServices;

namespace TrueAPIPrivateAdapter.TrueSync
{
    /// <summary>
    /// Owns or wraps a native sync object struct.
    /// </summary>
    public unsafe class SyncObjHandle : IDisposable
    {
        /// <summary>
        /// Byte count allocated and zeroed by InitZero; it has to cover the whole native struct, or
        /// native code reads past the block.
        /// </summary>
        private const int NativeSize = 48;

        protected NativeAPI.TA_SyncObj* mpNative;
        protected bool mbAttached;

        /// <summary>
        /// With bAttach true this wrapper frees ptr on Reset or Dispose, so the pointer must come
        /// from AllocHGlobal; with false the caller keeps ownership.
        /// </summary>
        public SyncObjHandle(NativeAPI.TA_SyncObj* ptr, bool bAttach)
        {
            mpNative = ptr;
            mbAttached = bAttach;
        }

        public SyncObjHandle()
        {
            mpNative = null;
            mbAttached = false;
        }

        /// <summary>
        /// Frees the owned struct, if any, and takes ownership of ptr.
        /// </summary>
        public void Reset(NativeAPI.TA_SyncObj* ptr)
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
            Reset((NativeAPI.TA_SyncObj*)ptr);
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
