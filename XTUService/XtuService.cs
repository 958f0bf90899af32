namespace Intel.PerfTune.ServerConsole
{
    using System;
    using System.ServiceProcess;
    using System.Threading;

    /// <summary>
    /// The server as the XTUService Windows service, which the client's start looks for: the
    /// console's Main runs on its own thread with the arguments the service was installed with,
    /// and the service has started once the console sends its start signal.
    /// </summary>
    public sealed class XtuService : ServiceBase
    {
        private readonly String[] m_Args;

        public XtuService(String[] args)
        {
            ServiceName = "XTUService";
            m_Args = args;
        }

        public static void Main(String[] args)
        {
            ServiceBase.Run(new XtuService(args));
        }

        protected override void OnStart(String[] args)
        {
            Boolean started = false;
            ManualResetEvent signalled = new ManualResetEvent(false);
            PerfTuneServerConsole.DelegateServerStarted onStarted = delegate(bool success)
            {
                started = success;
                signalled.Set();
            };
            PerfTuneServerConsole.OnServerStarted += onStarted;
            try
            {
                new Thread(PerfTuneServerConsole.AlternateMain).Start(m_Args);
                signalled.WaitOne();
            }
            finally
            {
                PerfTuneServerConsole.OnServerStarted -= onStarted;
            }

            // A false start signal fails the service start.
            if (!started)
            {
                throw new InvalidOperationException("The XTU Server did not start; its log says why.");
            }
        }

        protected override void OnStop()
        {
            PerfTuneServerConsole.ServerConsoleStop();
        }
    }
}
