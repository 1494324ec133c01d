/*
 * Checks the handle wrappers against raw objects from TAStub_NewObject. A wrapper casts back to
 * the raw value it was built from, and a null wrapper casts to 0. Disposing each of the six handle
 * kinds a second time throws TA_Exception of kind TA_Err_InvalidHandle.
 */
using System;
using TrueAPIAdapter;
using Xunit;

namespace TrueAPI.Tests
{
    public class HandleTests
    {
        [Fact]
        public void HandlesConvertToTheirNativeValue()
        {
            UInt32 raw = NativeStub.TAStub_NewObject(NativeStub.Card);
            using (TA_Card card = new TA_Card(ref raw))
            {
                Assert.Equal(raw, (UInt32)card);
                Assert.Equal(0u, (UInt32)(TA_Card)null);
            }
        }

        [Fact]
        public void DisposeReleasesEachKindOfNativeObjectOnce()
        {
            UInt32 card = NativeStub.TAStub_NewObject(NativeStub.Card), app = NativeStub.TAStub_NewObject(NativeStub.App),
                macro = NativeStub.TAStub_NewObject(NativeStub.Macro), shortcut = NativeStub.TAStub_NewObject(NativeStub.Shortcut),
                identity = NativeStub.TAStub_NewObject(NativeStub.Identity), context = NativeStub.TAStub_NewObject(NativeStub.Context);
            IDisposable[] handles =
            {
                new TA_Card(ref card), new TA_App(ref app), new TA_Macro(ref macro),
                new TA_Shortcut(ref shortcut), new TA_Identity(ref identity), new TA_Context(ref context)
            };

            foreach (IDisposable handle in handles)
            {
                handle.Dispose();
                // The first Dispose has released the object, so the second is expected to fail
                // rather than be ignored.
                TA_Exception error = Assert.Throws<TA_Exception>(() => handle.Dispose());
                Assert.Equal(TA_ErrorKinds.TA_Err_InvalidHandle, error.Kind);
            }
        }
    }
}
