/*
 * Hands out one process-wide IObservable monitor, built lazily on the first GetInstance call and
 * cached in a static field. While the flag is true, the monitor is the one built from
 * ServiceFactory.GetInstance(); otherwise it is a NullMonitor. Whichever overload runs first
 * builds the monitor. The overload taking a tuning manager attaches that manager only when it is
 * the one that builds, so a manager passed after the monitor exists is ignored.
 */
using System;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.SystemInformation;
using Intel.SELRITIA.Tuning;
using Intel.SELRITIA.ServiceFactory;

namespace Intel.SELRITIA.Monitoring
{
    public class MonitorFactory
    {
        private static bool __XTUENABLED = true;
        /// <summary>
        /// Null until the first GetInstance call, after which both overloads return this same
        /// object.
        /// </summary>
        private static IObservable _CachedMonitor = null;

        public static IObservable GetInstance()
        {
            if (_CachedMonitor == null)
            {
                // The null check is repeated inside the lock, so concurrent first calls
                // build only one monitor.
                lock (typeof(MonitorFactory))
                {
                    if (_CachedMonitor == null)
                    {
                        if (__XTUENABLED)
                            _CachedMonitor = new XtuMonitor(ServiceFactory.ServiceFactory.GetInstance());
                        else
                            _CachedMonitor = new NullMonitor();
                    }
                }
            }

            return _CachedMonitor;
        }

        public static IObservable GetInstance(ITuningManager manager)
        {
            if (_CachedMonitor == null)
            {
                lock (typeof(MonitorFactory))
                {
                    if (_CachedMonitor == null)
                    {
                        if (__XTUENABLED)
                        {
                            _CachedMonitor = new XtuMonitor(ServiceFactory.ServiceFactory.GetInstance());
                            ((XtuMonitor)_CachedMonitor).Attach(manager);
                        }
                        else
                            _CachedMonitor = new NullMonitor();
                    }
                }
            }

            return _CachedMonitor;
        }
    }
}
