using System;
using System.Runtime.InteropServices;

namespace TrueAPIPrivateAdapter.TrueSync
{
    /// <summary>
    /// Owns or wraps a native sync class info struct.
    /// </summary>
    public unsafe class SyncClassInfoHandle : IDisposable
    {
        /// <summary>
        /// Byte count allocated and zeroed by InitZero; it has to cover the whole native struct.
        /// </summary>
        private const int NativeSize = 20;

        protected NativeAPI.TA_SyncClassInfo* mpNative;
        protected bool mbAttached;

        /// <summary>
        /// Starts empty; mpNative stays null until Reset or InitZero sets it.
        /// </summary>
        public SyncClassInfoHandle()
        {
            mpNative = null;
            mbAttached = false;
        }

        /// <summary>
        /// Frees the owned struct, if any, and takes ownership of ptr.
        /// </summary>
        public void Reset(NativeAPI.TA_SyncClassInfo* ptr)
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
            Reset((NativeAPI.TA_SyncClassInfo*)ptr);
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
