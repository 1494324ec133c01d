using TrueAPIPrivateAdapter;

namespace TrueAPIPrivateAdapter.TrueSync
{
    /// <summary>
    /// Only stores the identity passed in; there are no operations on it here.
    /// </summary>
    public class TAP_TrueSync
    {
        private TAP_Identity mIdentity;

        public TAP_TrueSync(TAP_Identity identity)
        {
            mIdentity = identity;
        }
    }
}
