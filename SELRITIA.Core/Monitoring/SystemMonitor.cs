/*
 * Polls processor and memory readings on one background thread and pushes changed readings to
 * observers subscribed by key. The keys are processor indexes as strings ("0", "1", ...) plus
 * "TotalCpuUtilization", "TotalMemory" and "UsedMemory", and Initialize pre-registers them with
 * empty observer lists and zero last-seen values. The first Subscribe starts the worker, which
 * alternates a per-core poll with UpdateMonitors for the three totals. The per-core poll uses
 * performance counters when the first one can be read at startup, and WMI otherwise. A reading is
 * pushed only when it differs from the last stored value for its key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Threading;
using Intel.SELRITIA.Communication;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.SystemInformation;

namespace Intel.SELRITIA.Monitoring
{
    public class SystemMonitor : IObservable
    {
        private static SystemMonitor _SingletonMonitor = null;
        /// <summary>
        /// Holds one counter per processor, with index i matching key i. The list is set to null
        /// when the first counter cannot be read, which sends the worker down the WMI path.
        /// </summary>
        protected List<PerformanceCounter> m_objPerformanceCounterList;
        /// <summary>
        /// Maps each key to the observers of that key. Key changes lock this dictionary, membership
        /// changes lock each list, and UpdateMonitors notifies while holding the dictionary lock.
        /// </summary>
        IDictionary<string, IList<IObserver>> _ObserverDictionary;

        /// <summary>
        /// Created unstarted in Initialize and again in UnsubscribeAll; Subscribe starts it only
        /// while it is still unstarted.
        /// </summary>
        Thread _WorkerThread;
        PerformanceCounter _TotalCpuUtilizationCounter = null;

        /// <summary>
        /// Holds the last value seen per key, and each new reading is compared with it to decide
        /// whether observers hear about it. Because Initialize seeds every key with zero, a first
        /// reading of 0 is not pushed.
        /// </summary>
        IDictionary<string, IValue> _MonitorValueDictionary = null;

        #region Singleton

        private SystemMonitor()
        {
            Initialize();
        }

        /// <summary>
        /// Constructing the single instance runs Initialize, which builds the counters and probes
        /// performance counter access.
        /// </summary>
        public static SystemMonitor GetInstance()
        {
            // The null check is repeated inside the lock, so only one instance is built.
            if (_SingletonMonitor == null)
            {
                lock(_SingletonLock)
                {
                    if (_SingletonMonitor == null)
                        _SingletonMonitor = new SystemMonitor();
                }
            }

            return _SingletonMonitor;
        }

        #endregion

        #region IObservable

        /// <summary>
        /// Reports every name as available, including names that GetValue does not recognise.
        /// </summary>
        public bool HasValue(string s)
        {
            return true;
        }

        /// <summary>
        /// Reads the current value on demand, matching names without regard to case. The CPU total
        /// is rounded to a whole number by Convert.ToInt64 (for example, 37.6 becomes 38). Memory
        /// values come from SystemData and WMIDataProvider. Any other name, including per-core keys
        /// such as "0", yields 0.
        /// </summary>
        public IValue GetValue(string s)
        {
            if (String.Equals("TotalCpuUtilization", s, StringComparison.OrdinalIgnoreCase))
                return new MonitorValue(s, new Dictionary<string, string>(), Convert.ToInt64(_TotalCpuUtilizationCounter.NextValue()));
            else if (String.Equals("TotalMemory", s, StringComparison.OrdinalIgnoreCase))
                return new MonitorValue(s, new Dictionary<string, string>(), Convert.ToDecimal(SystemData.SystemMemory));
            else if (String.Equals("UsedMemory", s, StringComparison.OrdinalIgnoreCase))
                return new MonitorValue(s, new Dictionary<string, string>(), Convert.ToDecimal(WMIDataProvider.GetUsedMemory()));
            else
                return new MonitorValue(s, new Dictionary<string, string>(), 0.0M);
        }

        /// <summary>
        /// Registers an observer for any key and creates the key's list on first use. Adding the
        /// same observer twice for a key leaves one entry.
        /// </summary>
        public void Subscribe(string s, IObserver o)
        {
            lock (_ObserverDictionary)
            {
                // IF Key not exists in Dictionary, then add it
                if (_ObserverDictionary.ContainsKey(s) != true)
                {
                    _ObserverDictionary.Add(s, new List<IObserver>());
                }
            }

            // Add the observer the end of the list
            lock (_ObserverDictionary[s])
            {
                // IF observer not in list, then add
                if (_ObserverDictionary[s].Contains(o) != true)
                {
                    _ObserverDictionary[s].Add(o);
                }
            }

            // The worker starts on the first subscription only, or the first after UnsubscribeAll.
            // A Thread cannot be restarted, so after it ends on its own, later subscriptions start
            // no new polling.
            lock (_SingletonLock)
            {
                // Tests the Unstarted flag bitwise, so a thread that is running, sleeping or
                // finished is not started again.
                if (System.Threading.ThreadState.Unstarted == (_WorkerThread.ThreadState & System.Threading.ThreadState.Unstarted))
                {
                    StartWorkerThread();
                }
            }
        }

        /// <summary>
        /// Removes one observer from one key's list. An observer that is not on the list is
        /// ignored, and the worker keeps running even when no observers remain.
        /// </summary>
        public void Unsubscribe(string s, IObserver o)
        {
            try
            {
                // _WorkerThread.ThreadState may be invalid when _WorkerThread is aborted
                System.Threading.ThreadState threadState = _WorkerThread.ThreadState;
            }
            catch 
            { 
            }

            // A key that was never added, or was dropped by UnsubscribeAll, is ignored.
            IList<IObserver> observers;
            lock (_ObserverDictionary)
            {
                if (_ObserverDictionary.TryGetValue(s, out observers) != true)
                    return;
            }

            lock (observers)
            {
                // IF observer is in list, then remove
                if (observers.Contains(o) == true)
                {
                    observers.Remove(o);
                }
            }
        }

        /// <summary>
        /// Stops polling and forgets every subscription. The worker is created as a background
        /// thread, so the Abort branch is the one normally taken, and any exception it raises is
        /// swallowed. The replacement thread is swapped in under the same lock that Subscribe uses
        /// to check the thread's state.
        /// </summary>
        public void UnsubscribeAll()
        {
            try
            {
                if (_WorkerThread.IsBackground)
                {
                    _WorkerThread.Abort();
                }
            }
            catch
            {
            }

            lock (_SingletonLock)
            {
                _WorkerThread = new Thread(CoreCPUUtilization);
                _WorkerThread.IsBackground = true;
            }

            lock (_ObserverDictionary)
            {
                // Clearing also removes the pre-registered per-core and total keys. Readings for
                // removed keys are still stored but are not pushed until Subscribe adds the key
                // again, because the polling code checks ContainsKey or gets an empty list from
                // CopyObservers.
                _ObserverDictionary.Clear();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A copy of a key's observer list, taken under the dictionary's and the list's locks so
        /// that Notify runs without holding either; empty for a key dropped by UnsubscribeAll.
        /// </summary>
        private IList<IObserver> CopyObservers(string key)
        {
            lock (_ObserverDictionary)
            {
                IList<IObserver> observers;
                if (_ObserverDictionary.TryGetValue(key, out observers) != true)
                {
                    return new List<IObserver>();
                }

                lock (observers)
                {
                    return observers.ToList();
                }
            }
        }

        /// <summary>
        /// Builds all per-key state before the worker can exist. On a machine with 4 processors it
        /// registers keys "0" to "3" plus the three totals, each with an empty observer list and a
        /// 0.0 last value.
        /// </summary>
        private void Initialize()
        {
            m_objPerformanceCounterList = new List<PerformanceCounter>();
            _ObserverDictionary = new Dictionary<string, IList<IObserver>>();
            _MonitorValueDictionary = new Dictionary<string, IValue>();

            // Initialize Core CPU monitoring through PerfMon
            for (int i = 0; i < SystemData.ProcessorCount; i++)
            {
                // The property initialisers only describe the counter and no reading happens here,
                // so a failing counter shows up later in GetPerfomanceCounterStatus or in the
                // poll.
                PerformanceCounter loCounter = new PerformanceCounter
                {
                    CategoryName = "Processor",
                    CounterName = "% Processor Time",
                    InstanceName = Convert.ToString(i)
                };

                m_objPerformanceCounterList.Add(loCounter);
                _ObserverDictionary.Add(Convert.ToString(i), new List<IObserver>());
                _MonitorValueDictionary.Add(Convert.ToString(i), new MonitorValue(Convert.ToString(i), null, 0.0M));
            }

            // Initialize "Total CPU Utilization" monitoring through PerfMon
            _TotalCpuUtilizationCounter = new PerformanceCounter
            {
                CategoryName = "Processor",
                CounterName = "% Processor Time",
                InstanceName = "_Total"
            };

            _ObserverDictionary.Add("TotalCpuUtilization", new List<IObserver>());
            _MonitorValueDictionary.Add("TotalCpuUtilization", new MonitorValue("TotalCpuUtilization", null, 0.0M));

            // Initialize TotalMemory
            _ObserverDictionary.Add("TotalMemory", new List<IObserver>());
            _ObserverDictionary.Add("UsedMemory", new List<IObserver>());

            _MonitorValueDictionary.Add("TotalMemory", new MonitorValue("TotalMemory", null, 0.0M));
            _MonitorValueDictionary.Add("UsedMemory", new MonitorValue("UsedMemory", null, 0.0M));

            // Made a background thread so the polling loop does not keep the process alive; it is
            // started by the first Subscribe, not here.
            _WorkerThread = new Thread(CoreCPUUtilization);
            _WorkerThread.IsBackground = true;
            
            // The returned status is discarded. The call matters for its side effect of nulling
            // the counter list on failure, which selects the WMI path in CoreCPUUtilization.
            GetPerfomanceCounterStatus();
        }

        private void StartWorkerThread()
        {
            _WorkerThread.Start();
        }

        /// <summary>
        /// The worker body chooses the per-core source once, then alternates a per-core poll with
        /// UpdateMonitors until the poll returns false. After that the thread ends, and polling
        /// starts again only after UnsubscribeAll followed by Subscribe.
        /// </summary>
        void CoreCPUUtilization()
        {
            if (m_objPerformanceCounterList != null && m_objPerformanceCounterList.Count != 0)
            {
                while (GetPerfCounterCpuUtilization())
                {
                    // Update monitor every 1 second for Perf Mon CPU utilization
                    UpdateMonitors();
                    // The pause between passes comes from the 950 ms sleep inside
                    // GetPerfCounterCpuUtilization; this call only yields the processor.
                    Thread.Sleep(0);
                }
            }
            else
            {
                while (GetWmiCpuUtilization())
                {
                    // Update monitor every 2 seconds for WMI CPU utilization
                    UpdateMonitors();
                    Thread.Sleep(0);
                }
            }
        }

        /// <summary>
        /// Refreshes the three totals in order, reading each key through GetValue. A read that
        /// throws is logged and that key is skipped while the others still run. A
        /// ThreadAbortException is rethrown so that an abort from UnsubscribeAll still ends the
        /// worker.
        /// </summary>
        void UpdateMonitors()
        {
            decimal monitorValue = 0.0M;
            Action<string> UpdateMonitor = ((key)=>
            {
                try
                {
                    monitorValue = GetValue(key).Value;
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    LoggingManager.Post(AlertType.Warning, Resources.Error, ex);
                    return;
                }

                lock (_ObserverDictionary)
                {
                    // Observers are told only when the value changes: with a stored 40 and a new
                    // reading of 41 they receive 41, and a second 41 sends nothing. The stored
                    // value is replaced either way.
                    if ((monitorValue != _MonitorValueDictionary[key].Value) && _ObserverDictionary.ContainsKey(key))
                    {
                        foreach (IObserver observer in CopyObservers(key))
                        {
                            Notify(observer, new MonitorValue(key, null, monitorValue));
                        }
                    }

                    // Update the monitor value
                    _MonitorValueDictionary[key] = new MonitorValue(key, null, monitorValue);
                }

            });

            UpdateMonitor("TotalCpuUtilization");
            UpdateMonitor("TotalMemory");
            UpdateMonitor("UsedMemory");
        }

        /// <summary>
        /// Probes the first per-core counter by reading RawValue, and a null or empty list returns
        /// Unknown without probing. Each failure type is logged with its own message and maps to
        /// its own status. Any status other than Ready nulls the counter list.
        /// </summary>
        PerfomanceCounterStatus GetPerfomanceCounterStatus()
        {
            PerfomanceCounterStatus plStatus = PerfomanceCounterStatus.Unknown;

            if (m_objPerformanceCounterList == null)
                return plStatus;

            if (m_objPerformanceCounterList.Count == 0)
                return plStatus;

            try
            {
                // Access a value to check Performance Counter functionality
                Int64 lnValue = m_objPerformanceCounterList[0].RawValue;

                plStatus = PerfomanceCounterStatus.Ready;
            }
            catch (InvalidOperationException ex)
            {
                LoggingManager.Post(AlertType.Warning, Resources.PerfmonInvalid, ex);
                plStatus = PerfomanceCounterStatus.InvalidOperation;
            }
            catch (PlatformNotSupportedException ex)
            {
                LoggingManager.Post(AlertType.Warning, Resources.PerfmonNotSupported, ex);
                plStatus = PerfomanceCounterStatus.NotSupported;
            }
            catch (UnauthorizedAccessException ex)
            {
                LoggingManager.Post(AlertType.Warning, Resources.PerfmonAccessIssue, ex);
                plStatus = PerfomanceCounterStatus.AccessDenied;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                LoggingManager.Post(AlertType.Warning, Resources.PerfmonDisabled, ex);
                plStatus = PerfomanceCounterStatus.Win32Error;
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Warning, Resources.PerfmonUnknownError, ex);
                plStatus = PerfomanceCounterStatus.Unknown;
            }

            if (plStatus != PerfomanceCounterStatus.Ready)
            {
                m_objPerformanceCounterList = null;
            }

            return plStatus;
        }

        /// <summary>
        /// Wraps the value in a new list for each observer and swallows anything the observer
        /// throws, so one failing observer does not stop the rest.
        /// </summary>
        private void Notify(IObserver o, IValue value)
        {
            try
            {
                IList<IValue> valueList = new List<IValue>();
                valueList.Add(value);

                o.Notify(this, valueList);
            }
            catch
            {
                // Nothing to do, just continue;
            }
        }

        /// <summary>
        /// Get processor utilization %, via PerfCount
        /// </summary>
        private bool GetPerfCounterCpuUtilization()
        {
            // Runs one per-core pass through the performance counters. It returns false, which
            // ends the worker, when the counter count differs from SystemData.ProcessorCount or on
            // a ThreadAbortException. Any other exception ends the pass early and is logged, and
            // the method still returns true after the same 950 ms sleep, so polling continues.
            int i = 0;
            decimal loValue = 0.0M;

            if (m_objPerformanceCounterList.Count != SystemData.ProcessorCount)
            {
                return false;
            }

            try
            {
                for (i = 0; i < SystemData.ProcessorCount; i++)
                {
                    // NextValue derives a rate from the previous call, so the 950 ms sleep below
                    // sets the sampling interval; the result is rounded to a whole percent.
                    loValue = Convert.ToInt64(m_objPerformanceCounterList[i].NextValue());

                    if (loValue != _MonitorValueDictionary[Convert.ToString(i)].Value)
                    {
                        lock (_ObserverDictionary)
                        {
                            if (_ObserverDictionary.ContainsKey(Convert.ToString(i)))
                            {
                                // Observers are called directly under the dictionary lock rather
                                // than through Notify. An exception from an observer therefore
                                // reaches the catch below and skips the remaining cores for this
                                // pass.
                                foreach (IObserver observer in _ObserverDictionary[Convert.ToString(i)])
                                {
                                    IList<IValue> valueList = new List<IValue>();
                                    valueList.Add(new MonitorValue(String.Empty, null, loValue));
                                    observer.Notify(this, valueList);
                                }
                            }
                        }

                        // Update the '_MonitorValueDictionary' value
                        _MonitorValueDictionary[Convert.ToString(i)] = new MonitorValue(String.Empty, null, loValue);
                    }
                }

                Thread.Sleep(950);
            }
            catch(ThreadAbortException)
            {
                return false;
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Warning, Resources.Error, ex);
                Thread.Sleep(950);
            }

            return true;
        }

        /// <summary>
        /// Get processor utilization %, via WMI
        /// </summary>
        private bool GetWmiCpuUtilization()
        {
            // Runs one per-core pass through WMI by taking two raw readings of
            // Win32_PerfRawData_PerfOS_Processor 2 seconds apart and turning them into a
            // percentage for each row. A ManagementException or any other exception is logged and
            // returns false, which ends the worker.
            int i = 0;
            decimal[] utilValArr = new decimal[SystemData.ProcessorCount];
            long[] pctProcessorTimeArr1 = new long[SystemData.ProcessorCount];
            long[] timeStampSysArr1 = new long[SystemData.ProcessorCount];
            long[] pctProcessorTimeArr2 = new long[SystemData.ProcessorCount];
            long[] timeStampSysArr2 = new long[SystemData.ProcessorCount];
            for (i = 0; i < SystemData.ProcessorCount; i++)
            {
                // Each core starts at -1 as a "not measured" mark, so cores that no WMI row fills
                // are skipped when notifying.
                utilValArr[i] = -1;
                pctProcessorTimeArr1[i] = 0;
                timeStampSysArr1[i] = 0;
                pctProcessorTimeArr2[i] = 0;
                timeStampSysArr2[i] = 0;
            }

            try
            {
                // wmi query Win32_PerfRawData_PerfOS_Processor
                ManagementObjectSearcher mosearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PerfRawData_PerfOS_Processor");

                // get initial values
                i = 0;
                // Rows are read by position, and the loop stops after index Count - 2. With 5 rows
                // returned, indexes 0 to 3 are filled and the last row is not read.
                foreach (ManagementObject mo in mosearcher.Get())
                {
                    pctProcessorTimeArr1[i] = Convert.ToInt64(mo["PercentProcessorTime"]);
                    timeStampSysArr1[i] = Convert.ToInt64(mo["TimeStamp_Sys100NS"]);
                    if (i == (mosearcher.Get().Count - 2))
                        break;

                    i++;
                }

                // pause for 2 seconds
                Thread.Sleep(2000);

                // query again
                mosearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PerfRawData_PerfOS_Processor");
                i = 0;
                foreach (ManagementObject mo in mosearcher.Get())
                {
                    pctProcessorTimeArr2[i] = Convert.ToInt64(mo["PercentProcessorTime"]);
                    timeStampSysArr2[i] = Convert.ToInt64(mo["TimeStamp_Sys100NS"]);
                    pctProcessorTimeArr2[i] = pctProcessorTimeArr2[i] - pctProcessorTimeArr1[i];
                    timeStampSysArr2[i] = timeStampSysArr2[i] - timeStampSysArr1[i];
                    // Computes utilisation from the two samples. A counter delta of 5,000,000 over
                    // a timestamp delta of 20,000,000 gives (1 - 0.25) * 100 = 75.
                    utilValArr[i] = (1 - Convert.ToDecimal(pctProcessorTimeArr2[i]) / timeStampSysArr2[i]) * 100;
                    if (i == (mosearcher.Get().Count - 2))
                        break;

                    i++;
                }

                // if the utilVal has changed, update monitors
                for (i = 0; i < SystemData.ProcessorCount; i++)
                {
                    // Values are rounded to a whole percent before the comparison, and -1 entries,
                    // which were never measured, are skipped.
                    if ((utilValArr[i] != -1) && (Convert.ToInt64(utilValArr[i]) != _MonitorValueDictionary[Convert.ToString(i)].Value))
                    {
                        // notify all observers
                        foreach (IObserver observer in CopyObservers(Convert.ToString(i)))
                        {
                            Notify(observer, new MonitorValue(String.Empty, null, Convert.ToInt64(utilValArr[i])));
                        }

                        // update the '_MonitorValueDictionary' value
                        _MonitorValueDictionary[Convert.ToString(i)] = new MonitorValue(String.Empty, null, Convert.ToInt64(utilValArr[i]));
                    }
                }
            }
            catch (ThreadAbortException)
            { 
                // Normal abort
            }
            catch (ManagementException ex)
            {
                LoggingManager.Post(AlertType.Warning, Resources.Error, ex);
                return false;
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Warning, Resources.Error, ex);
                return false;
            }

            // This line is also reached after a swallowed ThreadAbortException, but the runtime
            // rethrows that exception at the end of its catch block, so the worker still ends.
            return true;
        }

        #endregion

        #region Private Attributes

        /// <summary>
        /// Guards creation of the singleton and the check-and-start or replacement of
        /// _WorkerThread.
        /// </summary>
        static object _SingletonLock = new object();

        #endregion
    }
}
