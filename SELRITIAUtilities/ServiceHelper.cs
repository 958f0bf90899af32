/*
 * Looks up, checks and starts Windows services by name. GetService scans the current service list
 * for a case-insensitive name match, and the other methods build on it. TryStartService reads the
 * status once, waits for a pending stop to finish and issues a start where needed. It then polls a
 * fresh service list once a second for up to 180 seconds until the service reports Running. Each
 * step is logged, and failures end in false rather than an exception.
 */
namespace Intel.SELRITIA.Utilities
{
    using System;
    using System.Linq;
    using System.ServiceProcess;
    using System.Threading;
    using System.Windows.Forms;
    using Intel.SELRITIA.Logging;

    public static class ServiceHelper
    {
        /// <summary>
        /// Returns if the given service is available on the current platform.
        /// </summary>
        /// <returns></returns>
        public static bool IsServiceInstalled(string serviceName)
        {
            // A name that differs only in letter case still counts as installed, because
            // GetService matches case-insensitively.
            return (null != GetService(serviceName));
        }

        /// <summary>
        /// Returns if the given service is running on the current platform.
        /// </summary>
        /// <returns></returns>
        public static bool IsServiceRunning(string serviceName)
        {
            ServiceController service = GetService(serviceName);
            if (service == null)
            {
                return false;
            }

            // Only Running counts; StartPending, Paused and the other states return false.
            return service.Status == ServiceControllerStatus.Running;
        }

        /// <summary>
        /// Tries to start the given service by name and waits for it to be running.
        /// 
        /// Returns if the service started properly.
        /// </summary>
        /// <returns></returns>
        public static bool TryStartService(string serviceName)
        {
            try
            {
                // First check if the service has a register record for it.

                ServiceController service = GetService(serviceName);
                // An unknown name is logged and ends the attempt at once, with no polling.
                if (service == null)
                {
                    LoggingManager.Post(AlertType.Information, "ServiceHelper.TryStartService()", "No service named '" + serviceName + "', therefore could not start it.");
                    return false;
                }

                bool startService = false;
                bool stopService = false;

                LoggingManager.Post(AlertType.Information, "ServiceHelper.TryStartService()", "Current service status: " + service.Status.ToString());
                // The status picks the plan: Running returns at once, StartPending goes straight
                // to polling, Stopped issues a start, and StopPending waits for Stopped before
                // starting. Paused and the remaining states also skip to polling, which succeeds
                // only if the service later reaches Running.
                switch (service.Status)
                {
                    case ServiceControllerStatus.Running:
                        return true;
                    case ServiceControllerStatus.StartPending:
                        // Continue waiting
                        LoggingManager.Post(AlertType.Information, "ServiceHelper.TryStartService()", "GUI is waiting for service in start pending state to start");
                        break;
                    case ServiceControllerStatus.Stopped:
                        LoggingManager.Post(AlertType.Information, "ServiceHelper.TryStartService()", "!!!!! ********* Service is stopped, it should be running or starting ************ !!!!!");
                        startService = true;
                        break;
                    case ServiceControllerStatus.StopPending:
                        stopService = true;
                        startService = true;
                        break;
                    default:
                        break;
                }

                // Once the service's current state is updated, can either stop or start the service.
                
                // Stop the service
                if (stopService)
                {
                    LoggingManager.Post(AlertType.Information, "ServiceHelper.TryStartService()", "Waiting for service to stop");
                    try
                    {
                        // Waits at most one minute; on timeout WaitForStatus throws, the error is
                        // logged, and the start below is still tried.
                        service.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 0));
                    }
                    catch (Exception ex)
                    {
                        LoggingManager.Post(AlertType.Information, "ServiceHelper.TryStartService()", "Error waiting for service to complete stopping");
                        LoggingManager.Post(AlertType.EventSniffer, "ServiceHelper.TryStartService()", ex);
                    }
                }

