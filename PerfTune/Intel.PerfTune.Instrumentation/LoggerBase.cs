using System.Diagnostics;

namespace Intel.PerfTune.Instrumentation
{
    /// <summary>
    /// Static trace calls for a logger class T. Messages go to the TraceSource named after T's
    /// full name, so the program's config file (system.diagnostics/sources) chooses the listeners
    /// and the level. With arguments, the message is a composite format string; without, it is
    /// written as it is.
    /// </summary>
    public abstract class LoggerBase<T>
    {
        private static readonly TraceSource m_Source = new TraceSource(typeof(T).FullName, SourceLevels.All);

        public static void Trace(string format, params object[] args)
        {
            Write(TraceEventType.Information, format, args);
        }

        public static void TraceWarn(string format, params object[] args)
        {
            Write(TraceEventType.Warning, format, args);
        }

        public static void TraceError(string format, params object[] args)
        {
            Write(TraceEventType.Error, format, args);
        }

        private static void Write(TraceEventType type, string format, object[] args)
        {
            string message = (args == null || args.Length == 0) ? format : LogTools.Format(format, args);
            m_Source.TraceEvent(type, 0, message);
            m_Source.Flush();
        }
    }
}
