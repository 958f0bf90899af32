/*
 * Samples total processor load and used memory in an endless loop and pushes each reading onto WPF
 * controls the caller supplies. The constructor stores the two progress bars and the label and
 * sets up the processor counter. GetPerfomanceCounterStatus can check that counter before sampling
 * starts. CoreUsuage never returns, so it has to run on a thread other than the UI thread. Each
 * Update method checks its control's dispatcher thread and, when called from elsewhere, posts
 * itself back there with the same value.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Intel.SELRITIA.Communication;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.SystemInformation;

namespace Intel.SELRITIA
{
    public class RealTimeDataMonitor
    {
        # region Globle Memeber
        public ProgressBar CoreProgressBar;
        public Label CoreAvMemLabel;
        public ProgressBar UsedMemPrgBar;
        /// <summary>
        /// Created once and reused on every pass, because NextValue computes load from the
        /// difference since the previous reading; a new counter would report 0 on its first call.
        /// </summary>
        private PerformanceCounter cpuPercentCounter;
        
        #endregion

        #region Contructor

        /// <summary>
        /// assign the handle of the controls to the globel members
        /// </summary>
        public RealTimeDataMonitor(ProgressBar prg, Label lbl, ProgressBar prgUsedMem)
        {
            CoreProgressBar = prg;
            CoreAvMemLabel = lbl;
            UsedMemPrgBar = prgUsedMem;
            cpuPercentCounter = new PerformanceCounter();
            cpuPercentCounter.CategoryName = "Processor";
            cpuPercentCounter.CounterName = "% Processor Time";
            // The _Total instance adds up all processors, so the bar shows overall load on a 0 to
            // 100 scale rather than one core.
            cpuPercentCounter.InstanceName = "_Total";
        }
        #endregion

        public PerfomanceCounterStatus GetPerfomanceCounterStatus()
        {
            PerfomanceCounterStatus perfomanceCounterStatus = PerfomanceCounterStatus.Ready;
            try
            {
                // Reading RawValue forces the counter to open, so a missing, disabled or forbidden
                // counter surfaces here as an exception; the value itself is discarded.
                Int64 val = cpuPercentCounter.RawValue;
                perfomanceCounterStatus = PerfomanceCounterStatus.Ready;
            }
            catch (InvalidOperationException ex)
            {
                LoggerProxy.LogException(Resource.PerfmonInvalid, ex);
                perfomanceCounterStatus = PerfomanceCounterStatus.InvalidOperation;
            }
            catch (PlatformNotSupportedException ex)
            {
                LoggerProxy.LogException(Resource.PerfmonNotSupported, ex);
                perfomanceCounterStatus = PerfomanceCounterStatus.NotSupported;
            }
            catch (UnauthorizedAccessException ex)
            {
                LoggerProxy.LogException(Resource.PerfmonAccessIssue, ex);
                perfomanceCounterStatus = PerfomanceCounterStatus.AccessDenied;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                LoggerProxy.LogException(Resource.PerfmonDisabled, ex);
                perfomanceCounterStatus = PerfomanceCounterStatus.Win32Error;
            }
            catch (Exception ex)
            {
                // The catch-all comes last so the specific types above are matched first; any
                // other failure maps to Unknown.
                LoggerProxy.LogException(Resource.PerfmonUnknownError, ex);
                perfomanceCounterStatus = PerfomanceCounterStatus.Unknown;
            }
            return perfomanceCounterStatus;
        }
        /// <summary>
        /// get core utilization
        /// </summary>
        public void CoreUsuage()
        {
            // The loop never exits; an exception in one pass is logged and the next pass begins.
            while (true)
            {
                // Convert.ToInt32 rounds to the nearest integer, with ties going to even: 37.6
                // becomes 38 and 12.5 becomes 12.
                try
                {
                    //Get cpu coreutilization
                    UpdateProgressBar(Convert.ToInt32(cpuPercentCounter.NextValue()));

                    double TotalMem = SystemData.SystemMemory;
                    // Used memory is total minus available, so both sources must report the same
                    // unit: a total of 8 and 3 available give 5.
                    double AvailableMem = (new WMIDataProvider()).GetAvailableMemory();
                    double UsedMem = TotalMem - AvailableMem;
                    // The label and the memory bar get the same unrounded value; the bar fills
                    // relative to its own Maximum.
                    UpdateMemoryLabel(UsedMem);
                    UpdateUsedMemPrgBar(UsedMem);
                    // Including the time spent reading, this gives roughly one sample per second.
                    Thread.Sleep(950);
                }
                catch (Exception ex)
                {
                    LoggerProxy.LogException(Resource.Error, ex);
                }
            }
        }


        # region Real Time information data

        #region CpuProgresBar
        /// <summary>
        /// Delegate for updating CPU Utilization Progress bar
        /// </summary>
        /// <param name="value">Current CPU Utilization</param>
        public delegate void ProgressBarDelegate(int value);
        public void UpdateProgressBar(int CoreUtilization)
        {
           
            try
            {
                // On the UI thread the value is set directly. From the sampling thread, the method
                // queues a call to itself with the same value, and that call then takes this first
                // branch.
                if (CoreProgressBar.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
                {
                    CoreProgressBar.Value = CoreUtilization;
                }
                else
                {
                    ProgressBarDelegate del = new ProgressBarDelegate(this.UpdateProgressBar);
                    // BeginInvoke returns at once, so the sampling loop does not wait for the UI
                    // to update.
                    CoreProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Normal, del, CoreUtilization);
                }
            }
            catch (Exception ex)
            {
                LoggerProxy.LogException(Resource.Error, ex);
            }       
        }
        /// <summary>
        /// Delegate for updating used memory progress bar
        /// </summary>      
        public delegate void UsedMemPrgbarDelegate(double memValue);
        public void UpdateUsedMemPrgBar(double memUtilization)
        {
            try
            {
                // Same dispatcher pattern as UpdateProgressBar, with the value kept as a double.
                if (UsedMemPrgBar.Dispatcher.Thread == Thread.CurrentThread)
                {
                    UsedMemPrgBar.Value = memUtilization;
                }
                else
                {
                    UsedMemPrgbarDelegate del = new UsedMemPrgbarDelegate(this.UpdateUsedMemPrgBar);
                    UsedMemPrgBar.Dispatcher.BeginInvoke(DispatcherPriority.Normal, del, memUtilization);
                }
            }
            catch (Exception ex)
            {
                LoggerProxy.LogException(Resource.Error, ex);
            }
        }
        #endregion

        #region AvailableMemoryLable
        /// <summary>
        /// Delegate for updating used memory label
        /// </summary>
        /// <param name="value">current used memory</param>
        public delegate void LabelDelegate(double value);
        public void UpdateMemoryLabel(double CoreMemUtilization)
        {
            try
            {
                if (CoreAvMemLabel.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
                {
                    CoreAvMemLabel.Content = string.Format(Resource.GBFormat, CoreMemUtilization);
                }
                else
                {
                    LabelDelegate del = new LabelDelegate(this.UpdateMemoryLabel);
                    // An error raised while the queued call runs on the UI thread is caught and
                    // logged by that call's own try block.
                    CoreAvMemLabel.Dispatcher.BeginInvoke(DispatcherPriority.Normal, del, CoreMemUtilization);
                }
            }
            catch (Exception ex)
            {
                LoggerProxy.LogException(Resource.Error, ex);
            }
        }
        #endregion
        #endregion <Real Time information data>       

    }
}
