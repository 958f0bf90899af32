namespace Intel.SELRITIA.UI
{
    using System;
    using System.IO;
    using System.Reflection;
    using Intel.SELRITIA.Logging;
    using Intel.SELRITIA.Preferences;
    using Intel.SELRITIA.UI.Windows;
    using Microsoft.Win32;
    using System.Security.Principal;

    /// <summary>
    /// Install the automated tuning task or shortcut into the user's auto start up
    /// </summary>
    public static class TaskSchedulerHelper
    {
        /// <summary>
        /// Gets the static instance of Settings as this is the base class used throughout this application
        /// </summary>
        internal static Settings Settings
        {
            get
            {
                return Settings.Default;
            }
        }

        /// <summary>
        /// Create a logon task, or failing that a shortcut in the start up folder, that auto tunes the system for overclocking performance
        /// </summary>
        public static void InstallAutoTuneShortcut()
        {
            bool bCreateShortcut = false;

            // Create a shortcut for the current application
            string AppName = Assembly.GetEntryAssembly().GetName().Name;
            // Assumes the executing assembly sits in the same folder as the entry executable,
            // named after the entry assembly plus ".exe".
            string CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\";
            string ApplicationPath = CurrentDirectory + AppName + ".exe";

            try
            {
                TaskScheduler.TaskSchedulerClass scheduler = new TaskScheduler.TaskSchedulerClass();
                // Null arguments connect to the local scheduler as the current user.
                scheduler.Connect(null, null, null, null);

                TaskScheduler.ITaskFolder folder = scheduler.GetFolder("\\");

                CreateTask(scheduler, folder, ApplicationPath, CurrentDirectory, new string[0]);

                LoggingManager.Post(AlertType.Info, "InstallAutoTuneShortcut", "Installing auto tune task using the Windows Task Scheduler");
            }
            catch
            {
                bCreateShortcut = true;
            }

            if (bCreateShortcut)
            {
                try
                {
                    IWshRuntimeLibrary.WshShell WshShell = new IWshRuntimeLibrary.WshShellClass();
                    IWshRuntimeLibrary.IWshShortcut MyShortcut;

                    MyShortcut =
                        (IWshRuntimeLibrary.IWshShortcut)
                        WshShell.CreateShortcut(
                            Environment.GetFolderPath(Environment.SpecialFolder.Startup) +
                            "\\SELRITIA Auto Tune Restarter.lnk");

                    // At this time we wish to process immediately...see MainWindowView.ProcessAutoTuneStartUpOption()
                    MyShortcut.TargetPath = AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName;
                    MyShortcut.Save();
                    LoggingManager.Post(
                        AlertType.Info,
                        "InstallAutoTuneShortcut",
                        "Installing auto tune restarted link in Startup folder");
                }

                catch (Exception ex)
                {
                    LoggingManager.Post(AlertType.Error, "Exception caught during shortcut creation", ex);
                    ErrorWindow ewError = new ErrorWindow("Error during auto tuning initialization", "Error creating auto tuning required shortcut");
                    ewError.ShowDialog();
                    // Returns before the registry update, so AutoTuning is only marked Enabled
                    // once a task or shortcut exists.
                    return;
                }
            }

            // Important for sanity sake!
            Registry.SetValue(Settings.FullPrefRegistryPath, "AutoTuning", "Enabled");
            LoggingManager.Post(AlertType.Info, "InstallAutoTuneShortcut", "Auto tune shortcut and registry entry installed successfully.");
        }

        private static TaskScheduler.IRegisteredTask CreateTask(TaskScheduler.TaskSchedulerClass scheduler, TaskScheduler.ITaskFolder taskFolder, string exe, string path, string[] args)
        {
            TaskScheduler.ITaskDefinition task = scheduler.NewTask(0);
            task.RegistrationInfo.Author = "SELRITIA";
            task.RegistrationInfo.Description = "Automated Tuning Task";

            TaskScheduler.ILogonTrigger trigger = (TaskScheduler.ILogonTrigger)task.Triggers.Create(TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_LOGON);
            trigger.Id = "SelritiaAutomatedTuningTrigger";
            // ISO 8601 duration: ten seconds after logon.
            trigger.Delay = "PT10S";

            TaskScheduler.IExecAction action = (TaskScheduler.IExecAction)task.Actions.Create(TaskScheduler._TASK_ACTION_TYPE.TASK_ACTION_EXEC);
            action.Path = exe;
            action.Arguments = string.Empty;
            foreach (string arg in args)
            {
                // Arguments are joined with a trailing space and are not quoted, so an argument
                // that contains spaces is split. InstallAutoTuneShortcut always passes none.
                action.Arguments = action.Arguments + arg + " ";
            }
            action.WorkingDirectory = path;

            // The fixed name "SELRITIA" together with CREATE_OR_UPDATE means repeat installs replace
            // the existing task, and RemoveAutoTuneShortcut deletes it by the same name. The
            // interactive token runs the task as the user who is logging on, without a stored
            // password.
            TaskScheduler.IRegisteredTask regTask = taskFolder.RegisterTaskDefinition(
                "SELRITIA",
                task,
                (int)TaskScheduler._TASK_CREATION.TASK_CREATE_OR_UPDATE,
                null,
                null,
                TaskScheduler._TASK_LOGON_TYPE.TASK_LOGON_INTERACTIVE_TOKEN,
                "");

            return regTask;
         }


        /// <summary>
        /// Remove the task or shortcut kicking off the auto tuning program.
        /// </summary>
        public static void RemoveAutoTuneShortcut()
        {
            string AppName = Assembly.GetEntryAssembly().GetName().Name;
          
            try
            {
                TaskScheduler.TaskSchedulerClass scheduler = new TaskScheduler.TaskSchedulerClass();
                scheduler.Connect(null, null, null, null);
                TaskScheduler.ITaskFolder folder = scheduler.GetFolder("\\");
                // GetTask throws if the task is missing, which sends control to the shortcut
                // cleanup below. The returned task is not used further.
                TaskScheduler.IRegisteredTask task = folder.GetTask("SELRITIA");
                folder.DeleteTask("SELRITIA", 0);
            }
            catch
            {
                // Failsafe delete
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\SELRITIA Auto Tune Restarter.lnk"))
                {
                    File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\SELRITIA Auto Tune Restarter.lnk");
                }
            }

            // Important for sanity sake!
            Registry.SetValue(Settings.FullPrefRegistryPath, "AutoTuning", "Disabled");
            LoggingManager.Post(AlertType.Info, "RemoveAutoTuneShortcut", "Auto tune shortcut and registry entry successfully removed.");
        }
    }
}
