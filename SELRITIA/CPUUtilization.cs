/*
 * Drives one live load gauge per logical processor from a polling loop that blocks the thread
 * calling CoreCPUUtilization. That method builds one "% Processor Time" counter per processor,
 * probes the first with GetPerfomanceCounterStatus, and then calls UpdateCPUUtilization until it
 * returns false. A null counter list is the state the two read paths share. While the list exists,
 * counter values are pushed to the gauges about once a second. Once the list is dropped, each pass
 * takes two raw WMI samples two seconds apart and derives the load from them. Every gauge write
 * goes through UpdateCoreUtilProgressBar, so it can run from any thread.
 */
using Intel.SELRITIA.CustomControls;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.PerformanceMonitoring;
using Intel.SELRITIA.Properties;
using Intel.SELRITIA.StressTestWrapper;
using Intel.SELRITIA.Utilities;
using Intel.SELRITIA.Windows;
using PerTuneLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Intel.SELRITIA
{
  public class CPUUtilization
  {
    /// <summary>
    /// Gauges indexed in step with processor numbers; on the counter path this list must hold at
    /// least ProcessorCount entries.
    /// </summary>
    protected List<ProcessorCore> m_objCoreUtilList;
    /// <summary>
    /// Null selects the WMI sampling path in UpdateCPUUtilization, which checks it on every pass.
    /// </summary>
    protected List<PerformanceCounter> m_objPerformanceCounterList = null;

    public CPUUtilization(List<ProcessorCore> objCoreUtilList)
    {
      m_objCoreUtilList = objCoreUtilList;
      m_objPerformanceCounterList = null;
    }

    public void CoreCPUUtilization()
    {
      m_objPerformanceCounterList = new List<PerformanceCounter>();

      for (int i = 0; i < SystemInformation.SystemData.ProcessorCount; ++i)
      {
        PerformanceCounter objPerfCounter = new PerformanceCounter();

        objPerfCounter.CategoryName = "Processor";
        objPerfCounter.CounterName = "% Processor Time";
        // Processor category instances are named by processor number, so "0", "1", ... give one
        // counter per logical processor.
        objPerfCounter.InstanceName = i.ToString();

        m_objPerformanceCounterList.Add(objPerfCounter);
      }

      // The returned status is ignored here; what matters is that a failed probe nulls the list
      // before the first pass.
      GetPerfomanceCounterStatus();

      // The counter path always returns true, so this loop ends only when the WMI path fails.
      while (UpdateCPUUtilization())
      {
      }
    }

    /// <summary>
    /// Probes with one read of the first counter's RawValue and maps the exception type to a
    /// status. It returns Unknown without probing when the list is null or empty.
    /// </summary>
    public PerfomanceCounterStatus GetPerfomanceCounterStatus()
    {
      PerfomanceCounterStatus osStatus = PerfomanceCounterStatus.Ready;

      osStatus = PerfomanceCounterStatus.Unknown;

      if (m_objPerformanceCounterList == null)
      {
        return osStatus;
      }

      if (m_objPerformanceCounterList.Count == 0)
      {
        return osStatus;
      }

      try
      {
        long nValue = m_objPerformanceCounterList[0].RawValue;
        
        osStatus = PerfomanceCounterStatus.Ready;
      }
      catch (InvalidOperationException Ex)
      {
        LoggerProxy.LogException(Resource.PerfmonInvalid, Ex );
        osStatus = PerfomanceCounterStatus.InvalidOperation;
      }
      catch (PlatformNotSupportedException Ex)
      {
        LoggerProxy.LogException(Resource.PerfmonNotSupported, Ex );
        osStatus = PerfomanceCounterStatus.NotSupported;
      }
      catch (UnauthorizedAccessException Ex )
      {
        LoggerProxy.LogException(Resource.PerfmonAccessIssue, Ex );
        osStatus = PerfomanceCounterStatus.AccessDenied;

      }
      catch (System.ComponentModel.Win32Exception Ex)
      {
        LoggerProxy.LogException(Resource.PerfmonDisabled, Ex );
        osStatus = PerfomanceCounterStatus.Win32Error;
      }
      catch (Exception Ex )
      {
        LoggerProxy.LogException(Resource.PerfmonUnknownError, Ex );
        osStatus = PerfomanceCounterStatus.Unknown;
      }

      // Dropping the list makes every later UpdateCPUUtilization call sample WMI instead.
      if( osStatus != PerfomanceCounterStatus.Ready )
      {
        m_objPerformanceCounterList = null;
      }

      return osStatus;
    }


    public delegate void CoreProgressBarDelegate(long value, ProcessorCore pbCoreUtil);

    /// <summary>
    /// On the gauge's own thread it sets Value directly. From any other thread it queues this same
    /// method on the gauge's dispatcher, passing the value and gauge as its two arguments, and
    /// there it takes the direct branch. The queued call runs later, so the gauge changes after
    /// this returns.
    /// </summary>
    public void UpdateCoreUtilProgressBar(long CoreUtilization, ProcessorCore pbCoreUtil)
    {
      try
      {
        //Update the progess bar if it is on the same thread;
        if (pbCoreUtil.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
        {
          pbCoreUtil.Value = CoreUtilization;
        }
        else
        {
          //Update the progess bar through the delegate it uses so we can update the progess bar but still be on a different thread..
          CoreProgressBarDelegate oDel = new CoreProgressBarDelegate(UpdateCoreUtilProgressBar);
          object[] args = { pbCoreUtil };
          pbCoreUtil.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, oDel, CoreUtilization, args);
        }
      }
      catch (Exception Ex)
      {
        LoggerProxy.LogException(Resource.Error, Ex);
      }
    }

    /// <summary>
    /// Returns true to keep CoreCPUUtilization polling and false to stop it; each call performs one
    /// sampling pass.
    /// </summary>
    bool UpdateCPUUtilization()
    {
      const int INTERVALSLEEPMS = 1000;
      // 950 ms plus the time spent reading all counters keeps each pass close to one second.
      const int NEXTVALUESLEEPMS = INTERVALSLEEPMS - 50;

      int index = 0;

      // Core Utilization thru perfmon
      if (m_objPerformanceCounterList != null)
      {
        try
        {
          for (index = 0; index < SystemInformation.SystemData.ProcessorCount; index++)
          {
            // NextValue reports the average over the time since the previous call on that counter,
            // so the sleep below sets the averaging window; the value is rounded to a whole
            // percent.
            UpdateCoreUtilProgressBar(Convert.ToInt64(m_objPerformanceCounterList[index].NextValue()), m_objCoreUtilList[index]);
          }

          Thread.Sleep(NEXTVALUESLEEPMS);
        }
        catch (Exception Ex)
        {
          LoggerProxy.LogException(Resource.Error, Ex );
        }

        return true;
      }

      // If the above perfmon counter stuff fails, perform in the following manner
      decimal[] pfCPUUtilization = new decimal[m_objCoreUtilList.Count];
      long[] pNProcessorTime1 = new long[m_objCoreUtilList.Count];
      long[] pOTimeStamp1 = new long[m_objCoreUtilList.Count];
      long[] pNProcessorTime2 = new long[m_objCoreUtilList.Count];
      long[] pOTimeStamp2 = new long[m_objCoreUtilList.Count];

      for (index = 0; index < m_objCoreUtilList.Count; index++)
      {
        // -1 marks a core that received no second sample; its gauge is then left unchanged.
        pfCPUUtilization[index] = -1;
        pNProcessorTime1[index] = 0;
        pOTimeStamp1[index] = 0;
        pNProcessorTime2[index] = 0;
        pOTimeStamp2[index] = 0;
      }

      try
      {
        ManagementObjectSearcher objManagementReader = new ManagementObjectSearcher("root\\CIMV2",
          "SELECT * FROM Win32_PerfRawData_PerfOS_Processor");

        index = 0;
        foreach (ManagementObject objMO in objManagementReader.Get())
        {
          pNProcessorTime1[index] = Convert.ToInt64(objMO["PercentProcessorTime"]);
          pOTimeStamp1[index] = Convert.ToInt64(objMO["TimeStamp_Sys100NS"]);

          // Stops after the row at index Count - 2, so the last row the query returns is never
          // read; Get() runs the query again just to obtain that count.
          if (index == (objManagementReader.Get().Count - 2))
            break;
          index++;
        }

        // Both samples must be taken over the same window; the deltas below cover these two
        // seconds plus the query time.
        Thread.Sleep(2000);

        objManagementReader = new ManagementObjectSearcher("root\\CIMV2",
          "SELECT * FROM Win32_PerfRawData_PerfOS_Processor");

        index = 0;
        foreach (ManagementObject objMO in objManagementReader.Get())
        {
          pNProcessorTime2[index] = Convert.ToInt64(objMO["PercentProcessorTime"]);
          pOTimeStamp2[index] = Convert.ToInt64(objMO["TimeStamp_Sys100NS"]);

          pNProcessorTime2[index] = pNProcessorTime2[index] - pNProcessorTime1[index];

          pOTimeStamp2[index] = pOTimeStamp2[index] - pOTimeStamp1[index];

          // The raw counter delta is treated as idle time over the elapsed 100 ns units, e.g.
          // 15,000,000 idle over 20,000,000 elapsed gives (1 - 0.75) * 100 = 25 percent.
          pfCPUUtilization[index] = (1 - Convert.ToDecimal(pNProcessorTime2[index]) /
                                     Convert.ToDecimal(pOTimeStamp2[index])) * 100;

          if (index == (objManagementReader.Get().Count - 2))
            break;
          index++;
        }

        /*Update the CPU utilization for CPU's(Even though number of CPU(s) = 1 for single core CPU and 
         * number of CPU(s) = 2 for dual core) Is for better readability of code 
         * OO architecture can be changed for better handling of dual core*/

        index = 0;
        for (index = 0; index < m_objCoreUtilList.Count; index++)
        {
          if (pfCPUUtilization[index] != -1)
            UpdateCoreUtilProgressBar(Convert.ToInt64(pfCPUUtilization[index]), m_objCoreUtilList[index]);
        }
      }
      catch (ThreadAbortException)
      {
        // Nothing to do, handle Abort exceptions
      }
      catch (ManagementException Ex)
      {
        LoggerProxy.LogException(Resource.Error, Ex);
        // Any WMI failure returns false, which ends the polling loop in CoreCPUUtilization.
        return false;
      }
      catch (Exception Ex)
      {
        LoggerProxy.LogException(Resource.Error, Ex);
        return false;
      }
      // A ThreadAbortException also reaches this point, but the runtime raises it again at the end
      // of its catch block, so the loop still ends.
      return true;
    }
  }
}
