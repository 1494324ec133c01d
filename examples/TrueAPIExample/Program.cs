/*
 * Runs the adapter libraries from the console. It converts a card kind property to text, then
 * wraps and disposes a raw card handle. Next it fills a sync session with three download objects
 * through the TAStub_ calls and reads batches until Synchronize returns false. Each batch is read
 * in place through the array pointer and the object and info wrappers, and Free then releases the
 * session together with its array.
 */
using System;
using System.Runtime.InteropServices;
using TrueAPIAdapter;
using TrueAPIPrivateAdapter.TrueSync;

namespace TrueAPIExample
{
    /// <summary>
    /// Runs the two libraries against the stand-in of the native API (stubs/msaAuth.c).
    /// </summary>
    public static unsafe class Program
    {
        // The stand-in's own calls that give it an object and a session with pending objects.
        [DllImport("msaAuth")] private static extern UInt32 TAStub_NewObject(int kind);
        [DllImport("msaAuth")] private static extern UInt32 TAStub_SyncOpen();
        [DllImport("msaAuth")] private static extern Int16 TAStub_SyncAdd(UInt32 session, int objID, int objClass, int action, int state, uint flags);

        public static void Main()
        {
            // The kind is given as its number, and the text cast reads it back by member name.
            TA_Property kind = new TA_Property(TA_Card_Property.TA_Card_Prop_Kind, "1");
            Console.WriteLine("Card kind 1 reads back as {0}", (String)kind);

            UInt32 raw = TAStub_NewObject(3);
            TA_Card card = new TA_Card(ref raw);
            card.Dispose();
            Console.WriteLine("Card {0} released", (UInt32)card);

            UInt32 id = TAStub_SyncOpen();
            for (int objID = 1; objID <= 3; objID++)
            {
                TAStub_SyncAdd(id, objID, (int)TAP_SyncClass.TA_SyncClass_All, (int)TAP_SyncAction.TA_SyncAction_Download, 0, 4u);
            }
            TAP_SyncSession session = new TAP_SyncSession(id);
            TAP_SyncObjArray objects = new TAP_SyncObjArray();
            // Each true result leaves one batch in objects, and false means there are no more, so
            // the batch is read inside the loop before the next call.
            while (session.Synchronize(objects))
            {
                for (int i = 0; i < objects.GetPtr()->count; i++)
                {
                    NativeAPI.TA_SyncObj* obj = &objects.GetPtr()->objects[i];
                    Console.WriteLine("Object {0} of class {1}: new {2}", new TAP_SyncObj(obj).Id, objects.Webcards.Class, new TAP_SyncObjInfo(&obj->info).IsNew);
                }
            }
            session.Free(ref objects);
            Console.WriteLine("Session freed: ID {0}", session.ID);
        }
    }
}