                // Start the service
                if (startService)
                {
                    LoggingManager.Post(AlertType.Information, "ServiceHelper.TryStartService()", "Starting service");
                    try
                    {
                        // Start only issues the request; whether the service reaches Running is
                        // checked by the polling loop below.
                        service.Start();
                    }
                    catch (Exception ex)
                    {
                        LoggingManager.Post(AlertType.Information, "ServiceHelper.TryStartService()", "Error starting service");
                        LoggingManager.Post(AlertType.EventSniffer, "ServiceHelper.TryStartService()", ex);

                        // After a failed Start the service is looked up again; if it is already
                        // Running or StartPending the attempt continues to polling, otherwise it
                        // returns false.
                        ServiceController[] services = ServiceController.GetServices();
                        service = services.SingleOrDefault(p => String.Equals(p.ServiceName, serviceName, StringComparison.InvariantCultureIgnoreCase));
                        if (service != null && (service.Status == ServiceControllerStatus.Running || service.Status == ServiceControllerStatus.StartPending))
                        {
                            LoggingManager.Post(AlertType.Information, "ServiceHelper.TryStartService()", "Service managed to start despite exception");
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                try
                {
		            // Max wait time 3 min - The time is fixed because the service can restart it self in some cases.

                    // Now we wait some more
                    LoggingManager.Post(AlertType.Information, "ServiceHelper.TryStartService()", "Waiting up to 180 seconds for service to start");
                    // Fixed budget of 180 passes with a one-second sleep each, about three minutes
                    // plus the time each lookup takes.
                    for (int waitCounter = 0; waitCounter < 180; waitCounter++)
                    {
                        // A new list is fetched on each pass instead of reusing the earlier
                        // controller, so each status read comes from a fresh lookup;
                        // SingleOrDefault throws if two names match, which the catch below turns
                        // into false.
                        ServiceController[] services = ServiceController.GetServices();
                        service = services.SingleOrDefault(p => String.Equals(p.ServiceName, serviceName, StringComparison.InvariantCultureIgnoreCase));
                        if (service != null && service.Status == ServiceControllerStatus.Running)
                        {
                            // Make no mistakes, we are done here.
                            return true;
                        }

                        Thread.Sleep(1000);
                        // Pumps the Windows Forms message queue between sleeps so a calling UI
                        // thread keeps handling messages during the wait.
                        Application.DoEvents();
                    }
                }
                catch (Exception ex)
                {
                    LoggingManager.Post(AlertType.Information, "ServiceHelper.TryStartService()", "Error waiting for service to start");
                    LoggingManager.Post(AlertType.EventSniffer, "ServiceHelper.TryStartService()", ex);
                    // Any failure during polling ends the attempt with false instead of retrying.
                    return false;
                }

                // Made it this far without success..
                LoggingManager.Post(AlertType.Information, "ServiceHelper.TryStartService()", "'" + serviceName + "' did not reach the running state.");
                // Reaching the end of the wait without seeing Running returns false.
                return false;

            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try blocks, such as the first lookup, and
                // reports them as false.
                LoggingManager.Post(AlertType.Information, "ServiceHelper.TryStartService()", "Error locating XTU service");
                LoggingManager.Post(AlertType.EventSniffer, "ServiceHelper.TryStartService()", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns an XTU service instance or null if not available.
        /// </summary>
        internal static ServiceController GetService(string serviceName)
        {
            LoggingManager.Post(AlertType.Information, "GetXTUServiceInstance()", "Looking for existence of the XTU service");

            ServiceController[] services = ServiceController.GetServices();
            // Returns the first case-insensitive match; ServiceController.GetServices does not
            // list device drivers.
            foreach (ServiceController service in services)
            {
                if (String.Equals(service.ServiceName, serviceName, StringComparison.InvariantCultureIgnoreCase))
                {
                    LoggingManager.Post(AlertType.Information, "ServiceHelper.GetService()", "The service named " + serviceName + "is installed and is " + service.Status.ToString() + ".");
                    return service;
                }
            }

            LoggingManager.Post(AlertType.Information, "ServiceHelper.GetService()", "'" + serviceName + "' is not installed on this system.");
            // Null means not installed, which both IsServiceInstalled and TryStartService test
            // for.
            return null;
        }
    }
}
