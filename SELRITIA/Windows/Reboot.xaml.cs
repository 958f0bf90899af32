/*
 * Shows a restart prompt whose text and PerfTuneClient are passed in by the two-argument
 * constructor, with the client kept in one field for the restart handler. Pressing any background
 * rectangle drags the window. Restart Now runs a fixed order: write the feature usage log, log the
 * launcher command line, enable the shutdown privilege, disconnect the client if present, try the
 * reboot, then shut the application down even if the reboot threw.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Intel.Utilities;
using Intel.SELRITIA.Logging;
using Intel.PerfTune.Client;

namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Interaction logic for Reboot.xaml
    /// </summary>
    public partial class Reboot : Window
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, in which case Restart_Click skips
        /// the disconnect.
        /// </summary>
        private PerfTuneClient m_objPerfTuneClient = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Reboot()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Reboot class constructor with Perf Tune Client object.
        /// </summary>
        public Reboot(string strLabelInstructions, PerfTuneClient objPerfTuneClient)
            : this()
        {
            // InitializeComponent has already run through this(), so labelInstructions exists
            // before its text is set.
            labelInstructions.Text = strLabelInstructions;
            m_objPerfTuneClient = objPerfTuneClient;
        }

        /// <summary>
        /// Used to move the UI screen
        /// </summary>
        private void ChoosePresetFace_MouseDown(object objSender, System.Windows.Input.MouseButtonEventArgs objEventArgs)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left button is down, as
                // with a right-click on the background.
                DragMove();
            }
            catch (System.InvalidOperationException objInvalidOperationException)
            {
                LoggerProxy.LogWarnException("None primary mouse button pressed", objInvalidOperationException);
            }
        }

        private void Restart_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // For base directory C:\App\ and friendly name SELRITIA.exe this gives C:\App\SELRITIALauncher
            // "C:\App\SELRITIA.exe", which is only written to the debug log below.
            string strRunOnceString = AppDomain.CurrentDomain.BaseDirectory + "SELRITIALauncher" + @" """ + AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName + @"""";

            // Write feature usage log file.
            FeatureUsageLog.WriteFeatureUsageLog(SELRITIA2.Settings.FeatureUseLogFileName);

            //Log RunOnce information to the regular log file.
            LoggerProxy.LogDebugMessage("RunOnce Configuration Strings",
                    "Application Name: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name.ToString() +
                    " Executable Path: " + strRunOnceString);

            // Enable SeShutdownPrivilege for app and service.
            Shutdown.ModifyAccessTokenForShutdown();

            // Disconnect from the SELRITIA Service.
            if (m_objPerfTuneClient != null)
            {
                m_objPerfTuneClient.Disconnect();
            }
            
            // Reboot.
            try
            {
                // A reboot failure is only logged, so Application.Current.Shutdown still runs
                // afterwards.
                Shutdown.Reboot();
            }
            catch (Exception objException)
            {
                LoggerProxy.LogWarnException("Reboot exception thrown", objException);
            }

            // Shutdown the app.
            Application.Current.Shutdown();
        }

        private void RestartLater_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // This also closes the dialog gracefully
            Close();
        }
    }
}
