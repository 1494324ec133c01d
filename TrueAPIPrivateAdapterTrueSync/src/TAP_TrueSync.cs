/*
 * Keeps the identity passed to its constructor in a private field for later use.
 */
using TrueAPIPrivateAdapter;
using TrueAPIAdapter;

namespace TrueAPIPrivateAdapter.TrueSync
{
    public class TAP_TrueSync
    {
        private TA_Identity mIdentity;

        public TAP_TrueSync(TA_Identity identity)
        {
            // Stores the argument as given, without a null check.
            mIdentity = identity;
        }
    }
}
