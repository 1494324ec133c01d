namespace TrueAPIPrivateAdapter.TrueSync
{
    public partial class TAP_SyncObjInfo
    {
        /// <summary>
        /// The native flag bits of the object.
        /// </summary>
        public uint Flags
        {
            get { unsafe { return mpNative->flags; } }
        }
    }
}
