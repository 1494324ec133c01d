using System;
using System.Runtime.InteropServices;

namespace TrueAPIPrivateAdapter.TrueSync
{
    public partial class TAP_SyncObjArray
    {
        /// <summary>
        /// The class-level summary that the native array holds for objClass, or null when it holds
        /// none. The summary is copied, as the returned wrapper owns and frees its struct.
        /// </summary>
        public TAP_SyncClassInfo this[TAP_SyncClass objClass]
        {
            get
            {
                unsafe
                {
                    for (int i = 0; i < mpNative->classCount; i++)
                    {
                        if (mpNative->classes[i].objClass == (int)objClass)
                        {
                            NativeAPI.TA_SyncClassInfo* copy = (NativeAPI.TA_SyncClassInfo*)Marshal.AllocHGlobal(sizeof(NativeAPI.TA_SyncClassInfo));
                            *copy = mpNative->classes[i];
                            TAP_SyncClassInfo info = new TAP_SyncClassInfo();
                            info.Reset(copy);
                            return info;
                        }
                    }
                }
                return null;
            }
        }
    }
}
