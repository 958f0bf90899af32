using System;
using System.Globalization;
using System.Text;

namespace Intel.PerfTune.Instrumentation
{
    public static class LogTools
    {
        /// <summary>
        /// string.Format with the invariant culture, so logs read the same on every machine.
        /// </summary>
        public static string Format(string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// The exception and each inner exception: type, message and stack trace.
        /// </summary>
        public static string ExceptionDump(Exception exception)
        {
            StringBuilder sb = new StringBuilder();
            for (Exception ex = exception; ex != null; ex = ex.InnerException)
            {
                if (ex != exception)
                {
                    sb.AppendLine("--- inner exception ---");
                }
                sb.AppendLine(ex.GetType().FullName + ": " + ex.Message);
                sb.AppendLine(ex.StackTrace);
            }
            return sb.ToString();
        }
    }
}
