/*
 * Wraps one connected remote client with a process-wide sequence number, its remote object, a
 * write-permission flag, optional caller data and a one-way disconnected mark, with equality and
 * hashing based only on the number.
 */
namespace Intel.PerfTune.RemotingServer
{
    public class RemotingClient
    {
        /// <summary>
        /// Counter shared by all instances that starts at zero, so the first client constructed
        /// gets number 1.
        /// </summary>
        private static int TheClientNumber;

        public readonly int ClientNumber;
        public readonly System.MarshalByRefObject ClientObject;
        private bool m_Disconnected;

        public readonly bool WriteEnabled;

        public object UserObject;

        public bool Disconnected
        {
            get { return m_Disconnected; }
        }

        /// <summary>
        /// The flag is one-way, since nothing here sets it back to false.
        /// </summary>
        internal void SetAsDisconnected() { m_Disconnected = true; }

        public RemotingClient(System.MarshalByRefObject client_object, bool write_enabled)
        {
            ClientNumber = System.Threading.Interlocked.Increment(ref TheClientNumber);
            ClientObject = client_object;
            m_Disconnected = false;
            WriteEnabled = write_enabled;
        }

        public override int GetHashCode() { return ClientNumber; }

        /// <summary>
        /// A null or non-RemotingClient argument yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool Output = false;
            RemotingClient Tmp = obj as RemotingClient;

            if (Tmp != null)
            {
                Output = (Tmp.ClientNumber == ClientNumber);
            }
            return Output;
        }
    }
}
