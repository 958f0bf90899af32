/*
 * Keeps one shared connection to the tuning service, guarded by a lock. Connect opens a
 * PerfTuneChannel only while not connected, caches the service and its Tuning object, and reports
 * a watchdog timeout or an unsupported platform through its ref argument. GetInstance calls
 * Connect on every call and returns the cached service. Disconnect clears the cache so the next
 * Connect opens a new channel.
 */
using System;
using System.Linq;
using Intel.PerfTune.RemotingBoundary2;
using Microsoft.Win32;

namespace Intel.SELRITIA.ServiceFactory
{
    public enum SrvInitErrors
    {
        Normal,
        WatchdogTimeout,
        UnsupportedPlatform
    }

    public static class ServiceFactory
    {
        /// <summary>
        /// Set to true only when the service is initialized and reports no initialization errors,
        /// so any other outcome makes the next Connect reconnect.
        /// </summary>
        private static bool _IsConnected;
        private static IService _Service;
        private static object _LockHelperObject = new object();
        private static ITuning _Tuning;
        private static String FullPrefRegistryPath = @"HKEY_LOCAL_MACHINE\Software\Intel\SELRITIA\Preferences";
        

        static ServiceFactory()
        {
            _LockHelperObject = new object();
            _IsConnected = false;

        }

        public static bool Connect(ref SrvInitErrors srvInitErrors)
        {
            lock (_LockHelperObject)
            {
                if (!_IsConnected)
                {
                    PerfTuneChannel ptc = new PerfTuneChannel();
                    _Service = ptc.Connect();

                    _Tuning = (_Service != null) ? _Service.Tuning : null;

                    if ((_Service != null) && (_Service.InitializationErrors != null) && (_Tuning !=null) 
                        && (_Service.InitializationErrors.Count > 0))
                    {
                        // A missing registry key or value becomes an empty string here, so the
                        // comparison below never meets null.
                        string currentWatchDogInstance =  (Registry.GetValue(FullPrefRegistryPath, "Instance", String.Empty) ?? String.Empty).ToString();
                        string serverWatchDogInstance = _Service.Metadata.ContainsKey("Instance") ? _Service.Metadata["Instance"] : string.Empty ;

                        //check if initialization error is really watchdog timeout and no auto tune is running then proceed
                        if (_Service.InitializationErrors.Contains("WatchdogTimeout"))
                        {
                                if (_Tuning.RunningAutoTune == null)
                                {
                                    // A timeout is reported only when the server's instance
                                    // differs from the stored one. For example, stored "" and
                                    // server "A" reports and stores "A", and a later timeout from
                                    // "A" is not reported again.
                                    if (!serverWatchDogInstance.Equals(currentWatchDogInstance))
                                    {
                                        srvInitErrors = SrvInitErrors.WatchdogTimeout;

                                        if (!String.IsNullOrEmpty(serverWatchDogInstance))
                                        {
                                            Registry.SetValue(FullPrefRegistryPath, "Instance", serverWatchDogInstance);
                                        }
                                    }
                                }

                        }
                    }
                    // Any initialization error, a watchdog timeout included, leaves this false, so
                    // each later GetInstance opens a fresh channel.
                    _IsConnected = (_Service != null) && _Service.Initialized && ((_Service.InitializationErrors == null) || (_Service.InitializationErrors.Count == 0));
                    if ((_Service != null) && !_Service.Initialized && (_Service.InitializationErrors != null) && (_Service.InitializationErrors.Contains("UnsupportedPlatform")))
                    {
                        srvInitErrors = SrvInitErrors.UnsupportedPlatform;
                        // The ref argument is already set when this throws, and _Service stays
                        // cached.
                        throw new Exception("SELRITIA is running on an un-supported platform.");
                    }
                }

                // Returns true whenever nothing throws; the outcome shows only through the ref
                // argument and _IsConnected.
                return true;
            }
        }

        public static bool Disconnect()
        {
            lock (_LockHelperObject)
            {
                if (_IsConnected)
                {
                    try
                    {
                        _Tuning = null;
                        // Only drops the references; no channel call is made here.
                        _Service = null;
                        _IsConnected = false;
                    }
                    catch
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public static IService GetInstance()
        {
            SrvInitErrors srvInitErrors = SrvInitErrors.Normal;
            if (!Connect(ref srvInitErrors))
            {
                throw new Exception();
            }
            // Null when the channel's Connect returned null; the error code is discarded.
            return _Service;
        }


    }
}
