/*
 * Runs a three-page wizard in one window: the pages are grids that the Next and Previous handlers
 * hide and show in turn, and an AutoTune helper created on load binds the checkboxes, radio
 * buttons, drop-down and limit labels to the auto-tune inputs of the PerfTune client given to the
 * constructor. On load, any control whose input is missing, zero, or neither writable nor already
 * set is removed from its panel, so the later pages only offer what the client exposes. The stage
 * list on the first and third pages is rebuilt from the tuning stages when they change and when a
 * page is revisited. The static install and remove methods keep restart-at-logon support and a
 * registry flag in step, using a scheduled task or, if that throws, a startup-folder shortcut.
 * Construction and Begin Tuning install that entry, while Close, the X button and Alt+F4 remove
 * it.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.Generic;
using Microsoft.Win32;
using IWshRuntimeLibrary;

using Intel.SELRITIA.Logging;

using Intel.SELRITIA.Tuning;
using Intel.PerfTune.Client;
using Intel.PerfTune.Public;
using Intel.GenericParameters.Input;
using System.Collections.ObjectModel;
using Intel.GenericParameters.ReadOnly;

namespace Intel.SELRITIA.Windows
{
   public partial class AutoTuneWizard : SELRITIAWindow
   {
      #region Definitions

      /// <summary>
      /// The closing handler invokes this event directly, so a handler must be attached before the
      /// window closes.
      /// </summary>
      public event AutoTuneWizardClose OnAutoTuneWizardClose;

      /// <summary>
      /// Every handler after load reads the auto-tune inputs through this client, so it has to be
      /// set by the client-taking constructor.
      /// </summary>
      private PerfTuneClient m_objPerfTuneClient;
      private IPerfTuneInput m_objPerfTune;
      /// <summary>
      /// Created fresh on every load and disconnected in the closing handler; it holds the bindings
      /// between the controls and the tuning inputs.
      /// </summary>
      protected AutoTune m_objAutoTune;
      /// <summary>
      /// Stays null unless load found every tuning-time input that LoadTaskList needs; the closing
      /// handler disposes it only when it was set.
      /// </summary>
      private WpfContextSwitcher<IAutoTuneInputTime, ReadOnlyCollection<TuningStageInfo>> m_TaskChangeEventHandler;
      #endregion

      #region Constructor, Initialization, & Close

      /// <summary>
      /// The client-taking constructor chains here first, so InitializeComponent has built every
      /// named control before any field is assigned.
      /// </summary>
      public AutoTuneWizard()
         : base("Auto_Tuning.htm")
      {
         InitializeComponent();
         ShowInTaskbar = true;

         m_TaskChangeEventHandler = null;
      }

      /// <summary>
      /// Stores the client and its PerfTune input, then installs the restart entry before any page
      /// is shown.
      /// </summary>
      public AutoTuneWizard(PerfTuneClient objPerfTuneClient)
         : this()
      {
         LoggerProxy.LogDebugMessage("AutoTuneWizard", "Constructor start");

         m_objPerfTuneClient = objPerfTuneClient;
         if (null != m_objPerfTuneClient)
             m_objPerfTune = m_objPerfTuneClient.PerfTune;

         // Because of this call, the logon task or shortcut exists for as long as the wizard is
         // open, and the cancel, close and Alt+F4 paths remove it again.
         InstallAutoTuneShortcut();

         LoggerProxy.LogDebugMessage("AutoTuneWizard", "Constructor end");
      }

      /// <summary>
      /// Tries the Task Scheduler first, and only if any step there throws does it write a startup
      /// shortcut. The registry flag is set to Enabled only when one of the two paths succeeded.
      /// </summary>
      public static void InstallAutoTuneShortcut()
      {
          // Set only inside the catch below, so true means the scheduler path failed and the
          // shortcut path must run.
          bool success = false;

          // get application name and folder locations
          string appName = Assembly.GetEntryAssembly().GetName().Name;
          // The folder comes from the executing assembly and the file name from the entry
          // assembly, so an entry assembly named App under folder X gives "X\App.exe".
          string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\";
          string fullWinPath = folder + appName + ".exe";

          // install the task to the task folder
          try
          {                            
              // Any exception from connecting, opening the root folder or registering the task,
              // such as a missing COM class or denied access, falls through to the shortcut
              // fallback.
              TaskScheduler.TaskSchedulerClass scheduler = new TaskScheduler.TaskSchedulerClass();
              scheduler.Connect(null, null, null, null);
              TaskScheduler.ITaskFolder SELRITIATasks = scheduler.GetFolder(@"\");
              CreateTask(scheduler, SELRITIATasks, fullWinPath, folder);
              LoggerProxy.LogDebugMessage("AutoTuneWizard::InstallAutoTuneShortcut", "Installing auto tune task using the Windows Task Scheduler");
          }
          catch
          {
              // if the task scheduler is not available, attempt to install a startup shortcut instead
              success = true;             
          }

          if (success)
          {
              try
              {
                  WshShell wShell = new WshShell();
                  // The shortcut target is derived differently from the task path: the app
                  // domain's base directory joined to its friendly name, which for a normal
                  // executable is its file name.
                  string appPath = System.AppDomain.CurrentDomain.BaseDirectory + System.AppDomain.CurrentDomain.FriendlyName;
                  // The link goes into the current user's Startup folder under a fixed name, the
                  // same one RemoveAutoTuneShortcut looks for.
                  IWshShortcut shortcut = (IWshShortcut)wShell.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + @"\SELRITIA Auto Tune Restarter.lnk");
                  shortcut.TargetPath = appPath;
                  shortcut.Save();
                  LoggerProxy.LogDebugMessage("AutoTuneWizard::InstallAutoTuneShortcut", "Installing auto tune restarted link in Startup folder");
              }
              catch (Exception e)
              {
                  LoggerProxy.LogException("Exception caught during shortcut creation", e);
                  // Returning here skips the registry write, so the flag keeps whatever value it
                  // had before.
                  ErrorWindow errWnd = new ErrorWindow("Error during auto tuning initialization", "Error creating auto tuning required shortcut");
                  errWnd.ShowDialog();
                  return;
              }
          }
          
          // Registry.SetValue creates the key when it does not exist yet, and it stores the flag
          // as the string "Enabled".
          Registry.SetValue(SELRITIA2.Settings.FullPrefRegistryPath, "AutoTuning", "Enabled");
          LoggerProxy.LogDebugMessage("InstallAutoTuneShortcut", "Auto tune shortcut and registry entry installed successfully.");
       }

       /// <summary>
       /// Creates a scheduled task that starts the application at logon.
       /// </summary>
       static TaskScheduler.IRegisteredTask CreateTask(TaskScheduler.TaskSchedulerClass scheduler, TaskScheduler.ITaskFolder taskFolder, string exe, string path, params string[] args)
       {
           // create a new task definition
           TaskScheduler.ITaskDefinition taskDef = scheduler.NewTask(0);

           // set author
           taskDef.RegistrationInfo.Author = "SELRITIA";
           // Author and description only label the task in the scheduler, and running it does not
           // depend on them.
           taskDef.RegistrationInfo.Description = "Automated Tuning Task";       

           //create logon trigger
           TaskScheduler.ILogonTrigger trigger = (TaskScheduler.ILogonTrigger)taskDef.Triggers.Create(TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_LOGON);
           trigger.Id = "SelritiaAutomatedTuningTrigger";
           // The delay is an ISO 8601 duration, so the program starts ten seconds after logon
           // rather than at the moment of logon.
           trigger.Delay = "PT10S";           
            
           //create taskdef action
           TaskScheduler.IExecAction action = (TaskScheduler.IExecAction)taskDef.Actions.Create(TaskScheduler._TASK_ACTION_TYPE.TASK_ACTION_EXEC);
           action.Path = exe;
           // Each argument is appended with a trailing space, so "a" and "b" give "a b ". The only
           // caller here passes none, which leaves the arguments empty.
           action.Arguments = string.Empty;
           foreach (string arg in args)
           {
               action.Arguments += arg + " ";
           }
           // The working directory is the folder computed by the caller, so relative paths in the
           // started program resolve against its install folder.
           action.WorkingDirectory = path;
           // The task is registered under the name "SELRITIA", which must match the name
           // RemoveAutoTuneShortcut deletes. With an interactive token it runs in the logged-on
           // user's session.
           TaskScheduler.IRegisteredTask regTask = taskFolder.RegisterTaskDefinition("SELRITIA", taskDef, 6, null, null, TaskScheduler._TASK_LOGON_TYPE.TASK_LOGON_INTERACTIVE_TOKEN, "");            
            
           return regTask;
       }

       /// <summary>
       /// Deletes the logon task named "SELRITIA", and the shortcut is deleted only if some scheduler
       /// step throws. The registry flag becomes Disabled on every call, even when nothing was
       /// found to remove.
       /// </summary>
       public static void RemoveAutoTuneShortcut()
       {
           // remove the task from the task folder
           try
           {
               TaskScheduler.TaskSchedulerClass scheduler = new TaskScheduler.TaskSchedulerClass();
               scheduler.Connect(null, null, null, null);
               TaskScheduler.ITaskFolder rootFolder = scheduler.GetFolder(@"\");
               // GetTask throws when no task by that name exists, which sends control to the
               // shortcut cleanup in the catch.
               TaskScheduler.IRegisteredTask task = rootFolder.GetTask("SELRITIA");
               rootFolder.DeleteTask("SELRITIA", 0);
           }
           catch
           {
               if (System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + @"\SELRITIA Auto Tune Restarter.lnk"))
               {
                   System.IO.File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + @"\SELRITIA Auto Tune Restarter.lnk");
               }
           }
          
           // This runs after both branches, so the flag reads Disabled even if neither a task nor
           // a shortcut existed.
           Registry.SetValue(SELRITIA2.Settings.FullPrefRegistryPath, "AutoTuning", "Disabled");
           LoggerProxy.LogDebugMessage("RemoveAutoTuneShortcut", "Auto tune shortcut and registry entry successfully removed.");
       }

      #endregion

    
      /// <summary>
      /// Maps a limit level to the same caption its radio button shows, and any unmapped value
      /// yields "Error". The summary page uses it.
      /// </summary>
      public static string GetLimitText(SpecLimits eSpecLimit)
      {
         switch (eSpecLimit)
         {
            case SpecLimits.ManufacturerLimits : return "Within the manufacturer's limits";
            case SpecLimits.BeyondLimits : return "Beyond the manufacturer's limits";
            case SpecLimits.ExtremeLimits : return "To extreme limits";
            default: return "Error";
         }
      }

      /// <summary>
      /// The window has no system title bar, so this handler, attached to the canvas and the
      /// labels, is what lets the user drag it.
      /// </summary>
      private void window_elements_MouseLeftButtonDown(object objSender,MouseButtonEventArgs objEventArgs)
      {
         try
         {
            // Drag window 
            this.DragMove();
         }
         catch (InvalidOperationException e)
         {
            // Ignore this exception: We should not attempt to drag the window unless the
            // primary mouse button is pressed
            LoggerProxy.LogWarnException("None primary mouse button pressed", e);
         }
      }

      /// <summary>
      /// The X button and the Close button behave the same way: they remove the restart entry, then
      /// close, which runs the closing handler.
      /// </summary>
      private void CancelButton_Click(object objSender, RoutedEventArgs objEventArgs)
      {
         LoggerProxy.LogDebugMessage("CancelButton_Click", "Removing auto tuning restarting shortcut");
         RemoveAutoTuneShortcut();
         this.Close();
      }

      private void CloseButton_Click(object objSender, RoutedEventArgs objEventArgs)
      {
          LoggerProxy.LogDebugMessage("CloseButton_Click", "Removing auto tuning restarting shortcut");
          RemoveAutoTuneShortcut();
          this.Close();
      }

      /// <summary>
      /// Releases the control bindings and the stage-change forwarder, then raises the close event.
      /// It does not touch the restart entry, which is why the entry installed by Begin Tuning
      /// survives the close that follows.
      /// </summary>
      private void AutoTuneWindow_Closing(object objSender, CancelEventArgs objEventArgs)
      {
         // m_objAutoTune is still null if the window closes before its load handler has run.
         if (null != m_objAutoTune) m_objAutoTune.Disconnect();

         if (null != m_TaskChangeEventHandler)
         {
            m_TaskChangeEventHandler.Dispose();
            m_TaskChangeEventHandler = null;
         }
         OnAutoTuneWizardClose();
      }

      /// <summary>
      /// Moves from the settings page to the voltage page.
      /// </summary>
      private void btnVoltageNext_Click(object objSender, RoutedEventArgs objEventArgs)
      {
         TuneSettingsGrid.Visibility = Visibility.Hidden;
         VoltageLimitsGrid.Visibility = Visibility.Visible;
      }

      private void btnTunePrevious_Click(object objSender, RoutedEventArgs objEventArgs)
      {
         // The settings page shows lbTimeframe, so the list is rebuilt before that page becomes
         // visible again.
         LoadTaskList();
         TuneSettingsGrid.Visibility = Visibility.Visible;
         VoltageLimitsGrid.Visibility = Visibility.Hidden;
      }

      /// <summary>
      /// Moves from the voltage page to the summary page, shows the Begin Tuning button and fills
      /// the three summary lines from the current selections.
      /// </summary>
      private void btnBeginNext_Click(object objSender, RoutedEventArgs objEventArgs)
      {
         IAutoTuneInput objAutoTuning = null;
         objAutoTuning = m_objPerfTuneClient.PerfTune.AutoTune;
         btnBeginTuning.Visibility = Visibility.Visible;
         VoltageLimitsGrid.Visibility = Visibility.Hidden;
         BeginTuningGrid.Visibility = Visibility.Visible;

         LoadTaskList();

         List<string> strOptimizeList = new List<string>();
         // Checkboxes removed on load keep their default unchecked state, so they never show up
         // here. With CPU and Bus checked, the line reads "CPU, Bus".
         if (CPUCheckbox.IsChecked.Value)
         {
            strOptimizeList.Add(CPUCheckbox.Content.ToString());
         }
         if (MemoryCheckbox.IsChecked.Value)
         {
            strOptimizeList.Add(MemoryCheckbox.Content.ToString());
         }
         if (BusCheckbox.IsChecked.Value)
         {
            strOptimizeList.Add(BusCheckbox.Content.ToString());
         }
         OptimizeLabel.Text = string.Join(", ", strOptimizeList.ToArray());

         // The limit text is read from the tuning input, not from the radio buttons. If no
         // SpecLimit input exists, the label keeps its earlier text.
         if ((null != objAutoTuning) && (null != objAutoTuning.VoltageLimits) && (null != objAutoTuning.VoltageLimits.SpecLimit))
         {
            LimitsLabel.Text = GetLimitText(objAutoTuning.VoltageLimits.SpecLimit.Value);
         }

         // Shows the drop-down's selected value as text, or clears the line when nothing is
         // selected.
         if (null != ddTimeframe.SelectedValue)
         {
            DurationLabel.Text = ddTimeframe.SelectedValue.ToString();
         }
         else
         {
            DurationLabel.Text = "";
         }
      }

      private void btnVoltagePrevious_Click(object objSender, RoutedEventArgs objEventArgs)
      {
          // Hides Begin Tuning again, so that button is only visible on the summary page.
          btnBeginTuning.Visibility = Visibility.Hidden;
         VoltageLimitsGrid.Visibility = Visibility.Visible;
         BeginTuningGrid.Visibility = Visibility.Hidden;
      }

      /// <summary>
      /// Logs feature usage and shows the alert modally. Once the alert closes, however it was
      /// closed, it installs the restart entry again and closes the wizard.
      /// </summary>
      private void btnBeginTuning_Click(object objSender, RoutedEventArgs objEventArgs)
      {
         LoggerProxy.LogDebugMessage("AutoTuneWizard.btnBeginTuning_Click", "Begin auto tuning button clicked");
         LogFeatureUsage("SELRITIA.AutoTuningWizard.BeginAutoTuning");

         IAutoTuneInput objAutoTuning = m_objPerfTuneClient.PerfTune.AutoTune;

         LoggerProxy.LogDebugMessage("AutoTuneWizard.btnBeginTuning_Click", "Showing auto tune alert dialog");
         AutoTuneAlert alert = new AutoTuneAlert();
         alert.ShowDialog();

         LoggerProxy.LogDebugMessage("AutoTuneWizard.btnBeginTuning_Click", "Setting registry values");

         InstallAutoTuneShortcut();
         LoggerProxy.LogDebugMessage("AutoTuneWizard.btnBeginTuning_Click", "Closing the auto tune wizard, the auto tune monitor should be open");
         this.Close();
      }
      
      /// <summary>
      /// Creates the binding helper, checks that the client exposes a tuning target, then binds or
      /// removes each control according to its input. The stage list is wired up only when all
      /// tuning-time inputs exist.
      /// </summary>
      private void AutoTuneWindow_Loaded(object objSender, RoutedEventArgs objEventArgs)
      {
         LoggerProxy.LogDebugMessage("AutoTuneWizard.AutoTuneWindow_Loaded", "Auto tune wizard window loaded");

         if (false == m_bWindowLoadedLogged)
         {
            FeatureUsageLog.LogFeatureUsage("SELRITIA.AutoTuningWizard");
            m_bWindowLoadedLogged = true;
         }

         m_objAutoTune = new AutoTune(m_objPerfTuneClient);

         /// Grey out UI requiring secured update auto tune input access to dependent on the client's
         /// access level to the auto tune argument group.
         IAutoTuneInput objArgs = null;
         // If any link in this chain is missing, the handler logs which one, shows an error,
         // closes the window and returns before any control is bound.
         if ((null == m_objPerfTuneClient) ||
            (null == m_objPerfTuneClient.PerfTune) ||
            (null == m_objPerfTuneClient.PerfTune.AutoTune) ||
            (null == m_objPerfTuneClient.PerfTune.AutoTune.TuningTarget))
         {
            string FaultIntel = Resource.ErrorAutoTuneConnection;
            FaultIntel += ", something is null:\n";
            FaultIntel += "(null == m_objPerfTuneClient)? " + (null == m_objPerfTuneClient).ToString() + "\n";
            FaultIntel += "(null == m_objPerfTuneClient.PerfTune)? " + (null == m_objPerfTuneClient.PerfTune).ToString() + "\n";
            FaultIntel += "(null == m_objPerfTuneClient.PerfTune.AutoTune)? " + (null == m_objPerfTuneClient.PerfTune.AutoTune).ToString() + "\n";
            FaultIntel += "(null == m_objPerfTuneClient.PerfTune.AutoTune.TuningTarget)? " + (null == m_objPerfTuneClient.PerfTune.AutoTune.TuningTarget).ToString() + "\n";

            LoggerProxy.LogDebugMessage(Resource.Auto_Tune, FaultIntel);
            ErrorWindow errWnd = new ErrorWindow(Resource.Auto_Tune, Resource.ErrorAutoTuneConnection);
            errWnd.ShowDialog();

            this.Close();
            return;
         }

         /// - AutoTuning.TuningTarget.OptimizeCPU
         /// - AutoTuning.TuningTarget.OptimizeMemory
         /// - AutoTuning.TuningTarget.OptimizePCIE
         objArgs = m_objPerfTuneClient.PerfTune.AutoTune;
         // A control stays when its input exists and is either writable or already true. For
         // example, a read-only input set to true is kept and bound, while a read-only false input
         // has its checkbox removed.
         if (null != objArgs.TuningTarget.OptimizeCPU && 
             (objArgs.TuningTarget.OptimizeCPU.IsValueWritable || objArgs.TuningTarget.OptimizeCPU.Value))
         { // Admins can change anything, or non-admin user can change a read-only item
            m_objAutoTune.ConnectOptimizeCPU<IParameterInput<bool>>(objArgs.TuningTarget.OptimizeCPU, CPUCheckbox, true);
         } // No admin rights to change item, or there's no CPU to optimize
         else {
            spOptimizeComponents.Children.Remove(CPUCheckbox);
         }

         if (null != objArgs.TuningTarget.OptimizeMemory &&
             (objArgs.TuningTarget.OptimizeMemory.IsValueWritable || objArgs.TuningTarget.OptimizeMemory.Value))
         { // Admins can change anything, or non-admin user can change a read-only item
            m_objAutoTune.ConnectOptimizeMemory<IParameterInput<bool>>(objArgs.TuningTarget.OptimizeMemory, MemoryCheckbox, true);
         } // No admin rights to change item, or there's no memory to optimize        
         else {
            spOptimizeComponents.Children.Remove(MemoryCheckbox);
         }

         if (null != objArgs.TuningTarget.OptimizePCIE &&
             (objArgs.TuningTarget.OptimizePCIE.IsValueWritable || objArgs.TuningTarget.OptimizePCIE.Value))
         { // Admins can change anything, or non-admin user can change a read-only item
            m_objAutoTune.ConnectOptimizePCIE<IParameterInput<bool>>(objArgs.TuningTarget.OptimizePCIE, BusCheckbox, true);
         } // No admin rights to change item, or there's no PCIE to optimize
         else {
            spOptimizeComponents.Children.Remove(BusCheckbox);
         }
         /// - AutoTuning.VoltageLimits.SpecLimit
         if ((null != objArgs.VoltageLimits) && (null != objArgs.VoltageLimits.SpecLimit))
         {
            // All three radio buttons are bound to the same SpecLimit input, each with its own
            // level, so choosing one of them selects that level.
            m_objAutoTune.ConnectManfLimits(SpecLimits.ManufacturerLimits, objArgs.VoltageLimits.SpecLimit, rbManufacturelimits, true);
            m_objAutoTune.ConnectBeyondLimits(SpecLimits.BeyondLimits, objArgs.VoltageLimits.SpecLimit, rbBeyondLimits, true);
            m_objAutoTune.ConnectExtremeLimits(SpecLimits.ExtremeLimits, objArgs.VoltageLimits.SpecLimit, rbExtremeLimits, true);

            /// - AutoTuning.VoltageLimits.MaxVoltages[i]
            if (objArgs.VoltageLimits.MaxVoltages.ContainsKey(ConfigurableVoltages.PCH) && (null != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.PCH]) && (0.0f != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.PCH].Value))
            {
               // A limit row stays only when its voltage key is present, its entry is non-null and
               // its maximum is non-zero, so a 0.0 maximum removes the row. If SpecLimit is
               // missing, this whole block is skipped and every row stays with an empty value
               // label.
               m_objAutoTune.PchOverVoltLimit(lblPchLimit);
            }
            else
            {
               spResultingLimits.Children.Remove(PCHOvervolt);
            }
            
            if (objArgs.VoltageLimits.MaxVoltages.ContainsKey(ConfigurableVoltages.IOH) && (null != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.IOH]) && (0.0f != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.IOH].Value))
            {
               m_objAutoTune.IohOverVoltLimit(lblIohLimit);
            }
            else
            {
               spResultingLimits.Children.Remove(IOHOvervolt);
            }

            if (objArgs.VoltageLimits.MaxVoltages.ContainsKey(ConfigurableVoltages.CPU) && (null != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.CPU]) && (0.0f != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.CPU].Value))
            {
               m_objAutoTune.CpuOverVoltLimit(lblCpuLimit);
            }
            else
            {
               spResultingLimits.Children.Remove(CpuOvervolt);
            }

            if (objArgs.VoltageLimits.MaxVoltages.ContainsKey(ConfigurableVoltages.FSB) && (null != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.FSB]) && (0.0f != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.FSB].Value))
            {
               m_objAutoTune.FsbOverVoltLimit(lblFsbLimit);
            }
            else
            {
               spResultingLimits.Children.Remove(FsbOvervolt);
            }

            if (objArgs.VoltageLimits.MaxVoltages.ContainsKey(ConfigurableVoltages.Memory) && (null != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.Memory]) && (0.0f != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.Memory].Value))
            {
               m_objAutoTune.MemoryOverVoltLimit(lblMemoryLimit);
            }
            else
            {
               spResultingLimits.Children.Remove(MemoryOvervolt);
            }

            if (objArgs.VoltageLimits.MaxVoltages.ContainsKey(ConfigurableVoltages.MCH) && (null != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.MCH]) && (0.0f != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.MCH].Value))
            {
               m_objAutoTune.MchOverVoltLimit(lblMchLimit);
            }
            else
            {
               spResultingLimits.Children.Remove(MchOvervolt);
            }

            if (objArgs.VoltageLimits.MaxVoltages.ContainsKey(ConfigurableVoltages.QPI) && (null != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.QPI]) && (0.0f != objArgs.VoltageLimits.MaxVoltages[ConfigurableVoltages.QPI].Value))
            {
               m_objAutoTune.QpiOverVoltLimit(lblQpiLimit);
            }
            else
            {
               spResultingLimits.Children.Remove(QpiOvervolt);
            }
         }

          if (null != objArgs.TuningTime)
          {
              // When TuningTime is missing, the duration drop-down stays in place but unbound, and
              // its summary line then depends only on its selection.
              m_objAutoTune.ConnectTaskTime<IParameterInputDiscrete<TimeSpan>>(objArgs.TuningTime.TuningTime, ddTimeframe, true);
          }

         /// - AutoTuning.AllowReboots
         if (null != objArgs.AllowReboots)
         {
            m_objAutoTune.ConnectReboot<IParameterInput<bool>>(objArgs.AllowReboots, DisableRebootCheckbox, true);
         } else {
            // Without an AllowReboots input, the reboot checkbox is removed from its panel instead
            // of being left unbound.
            spTunePC.Children.Remove(DisableRebootCheckbox);
         }

         // All four inputs are required because LoadTaskList reads both TuningStages and
         // NumSelectedTuningStages.Value.
         bool bTasksConnectable = ((null != objArgs.TuningTime) &&
                                   (null != objArgs.TuningTime.TuningStages) &&
                                   (null != objArgs.TuningTime.TuningTime) &&
                                   (null != objArgs.TuningTime.NumSelectedTuningStages));
         if (bTasksConnectable)
         {
            // register the change event handler for the time parameter used in the task list update later in the code
            // this is required to support client side contexts
            m_TaskChangeEventHandler     = new WpfContextSwitcher<IAutoTuneInputTime,  ReadOnlyCollection<TuningStageInfo>>(lbTimeframe, _TuningTime_OnTuningTasksChanged);
            // Stage-change events reach _TuningTime_OnTuningTasksChanged through the forwarder,
            // which is tied to lbTimeframe.
            objArgs.TuningTime.OnTuningStagesChanged       += m_TaskChangeEventHandler.OnEventFired;
            // Fills both stage lists once, so they have content before the first change event
            // arrives.
            LoadTaskList();
         }
      }

      /// <summary>
      /// Ignores the values it receives and rebuilds both lists from the client's current inputs,
      /// skipping the rebuild when AutoTune is null.
      /// </summary>
      void _TuningTime_OnTuningTasksChanged(IAutoTuneInputTime objSender, ReadOnlyCollection<TuningStageInfo> new_value)
      {
         IAutoTuneInput objAutoTuning = m_objPerfTuneClient.PerfTune.AutoTune;
         if (null != objAutoTuning)
         {
            LoggerProxy.LogDebugMessage("AutoTuneWizard._TuningTime_OnTuningTasksChanged", "Updating tuning task");
            LoadTaskList();
         }
      }

      /// <summary>
      /// Clears both list boxes and adds one identical formatted line to each per stage. Each line
      /// holds the stage description, the estimated task count and the estimated time. It stops
      /// early once the counter reaches the selected stage count.
      /// </summary>
      private void LoadTaskList()
      {
         IAutoTuneInput objAutoTuning = m_objPerfTuneClient.PerfTune.AutoTune;
         int count = 0;
         // The count is read before the try. Without the tuning-time inputs the lists are left as
         // they are, just as load leaves them.
         if ((null == objAutoTuning) || (null == objAutoTuning.TuningTime) ||
             (null == objAutoTuning.TuningTime.NumSelectedTuningStages) ||
             (null == objAutoTuning.TuningTime.TuningStages))
         {
            return;
         }
         int limit = objAutoTuning.TuningTime.NumSelectedTuningStages.Value;

         // add tuning stages to list box
         lbTimeframe.Items.Clear();
         lbTimeframe_Copy.Items.Clear();
         try
         {
             foreach (TuningStageInfo stageInfo in objAutoTuning.TuningTime.TuningStages)
             {
                 StringBuilder sb = new StringBuilder();
                 sb.AppendFormat(Resource.TuningTaskStringFormat, stageInfo.Description, stageInfo.EstimatedTotalTasks, stageInfo.EstimatedTime.ToString());
                 lbTimeframe.Items.Add(sb.ToString());
                 lbTimeframe_Copy.Items.Add(sb.ToString());

                 // The pre-increment compares the count after adding one, so with a limit of 2
                 // the return comes after the second stage has been added. That early return also
                 // skips the debug log line.
                 if (++count >= limit)
                 {
                     return;
                 }
             }
             LoggerProxy.LogDebugMessage("AutoTuneWizard.LoadTaskList", "Loaded " + count + " tasks");
         }
         catch (Exception ex)
         {
             // A failure while enumerating or formatting is logged, and the lines added up to that
             // point stay in both lists.
             LoggerProxy.LogException("", ex);
         }
      }

      private void wndAutoTuneWizard_KeyDown(object objSender, KeyEventArgs objEventArgs)
      {
         // While Alt is held, WPF reports F4 in SystemKey rather than Key. This handler only
         // removes the restart entry, and closing the window is left to the normal Alt+F4
         // handling.
         if ((objEventArgs.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt))
         {
             LoggerProxy.LogDebugMessage("wndAutoTuneWizard_KeyDown", "Removing auto tuning restarting shortcut");
             RemoveAutoTuneShortcut();
         }
      }
   }
}
