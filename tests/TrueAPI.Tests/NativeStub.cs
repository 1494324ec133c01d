using System;
using System.Runtime.InteropServices;

namespace TrueAPI.Tests
{
    /// <summary>
    /// The stand-in's own calls (stubs/msaAuth.c) that give it objects and sessions.
    /// </summary>
    internal static class NativeStub
    {
        public const int Context = 1, Identity = 2, Card = 3, App = 4, Macro = 5, Shortcut = 6;

        [DllImport("msaAuth")]
        public static extern UInt32 TAStub_NewObject(int kind);

        [DllImport("msaAuth")]
        public static extern UInt32 TAStub_SyncOpen();

        [DllImport("msaAuth")]
        public static extern Int16 TAStub_SyncAdd(UInt32 session, int objID, int objClass, int action, int state, uint flags);
    }
}
