/*
 * Hands out increasing event numbers from one static counter shared by the whole process. It also
 * defines three exception types, for devices that are absent, for hardware faults and for virtual
 * device errors. VirtualDeviceException adds static helpers that fill a format string with an item
 * id or text to build the message passed to its constructors.
 */
using System.Threading;

namespace Intel.PerfTune.CommonDefs
{
    public static class EventIdGenerator
    {
        /// <summary>
        /// Generate a new EventId.
        /// 
        /// <para>Generate an EventId that is unique within PerfTuneServiceCore application.</para>
        /// </summary>
        /// <returns>A new EventId.</returns>
        public static EventId GenerateEventId()
        {
            // Interlocked.Increment does the read, add and store as one atomic step, so concurrent
            // callers each get a distinct number; the counter starts at zero, so the first id
            // handed out is 1.
            return (EventId) Interlocked.Increment( ref TheIdNumber );
        }

        /// <summary>
        /// Good for 300-odd years (if I'm doing the math right).
        /// </summary>
        private static long TheIdNumber;
    }

    public class DeviceNotPresentException: System.Exception
    {
        public DeviceNotPresentException( string message )
                : base( message )
        {
        }

        public DeviceNotPresentException( string message, System.Exception innerException )
                : base( message, innerException )
        {
        }
    }

    public class HardwareException: System.Exception
    {
        public HardwareException( string message )
                : base( message )
        {
        }

        public HardwareException( string message, System.Exception innerException )
                : base( message, innerException )
        {
        }
    }

    public class VirtualDeviceException: System.Exception
    {
        public VirtualDeviceException( string message )
                : base( message )
        {
        }

        public VirtualDeviceException( string message, System.Exception innerException )
                : base( message, innerException )
        {
        }

        public static string GetMessageFailedToSend( ItemId item_id, object message )
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The runtime type name of the message object goes into the text, so a null message
            // throws NullReferenceException before any text is built.
            sb.AppendFormat( "Failed to send {0} message for {1}.", message.GetType().Name, item_id );
            return sb.ToString();
        }

        /// <summary>
        /// Construct canned parameterized messages
        /// </summary>
        public static string GetMessage( string format, string parm1 )
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Placeholders follow string.Format rules: only {0} can be filled here, and a {1} or
            // higher in the format throws FormatException.
            sb.AppendFormat( format, parm1 );
            return sb.ToString();
        }

        public static string GetMessage( string format, ItemId item_id )
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat( format, item_id );
            return sb.ToString();
        }

        public static string GetMessage2( string format, ItemId item_id, string parm2 )
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // {0} takes the item id and {1} the second text, so a format such as "Fan {0}: {1}"
            // fills both; a placeholder beyond {1} throws FormatException.
            sb.AppendFormat( format, item_id, parm2 );
            return sb.ToString();
        }
    }
}
