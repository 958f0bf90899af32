/*
 * Builds a hardware monitoring window. The constructor labels the fan boxes, takes the hardware
 * monitor reader from the tuning client when a read-only view exists, and rebuilds the core panel
 * with one ProcessorCore control per processor. When the window loads, a background thread starts
 * feeding those core controls. Each voltage and fan meter the service reports is then wrapped in a
 * sensor, connected, and recorded in a shared sensor list. Every meter is tried in its own try
 * block, so one failing meter shows an error dialog and the others are still connected. Closing
 * disconnects every recorded sensor, aborts the CPU thread and raises OnMonitoringClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.SELRITIA.CustomControls;
using Intel.SELRITIA.Tuning;
using Intel.SELRITIA.WPF_Controls;
using Intel.SELRITIA.Windows;
using Intel.SELRITIA.Sensors;
using Intel.PerfTune.Client;
using Intel.PerfTune.Public;
using Intel.SELRITIA;
using Intel.SELRITIA.SystemInformation;
using Intel.SELRITIA.Utilities;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.Windows
{
    public partial class Monitoring : Intel.SELRITIA.Windows.Palette
    {
        /// <summary>
        /// Reader for the service's meters. It stays null when the client has no read-only view,
        /// and MonitorWindow_Loaded checks for that before connecting anything.
        /// </summary>
        private IHardwareMonitorReader m_objHardwareMonitor;

        /// <summary>
        /// Fan speed gauges
        /// </summary>
        private FanSpeedIndicator m_objCPUFanSpeedIndicator;
        private FanSpeedIndicator m_objChassis1FanSpeedIndicator;
        private FanSpeedIndicator m_objChassis2FanSpeedIndicator;
        private FanSpeedIndicator m_objAuxiliaryFanSpeedIndicator;

        /// <summary>
        /// Background thread running CPUUtilization.CoreCPUUtilization. It is set by
        /// StartCPUMonitoringThread and aborted in MonitorWindow_Closing.
        /// </summary>
        private Thread m_objCPUThread;
        /// <summary>
        /// Holds the most recent error dialog. Each failure replaces it, and ShowDialog blocks the
        /// calling code until the user dismisses the dialog.
        /// </summary>
        private ErrorWindow m_objErrorWindow;
        /// <summary>
        /// Every sensor connected by ConnectVoltageMeter and ConnectFanSpeedIndicators, kept so
        /// that MonitorWindow_Closing can disconnect each one. It is created in
        /// MonitorWindow_Loaded, so it is null until the window has loaded.
        /// </summary>
        private List<ISensor> m_objSensorList;
        /// <summary>
        /// Raised as the last step of MonitorWindow_Closing, after the sensors and the CPU thread
        /// have been released.
        /// </summary>
        public event MonitoringClose OnMonitoringClose;

        /// <summary>
        /// Prepares only the parts that do not need the service connection: the fan labels, the
        /// monitor reader and the core controls. Meters are connected later, in
        /// MonitorWindow_Loaded.
        /// </summary>
        public Monitoring(PerfTuneClient client)
            : base(client, "Monitoring", "Monitoring.htm")
        {
            InitializeComponent();

            // Set the text for the fan boxes.
            x_CPUFanName.Text = Resource.CPU_FAN_NAME;
            x_InletFanName.Text = Resource.INLET_FAN_NAME;
            x_OutletFanName.Text = Resource.OUTLET_FAN_NAME;
            x_AuxilliaryFanName.Text = Resource.AUX_FAN_NAME;

            // Without a read-only view the reader stays null, and MonitorWindow_Loaded then
            // reports the error and closes the window.
            if (m_objPerfTuneClient.PerfTuneReadOnly != null)
                m_objHardwareMonitor = m_objPerfTuneClient.PerfTuneReadOnly.HardwareMonitor;

            // Drops the core controls declared in the markup so the panel holds exactly one
            // control per processor, in order. StartCPUMonitoringThread relies on child index i
            // being core i+1. For example, with 8 processors the children are Core1 to Core8 at
            // indexes 0 to 7.
            CorePanel.Children.Clear();
            for (int i = 0; i < SystemData.ProcessorCount; i++)
            {
                ProcessorCore oCore = new ProcessorCore(i + 1);
                oCore.Name = "Core" + (i + 1);
                oCore.HorizontalAlignment = HorizontalAlignment.Right;
                CorePanel.Children.Add(oCore);
            }
        }

        /// <summary>
        /// Collects the ProcessorCore controls by position from CorePanel and hands them to
        /// CPUUtilization, whose CoreCPUUtilization method runs on a new thread. The index and cast
        /// assume the panel still holds exactly SystemData.ProcessorCount ProcessorCore children,
        /// as the constructor built them.
        /// </summary>
        private void StartCPUMonitoringThread()
        {
            List<ProcessorCore> processor_core_list = new List<ProcessorCore>();
            for (int i = 0, iCount = SystemData.ProcessorCount; i < iCount; i++)
            {
                processor_core_list.Add((ProcessorCore)CorePanel.Children[i]);
            }

            CPUUtilization objCPU = new CPUUtilization(processor_core_list);
            m_objCPUThread = new Thread(new ThreadStart(objCPU.CoreCPUUtilization));
            // As a background thread, it does not keep the process alive once the foreground
            // threads have ended.
            m_objCPUThread.IsBackground = true;
            m_objCPUThread.Start();
        }

        /// <summary>
        /// Clears both voltage panels, then adds a VoltageMeter row for each of seven meter types
        /// only when the service returns a meter for that type. Board voltages go to
        /// spHardwareVoltage and power-supply voltages go to spPowerVoltage, in the order tried
        /// here, so a missing meter leaves no row and the later rows move up. In each try block, an
        /// exception is logged and shown in a modal ErrorWindow, and then the next meter is tried.
        /// </summary>
        private void ConnectVoltageMonitors()
        {
            LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Attempting to connect the voltage monitors to the voltage parameters in the XTU service.");
            // Remove the original hardcoded voltage readings.
            spHardwareVoltage.Children.Clear();
            spPowerVoltage.Children.Clear();

            try
            {
                // Hardware voltage monitors
                if (m_objHardwareMonitor.GetMeter(MeterTypes.Voltage_CPU) == null)
                {
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Failed to connect the CPU voltage monitor.");
                }
                else
                {
                    // The VoltageMeter is built first so that its Min, Max, Value and pbar parts
                    // can be passed to the VoltageMonitor inside ConnectVoltageMeter.
                    ConnectVoltageMeter(MeterTypes.Voltage_CPU, new VoltageMeter("CPU Voltage"), spHardwareVoltage);
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Successfully connected the CPU voltage monitor.");
                }
            }
            catch (Exception oException)
            {
                LoggerProxy.LogException(Resource.Error, oException);
                m_objErrorWindow = new ErrorWindow(Resource.ErrorHardwareMonitorConnecting, oException);
                m_objErrorWindow.ShowDialog();
            }

            try
            {
                if (m_objHardwareMonitor.GetMeter(MeterTypes.Voltage_MCH_VCC) == null)
                {
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Failed to connect the MCH voltage indicator to the Voltage_MCH_VCC meter in the XTU service.");
                }
                else
                {
                    ConnectVoltageMeter(MeterTypes.Voltage_MCH_VCC, new VoltageMeter("MCH Voltage"), spHardwareVoltage);
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Successfully connected the MCH voltage monitor to the Voltage_MCH_VCC meter in the XTU service.");
                }
            }
            catch (Exception oException)
            {
                LoggerProxy.LogException(Resource.Error, oException);
                m_objErrorWindow = new ErrorWindow(Resource.ErrorHardwareMonitorConnecting, oException);
                m_objErrorWindow.ShowDialog();
            }

            try
            {
                if (m_objHardwareMonitor.GetMeter(MeterTypes.Voltage_IOH_VCC) == null)
                {
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Failed to connect the IOH voltage monitor.");
                }
                else
                {
                    ConnectVoltageMeter(MeterTypes.Voltage_IOH_VCC, new VoltageMeter("IOH Voltage"), spHardwareVoltage);
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Successfully connected the UnCore voltage monitor.");
                }
            }
            catch (Exception oException)
            {
                LoggerProxy.LogException(Resource.Error, oException);
                m_objErrorWindow = new ErrorWindow(Resource.ErrorHardwareMonitorConnecting, oException);
                m_objErrorWindow.ShowDialog();
            }

            try
            {
                if (m_objHardwareMonitor.GetMeter(MeterTypes.Voltage_Uncore) == null)
                {
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Failed to connect the Uncore voltage monitor.");
                }
                else
                {
                    ConnectVoltageMeter(MeterTypes.Voltage_Uncore, new VoltageMeter("Uncore Voltage"), spHardwareVoltage);
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Successfully connected the Uncore voltage monitor.");
                }
            }
            catch (Exception oException)
            {
                LoggerProxy.LogException(Resource.Error, oException);
                m_objErrorWindow = new ErrorWindow(Resource.ErrorHardwareMonitorConnecting, oException);
                m_objErrorWindow.ShowDialog();
            }

            // Power Supply voltage monitors
            try
            {
                if (m_objHardwareMonitor.GetMeter(MeterTypes.Voltage_12) == null)
                {
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Failed to connect the +12 voltage indicator to the Voltage_12 meter in the XTU service.");
                }
                else
                {
                    ConnectVoltageMeter(MeterTypes.Voltage_12, new VoltageMeter("+12 V"), spPowerVoltage);
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Successfully connected the +12 voltage monitor to the Voltage_12 meter in the XTU service.");
                }
            }
            catch (Exception oException)
            {
                LoggerProxy.LogException(Resource.Error, oException);
                m_objErrorWindow = new ErrorWindow(Resource.ErrorHardwareMonitorConnecting, oException);
                m_objErrorWindow.ShowDialog();
            }

            try
            {
                if (m_objHardwareMonitor.GetMeter(MeterTypes.Voltage_5) == null)
                {
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Failed to connect the +5 voltage indicator to the Voltage_5 meter in the XTU service.");
                }
                else
                {
                    ConnectVoltageMeter(MeterTypes.Voltage_5, new VoltageMeter("+5 V"), spPowerVoltage);
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Successfully connected the +5 voltage monitor to the Voltage_5 meter in the XTU service.");
                }
            }
            catch (Exception oException)
            {
                LoggerProxy.LogException(Resource.Error, oException);
                m_objErrorWindow = new ErrorWindow(Resource.ErrorHardwareMonitorConnecting, oException);
                m_objErrorWindow.ShowDialog();
            }

            try
            {
                if (m_objHardwareMonitor.GetMeter(MeterTypes.Voltage_3P3) == null)
                {
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Failed to connect the +3P3 voltage indicator to the Voltage_12 meter in the XTU service.");
                }
                else
                {
                    ConnectVoltageMeter(MeterTypes.Voltage_3P3, new VoltageMeter("+3.3 V"), spPowerVoltage);
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Successfully connected the +3P3 voltage monitor to the Voltage_3P3 meter in the XTU service.");
                }
            }
            catch (Exception oException)
            {
                LoggerProxy.LogException(Resource.Error, oException);
                m_objErrorWindow = new ErrorWindow(Resource.ErrorHardwareMonitorConnecting, oException);
                m_objErrorWindow.ShowDialog();
            }

            LoggerProxy.LogDebugMessage("Monitoring.ConnectVoltageMonitors", "Successfully connected the voltage monitors to the voltage parameters in the XTU service.");
        }

        /// <summary>
        /// Hands the given meter's Min, Max, Value and pbar parts to a new VoltageMonitor for
        /// meterType and connects it. It then records the monitor in m_objSensorList for
        /// disconnection on close, and only after that adds the meter to parent. If Connect throws,
        /// the sensor is not recorded, no row appears, and the exception reaches the caller's try
        /// block. It needs m_objSensorList to exist, so it can only run after MonitorWindow_Loaded
        /// creates the list.
        /// </summary>
        private void ConnectVoltageMeter(MeterTypes meterType, VoltageMeter voltageMeter, StackPanel parent)
        {
            VoltageMonitor voltageMonitor = new VoltageMonitor(m_objPerfTuneClient, m_objHardwareMonitor, meterType, voltageMeter.Min, voltageMeter.Max, voltageMeter.Value, voltageMeter.pbar);
            voltageMonitor.Connect();
            m_objSensorList.Add(voltageMonitor);
            parent.Children.Add(voltageMeter);
        }

        /// <summary>
        /// Connects up to four fan indicators, each to its label in the Hardware Status tab. A fan
        /// counts as absent when the service returns no meter, or a meter whose MeterType is
        /// Fan_Undefined. In that case its label is left as it is and its indicator field stays
        /// null. Each fan has its own try block, so one failure shows a dialog and the remaining
        /// fans still proceed.
        /// </summary>
        private void ConnectFanSpeedIndicators()
        {
            LoggerProxy.LogDebugMessage("Monitoring.ConnectFanSpeedIndicators", "Attempting to connect the fan speed indicators to the fan speed parameters in the XTU service.");
            // Fan indicators
            try
            {
                // The second GetMeter call runs only when the first one returned a meter, because
                // || short-circuits.
                if (m_objHardwareMonitor.GetMeter(MeterTypes.Fan_CPU) == null || m_objHardwareMonitor.GetMeter(MeterTypes.Fan_CPU).MeterType == MeterTypes.Fan_Undefined)
                {
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectFanSpeedIndicators", "Failed to connect the CPU fan speed indicator to the Fan_CPU meter in the XTU service.");
                }
                else
                {
                    m_objCPUFanSpeedIndicator = new FanSpeedIndicator(m_objPerfTuneClient, m_objHardwareMonitor, MeterTypes.Fan_CPU, lblCPUFan);
                    m_objCPUFanSpeedIndicator.Connect();
                    // Recorded here so that MonitorWindow_Closing disconnects it along with the
                    // voltage sensors.
                    m_objSensorList.Add(m_objCPUFanSpeedIndicator);
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectFanSpeedIndicators", "Successfully connected the CPU fan speed indicator to the Fan_CPU meter in the XTU service.");
                }
            }
            catch (Exception oException)
            {
                LoggerProxy.LogException(Resource.Error, oException);
                m_objErrorWindow = new ErrorWindow(Resource.ErrorHardwareMonitorConnecting, oException);
                m_objErrorWindow.ShowDialog();
            }

            try
            {
                if (m_objHardwareMonitor.GetMeter(MeterTypes.Fan_Chassis_Inlet) == null || m_objHardwareMonitor.GetMeter(MeterTypes.Fan_Chassis_Inlet).MeterType == MeterTypes.Fan_Undefined)
                {
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectFanSpeedIndicators", "Failed to connect the inlet fan speed indicator to the Fan_CHASSIS_INLET meter in the XTU service.");
                }
                else
                {
                    m_objChassis1FanSpeedIndicator = new FanSpeedIndicator(m_objPerfTuneClient, m_objHardwareMonitor, MeterTypes.Fan_Chassis_Inlet, lblChassis1);
                    m_objChassis1FanSpeedIndicator.Connect();
                    m_objSensorList.Add(m_objChassis1FanSpeedIndicator);
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectFanSpeedIndicators", "Successfully connected the inlet fan speed indicator to the Fan_CHASSIS_INLET meter in the XTU service.");
                }
            }
            catch (Exception oException)
            {
                LoggerProxy.LogException(Resource.Error, oException);
                m_objErrorWindow = new ErrorWindow(Resource.ErrorHardwareMonitorConnecting, oException);
                m_objErrorWindow.ShowDialog();
            }

            try
            {
                if (m_objHardwareMonitor.GetMeter(MeterTypes.Fan_Chassis_Outlet) == null || m_objHardwareMonitor.GetMeter(MeterTypes.Fan_Chassis_Outlet).MeterType == MeterTypes.Fan_Undefined)
                {
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectFanSpeedIndicators", "Failed to connect the outlet fan speed indicator to the Fan_CHASSIS_OUTLET meter in the XTU service.");
                }
                else
                {
                    m_objChassis2FanSpeedIndicator = new FanSpeedIndicator(m_objPerfTuneClient, m_objHardwareMonitor, MeterTypes.Fan_Chassis_Outlet, lblChassis2);
                    m_objChassis2FanSpeedIndicator.Connect();
                    m_objSensorList.Add(m_objChassis2FanSpeedIndicator);
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectFanSpeedIndicators", "Successfully connected the outlet fan speed indicator to the Fan_CHASSIS_OUTLET meter in the XTU service.");
                }
            }
            catch (Exception oException)
            {
                LoggerProxy.LogException(Resource.Error, oException);
                m_objErrorWindow = new ErrorWindow(Resource.ErrorHardwareMonitorConnecting, oException);
                m_objErrorWindow.ShowDialog();
            }

            try
            {
                if (m_objHardwareMonitor.GetMeter(MeterTypes.Fan_AUX) == null || m_objHardwareMonitor.GetMeter(MeterTypes.Fan_AUX).MeterType == MeterTypes.Fan_Undefined)
                {
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectFanSpeedIndicators", "Failed to connect the auxiliary fan speed indicator to the Fan_AUX meter in the XTU service.");
                }
                else
                {
                    m_objAuxiliaryFanSpeedIndicator = new FanSpeedIndicator(m_objPerfTuneClient, m_objHardwareMonitor, MeterTypes.Fan_AUX, lblAuxFan);
                    m_objAuxiliaryFanSpeedIndicator.Connect();
                    m_objSensorList.Add(m_objAuxiliaryFanSpeedIndicator);
                    LoggerProxy.LogDebugMessage("Monitoring.ConnectFanSpeedIndicators", "Successfully connected the auxiliary fan speed indicator to the Fan_AUX meter in the XTU service.");
                }
            }
            catch (Exception oException)
            {
                LoggerProxy.LogException(Resource.Error, oException);
                m_objErrorWindow = new ErrorWindow(Resource.ErrorHardwareMonitorConnecting, oException);
                m_objErrorWindow.ShowDialog();
            }
            LoggerProxy.LogDebugMessage("Monitoring.ConnectFanSpeedIndicators", "Successfully connected the fan speed indicators to the fan speed parameters in the XTU service.");
        }

        /// <summary>
        /// Runs once the window is shown. It logs feature usage the first time, starts the CPU
        /// thread, creates the sensor list, connects the voltage and fan meters, and finally
        /// removes the Event Alerting tab. The sensor list must exist before the Connect methods
        /// run, because both of them add to it.
        /// </summary>
        private void MonitorWindow_Loaded(Object objSender, RoutedEventArgs objEventArgs)
        {
            // The usage entry is written only while m_bWindowLoadedLogged is false. The flag is
            // then set, so later Loaded events skip the entry.
            if (!m_bWindowLoadedLogged)
            {
                FeatureUsageLog.LogFeatureUsage("SELRITIA." + "Monitoring");
                m_bWindowLoadedLogged = true;
            }

            // Start the CPU Utilization monitoring thread.
            StartCPUMonitoringThread();

            // Created before the null check, so MonitorWindow_Closing finds a list to walk even
            // when the service is missing and the window closes at once.
            m_objSensorList = new List<ISensor>();

            // Make sure the hardware monitor service is actually there.
            if (m_objHardwareMonitor == null)
            {
                LoggerProxy.LogErrorMessage(Resource.ErrorHardwareMonitorConnecting, Resource.ErrorHardwareMonitorConnecting);
                // The dialog is modal, so Close runs only after the user dismisses it. The return
                // then skips the connect step and the tab removal.
                m_objErrorWindow = new ErrorWindow(Resource.ErrorHardwareMonitorConnecting, "");
                m_objErrorWindow.ShowDialog();
                Close();
                return;
            }
            
            // Both Connect methods catch errors per meter, so this outer handler only sees errors
            // raised outside those blocks, such as while clearing the panels or logging.
            try
            {
                ConnectVoltageMonitors();
                ConnectFanSpeedIndicators();
            }
            catch (Exception oException)
            {
                LoggerProxy.LogException(Resource.Error, oException);
                m_objErrorWindow = new ErrorWindow(Resource.ErrorHardwareMonitorConnecting, oException);
                m_objErrorWindow.ShowDialog();
                // Unlike the null-reader case, there is no return here, so the tab removal below
                // still runs after Close.
                Close();
            }

            //SmackOver Supported
            LoggerProxy.LogDebugMessage("Monitoring.MonitorWindow_Loaded", "Hiding smackover supported UI components.");

            //Alerting Supported
            LoggerProxy.LogDebugMessage("Monitoring.MonitorWindow_Loaded", "Hiding alerting components.");
            // Removing the Event Alerting tab from MonitoringTabs makes none of its alert controls
            // reachable for the rest of the window's life.
            MonitoringTabs.Items.Remove(tabEventAlerting);
        }

        /// <summary>
        /// Close raises the Closing event, so sensors and the CPU thread are released in
        /// MonitorWindow_Closing.
        /// </summary>
        private void CloseButton_Click(Object objSender, RoutedEventArgs objEventArgs)
        {
            Close();
        }

        /// <summary>
        /// Shows the Alert Options grid, whose controls sit inside the Event Alerting tab that
        /// MonitorWindow_Loaded removes.
        /// </summary>
        private void Event_Alerting_Options_Click(Object objSender, RoutedEventArgs objEventArgs)
        {
            EventAlertOptions.Visibility = Visibility.Visible;
        }

        private void Logging_Options_Click(Object objSender, RoutedEventArgs objEventArgs)
        {
        }

        /// <summary>
        /// Hidden, unlike Collapsed, keeps the grid's layout space while making it invisible.
        /// </summary>
        private void EventAlertOptionsCancelButton_Click(Object objSender, RoutedEventArgs objEventArgs)
        {
            EventAlertOptions.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Both drag handlers call DragMove, which moves the borderless window while the left mouse
        /// button is held down. DragMove requires that button to be pressed, which holds inside a
        /// MouseLeftButtonDown handler.
        /// </summary>
        private void window_background_MouseLeftButtonDown(Object objSender, MouseButtonEventArgs objEventArgs)
        {
            this.DragMove();
        }

        private void window_elements_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            this.DragMove();
        }

        /// <summary>
        /// Releases resources when the window closes. It disconnects each recorded sensor, skipping
        /// null entries, then aborts the CPU thread, and finally raises OnMonitoringClose. A
        /// failure while aborting is only logged, so the close event is still raised afterwards.
        /// </summary>
        private void MonitorWindow_Closing(Object objSender, CancelEventArgs objEventArgs)
        {
            foreach (ISensor Sensor in m_objSensorList)
            {
                if (Sensor != null)
                    Sensor.Disconnect();
            }

            try
            {
                // Thread.Abort raises a ThreadAbortException on the monitoring thread. A null
                // field means StartCPUMonitoringThread never ran.
                if (m_objCPUThread != null)
                    m_objCPUThread.Abort();
            }
            catch (Exception oException)
            {
                LoggerProxy.LogException(Resource.Error, oException);
            }

            OnMonitoringClose();
        }
    }
}
