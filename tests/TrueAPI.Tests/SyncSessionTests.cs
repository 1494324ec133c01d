/*
 * Drives TAP_SyncSession over sessions built with TAStub_SyncOpen and TAStub_SyncAdd. OpenSession
 * adds ids 1 to n in the Webcards class, uploads for odd ids and downloads for even ones. The
 * tests run Synchronize until it returns false and read one batch through the array, object and
 * info wrappers. They also check that a zero or freed session throws TA_Exception and that a
 * failed Free leaves the ID and the array in place.
 */
using System;
using TrueAPIAdapter;
using TrueAPIPrivateAdapter.TrueSync;
using Xunit;

namespace TrueAPI.Tests
{
    public unsafe class SyncSessionTests
    {
        private const int Upload = (int)TAP_SyncAction.TA_SyncAction_Upload, Download = (int)TAP_SyncAction.TA_SyncAction_Download;
        /// <summary>
        /// Named Webcards because the array's Webcards entry reports TA_SyncClass_All, as the batch
        /// test checks.
        /// </summary>
        private const int Webcards = (int)TAP_SyncClass.TA_SyncClass_All;

        private static UInt32 OpenSession(int objects)
        {
            UInt32 session = NativeStub.TAStub_SyncOpen();
            for (int id = 1; id <= objects; id++)
            {
                NativeStub.TAStub_SyncAdd(session, id, Webcards, id % 2 == 0 ? Download : Upload, 0, 0);
            }
            return session;
        }

        [Fact]
        public void ASessionRunsToItsEndAndIsFreed()
        {
            TAP_SyncSession session = new TAP_SyncSession(OpenSession(5));
            TAP_SyncObjArray objects = new TAP_SyncObjArray();
            int batches = 0, received = 0;

            while (session.Synchronize(objects))
            {
                batches++;
                received += objects.GetPtr()->count;
            }
            session.Free(ref objects);

            // Five objects over three true results means no single batch held them all, so a
            // reader must sum the counts across calls.
            Assert.Equal(3, batches);
            Assert.Equal(5, received);
            // A successful Free zeroes the session ID and sets the ref array to null.
            Assert.Equal(0u, session.ID);
            Assert.Null(objects);
        }

        [Fact]
        public void ABatchIsReadThroughTheWrappers()
        {
            UInt32 id = NativeStub.TAStub_SyncOpen();
            // Flags 4 and 8 differ in what the wrappers report: the first object reads as new and
            // not missing, the second as missing and not new.
            NativeStub.TAStub_SyncAdd(id, 41, Webcards, Upload, (int)TAP_SyncState.TA_SyncState_Modified, 4u);
            NativeStub.TAStub_SyncAdd(id, 42, Webcards, Download, (int)TAP_SyncState.TA_SyncState_Conflict, 8u);
            using (TAP_SyncSession session = new TAP_SyncSession(id))
            using (TAP_SyncObjArray objects = new TAP_SyncObjArray())
            {
                Assert.True(session.Synchronize(objects));

                NativeAPI.TA_SyncObj* native = objects.GetPtr()->objects;
                TAP_SyncObjInfo first = new TAP_SyncObjInfo(&native[0].info), second = new TAP_SyncObjInfo(&native[1].info);
                // Objects keep the order they were added in, so index 1 holds id 42.
                Assert.Equal(42, new TAP_SyncObj(&native[1]).Id);
                Assert.Equal(TAP_SyncState.TA_SyncState_Modified, first.State);
                Assert.True(first.IsNew);
                Assert.False(first.IsMissing);
                Assert.Equal(TAP_SyncState.TA_SyncState_Conflict, second.State);
                Assert.False(second.IsNew);
                Assert.True(second.IsMissing);
                Assert.Equal(TAP_SyncClass.TA_SyncClass_Summary, objects.Summary.Class);
                Assert.Equal(TAP_SyncClass.TA_SyncClass_All, objects.Webcards.Class);
            }
        }

        [Fact]
        public void SyncErrorsAreThrownAsTAExceptions()
        {
            TAP_SyncObjArray objects = new TAP_SyncObjArray();
            UInt32 id = OpenSession(1);
            // This wrapper frees the session, so the second wrapper over the same ID stands for a
            // freed session.
            new TAP_SyncSession(id).Free(ref objects);
            objects = new TAP_SyncObjArray();
            TAP_SyncSession freed = new TAP_SyncSession(id);

            TA_Exception error = Assert.Throws<TA_Exception>(() => new TAP_SyncSession(0).Synchronize(objects));
            Assert.Equal(TA_ErrorKinds.TA_Err_InvalidSession, error.Kind);
            Assert.Throws<TA_Exception>(() => freed.Synchronize(objects));
            Assert.Throws<TA_Exception>(() => freed.Free(ref objects));
            Assert.Equal(id, freed.ID);
            Assert.NotNull(objects);
        }
    }
}
