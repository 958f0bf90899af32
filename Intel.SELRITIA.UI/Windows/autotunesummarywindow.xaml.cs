/*
 * Shows and logs the outcome of an auto tuning session. When the window loads, it takes the auto
 * tune manager and status from the "observableTuning" resource and closes at once unless the
 * status is Successful or Failed. GetAutoTuneSummaryItems builds three fixed knob lists,
 * Processor, Bus and Memory, and fills each item's active, default and pre-tune values from the
 * tuning manager. Loaded turns the filled items into result grids, and the Closing handler fetches
 * them again to write the same table to a log file before removing the auto tune shortcut.
 * _AutoTuneStatus, set in Loaded, is the state the log writer depends on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Intel.SELRITIA.Tuning;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.SELRITIA.UI.Controls;
using Intel.SELRITIA.UI.Windows;
using System.Text;
using Intel.SELRITIA.Logging;
using System.Windows.Controls.Primitives;
using System.Linq;
using Label = System.Windows.Controls.Label;

namespace Intel.SELRITIA.UI.Windows
{
    public partial class AutoTuneSummaryWindow : WindowBase
    {
        /// <summary>
        /// Set in Loaded from the resource, and Loaded closes the window if the lookup fails, so
        /// the rest of Loaded can assume it is non-null.
        /// </summary>
        private Tuning.IAutoTuneManager _AutoTuningManager;
        /// <summary>
        /// Shared by Loaded and BuildAutoTuneLogs. BuildAutoTuneLogs writes nothing while it is
        /// null, which is the case when Loaded closed before reading it.
        /// </summary>
        private IAutoTuneStatus _AutoTuneStatus;

        /// <summary>
        /// Marker stored in an item's ValueFormat in place of a format string.
        /// GetAutoTuneSummaryItems compares it case-insensitively and converts such values to True
        /// or False instead of passing it to string.Format.
        /// </summary>
        private const string _TrueFalse = "TrueFalse";

        public AutoTuneSummaryWindow() {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters: the manager must exist before the status is read, and the status must be
        /// Successful or Failed before any rows are built. Calling Close here raises Closing, so
        /// BuildAutoTuneLogs still runs afterwards and writes a log whenever _AutoTuneStatus was
        /// already set.
        /// </summary>
        private void AutoTuneSummaryWindow_Loaded(object sender, RoutedEventArgs e) {
            LoggingManager.Post(AlertType.Information, "AutoTuneSummaryWindow.AutoTuneSummaryWindow_Loaded", "Get auto tuning manager.");

            //Load or retrieve global static TuningManager component
            _AutoTuningManager = TryFindResource("observableTuning") as Tuning.IAutoTuneManager;

            if (_AutoTuningManager == null)
            {
                LoggingManager.Post(AlertType.Error, "AutoTuneSummaryWindow.AutoTuneSummaryWindow_Loaded", "Issue with TuningManager or missing scripts.");
                // Shown modally so the user sees the error before the window closes, and the
                // return keeps the rest of Loaded from running on a null manager.
                var objErrorWindow = new ErrorWindow("Auto Tune", "Error connecting to the Auto Tune interface");
                objErrorWindow.ShowDialog();
                Close();
                return;
            }

            _AutoTuneStatus = _AutoTuningManager.GetAutoTuneStatus();

              // Any other status, or no status at all, closes the window without adding rows. When
              // the status is non-null it stays stored, so the Closing handler still writes a log
              // file for it.
              if (_AutoTuneStatus == null || (_AutoTuneStatus.AutoTuneStatusEnum != AutoTuneStatusEnum.Successful && AutoTuneStatusEnum.Failed != _AutoTuneStatus.AutoTuneStatusEnum))
              {
                  LoggingManager.Post(AlertType.Information,
                                      "Auto Tune Summary",
                                      "Auto Tune Summary window opened without a valid auto tuning state or auto tune status is not successful. Closing the summary window...");
                  Close();
                  return;
              }

              // A failed session keeps the summary open and still lists the knob values; only the
              // heading text changes.
              if (AutoTuneStatusEnum.Failed == _AutoTuneStatus.AutoTuneStatusEnum)
              {
                  SummaryText.Content = "Auto tuning failed!";
              }

              // Exceptions while building rows are logged and swallowed, and the window stays open
              // with whatever rows were added before the failure.
              try
              {
                  var autotuneSessionDateTime = _AutoTuneStatus.SessionStartedDateTime;

                  // format display time span
                  tbTotalElapsedTime.Text = TimeSpanToString(_AutoTuneStatus.ElapsedTime);

                  AutoTuningResultsGrid objResultsGrid = null;

                  // Rebuilds the items from the current tuning values. Null means the
                  // "observableTuning" resource could not be found as a TuningManager.
                  var autoTuneDictionary = GetAutoTuneSummaryItems();

                  if (autoTuneDictionary == null) {
                      LoggingManager.Post(AlertType.Error, "AutoTuneSummaryWindow.AutoTuneSummaryWindow_Loaded", "Issue with getting knobs from TuningManager.");
                      var objErrorWindow = new ErrorWindow("Auto Tune", "Error connecting to the Auto Tune interface");
                      objErrorWindow.ShowDialog();
                      Close();
                      return;
                  }

                  autoTuneDictionary.ToList().ForEach(summaryDictionaryItem =>
                  {
                      // for each knob category, add a header label, each knob in that category and then an empty label for spacing

                      LoggingManager.Post(AlertType.Information, "AutoTuneSummaryWindow.AutoTuneSummaryWindow_Loaded", String.Format("Adding {0} Label", summaryDictionaryItem));

                      var knobGroupLabel = new Label();
                      knobGroupLabel.Content = summaryDictionaryItem.Key;
                      knobGroupLabel.FontWeight = FontWeights.Bold;
                      spAutoTune.Children.Add(knobGroupLabel);

                      summaryDictionaryItem.Value.ToList().ForEach(summaryItem =>
                      {
                          // Items whose ActiveValue is null or empty get no row. This covers knobs
                          // the tuning manager does not report and boolean knobs whose active
                          // value could not be converted.
                          if(!string.IsNullOrEmpty(summaryItem.ActiveValue)) {
                                LoggingManager.Post(AlertType.Information, "CreateResultsGrid", "Adding " + summaryItem.Description);
                                // The grid receives strings that are already formatted, and
                                // OriginalValue may be null when no pre-tune value was recorded.
                                objResultsGrid = new AutoTuningResultsGrid(summaryItem.Description, summaryItem.DefaultValue, summaryItem.OriginalValue, summaryItem.ActiveValue, summaryItem.IsSubItem);
                                spAutoTune.Children.Add(objResultsGrid);
                          } else {
                              LoggingManager.Post(AlertType.Information, "AutoTuneSummaryWindow.AutoTuneSummaryWindow_Loaded", String.Format("Monitor {0} is null", summaryItem.MonitorName));
                          }
                        }
                      );

                      spAutoTune.Children.Add(new Label()); // add a spacer
                  });
              }
              catch (Exception ex)
              {
                  LoggingManager.Post(AlertType.Exception, "Exception during auto tuning logging", ex);
              }
        }

        /// <summary>
        /// DragMove throws InvalidOperationException unless the left button is down, so that case
        /// is logged and the window simply does not move.
        /// </summary>
        void window_elements_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                DragMove();
            }
            catch (InvalidOperationException ex)
            {
                LoggingManager.Post(AlertType.Information, "None primary mouse button pressed", ex);
            }
        }

        /// <summary>
        /// Appends the session's summary table to a text file under the logs folder. It queries the
        /// tuning values again instead of reusing the displayed rows, so the file shows the values
        /// as they stand when the window closes.
        /// </summary>
        private void BuildAutoTuneLogs()
        {
            // Without a status Loaded never reached a valid session, so there is nothing to log.
            if (_AutoTuneStatus == null)
            {
                return;
            }

            LoggingManager.Post(AlertType.Information, "InitializeStreamWriter", "stream writer initialized at start.");
            var autotuneSessionDateTime = _AutoTuneStatus.SessionStartedDateTime;

            var fileDescriptor = new StringBuilder();
            // The file name depends only on the session start time, so closing the summary again
            // for the same session appends to the same file.
            fileDescriptor.AppendFormat(Resource.AutoTuneLogFileName, autotuneSessionDateTime.ToString(Resource.AutoTuneLogFilenNameDateTimeFormat)); // add the current date and time to the log file names

            // The logs folder under the application base directory must already exist, or the
            // FileStream constructor throws; that is logged like a failed write.
            var objFilenamePath = AppDomain.CurrentDomain.BaseDirectory + @"logs\" + fileDescriptor;
            LoggingManager.Post(AlertType.Information, "Auto tune log directory", objFilenamePath);
            // Append keeps earlier summaries for the same session, and Create makes the file when
            // it does not exist yet.
            var fileMode = File.Exists(objFilenamePath) ? FileMode.Append : FileMode.Create;
            StreamWriter sw = null;
            try
            {
                // FileShare.None locks the file against other openers while writing, WriteThrough
                // asks the OS to write through its cache, and 4096 is the FileStream buffer size
                // in bytes.
                sw = new StreamWriter(new FileStream(objFilenamePath, fileMode, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough));
                LoggingManager.Post(AlertType.Information, "InitializeStreamWriter", "stream writer initialized at end.");
                if (sw != null)
                {
                    // The newlines around the dashed rule separate this block from any earlier
                    // summary already appended to the same file.
                    sw.WriteLine("\n--------------------------------------------------------------------------------\n");
                    sw.WriteLine("|---------------------------------|");
                    sw.WriteLine("| Auto Tuning summary information |"); 
                    sw.WriteLine("|---------------------------------|");
                    // The trailing \n in the format string leaves a blank line between the elapsed
                    // time and the table header.
                    sw.WriteLine("Total Elapsed Time: {0}\n", TimeSpanToString(_AutoTuneStatus.ElapsedTime));

                    // table header
                    sw.WriteLine(String.Format("  {0,-34} {1,-10} {2,-10} {3}", "", "Default", "Original", "Active"));

                    // Same source as the window rows, read again at close time; the header above
                    // uses the row widths with an empty first column, so Default, Original and
                    // Active sit over their columns.
                    var autoTuneDictionary = GetAutoTuneSummaryItems();

                    if (autoTuneDictionary == null) {
                        LoggingManager.Post(AlertType.Error, "AutoTuneSummaryWindow.BuildAutoTuneLogs", "Issue with getting knobs from TuningManager.");
                        // The writer is closed in the finally block below.
                        return;
                    }

                    autoTuneDictionary.ToList().ForEach(summaryDictionaryItem =>
                    {
                        // for each autotuning category, print header and each knob in that category

                        sw.WriteLine(summaryDictionaryItem.Key);
                        LoggingManager.Post(AlertType.Information, "AutoTuneSummaryWindow.BuildAutoTuneLogs", String.Format("Adding {0} Label", summaryDictionaryItem));

                        summaryDictionaryItem.Value.ToList().ForEach(summaryItem =>
                        {
                            // Same skip rule as the window: only items with a non-empty active
                            // value get a line.
                            if(!string.IsNullOrEmpty(summaryItem.ActiveValue)) {
                                // Example: "CPU Voltage" with values 1.2, 1.25 and 1.3 gives two
                                // spaces, the 11-character description padded with 23 spaces to
                                // 34, then "1.2" padded to 10 and "1.25" padded to 10, each
                                // followed by one separating space, then 1.3.
                                sw.WriteLine(String.Format("  {0,-34} {1,-10} {2,-10} {3}", summaryItem.Description, summaryItem.DefaultValue, summaryItem.OriginalValue, summaryItem.ActiveValue));
                            }
                            else {
                                LoggingManager.Post(AlertType.Information, "AutoTuneSummaryWindow.BuildAutoTuneLogs", String.Format("Monitor {0} is null", summaryItem.MonitorName));
                            }
                        }
                        );
                    });
                    // Flushing inside the try means an I/O error while writing the buffered text
                    // is caught and logged by the catch below.
                    sw.Flush();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing logs folder, is logged, and the window still
                // closes.
                LoggingManager.Post(AlertType.Exception, "Exception during BuildAutoTuneLogs", ex);
            }
            finally
            {
                try
                {
                    if (sw != null)
                    {
                        sw.Close();
                    }
                }
                catch (IOException)
                {
                    // The file handle is released even when this last flush fails.
                }
            }
        }

        /// <summary>
        /// Close raises Closing, where the log is written and the shortcut removed.
        /// </summary>
        private void CloseAutoTuneSummary(object objSender, RoutedEventArgs objEventArgs)
        {
            Close();
        }

        /// <summary>
        /// Alt+F4 reaches WPF as a system key, so SystemKey is tested instead of Key. The handler
        /// only logs and does not mark the event handled, so the close goes ahead and the shortcut
        /// is removed in Closing.
        /// </summary>
        private void AutoTuneSummaryWindow_KeyDown(object objSender, KeyEventArgs objEventArgs)
        {
            if (objEventArgs.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                LoggingManager.Post(AlertType.Information, "AutoTuneSummaryWindow_KeyDown", "Removing auto tuning restarting shortcut");
            }
        }

        /// <summary>
        /// Runs on every close path, including the early closes in Loaded. The log is written
        /// before the shortcut is removed, and neither step cancels the close.
        /// </summary>
        private void AutoTuneSummaryWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            BuildAutoTuneLogs();
            TaskSchedulerHelper.RemoveAutoTuneShortcut();
        }
        
        /// <summary>
        /// Drops milliseconds and pads each field to two digits. Example: 1 day 2 h 3 min 4 s gives
        /// 01.02:03:04, while 5 h 7 min 9 s gives 05:07:09, because spans under a day omit the day
        /// field.
        /// </summary>
        public static string TimeSpanToString(TimeSpan timeSpan)
        {
            // if time span is greater than 24 hours, print days
            if (timeSpan.Days > 0) {
                return string.Format("{0:00}.{1:00}:{2:00}:{3:00}", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }

            return string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }

        /// <summary>
        /// Builds the three categories fresh on each call and fills their values in place, so
        /// Loaded and BuildAutoTuneLogs each work on their own items. The keys are the category
        /// headings used both on screen and in the log.
        /// </summary>
        private IDictionary<string, IList<AutoTuneSummaryItem>> GetAutoTuneSummaryItems() {
            // Looks up the same resource Loaded used, this time as the concrete TuningManager. If
            // the resource is not one, the method returns null, and both callers treat that as a
            // connection error.
            ITuningManager tuningManager = TryFindResource("observableTuning") as TuningManager;

            if (tuningManager == null)
            {
                return null;
            }

            IDictionary<string, IList<AutoTuneSummaryItem>> autoTuneSummaryItemsDictionary = new Dictionary<string, IList<AutoTuneSummaryItem>>();

            autoTuneSummaryItemsDictionary.Add("Processor", GetProcessorItemsList());
            autoTuneSummaryItemsDictionary.Add("Bus", GetBusItemsList());
            autoTuneSummaryItemsDictionary.Add("Memory", GetMemoryItemsList());

            // Values recorded before tuning started; they become each item's OriginalValue.
            var preAutoTuneStage = AutoTuningHelper.ReadPreAutoTuneStage();

            foreach (var sItem in autoTuneSummaryItemsDictionary.Keys)
            {
                var summaryValues = autoTuneSummaryItemsDictionary[sItem];

                if (summaryValues != null && summaryValues.Count > 0)
                {
                    summaryValues.ToList().ForEach(summaryItem =>
                    {
                        var monitorMapping = summaryItem.MonitorName;
                        // An empty monitor name is resolved by Turbo mode: if TurboModeEnable
                        // exists and converts to true, the name becomes MaxTurboCPUSpeed,
                        // otherwise MaxNonTurboCPUSpeed.
                        if (string.Equals(monitorMapping, "", StringComparison.OrdinalIgnoreCase))
                        {
                            var isTurboModeSupported = tuningManager.HasValue("TurboModeEnable");
                            var isTurboModeEnabled = isTurboModeSupported && Convert.ToBoolean(tuningManager.GetValue("TurboModeEnable").Value);

                            monitorMapping = "MaxNonTurboCPUSpeed";

                            if (isTurboModeEnabled)
                            {
                                monitorMapping = "MaxTurboCPUSpeed";
                            }
                        }

                        // Knobs the manager lacks, or whose value is not an ITuningValue, keep a
                        // null ActiveValue and are later skipped in both the window and the log.
                        var value = tuningManager.HasValue(monitorMapping) ? tuningManager.GetValue(monitorMapping) as ITuningValue : null;
                        if (value != null)
                        {
                            // OriginalValue is set only when this lookup returns a non-null entry;
                            // otherwise it stays null.
                            var preAutoTuneItem = preAutoTuneStage[monitorMapping];
                            // handle boolean string conversion to True or False.
                            if (string.Equals(summaryItem.ValueFormat, _TrueFalse, StringComparison.OrdinalIgnoreCase))
                            {
                                try
                                {
                                    // If this conversion throws, ActiveValue stays null and the
                                    // item is dropped from display. A later failure leaves
                                    // ActiveValue set.
                                    summaryItem.ActiveValue = Convert.ToBoolean(value.Value).ToString();
                                    // The default goes through Convert.ToInt16 first, so a stored
                                    // "1" gives True and "0" gives False.
                                    summaryItem.DefaultValue = Convert.ToBoolean(Convert.ToInt16(value.Metadata["DefaultValue"])).ToString();
                                    if(preAutoTuneItem != null)
                                    {
                                        summaryItem.OriginalValue = Convert.ToBoolean(preAutoTuneItem.Value).ToString();
                                    }
                                }
                                catch(Exception e) {
                                    // Logs all three raw values with the exception. The item keeps
                                    // whatever fields were set before the throw.
                                    LoggingManager.Post(
                                        AlertType.Exception,
                                        "Could not convert the value to boolean",
                                        string.Format(
                                              "From Default Value: {0}, Active Value : {1} pre tune value: {2} \r\n Exception Details:\r\n{3}"
                                            , value.Metadata["DefaultValue"]
                                            , value.Value
                                            , preAutoTuneItem != null ? preAutoTuneItem.Value : null
                                            , e.Message + e.StackTrace
                                        )
                                    );
                                }
                            }
                            else
                            {
                                // The active value is formatted as given, while the default and
                                // original values go through FormatDecimalToString so numeric
                                // formats apply to their text.
                                summaryItem.ActiveValue = string.Format(summaryItem.ValueFormat, value.Value);
                                summaryItem.DefaultValue = FormatDecimalToString(summaryItem.ValueFormat, value.Metadata["DefaultValue"]);
                                if(preAutoTuneItem != null)
                                {
                                    summaryItem.OriginalValue = FormatDecimalToString(summaryItem.ValueFormat, preAutoTuneItem.Value);
                                }
                            }
                        }
                    });
                }
            }

            return autoTuneSummaryItemsDictionary;
        }

        /// <summary>
        /// Null or empty input is returned unchanged. Other text is parsed as a decimal with the
        /// current culture so numeric formats take effect; for example "{0:F2}" turns "33.3333"
        /// into "33.33". Text that is not a number is formatted as a string, where a numeric
        /// specifier such as F2 has no effect.
        /// </summary>
        private string FormatDecimalToString(string format, string value) {

            if(string.IsNullOrEmpty(value)) {
                return value;
            }

            decimal decimalValue = 0.0m;

            if (decimal.TryParse(value, out decimalValue)) {
                value = string.Format(format, decimalValue);
            } else {
                value = string.Format(format, value);
            }

            return value;

        }

        #region helpers for creating a list of knobs and their display names

        /// <summary>
        /// Each call returns new items, because GetAutoTuneSummaryItems writes values into them.
        /// Entries without a ValueFormat keep the default "{0}", and IsSubItem is passed through to
        /// the result grid.
        /// </summary>
        private IList<AutoTuneSummaryItem> GetProcessorItemsList()
        {
            IList<AutoTuneSummaryItem> items = new List<AutoTuneSummaryItem>();

            items.Add(new AutoTuneSummaryItem() { MonitorName = "MaxNonTurboRatio", Description = "Multiplier" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "HostClockFrequency", Description = "Host Clock Frequency" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "CPUCoreVoltage", Description = "CPU Voltage" });
            // _TrueFalse makes this entry and the Turbo Boost entry below display True or False.
            items.Add(new AutoTuneSummaryItem() { MonitorName = "EISTEnable", Description = "Intel Enhanced Speed Step Enabled", ValueFormat = _TrueFalse });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "TurboModeEnable", Description = "Intel Turbo Boost Enabled", ValueFormat = _TrueFalse });
            // Each entry from here to the end of the list sets IsSubItem, which the window hands
            // to its result grid.
            items.Add(new AutoTuneSummaryItem() { MonitorName = "TurboCurrentMax", Description = "Current Limit Override (Amps)", IsSubItem = true });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "TurboPowerMax", Description = "Power Limit Override (Watts)", IsSubItem = true });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "TurboCurrentLimiter", Description = "CPU VR Current Limit Override", IsSubItem = true, ValueFormat = _TrueFalse });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "MaxTurboRatio6Core", Description = "Six Core Ratio Limit", IsSubItem = true });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "MaxTurboRatio5Core", Description = "Five Core Ratio Limit", IsSubItem = true });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "MaxTurboRatio4Core", Description = "Four Core Ratio Limit", IsSubItem = true });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "MaxTurboRatio3Core", Description = "Three Core Ratio Limit", IsSubItem = true });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "MaxTurboRatio2Core", Description = "Two Core Ratio Limit", IsSubItem = true });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "MaxTurboRatio1Core", Description = "One Core Ratio Limit", IsSubItem = true });

            return items;
        }

        /// <summary>
        /// Only PCIFreq sets a format: "{0:F2}" shows its default and original values with two
        /// decimals.
        /// </summary>
        private IList<AutoTuneSummaryItem> GetBusItemsList()
        {
            IList<AutoTuneSummaryItem> items = new List<AutoTuneSummaryItem>();

            items.Add(new AutoTuneSummaryItem() { MonitorName = "PCIeFreq", Description = "PCI Express Bus Frequency" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "PCIFreq", Description = "PCI Bus Frequency", ValueFormat = "{0:F2}" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "IOHVoltage", Description = "IOH Voltage" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "UncoreVoltage", Description = "Intel Uncore Voltage" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "PCHVoltage", Description = "Intel PCH Voltage" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "QPIMultiplier", Description = "Intel QPI Multiplier" });

            return items;
        }

        /// <summary>
        /// All memory entries use the default "{0}" format, so their values appear as the tuning
        /// manager reports them, and the timing entries use their monitor names as descriptions.
        /// </summary>
        private IList<AutoTuneSummaryItem> GetMemoryItemsList()
        {
            IList<AutoTuneSummaryItem> items = new List<AutoTuneSummaryItem>();

            items.Add(new AutoTuneSummaryItem() { MonitorName = "UncoreMultiplier", Description = "Uncore Multiplier" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "MemoryMultiplier", Description = "DDR Multiplier" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "MemoryVoltage", Description = "Memory Voltage" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "CMDRate", Description = "Command Rate" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "tCL", Description = "tCL" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "tFAW", Description = "tFAW" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "tRP", Description = "tRP" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "tRC", Description = "tRC" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "tRCD", Description = "tRCD" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "tRAS", Description = "tRAS" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "tRFC", Description = "tRFC" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "tRRD", Description = "tRRD" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "tWR", Description = "tWR" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "tWTR", Description = "tWTR" });
            items.Add(new AutoTuneSummaryItem() { MonitorName = "tRTP", Description = "tRTP" });
  
            return items;
        }

        #endregion
    }
}
