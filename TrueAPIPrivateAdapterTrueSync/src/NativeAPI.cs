using System;
using System.Runtime.InteropServices;

namespace TrueAPIPrivateAdapter.TrueSync
{
    /// <summary>
    /// The native sync structures and calls of the native credential API (msaAuth).
    /// </summary>
    public static unsafe class NativeAPI
    {
        /// <summary>
        /// Class-level summary of the objects in a batch: how many, and how many for each action.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TA_SyncClassInfo
        {
            public int objClass;
            public int total;
            public int uploads;
            public int downloads;
            public int deletes;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TA_SyncObjInfo
        {
            public int state;
            public uint flags;
            public long modified;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TA_SyncObj
        {
            public int objID;
            public int objClass;
            public int action;
            public int reserved;
            public TA_SyncObjInfo info;
            public long remoteID;
        }

        /// <summary>
        /// A batch of objects and its class summaries, filled by TA_Sync_Synchronize; the buffers
        /// belong to the native side and are released by the next batch or TA_Sync_Free.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TA_SyncObjArray
        {
            public int count;
            public int classCount;
            public TA_SyncObj* objects;
            public TA_SyncClassInfo* classes;
        }

        public static class TAHelpers
        {
            private const string Library = "msaAuth";

            [DllImport(Library)]
            public static extern Int16 TA_Sync_Synchronize(UInt32 session, TA_SyncObjArray* objects);

            [DllImport(Library)]
            public static extern Int16 TA_Sync_Free(UInt32 session, TA_SyncObjArray* objects);
        }
    }
}
