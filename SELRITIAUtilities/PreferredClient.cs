/*
 * Empty class; deriving from MarshalByRefObject makes instances cross application-domain
 * boundaries by reference.
 */
namespace Intel.SELRITIA.Utilities
{
    public class PreferredClient : System.MarshalByRefObject
    {
        public PreferredClient()
        {
        }
    }
}
