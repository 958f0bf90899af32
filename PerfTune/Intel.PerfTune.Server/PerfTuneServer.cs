using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Remoting.Channels;
using Intel.PerfTune.Config;
using Intel.PerfTune.Knobs;
using Intel.PerfTune.Metadata;
using Intel.PerfTune.Monitoring;
using Intel.PerfTune.Plugins;
using Intel.PerfTune.Power;
using Intel.PerfTune.Profiles;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.ServerUtilities;
using Intel.PerfTune.ServerUtilities.XMP;
using Intel.PerfTune.SysInfo;
using Intel.PerfTune.Testing;
using Intel.PerfTune.Tuning;
using Intel.PerfTune.VirtualDevices;
using Intel.PerfTune.Watchdog;
using Intel.PlatformDetection;
using Intel.Utilities;

namespace Intel.PerfTune.Server
{
    /// <summary>
    /// The tuning server: creates its components in the order their constructors need them,
    /// registers each with the IoC container, and publishes one IService on the loopback channel
    /// PerfTuneChannel names.
    /// </summary>
    public class PerfTuneServer
    {
        public const string AppName = "PerfTuneServer";

        private readonly string m_ConfigPath;
        private readonly List<IDisposable> m_Disposables = new List<IDisposable>();
        private VirtualDeviceCommandProcessor m_Vdcp;
        private IWatchdog m_Watchdog;
        private TransactionManager m_Tuning;
        private IChannel m_Channel;

        public PerfTuneServer()
            : this(null)
        {
        }

        /// <summary>
        /// configPath: the server's config file (the console's config= argument); null for the
        /// defaults.
        /// </summary>
        public PerfTuneServer(string configPath)
        {
            m_ConfigPath = configPath;
        }

        /// <summary>
        /// The published service.
        /// </summary>
        public PerfTuneService Service { get; private set; }

        /// <summary>
        /// Starts every component and publishes the service; throws when a component fails.
        /// clientType (null or typeof(object) when none was given) is not used by the server.
        /// </summary>
        public void Start(Type clientType)
        {
            PerfTuneService service = new PerfTuneService();
            PerfTuneConfig config = m_ConfigPath == null ? new PerfTuneConfig() : new PerfTuneConfig(m_ConfigPath);

            IoC.RegisterInstance<IMetadataManager>(new MetadataManager());
            IPlatformDetection detection = new PlatformDetection.PlatformDetection();
            IoC.RegisterInstance<IPlatformDetection>(detection);
            if (detection.GetPlatformType() == Platform.Unknown)
            {
                // The board's processor is not one the server tunes: serve only the refusal.
                service.InitializationErrors.Add("UnsupportedPlatform");
                Publish(service);
                return;
            }

            m_Watchdog = new Watchdog.Watchdog();
            m_Watchdog.Init();
            if ((m_Watchdog.Status & WatchdogStatus.TimeoutOccurred) != 0)
            {
                service.InitializationErrors.Add("WatchdogTimeout");
            }

            IoC.RegisterInstance<IPlatformDetails>(new PlatformDetails());
            IoC.RegisterInstance<IXmpSupport>(new XmpSupport(false));
            try
            {
                IoC.RegisterInstance<IPowerManager>(PowerManageFactory.CreateInstance());
            }
            catch (Exception e)
            {
                // The power managers watch WMI power events; where WMI is missing the server
                // serves without power events (and without what needs them).
                ExceptionHandling.Log(EventLogEntryType.Warning, "No power manager", e);
            }
            m_Vdcp = new VirtualDeviceCommandProcessor(config);
            IoC.RegisterInstance<IVirtualDeviceCommandProcessor>(m_Vdcp);
            IoC.RegisterType<IMonitorConfigurator, MonitorConfigurator>();
            IoC.RegisterType<IKnobConfigurator, KnobConfigurator>();
            // Built by the container, so its [InjectionMethod] Init runs.
            IoC.RegisterType<IPluginManager, PluginManager>();
            IPluginManager plugins = IoC.Resolve<IPluginManager>();
            m_Disposables.Add((IDisposable)plugins);
            m_Watchdog.RegisterWatchdogTimerObject(m_Vdcp, (sender, obj) => !((IVirtualDeviceCommandProcessor)obj).FatalError);

            service.Monitoring = new MonitoringService(plugins.Monitors);

            IoC.RegisterInstance<IWatchdog>(m_Watchdog);
            // Before the tuning: an auto-tune that waited for this boot resumes with its tests.
            TestManager testManager = new TestManager();
            IoC.RegisterInstance<ITesting>(testManager);
            service.Testing = testManager;

            m_Tuning = new TransactionManager();
            IoC.RegisterInstance<ITuning>(m_Tuning);
            IoC.RegisterInstance<ITuningInternal>(m_Tuning);
            IoC.RegisterInstance<ITransactionManager>(m_Tuning);
            m_Tuning.Init();
            service.Tuning = m_Tuning;

            IoC.RegisterInstance<IProfileManager>(new ProfileManager());
            if (config.ProfileStorePath != null)
            {
                ProfileStore store = new ProfileStore(config.ProfileStorePath, true);
                IoC.RegisterInstance<IProfileStore>(store);
                m_Disposables.Add(store);
                service.ProfileStore = store;
            }
            Agent agent = new Agent();
            m_Disposables.Add(agent);

            // Built on its first Resolve: it reads the system's components through WMI.
            IoC.RegisterType<IPlatformInfo, PlatformInfo>();

            service.Initialized = true;
            Publish(service);
        }

        private void Publish(PerfTuneService service)
        {
            Service = service;
            m_Channel = PerfTuneChannel.Publish(service);
            ExceptionHandling.Log(EventLogEntryType.Information, "XTU Server serving on port " + PerfTuneChannel.Port, null, AppName, ExceptionHandling.DefaultFileName);
        }

        /// <summary>
        /// Stops serving and shuts the components down in reverse order.
        /// </summary>
        public void Stop()
        {
            if (m_Channel != null)
            {
                ChannelServices.UnregisterChannel(m_Channel);
                m_Channel = null;
            }
            if (m_Tuning != null)
            {
                m_Tuning.Shutdown();
            }
            for (int i = m_Disposables.Count - 1; i >= 0; i--)
            {
                m_Disposables[i].Dispose();
            }
            m_Disposables.Clear();
            if (m_Watchdog != null)
            {
                m_Watchdog.ForceWatchdogTimerStop();
            }
            if (m_Vdcp != null)
            {
                m_Vdcp.Shutdown();
            }
        }
    }
}
