/*
 * Runs the main dashboard window of a hardware tuning application. The constructor shows a splash
 * screen, gathers system data on a background thread and waits for it, connects to a background
 * service, and publishes the tuner, monitor and system monitor objects as window resources.
 * MainWindow_Loaded then chooses an auto tune path, starts one background thread per dashboard
 * area, and each thread subscribes a gauge or label to monitored values and posts UI changes
 * through the Dispatcher. Palette and side windows open from buttons. _OpenedPalettes records open
 * palette titles, and ApplyChanges and MainWindow_Closing use it to find dirty values. Closing may
 * prompt about unapplied or reboot-requiring changes, then unsubscribes, optionally reboots, and
 * disconnects from the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;

using Intel.SELRITIA.UI.Windows;
using Intel.SELRITIA.UI.Windows.Palettes;
using Intel.SELRITIA.Monitoring;
using Intel.SELRITIA.Adapters;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Utilities;
using Intel.SELRITIA.Tuning;
using Intel.SELRITIA.Updates;
using Intel.SELRITIA.UI;
using Intel.SELRITIA.ServiceFactory;
using Intel.SELRITIA.Communication;
using Intel.SELRITIA.SystemInformation;
using Intel.SELRITIA.Utilities.Extensions;
using Microsoft.Win32;

namespace Intel.SELRITIA
{
    /// <summary>
    /// Interaction logic for SELRITIA2.xaml
    /// </summary>
    public partial class SELRITIA2 : Intel.SELRITIA.Windows.SELRITIAWindow
    {
        // LED Indicator constants
        private const double m_dSystemBusSpeedMultiplier = 4.0;   // QPI speed is this multiple of the system bus speed
        private const double m_dPCIClkRatio = 0.3333333;          // local constant to avoid external constant changing

        // Update listener
        private UpdateListener m_UpdateListener;
        /// <summary>
        /// Static so that the static IsNotifying property can read it. It holds at most one
        /// notification window: ShowUpdate replaces it each time it builds a new one, and
        /// SetPalettesVisibility hides and shows it along with the palettes.
        /// </summary>
        private static Window m_UpdateNotification;

        // Splashscreen object
        private Intel.SELRITIA.UI.Windows.SplashScreen m_objSplashScreen;
        /// <summary>
        /// Shared between CloseSplashScreen, which writes it, and FadeSplashScreen, which reads it
        /// later on the splash screen's dispatcher. Because the read happens after the queued call
        /// runs, the last value written before the fade executes wins.
        /// </summary>
        private bool m_bSplashScreenCloseFade;

        /// <summary>
        /// Matches ShowUpdate, so an update can be posted to this window's dispatcher from whatever
        /// thread the listener raises it on.
        /// </summary>
        private delegate void UpdateNotificationDelegate(IUpdate sender);
        /// <summary>
        /// Parameterless delegate type used to queue FadeSplashScreen and Window.Close through
        /// Dispatcher.BeginInvoke, which needs a concrete delegate type rather than a method group.
        /// </summary>
        public delegate void CloseDelegate();
        /// <summary>
        /// Both observers are created and subscribed in StartBackgroundMonitoring.
        /// UnsubscribeMonitors removes them through UnsubscribeAll on the system monitor rather
        /// than by reference.
        /// </summary>
        private IObserver _CpuUtilizationObserver;
        private IObserver _MemoryUtilizationObserver;
        /// <summary>
        /// InitializeSystemData replaces this thread on every call, so a Join must follow the call
        /// that started the thread. The constructor and SystemLaunchButton_Click both do this
        /// before reading SystemData.
        /// </summary>
        private Thread _SystemDataThread;

        /// <summary>
        /// These start as placeholder objects, so HasValue, GetValue and Subscribe calls always
        /// have a target. InitializeServiceConnection replaces all three only when the service
        /// connects. If the connection fails, the placeholders stay in place and
        /// InitializeResources registers them.
        /// </summary>
        private IObservable _observableTuner = new NullTuningManager();
        private IObservable _observableMonitor = new NullMonitor();
        private IObservable _observableSystemMonitor = new NullMonitor();

        // Private Data Elements
        private static PreferredClient s_objPreferredClient = new PreferredClient();
        /// <summary>
        /// Each palette field is non-null only while its window is open. The launch handler builds
        /// a palette only when the field is null, and its Closed handler clears the field again, so
        /// at most one of each palette exists at a time.
        /// </summary>
        private ProcessorPalette _ProcessorPaletteWindow;
        private BusPalette _BusPaletteWindow;
        private MemoryPalette _MemoryPaletteWindow;
        private CoolingPalette _CoolingPaletteWindow;
        /// <summary>
        /// A non-null value in the preferences, monitoring, benchmarks, system information or auto
        /// tune wizard field makes AreWindowsOpen true, which blocks opening any other of these.
        /// The auto tune monitor and summary fields do not take part in that check.
        /// </summary>
        private PreferencesWindow _PreferencesWindow;
        private MonitoringWindow _MonitoringWindow;
        private BenchmarksWindow _BenchMarksWindow;
        private SystemInformationWindow _systemInfo;
        private AutoTuneWizardWindow _AutoTuneWizardWindow;
        private AutoTuneMonitorWindow _AutoTuneMonitorWindow;
        private AutoTuneSummaryWindow _AutoTuneSummaryWindow;
        /// <summary>
        /// LaunchAutoTuneMonitor sets this. The summary launch, an aborted run and the no-run paths
        /// in MainWindow_Loaded clear it. While it is true, MainWindow_Closing skips both the
        /// unsaved-change prompt and all cleanup. SystemEvents_SessionEnding only logs when this is
        /// true and the registry flag is not.
        /// </summary>
        private bool m_bAutoTuningInProgress = false;
        /// <summary>
        /// Titles of the palettes that are currently open: each launch handler adds one and each
        /// close handler removes it. ApplyChanges logs the dirty entries. MainWindow_Closing checks
        /// every entry except the cooling palette for dirty and reboot-requiring values.
        /// </summary>
        private IList<string> _OpenedPalettes = new List<string>();

        private string m_strReasons = string.Empty;

        /// <summary>
        /// Runs the whole first half of startup synchronously on the UI thread: the splash screen,
        /// system data, the service connection, resources and the auto tune button state. Work that
        /// needs a shown window continues in MainWindow_Loaded.
        /// </summary>
        public SELRITIA2()
        {
            LoggingManager.Post(AlertType.Verbose, "SELRITIA2 Initialization", "Initializing UI components");

            this.InitializeComponent();

            // Placed from the ScreenResolution values. Each palette is later positioned at an
            // offset from this window's Left and Top.
            Left = ScreenResolution.MainScreenLeft;
            Top = ScreenResolution.MainScreenTop;

            // Starts collapsed so that only the splash screen is visible while the blocking
            // startup steps below run.
            Visibility = Visibility.Collapsed;
            ResizeMode = ResizeMode.CanMinimize;

            // Needed for when windows user log off, restart, or shut down
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;

            // Initialize the splash screen
            LoggingManager.Post(AlertType.Verbose, "SELRITIA2 Initialization", "SELRITIA2 initialization starting");
            // Opened before the blocking steps so that something is on screen while they run. If
            // the service cannot be started, ConnectService closes it early with no fade.
            OpenSplashScreen();

            // Start initializing system data and wait for it to finish
            InitializeSystemData();
            // Join blocks the UI thread until SystemData.Initialize has finished.
            // MainWindow_Loaded reads SystemData.BoardName and similar values, and
            // InitializeMemoryData reads SystemData.MemoryDataList, so both need the data to be
            // complete.
            _SystemDataThread.Join();

            // Connect service and provide an error message if it cannot be connected
            InitializeServiceConnection();

            // Adding references as resources to trigger the correct style
            InitializeResources();
            // Must run after InitializeServiceConnection, because it casts _observableTuner to
            // IAutoTuneManager and only the real tuner from a successful connection is meant to
            // answer that. Any exception in the check leaves the button hidden.
            TryEnableAutoTuning();
        }

        /// <summary>
        /// Called from MainWindow_Loaded. It registers a survey update source and starts a check,
        /// and any result comes back through m_UpdateListener_Update.
        /// </summary>
        public void InitializeUpdateListener()
        {
            LoggingManager.Post(AlertType.Verbose, "Update Listener", "Initialization check");

            // Set only when upon initialized 
            LoggingManager.Post(AlertType.Verbose, "Update Listener", "Checking for active auto tuning session");

            // If autotuning is in progress, do not set as auto tuning will shut down SELRITIA on instance shortly.
            if (IsAutoTuning || !IntelMotherboard.IsSupportedExtremeSeries)
            {
                // This path is taken during an auto tuning run and also whenever
                // IntelMotherboard.IsSupportedExtremeSeries is false. m_UpdateListener stays null
                // in both cases, and UninitializeUpdateListener allows for that.
                LoggingManager.Post(AlertType.Verbose, "Update Listener", "Currently in auto tuning session, discaring update listener.");
                return;
            }

            LoggingManager.Post(AlertType.Verbose, "Update Listener", "Not in auto tuning session, initialize update listener.");

            // Update listener
            m_UpdateListener = new UpdateListener();
            // The handler is attached before UpdateCheck so that any result raised by the check
            // reaches ShowUpdate.
            m_UpdateListener.Update += new UpdateDelgate(m_UpdateListener_Update);
            m_UpdateListener.Attach(new SurveyUpdate());
            m_UpdateListener.UpdateCheck();
        }

        /// <summary>
        /// Called from MainWindow_Closing during cleanup. The null check covers an early return
        /// from InitializeUpdateListener, where no listener was ever created.
        /// </summary>
        public void UninitializeUpdateListener()
        {
            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::UninitializeUpdateListener", "Uninitializing the update listener.");

            if (m_UpdateListener != null)
            {
                m_UpdateListener.Dispose();
            }
        }

        /// <summary>
        /// Never touches windows directly. It queues ShowUpdate on this window's dispatcher so the
        /// notification is built on the UI thread whatever thread raised the event. A failure to
        /// queue is only logged.
        /// </summary>
        private void m_UpdateListener_Update(IUpdate sender)
        {
            try
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdateNotificationDelegate(ShowUpdate), sender);
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, "SELRITIA2::UpdateListenerOnUpdate", ex);
            }
        }

        /// <summary>
        /// Show Update Notification to User
        /// </summary>
        private void ShowUpdate(IUpdate sender)
        {
            // Only one notification at a time. While the previous window exists and is the active
            // window, a new update is dropped, not queued. A notification that is open but not
            // active does not block a new one, and the new window replaces the field.
            if (IsNotifying)
            {
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::ShowUpdateNotification", "Update notification already being shown to user. Discarding notification.");
                return;
            }

            try
            {
                // Compares exact types rather than using 'is', so a subclass of SurveyUpdate falls
                // into the else branch and no window is shown.
                if (sender.GetType() == typeof(SurveyUpdate))
                {
                    var ud = (SurveyUpdate)sender;
                    m_UpdateNotification = new SurveyNotificationWindow(ud.Version, ud.Url);

                }
                else
                {
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2::ShowUpdateNotification", "No window assigned to the update notification");
                    return;
                }

                // Set window settings
                m_UpdateNotification.WindowStartupLocation = WindowStartupLocation.Manual;
                // Puts the window in the bottom-right corner of the primary monitor. For a 1920 by
                // 1080 monitor and a 300 by 150 window, Top = 1080 - 150 = 930 and Left = 1920 -
                // 300 = 1620.
                m_UpdateNotification.Top = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height - m_UpdateNotification.Height;
                m_UpdateNotification.Left = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width - m_UpdateNotification.Width;

                // Show the update notification window
                m_UpdateNotification.Owner = this;
                // As an owned window, the notification minimizes and closes together with the main
                // window.
                m_UpdateNotification.Show();
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, "SELRITIA2::ShowUpdateNotification", ex);
            }
        }

        #region Properties

        /// <summary>
        /// Reads the AutoTuning registry value again on every access. A missing value returns the
        /// default "Disabled". A missing key makes GetValue return null, so ToString throws and the
        /// empty catch leaves the empty string. The comparison ignores case, so "enabled" and
        /// "ENABLED" both count as true.
        /// </summary>
        public static bool IsAutoTuning
        {
            get
            {
                string bIsAutoTuning = string.Empty;
                // grab latest setting from registry

                try
                {
                    bIsAutoTuning = Registry.GetValue(Intel.SELRITIA.Preferences.Settings.Default.FullPrefRegistryPath, "AutoTuning", "Disabled").ToString();
                }
                catch
                {
                }

                if (string.Compare(bIsAutoTuning, "Enabled", true) != 0)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Static because m_UpdateNotification is static. The flag is false when no notification
        /// has been built yet and when one exists but is not the active window.
        /// </summary>
        public static bool IsNotifying
        {
            get
            {
                return ((m_UpdateNotification != null) && m_UpdateNotification.IsActive);
            }
        }

        /// <summary>
        /// Setting the principal policy first makes Thread.CurrentPrincipal a WindowsPrincipal for
        /// the current user, which the cast depends on. The policy applies to the whole application
        /// domain, not only to this call.
        /// </summary>
        public static bool IsUserAdmin
        {
            get
            {
                AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
                return ((System.Security.Principal.WindowsPrincipal)System.Threading.Thread.CurrentPrincipal).IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
        }

        internal static Preferences.Settings Settings
        {
            get
            {
                return Preferences.Settings.Default;
            }
        }

        /// <summary>
        /// Formats the executing assembly's version with Resource.VersionFormat. The second
        /// argument is empty for a release candidate build and Resource.Beta otherwise. The splash
        /// screen and About window both display this string.
        /// </summary>
        public static string ApplicationVersion
        {
            get
            {
                return string.Format(Resource.VersionFormat, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(), Preferences.Settings.Default.Global_IsReleaseCandidate ? string.Empty : Resource.Beta);
            }
        }

        /// <summary>
        /// Empty for release candidate builds, so the splash screen and About window show prototype
        /// text only in other builds.
        /// </summary>
        public static string PrototypeText
        {
            get
            {
                return Preferences.Settings.Default.Global_IsReleaseCandidate ? string.Empty : Resource.PrototypeText;
            }
        }

        /// <summary>
        /// Gate for the side buttons and the auto tune launchers. It is true while any of the five
        /// exclusive side windows is open. Palettes and the auto tune monitor and summary windows
        /// never make it true.
        /// </summary>
        private bool AreWindowsOpen
        {
            get
            {
                return (_AutoTuneWizardWindow != null) || (_systemInfo != null) || (_PreferencesWindow != null) || (_MonitoringWindow != null) || (_BenchMarksWindow != null);
            }
        }

        /// <summary>
        /// Uses an 'as' cast, so if the tuner object does not implement ITuningManager this
        /// property throws a NullReferenceException instead of returning false.
        /// </summary>
        private bool IsRebootPending
        {
            get
            {
                return (_observableTuner as ITuningManager).IsRebootRequired;
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Second half of startup. It starts the update listener, fills memory speeds, logs the
        /// board, BIOS and OS details, and picks the auto tune path. It then shows any pending
        /// reboot notice, starts monitoring and branding, checks the SMBus driver, and fades out
        /// the splash screen.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            m_bWindowLoadedLogged = true;
            // Gives the splash screen this window as its owner, so the splash stays above it until
            // CloseSplashScreen fades it out. Setting an owner needs a window that has already
            // been shown, which is why this runs here and not in the constructor.
            FocusSplashScreen();

            // Initialize the update listener
            InitializeUpdateListener();

            // Initialize memory data
            InitializeMemoryData();

            // This can be used to generated the usage information for beyond win8 upgrade
            LogFeatureUsage(SystemData.BoardName);
            LogFeatureUsage(SystemData.BIOSVersion);
            LogFeatureUsage(SystemData.OperatingSystemDescription + " " + SystemData.OperatingSystemBuildNumber);
            // _observableTuner is initialised to a placeholder, so this logs true even without a
            // real tuner. The IAutoTuneManager cast below is what actually decides.
            LoggingManager.Post(AlertType.Verbose, "Auto tune interface check", "Auto tune interfaces available on remoting boundary? " + (null != _observableTuner));

            // Check for current auto-tune status.
            IAutoTuneManager isBoot = _observableTuner as IAutoTuneManager;

            // A tuner without IAutoTuneManager turns the auto tune button into an error prompt by
            // swapping its click handlers. The return then skips everything else in this handler,
            // including StartMonitoring, InitializeBranding, the SMBus check and the final
            // CloseSplashScreen.
            if (isBoot == null)
            {
                AutoTuneLaunchButton.ToolTip = "Auto tuning is disabled. Please reenable the\nwatchdog timer (if supported) through the BIOS\nto reenable auto tuning.";
                AutoTuneLaunchButton.Click -= new RoutedEventHandler(AutoTuneLaunchButton_Click);
                AutoTuneLaunchButton.Click += new RoutedEventHandler(AutoTuneLaunchButton_ClickDisabled);

                return;
            }

            // The registry flag is read once. Combined with isBoot.IsRunning it selects one of
            // three paths: a run still in progress, a run that has ended, or no run at all.
            bool bIsAutoTuning = IsAutoTuning;

            LoggingManager.Post(AlertType.Verbose, "Auto tune enabled", "Auto tune in progress? " + isBoot.IsRunning +
                                                                        " Auto tune run in progress? " + bIsAutoTuning);

            // A run still in progress: the splash screen fades out and the monitor window replaces
            // the dashboard. Execution then continues below, so monitoring still starts and
            // CloseSplashScreen is queued a second time.
            if (isBoot.IsRunning)
            {
                LoggingManager.Post(AlertType.Verbose, "Auto tuning in progress", "Launching the Auto Tune Monitor");
                CloseSplashScreen(true);

                LaunchAutoTuneMonitor(true);
            }
            // If not, check if an auto tune finished in successful state.
            else if (bIsAutoTuning)
            {
                IAutoTuneStatus tuningStatus = isBoot.GetAutoTuneStatus();

                // No status from the service is treated like having no run: the restart shortcut
                // is removed. The in-progress flag is left as it was, which here means false.
                if (tuningStatus == null)
                {
                    LoggingManager.Post(AlertType.Warning, "Auto Tune Status", "Returned Auto Tune Status is a null object");
                    TaskSchedulerHelper.RemoveAutoTuneShortcut();
                }
                else if (tuningStatus.AutoTuneStatusEnum == AutoTuneStatusEnum.Successful ||
                         AutoTuneStatusEnum.Canceled == tuningStatus.AutoTuneStatusEnum)
                {
                    // Only a run that ended as Successful or Canceled shows the summary window,
                    // and LaunchAutoTuneSummary also clears the in-progress flag.
                    LoggingManager.Post(AlertType.Verbose, "Auto tuning complete", "Launching Auto Tune Summary");
                    CloseSplashScreen(true);
                    LaunchAutoTuneSummary();
                }
                else
                {
                    // Any status other than Successful or Canceled removes the restart shortcut
                    // and clears the in-progress flag without showing a summary.
                    LoggingManager.Post(AlertType.Warning, "Auto Tune Summary", "Auto Tune Summary window was attempted to be opened without a valid auto tuning state, closing");
                    TaskSchedulerHelper.RemoveAutoTuneShortcut();
                    m_bAutoTuningInProgress = false;
                }
            }
            else // Remove the auto-tuning shortcut.
            {
                // Registry flag off and no run active: the scheduled restart shortcut is removed
                // so the application does not relaunch into auto tuning.
                LoggingManager.Post(AlertType.Verbose, "Removing restart shortcut", "No auto tuning is in progress");
                TaskSchedulerHelper.RemoveAutoTuneShortcut();
                m_bAutoTuningInProgress = false;
            }

            // Check if reboot required after manualy changes and open reboot window
            if (IsRebootPending)
            {
                // Create the new Reboot Window
                new RebootWindow("Changes made during one of your previous sessions require a reboot.")
                {
                    // The dialog is modal, so monitoring, branding and the splash close wait until
                    // the user dismisses it. Owner is set only once this window is loaded, because
                    // WPF refuses an owner that has not been shown.
                    Resources = this.Resources,
                    Owner = this.IsLoaded ? this : null,
                    ShowActivated = true
                }.ShowDialog();
            }

            // Now start the background worker
            StartMonitoring();

            // Now set the overclocked socket graphic
            InitializeBranding();

            // Check SMBus Driver and warn if it's unavailable
            if (!Preferences.Preferences.CheckSMBusDriver())
            {
                // Owned by the splash screen, which is still on screen at this point, so the
                // message appears above it. The dialog is modal, so the splash close below waits
                // for it.
                Window window = new OneButtonMessage("Intel® SMBus driver is missing or not installed. Please close it and reinstall the application again.");
                window.Resources = this.Resources;
                window.Owner = m_objSplashScreen;
                window.ShowDialog();
            }

            // Close the splash screen
            CloseSplashScreen(true);
        }

        /// <summary>
        /// Shows the button only when the AutoTuneWizard registry value equals "Enabled" exactly,
        /// which is case-sensitive unlike IsAutoTuning, and the tuner reports auto tuning enabled.
        /// A missing value gives the empty default and false. A missing key gives null, Equals
        /// throws, and the catch leaves the flag false.
        /// </summary>
        private void TryEnableAutoTuning()
        {
            bool bIsAutoTuning = false;

            try
            {
                bIsAutoTuning = ((string)Registry.GetValue(Settings.FullPrefRegistryPath, "AutoTuneWizard", string.Empty)).Equals("Enabled");
                // &= evaluates its right side even when the registry check already gave false, so
                // a tuner without IAutoTuneManager throws here and the empty catch keeps the flag
                // false.
                bIsAutoTuning &= (_observableTuner as IAutoTuneManager).IsEnabled;
            }
            catch
            {
            }

            if (bIsAutoTuning)
            {
                AutoTuneLaunchButton.Visibility = Visibility.Visible;
            }
            else
            {
                // Uses Hidden rather than Collapsed, so the button keeps its slot in the layout
                // while invisible.
                AutoTuneLaunchButton.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Connects to the service and swaps the placeholder fields for the real tuner and
        /// monitors. Both a failed connect and an exception show an error and request application
        /// shutdown.
        /// </summary>
        private void InitializeServiceConnection()
        {
            LoggingManager.Post(AlertType.Verbose, "SELRITIA2 Initialization", "Attempting to connect to XTU service");

            try
            {
                if (!ConnectService())
                {
                    ShowErrorWindow(Resource.ErrorinApplication, "Cannot connect to the XTU service. Shutting down.");
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2 Initialization", "Connecting to XTU service failed.");
                    LoggingManager.Post(AlertType.Error, Resource.Error, Resource.ProgramServerConnectionErrorMessage);
                    // Shutdown returns to the caller, so the constructor goes on to
                    // InitializeResources and TryEnableAutoTuning with the placeholder objects
                    // still in the fields.
                    Application.Current.Shutdown();
                }
                else
                {
                    // Order matters: the monitor factory is given the tuner as ITuningManager, so
                    // the tuner must be fetched first.
                    _observableTuner = TuningManager.GetInstance();
                    _observableMonitor = MonitorFactory.GetInstance(_observableTuner as ITuningManager);
                    _observableSystemMonitor = SystemMonitor.GetInstance();
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2 Initialization", "XTU service connection successful");
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.ErrorinApplication, ex);
                // This overload also queues Close on this window once the dialog has been
                // dismissed.
                ShowErrorWindow(Resource.ErrorinApplication, ex);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Registers the three service objects under fixed keys so that XAML bindings can find
        /// them. Palettes and dialogs receive this same dictionary by assignment. Add throws on a
        /// duplicate key, so this must run only once per window.
        /// </summary>
        private void InitializeResources()
        {
            Resources.Add("observableTuning", _observableTuner);
            Resources.Add("observableMonitor", _observableMonitor);
            Resources.Add("observableSystemMonitor", _observableSystemMonitor);
        }

        private void InitializeBranding()
        {
            // A null or empty path keeps the XAML default badge. Otherwise the string must be an
            // absolute path or URI, because new Uri with a relative path throws
            // UriFormatException.
            string bi = Preferences.Preferences.ProcessorBadgeFileName;
            if (!string.IsNullOrEmpty(bi))
            {
                SkullImgCpuBadge.Source = new BitmapImage(new Uri(bi));
            }

            // Check if ATYB is overridden
            if (File.Exists(Preferences.Settings.Default.Global_ApplicationBrandingImage))
            {
                // A branding image file on disk replaces the text footer: the image shows and the
                // title, subtitle and both footer lines hide. The else branch sets exactly the
                // opposite visibilities.
                IntelFooterTitleImage.Visibility = Visibility.Visible;
                IntelFooterTitle.Visibility = Visibility.Hidden;
                IntelFooterSubtitle.Visibility = Visibility.Hidden;
                FooterLineLeft.Visibility = Visibility.Hidden;
                FooterLineRight.Visibility = Visibility.Hidden;
            }
            else
            {
                IntelFooterTitleImage.Visibility = Visibility.Hidden;
                IntelFooterTitle.Visibility = Visibility.Visible;
                IntelFooterSubtitle.Visibility = Visibility.Visible;
                FooterLineLeft.Visibility = Visibility.Visible;
                FooterLineRight.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Needs both HostClockFrequency and MemoryMultiplier. If either is missing, the memory
        /// modules keep whatever speed they already had. MemoryBusSpeedMonitorCallback and
        /// SystemLaunchButton_Click also call this to refresh the speeds.
        /// </summary>
        private void InitializeMemoryData()
        {
            if (_observableMonitor.HasValue("HostClockFrequency") && _observableMonitor.HasValue("MemoryMultiplier"))
            {
                // Fill the MemoryData with current speed to calculate DRAM timing info
                List<MemoryData> mcl = SystemData.MemoryDataList;
                Dictionary<string, string> bag = new Dictionary<string, string>();
                IValue oIValueHostClockFrequency = _observableMonitor.GetValue("HostClockFrequency");
                IValue oIValueMemoryMultiplier = _observableMonitor.GetValue("MemoryMultiplier");
                // Speed is host clock times multiplier, formatted with no decimals. For example,
                // 100 × 16 gives "1600", and 133.33 × 12 = 1599.96 rounds to "1600".
                double dMemorySpeed = Convert.ToDouble(oIValueHostClockFrequency.Value * oIValueMemoryMultiplier.Value);
                bag.Add("Speed", dMemorySpeed.ToString("F0"));

                // Every module receives the same single-entry bag, so all modules show one shared
                // speed.
                foreach (MemoryData md in mcl)
                {
                    md.Initialize(bag);
                }
            }
        }

        private void OpenSplashScreen()
        {
            // Resets the fade flag so that a later close fades unless a caller asks otherwise.
            m_bSplashScreenCloseFade = true;
            m_objSplashScreen = new Intel.SELRITIA.UI.Windows.SplashScreen();

            // A pack URI to a resource inside this assembly. The assembly name is read at run
            // time, so the URI always matches the assembly actually loaded.
            m_objSplashScreen.Logo.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/{0};component/{1}", GetType().Assembly.GetName().Name, "Images/intel_rgb_1700.png")));
            m_objSplashScreen.Version = ApplicationVersion;
            m_objSplashScreen.Prototype = PrototypeText;
            m_objSplashScreen.Show();
        }

        private void FocusSplashScreen()
        {
            m_objSplashScreen.Focus();
            // Making this window the owner keeps the splash screen above it. Setting Owner
            // requires this window to have been shown, so this runs from the Loaded handler.
            m_objSplashScreen.Owner = this;
        }

        /// <summary>
        /// Can be called from any thread: the flag is set and FadeSplashScreen is queued on the
        /// splash screen's own dispatcher. Some paths call it more than once, such as an auto tune
        /// branch followed by the end of MainWindow_Loaded, and each call queues another StartFade.
        /// </summary>
        private void CloseSplashScreen(bool fade)
        {
            this.m_bSplashScreenCloseFade = fade;
            CloseDelegate objCloseDelegate = FadeSplashScreen;
            m_objSplashScreen.Dispatcher.BeginInvoke(DispatcherPriority.Normal, objCloseDelegate);
        }

        /// <summary>
        /// Runs on the splash screen's dispatcher and starts its fade-out.
        /// </summary>
        private void FadeSplashScreen()
        {
            // A fading close passes 100 as the first StartFade argument and a non-fading close
            // passes 1. The second argument is 100 in both cases.
            int iFrom = 100;
            if (!m_bSplashScreenCloseFade)
            {
                iFrom = 1;
            }

            m_objSplashScreen.StartFade(iFrom, 100);

            LoggingManager.Post(AlertType.Verbose, "CloseSplashScreen", "Closing splashscreen");
        }

        /// <summary>
        /// Starts one background STA thread per dashboard area through Call and does not wait for
        /// any of them. Each thread subscribes its own values and posts UI changes through the
        /// Dispatcher, so those changes can arrive in any order. The EIST indicator setup below
        /// runs on the UI thread at the same time.
        /// </summary>
        private void StartMonitoring()
        {
            LoggingManager.Post(AlertType.Verbose, "Pre-Dash Launch", "Starting CPU and Memory Usage Tracking");

            IList<Thread> monitorThreads = new List<Thread>();

            //==================================
            // --- STATIC ---
            //==================================
            monitorThreads.Add(Call(StartBackgroundMonitoring));

            //==================================
            // --- PROCESSOR AREA ---
            //==================================
            monitorThreads.Add(Call(StartCpuSpeedMonitor));
            LoggingManager.Post(AlertType.Verbose, "Pre-Dash Launch", "Initializing dashboard labels");
            monitorThreads.Add(Call(StartCpuMultiplierMonitor));
            monitorThreads.Add(Call(StartMemoryTimingMonitor));

            //==================================
            // --- BUS AREA ---
            //==================================
            LoggingManager.Post(AlertType.Verbose, "Pre-Dash Launch", "Initializing dashboard progress bars");
            monitorThreads.Add(Call(StartQpiMonitor));
            monitorThreads.Add(Call(StartMemoryBusMonitor));
            monitorThreads.Add(Call(StartPciBusSpeedMonitor));
            monitorThreads.Add(Call(StartPcieBusSpeedMonitor));
            monitorThreads.Add(Call(StartTemperatureMonitors));

            //==================================
            // EIST INDICATOR
            //==================================
            bool bFanMonitorsPresent = _observableMonitor.HasValue("EISTEnable");

            // True when the monitor exposes EISTEnable. The indicator is then green when the
            // feature is on and gray when it is off, and CPUVoltage hides its low indicators while
            // it is on. Without the value, only the plain tooltip is set.
            if (bFanMonitorsPresent)
            {
                bool bEISTEnable = Convert.ToBoolean(_observableMonitor.GetValue("EISTEnable").Value);
                string strEISTEnable = string.Format(Resource.EIST, (bEISTEnable) ? Resource.Enabled_value : Resource.Disabled_value);

                if (bEISTEnable)
                {
                    EISTIndicator.IndicatorButton.Background = System.Windows.Media.Brushes.Green;
                }
                else
                {
                    EISTIndicator.IndicatorButton.Background = System.Windows.Media.Brushes.Gray;
                }

                if (EISTIndicator != null && EISTIndicator.Visibility == Visibility.Visible)
                {
                    EISTIndicator.ToolTip = strEISTEnable;
                }

                CPUVoltage.ToolTip = string.Format(Resource.CPUVoltageEistToolTipFormat, strEISTEnable);
                CPUVoltage.DisableLowIndicators = bEISTEnable;
            }
            else if (EISTIndicator != null && EISTIndicator.Visibility == Visibility.Visible)
            {
                EISTIndicator.ToolTip = "Enhanced Intel SpeedStep® Technology";
            }

            // The reboot indicator starts hidden every time monitoring starts, whatever the
            // tuner's reboot state is.
            RebootIndicator.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Starts SystemData.Initialize with a WMI data provider on a background thread and returns
        /// at once. Callers decide when to Join. As a background thread it cannot keep the process
        /// alive on exit.
        /// </summary>
        private void InitializeSystemData()
        {
            LoggingManager.Post(AlertType.Verbose, "SELRITIA2 Initialization", "System data initialization thread starting");
            _SystemDataThread = new Thread(() => { SystemData.Initialize(new WMIDataProvider()); });
            _SystemDataThread.IsBackground = true;
            _SystemDataThread.Start();
        }

        public void UnbindTheClient_OnDisconnect()
        {
        }

        /// <summary>
        /// Each thread is set to STA before it starts, since the apartment state must be set before
        /// Start. It is marked as background so that an unfinished monitor setup does not keep the
        /// process running. The returned thread is already running.
        /// </summary>
        private Thread Call(ThreadStart threadStart)
        {
            Thread t = new Thread(threadStart);
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
            return t;
        }

        /// <summary>
        /// Same as the other overload, but passes parameter to the ParameterizedThreadStart.
        /// </summary>
        private Thread Call(ParameterizedThreadStart threadStart, object parameter)
        {
            Thread t = new Thread(threadStart);
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start(parameter);
            return t;
        }

        /// <summary>
        /// Subscribes to nothing. It queues a layout step on the UI thread that hides the bottom
        /// fan panel when it has no children, stacks one child vertically, and lays out two or more
        /// horizontally.
        /// </summary>
        private void StartTemperatureMonitors()
        {
            LoggingManager.Post(AlertType.Verbose, "Pre-Dash Launch", "Initializing dashboard temperature gauges");
            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::ConnectTempMonitors", "Attempting to connect the temperature monitors to the temperature parameters in the XTU service.");

            Action objAction = () =>
            {
                if (x_BottomFanPanel.Children.Count == 0)
                {
                    x_BottomFanPanel.Visibility = Visibility.Hidden;
                }
                else if (x_BottomFanPanel.Children.Count == 1)
                {
                    x_BottomFanPanel.Orientation = Orientation.Vertical;
                }
                else
                {
                    x_BottomFanPanel.Orientation = Orientation.Horizontal;
                }

                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::ConnectTempMonitors", string.Format("Displaying {0} temperture monitors in bottom panel.", x_BottomFanPanel.Children.Count));
            };

            x_BottomFanPanel.Dispatcher.BeginInvoke(objAction);
        }

        /// <summary>
        /// Pushes the current CPU speed once and then subscribes for changes. When turbo is on,
        /// MaxTurboCPUSpeed is used without checking that it exists, and a failing GetValue ends in
        /// the catch, which clears and collapses the label.
        /// </summary>
        private void StartCpuSpeedMonitor()
        {
            LoggingManager.Post(AlertType.Verbose, "Pre-Dash Launch", "Initializing dashboard current clock speed");
            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartCpuSpeedMonitor", "Attempting to connect the CPU speed label to the CPU speed parameter in the XTU service.");

            Action objCleanUpAction = () =>
            {
                MainGaugeClockSpeed.Content = Resource.DefaultErrorValue;
                MainGaugeClockSpeed.Visibility = Visibility.Collapsed;
            };

            try
            {
                bool bTurboCPUSpeedAvailable = _observableMonitor.HasValue("MaxTurboCPUSpeed");
                bool bNonTurboCPUSpeedAavailable = _observableMonitor.HasValue("MaxNonTurboCPUSpeed");

                bool bIsTurboModeEnable = IsTurboModeEnable();
                // Defaults to the non-turbo speed. It falls back to collapsing the label only when
                // turbo is off and the non-turbo value is missing.
                string strAttribute = "MaxNonTurboCPUSpeed";

                if (bIsTurboModeEnable)
                {
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartCpuSpeedMonitor", "Turbo mode is enabled, using the max turbo CPU speed");
                    strAttribute = "MaxTurboCPUSpeed";
                }
                else if (!bNonTurboCPUSpeedAavailable)
                {
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartCpuSpeedMonitor", "Failed to connect the CPU speed label to the CPU speed parameter in the XTU service.");
                    MainGaugeClockSpeed.Dispatcher.BeginInvoke(objCleanUpAction);
                    return;
                }

                IList<IValue> list = new List<IValue>();
                list.Add(_observableMonitor.GetValue(strAttribute));
                // Called directly so the label shows a value before the first notification. The
                // sender is null because no observable raised this call.
                CpuSpeedMonitorCallback(null, list);
                _observableMonitor.Subscribe(strAttribute, new ObserverCallbackAdapter(strAttribute, CpuSpeedMonitorCallback));

                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartCpuSpeedMonitor", "Successfully connected the CPU speed label to the CPU speed parameter in the XTU service.");
            }
            catch (Exception ex)
            {
                MainGaugeClockSpeed.Dispatcher.BeginInvoke(objCleanUpAction);
                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
            }
        }

        /// <summary>
        /// True only when the tuner has a TurboModeEnable value, that value is an ITuningValue, it
        /// is enabled, and its value converts to true. A missing knob or a value of another type
        /// gives false rather than an exception.
        /// </summary>
        private bool IsTurboModeEnable()
        {
            bool bTurboModeKnobOnSystem = _observableTuner.HasValue("TurboModeEnable");
            LoggingManager.Post(AlertType.Verbose, "Intel Turbo Boost Technology Knob Available?", bTurboModeKnobOnSystem.ToString());

            ITuningValue getCoreturboModeEnablelongValue = (bTurboModeKnobOnSystem) ? _observableTuner.GetValue("TurboModeEnable") as ITuningValue : null;

            return (getCoreturboModeEnablelongValue != null
                    && getCoreturboModeEnablelongValue.IsEnabled
                    && Convert.ToBoolean(getCoreturboModeEnablelongValue.Value));
        }

        /// <summary>
        /// Ignores empty or null lists. The value arrives in MHz and is shown in GHz: 3500 becomes
        /// 3.5, formatted by Resource.GHzFormat. The conversion to decimal happens on the calling
        /// thread, and the division and label update happen on the UI thread.
        /// </summary>
        private void CpuSpeedMonitorCallback(object o, IList<IValue> valueList)
        {
            if (valueList == null || valueList.Count == 0 || valueList[0] == null)
            {
                return;
            }

            Action<decimal> action = (speedInMhz) =>
            {
                // Dividing as decimal keeps values such as 3500 / 1000 = 3.5 exact before the
                // conversion to double for formatting.
                decimal speedInGhz = decimal.Divide(speedInMhz, Convert.ToDecimal(1000));
                MainGaugeClockSpeed.Content = string.Format(Resource.GHzFormat, Convert.ToDouble(speedInGhz));
            };

            MainGaugeClockSpeed.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action, Convert.ToDecimal(valueList[0].Value));
        }

        /// <summary>
        /// With turbo on, the label shows the fixed text "Turbo" and nothing is subscribed.
        /// Otherwise it subscribes to MaxNonTurboRatio. There is no initial push here, unlike the
        /// speed monitor, so the label keeps its XAML content until the first notification arrives.
        /// </summary>
        private void StartCpuMultiplierMonitor()
        {
            Action<string, Visibility> setContent = (s, visibility) =>
            {
                CpuMultiplierLabel.Value = s;
                CpuMultiplierLabel.Visibility = visibility;
            };

            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::GetCPUMultiplier", "Attempting to connect the CPU multiplier label to the multiplier parameter in the XTU service.");

            try
            {
                bool bMaxNonTurboRatioAvailable = Convert.ToBoolean(_observableMonitor.HasValue("MaxNonTurboRatio"));
                bool bIsTurboModeEnable = IsTurboModeEnable();

                LoggingManager.Post(AlertType.Verbose, "CPU Multiplier Knob available?", Convert.ToString(bMaxNonTurboRatioAvailable));

                // This is checked before the ratio's presence, so on a turbo system the label
                // reads "Turbo" even when MaxNonTurboRatio exists.
                if (bIsTurboModeEnable)
                {
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartCpuMultiplierMonitor", "Turbo boost technology is enabled.");
                    CpuMultiplierLabel.Dispatcher.BeginInvoke(DispatcherPriority.Normal, setContent, "Turbo", Visibility.Visible);
                    return;
                }

                // No ratio value: the label gets the default error text and is collapsed in the
                // same UI call.
                if (!bMaxNonTurboRatioAvailable)
                {
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartCpuMultiplierMonitor", "Failed to connect the CPU multiplier label to the multiplier parameter in the XTU service.");
                    CpuMultiplierLabel.Dispatcher.BeginInvoke(DispatcherPriority.Normal, setContent, Resource.DefaultErrorValue, Visibility.Collapsed);
                    return;
                }

                // The visibility change is queued before Subscribe, so the label can appear before
                // any value has been written to it.
                Action show = () => { CpuMultiplierLabel.Visibility = Visibility.Visible; };
                CpuMultiplierLabel.Dispatcher.BeginInvoke(DispatcherPriority.Normal, show);
                _observableMonitor.Subscribe("MaxNonTurboRatio", new ObserverCallbackAdapter("MaxNonTurboRatio", CpuMultiplierMonitorCallback));

                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartCpuMultiplierMonitor", "Successfully connected the CPU multiplier label to the multiplier parameter in the XTU service.");
            }
            catch (Exception ex)
            {
                CpuMultiplierLabel.Dispatcher.BeginInvoke(DispatcherPriority.Normal, setContent, Resource.DefaultErrorValue, Visibility.Collapsed);
                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
            }
        }

        /// <summary>
        /// Ignores empty or null lists. It shows the ratio with an x suffix, so 35 becomes "35x".
        /// The value is converted to decimal on the calling thread and formatted through double on
        /// the UI thread.
        /// </summary>
        private void CpuMultiplierMonitorCallback(object o, IList<IValue> valueList)
        {
            if (valueList == null || valueList.Count == 0 || valueList[0] == null)
            {
                return;
            }

            Action<decimal> action = d =>
            {
                CpuMultiplierLabel.Value = string.Format("{0}x", (double)d);
            };

            CpuMultiplierLabel.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action, Convert.ToDecimal(valueList[0].Value));
        }

        /// <summary>
        /// All four timings must exist, otherwise the label shows the default error text. It builds
        /// one string in the order tCL, tRCD, tRP, tRAS, joined by " - ", for example "9 - 9 - 9 -
        /// 24", and subscribes the same callback to every timing.
        /// </summary>
        private void StartMemoryTimingMonitor()
        {
            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartMemoryTimingMonitor", "Manually binding memory timing monitor");
            Action<string> update = s => { lblMemoryTiming.Content = s; };

            string[] memoryTimingList = new string[] { "tCL", "tRCD", "tRP", "tRAS" };
            bool allTimings = true;

            foreach (string requiredTiming in memoryTimingList)
            {
                // &= across all four names means that a single missing timing disables the whole
                // label.
                allTimings &= _observableMonitor.HasValue(requiredTiming);
            }

            if (!allTimings)
            {
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartMemoryTimingMonitor", "Failed to connect the memory timing labels to the memory timing parameters in the XTU service.");
                lblMemoryTiming.Dispatcher.BeginInvoke(DispatcherPriority.Normal, update, Resource.DefaultErrorValue);
                return;
            }

            try
            {
                string s = string.Empty;
                IValue value;

                foreach (string memoryTiming in memoryTimingList)
                {
                    value = _observableMonitor.GetValue(memoryTiming);
                    // The first value starts the string and each later one is appended after " -
                    // ". Convert.ToString and string.Format use the IValue object's own ToString,
                    // so the text depends on how IValue formats itself.
                    s = string.IsNullOrEmpty(s) ? Convert.ToString(value) : string.Format("{0} - {1}", s, value);
                    // The adapter name is empty because the callback does not care which timing
                    // changed: it always re-reads all four.
                    _observableMonitor.Subscribe(memoryTiming, new ObserverCallbackAdapter(string.Empty, MemoryTimingMonitorCallback));
                }

                lblMemoryTiming.Dispatcher.BeginInvoke(DispatcherPriority.Normal, update, s);
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::GetMemoryTiming", "Successfully connected the memory timing labels to the memory timing parameters in the XTU service.");
            }
            catch (Exception ex)
            {
                lblMemoryTiming.Dispatcher.BeginInvoke(DispatcherPriority.Normal, update, Resource.DefaultErrorValue);
                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
            }
        }

        /// <summary>
        /// Ignores valueList and rebuilds the whole string from the monitor on every notification,
        /// so a change to any single timing refreshes all four in one label update.
        /// </summary>
        private void MemoryTimingMonitorCallback(object o, IList<IValue> valueList)
        {
            string s = string.Empty;
            string[] memoryTimingList = new string[] { "tCL", "tRCD", "tRP", "tRAS" };
            IValue value;

            foreach (string memoryTiming in memoryTimingList)
            {
                value = _observableMonitor.GetValue(memoryTiming);

                if (string.IsNullOrEmpty(s))
                {
                    s = Convert.ToString(value);
                }
                else
                {
                    s = string.Format("{0} - {1}", s, value);
                }
            }

            Action<string> action = newMemoryTimingString => { lblMemoryTiming.Content = newMemoryTimingString; };

            lblMemoryTiming.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action, s);
        }

        /// <summary>
        /// Needs QPISpeed, HostClockFrequency and QPIMultiplier. If any is missing, the bar is
        /// removed from spBusArea. Otherwise the bar is sized once and all three values are
        /// subscribed, and every notification recomputes both range and value.
        /// </summary>
        private void StartQpiMonitor()
        {
            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartQpiMonitor", "Attempting to connect the Uncore data rate label and progress bar to the Uncore data rate parameter in the XTU service.");

            try
            {
                bool bQpiValueAvailable = _observableMonitor.HasValue("QPISpeed");
                bool bHostClockFrequencyValueAvailable = _observableMonitor.HasValue("HostClockFrequency");
                bool bQpiMultiplerValueAvailable = _observableMonitor.HasValue("QPIMultiplier");

                // One missing value is enough to remove the bar, since the maximum needs both
                // supported ranges and the value needs the speed.
                if (!bQpiValueAvailable || !bHostClockFrequencyValueAvailable || !bQpiMultiplerValueAvailable)
                {
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartQpiMonitor", "Failed to connect the Uncore data rate label and progress bar to the Uncore data rate parameter in the XTU service.");

                    Action action = () => 
                    { 
                        spBusArea.Children.Remove(UncoreDataRateProgressBar);
                    };

                    spBusArea.Dispatcher.BeginInvoke(action);
                    return;
                }

                // Fills the bar before subscribing, so it has a range and a value before any
                // notification arrives.
                UpdateUncoreDataProgressBar();
                _observableMonitor.Subscribe("QPIMultiplier", new ObserverCallbackAdapter("QPIMultiplier", QpiMonitorCallback));
                _observableMonitor.Subscribe("HostClockFrequency", new ObserverCallbackAdapter("HostClockFrequency", QpiMonitorCallback));
                _observableMonitor.Subscribe("QPISpeed", new ObserverCallbackAdapter("QPISpeed", QpiMonitorCallback));
                
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartQpiMonitor", "Successfully connected the Uncore data rate label and progress bar to the QPI data rate parameter in the XTU service.");
            }
            catch (Exception ex)
            {
                Action clean = () => 
                {
                    spBusArea.Children.Remove(UncoreDataRateProgressBar);
                    UncoreDataRateProgressBar.Content = Resource.DefaultErrorValue;
                };

                UncoreDataRateProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Normal, clean);
                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
            }
        }

        /// <summary>
        /// Reads the tuner, not the monitor. Maximum is the largest supported host clock times the
        /// largest supported multiplier, divided by 1000. For example, 133 × 50 / 1000 = 6.65.
        /// QPISpeed is divided by 1000 the same way, so value and maximum share one scale.
        /// </summary>
        private void UpdateUncoreDataProgressBar()
        {
            IList<ITuningValue> hostclocks = (_observableTuner as ITuningManager).GetSupportedValues("HostClockFrequency");
            IList<ITuningValue> multipliers = (_observableTuner as ITuningManager).GetSupportedValues("QPIMultiplier");
            IValue qpiSpeedValue = _observableTuner.GetValue("QPISpeed");

            double dMaxHostClockValue = Convert.ToDouble(hostclocks.GetMaxValue().Value);
            double dMaxQpiMultiplerValue = Convert.ToDouble(multipliers.GetMaxValue().Value);
            // The maximum is worked out on the calling thread, and the lambda below captures it
            // for the UI thread.
            double dMaxValue = (dMaxHostClockValue * dMaxQpiMultiplerValue) / 1000;

            Action action = () =>
            {
                this.UncoreDataRateProgressBar.FormatString = Resource.GTSFormat;
                this.UncoreDataRateProgressBar.Minimum = 0;
                this.UncoreDataRateProgressBar.Maximum = dMaxValue;
                this.UncoreDataRateProgressBar.Value = Convert.ToDouble(qpiSpeedValue.Value) / 1000;
                // The title picks the uncore or QPI resource string from the board flag, and the
                // tooltip repeats that title.
                this.UncoreDataRateProgressBar.Title = string.Format(Resource.BusDataRate, (IntelMotherboard.IsKingsberg ? Resource.UncoreDataRate : Resource.QPIDataRate));
                this.UncoreDataRateProgressBar.ToolTip = this.UncoreDataRateProgressBar.Title;
            };

            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartQpiMonitor", "Setting Uncore data rate progress bar max to: (" + dMaxHostClockValue + " * " + dMaxQpiMultiplerValue + ") / 1000 = " + dMaxValue);
            UncoreDataRateProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        /// <summary>
        /// Ignores empty or null lists. Any of the three subscribed values triggers a full
        /// recompute, which also re-reads the supported ranges from the tuner.
        /// </summary>
        private void QpiMonitorCallback(object o, IList<IValue> valueList)
        {
            if (valueList == null || valueList.Count == 0 || valueList[0] == null)
            {
                return;
            }

            // Recomputes range and value together, so a changed multiplier range also moves the
            // bar's maximum.
            UpdateUncoreDataProgressBar();
        }

        /// <summary>
        /// On a missing PCIFreq value or any exception, sets the error text and removes the bar
        /// from spBusArea. Otherwise it sets a 0-based range and the current value, then subscribes
        /// for changes.
        /// </summary>
        private void StartPciBusSpeedMonitor()
        {
            Action<object> content = o => { ((ContentControl)PciBusProgressBar).Content = o; };
            Action clean = () => { spBusArea.Children.Remove(PciBusProgressBar);  };

            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartPciBusSpeedMonitor", "Attempting to connect the PCI bus label and progress bar to the PCI bus parameter in the XTU service.");

            try
            {
                bool bPciBusValueAvailable = Convert.ToBoolean(_observableMonitor.HasValue("PCIFreq"));

                if (!bPciBusValueAvailable)
                {
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartPciBusSpeedMonitor", "Failed to connect the PCI bus label and progress bar to the PCI bus parameter in the XTU service.");

                    PciBusProgressBar.Dispatcher.BeginInvoke(content, Resource.DefaultErrorValue);
                    spBusArea.Dispatcher.BeginInvoke(clean);
                    return;
                }

                IValue pciBusValue = _observableMonitor.GetValue("PCIFreq");

                IList<ITuningValue> pciBusList = (_observableTuner as ITuningManager).GetSupportedValues("PCIFreq");
                double dMaxPci;

                // With no supported list, the maximum is the current value, so the bar starts
                // full. For example, a current value of 100 gives Maximum 100 and Value 100.
                if (pciBusList.Count == 0)
                {
                    dMaxPci = Convert.ToDouble(pciBusValue.Value);
                }
                else
                {
                    // Gets the maximum currently supported value for the pci bus speed
                    dMaxPci = Convert.ToDouble((pciBusList.GetMaxValue()).Value);
                }

                Action action = () =>
                {
                    PciBusProgressBar.Minimum = 0;
                    PciBusProgressBar.Maximum = dMaxPci;
                    PciBusProgressBar.Value = Convert.ToDouble(pciBusValue.Value);
                };

                PciBusProgressBar.Dispatcher.BeginInvoke(action);
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartPciBusSpeedMonitor", "Setting PCI bus progress bar max to: " + dMaxPci + " * " + m_dPCIClkRatio + " = " + dMaxPci);

                _observableMonitor.Subscribe("PCIFreq", new ObserverCallbackAdapter("PCIFreq", PciBusSpeedMonitorCallback));
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartPciBusSpeedMonitor", "Successfully connected the PCI bus label and progress bar to the PCI bus parameter in the XTU service.");
            }
            catch (Exception ex)
            {
                PciBusProgressBar.Dispatcher.BeginInvoke(content, Resource.DefaultErrorValue);
                spBusArea.Dispatcher.BeginInvoke(clean);
                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
            }
        }

        private void PciBusSpeedMonitorCallback(object o, IList<IValue> valueList)
        {
            if (valueList == null || valueList.Count == 0 || valueList[0] == null)
            {
                return;
            }

            Action<IValue> action = v =>
            {
                // The description metadata becomes the tooltip only when no tooltip is set yet, so
                // only the first notification that carries a description sets it.
                if (PciBusProgressBar.ToolTip == null && v.Metadata.ContainsKey("Description"))
                {
                    PciBusProgressBar.ToolTip = v.Metadata["Description"];
                }

                PciBusProgressBar.Value = Convert.ToDouble(v.Value);
            };

            PciBusProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action, valueList[0]);
        }

        /// <summary>
        /// Follows the same pattern as the PCI monitor, but uses Dispatcher.Invoke, so this
        /// background thread blocks until the UI thread has run each update. Minimum is not set
        /// here, so it keeps its XAML value.
        /// </summary>
        private void StartPcieBusSpeedMonitor()
        {
            Action<object> content = o => { ((ContentControl)PciExpressProgressBar).Content = o; };
            Action clean = () => { spBusArea.Children.Remove(PciExpressProgressBar); };

            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartPcieBusSpeedMonitor", "Attempting to connect the PCI express bus label and progress bar to the PCI express bus parameter in the XTU service.");

            try
            {
                bool bPciExpressValueAvailable = _observableMonitor.HasValue("PCIeFreq");

                if (!bPciExpressValueAvailable)
                {
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartPcieBusSpeedMonitor", "Failed to connect the PCI express bus label and progress bar to the PCI express bus parameter in the XTU service.");

                    // Invoke waits for the text to be set. The removal is then queued with
                    // BeginInvoke and happens afterwards.
                    PciExpressProgressBar.Dispatcher.Invoke(content, Resource.DefaultErrorValue);
                    spBusArea.Dispatcher.BeginInvoke(clean);
                    return;
                }

                IValue pciExpressBusValue = _observableMonitor.GetValue("PCIeFreq");

                IList<ITuningValue> pciExpressBusList = (_observableTuner as ITuningManager).GetSupportedValues("PCIeFreq");
                double dMaxPCIe;

                if (pciExpressBusList.Count == 0)
                {
                    dMaxPCIe = Convert.ToDouble(pciExpressBusValue.Value);
                }
                else
                {
                    // Gets the maximum currently supported value for the pci bus speed
                    dMaxPCIe = Convert.ToDouble(pciExpressBusList.GetMaxValue().Value);
                }

                Action action = () =>
                {
                    PciExpressProgressBar.FormatString = Resource.MHzFormatNoDecimal;
                    PciExpressProgressBar.Maximum = dMaxPCIe;
                    PciExpressProgressBar.Value = Convert.ToDouble(pciExpressBusValue.Value);
                };

                // Synchronous, so the Subscribe call below runs only after the bar has its range
                // and value.
                PciExpressProgressBar.Dispatcher.Invoke(action);
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartPcieBusSpeedMonitor", "Setting PCI Express bus progress bar max to: " + dMaxPCIe);

                _observableMonitor.Subscribe("PCIeFreq", new ObserverCallbackAdapter("PCIeFreq", PcieBusSpeedMonitorCallback));
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::GetPCIExpBusProgressbar", "Successfully connected the PCI express bus label and progress bar to the PCI express bus parameter in the XTU service.");
            }
            catch (Exception ex)
            {
                spBusArea.Dispatcher.BeginInvoke(clean);
                PciExpressProgressBar.Dispatcher.Invoke(content, Resource.DefaultErrorValue);

                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
            }
        }

        /// <summary>
        /// Ignores empty or null lists. The value is converted to decimal on the calling thread and
        /// then to double on the UI thread.
        /// </summary>
        private void PcieBusSpeedMonitorCallback(object o, IList<IValue> valueList)
        {
            if (valueList == null || valueList.Count == 0 || valueList[0] == null)
            {
                return;
            }

            Action<decimal> action = d => { PciExpressProgressBar.Value = Convert.ToDouble(d); };
            PciExpressProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action, Convert.ToDecimal(valueList[0].Value));
        }

        /// <summary>
        /// Maximum is the largest supported host clock times the largest supported memory
        /// multiplier, for example 133.33 × 16 ≈ 2133. One observer serves both values and is
        /// called once by hand before subscribing, so the bar shows the current speed at once.
        /// </summary>
        private void StartMemoryBusMonitor()
        {
            Action<object> content = o => { ((ContentControl)MemoryBusProgressBar).Content = o; };
            Action clean = () => { spBusArea.Children.Remove(MemoryBusProgressBar); };

            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartMemoryBusMonitor", "Attempting to connect the memory bus label and progress bar to the memory bus parameter in the XTU service.");

            try
            {
                bool bMemoryMultiplierAvailable = _observableMonitor.HasValue("MemoryMultiplier");
                bool bHostClockFrequencyValueAvailable = _observableMonitor.HasValue("HostClockFrequency");

                if (!bMemoryMultiplierAvailable || !bHostClockFrequencyValueAvailable)
                {
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartMemoryBusMonitor", "Failed to connect the memory bus label and progress bar to the memory bus parameter in the XTU service.");

                    MemoryBusProgressBar.Dispatcher.BeginInvoke(content, Resource.DefaultErrorValue);
                    spBusArea.Dispatcher.BeginInvoke(clean);
                    return;
                }

                IList<ITuningValue> hostClockValueList = (_observableTuner as ITuningManager).GetSupportedValues("HostClockFrequency");
                IList<ITuningValue> multiplierValueList = (_observableTuner as ITuningManager).GetSupportedValues("MemoryMultiplier");

                // The largest supported values are used, so the bar's full scale is the highest
                // speed the tuner can set, not the current one.
                double dMaxHostClockFrequency = Convert.ToDouble(hostClockValueList.GetMaxValue().Value);
                double dMaxMemoryMultiplier = Convert.ToDouble(multiplierValueList.GetMaxValue().Value);

                Action action = () =>
                {
                    MemoryBusProgressBar.Maximum = dMaxHostClockFrequency * dMaxMemoryMultiplier;
                    MemoryBusProgressBar.FormatString = Resource.MHzFormatNoDecimal;
                };

                MemoryBusProgressBar.Dispatcher.BeginInvoke(action);
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartMemoryBusMonitor", "Setting Memory bus progress bar max to: " + dMaxHostClockFrequency + " * " + dMaxMemoryMultiplier + " = " + (dMaxHostClockFrequency * dMaxMemoryMultiplier));

                IObserver observer = new ObserverCallbackAdapter("HostClockFrequency", MemoryBusSpeedMonitorCallback);
                // Notify is called with a null list. MemoryBusSpeedMonitorCallback ignores the
                // list and reads both values from the monitor, so this acts as an initial refresh.
                observer.Notify(_observableMonitor, null);
                _observableMonitor.Subscribe("HostClockFrequency", observer);
                _observableMonitor.Subscribe("MemoryMultiplier", observer);

                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::StartMemoryBusMonitor", "Successfully connected the memory bus label and progress bar to the memory bus parameter in the XTU service.");
            }
            catch (Exception ex)
            {
                spBusArea.Dispatcher.BeginInvoke(clean);
                MemoryBusProgressBar.Dispatcher.BeginInvoke(content, Resource.DefaultErrorValue);

                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
            }
        }

        /// <summary>
        /// Ignores its arguments and recomputes speed as host clock times multiplier. When the
        /// system information window is open, it also refreshes module speeds and waits through
        /// Dispatcher.Invoke while that window redraws its memory details.
        /// </summary>
        private void MemoryBusSpeedMonitorCallback(object o, IList<IValue> valueList)
        {
            IValue oIValueHostClockFrequency = _observableMonitor.GetValue("HostClockFrequency");
            IValue oIValueMemoryMultiplier = _observableMonitor.GetValue("MemoryMultiplier");

            double dMemorySpeed = Convert.ToDouble(oIValueHostClockFrequency.Value * oIValueMemoryMultiplier.Value);

            Action<double> action = d =>
            {
                MemoryBusProgressBar.Value = d;
            };

            MemoryBusProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action, dMemorySpeed);

            // The system information window exists only between SystemLaunchButton_Click and
            // SystemInfo_OnSystemInfoClose, so this refresh happens only while it is shown.
            if (_systemInfo != null)
            {
                InitializeMemoryData();

                _systemInfo.Dispatcher.Invoke(new Action(() =>
                {
                    _systemInfo.RefreshMemoryDetails();
                }), DispatcherPriority.Normal);
            }
        }

        #endregion

        #region PalAdjustments
        /// <summary>
        /// Shifts the palette up or left by however far it runs past the primary monitor's bottom
        /// or right edge, then clamps at 0. A palette larger than the screen therefore ends at the
        /// top or left edge. For example, screen height 1080, Top 900, Height 300 gives an overflow
        /// of 120, so Top becomes 780.
        /// </summary>
        private void AdjustPalettePosition(Intel.SELRITIA.UI.Windows.Palettes.Palette objPalette)
        {
            // Keep the palette within the primary screen
            if (objPalette.Top + objPalette.Height > System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height)
            {
                // Subtracts only the overflow, so a palette that fits keeps its position and one
                // that overflows ends exactly at the edge.
                objPalette.Top = objPalette.Top - ((objPalette.Top + objPalette.Height) - System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height);
            }

            if (objPalette.Top < 0) 
            {
                objPalette.Top = 0;
            }

            if (objPalette.Left + objPalette.Width > System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width)
            {
                objPalette.Left = objPalette.Left - ((objPalette.Left + objPalette.Width) - System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width);
            }

            if (objPalette.Left < 0)
            {
                objPalette.Left = 0;
            }
        }

        #endregion

        #region Connect WCF Service

        /// <summary>
        /// Starts the Windows service if it is not running. If it cannot be started, the splash
        /// screen closes without a fade and false is returned. It then connects through
        /// ServiceFactory, which fills errors. CheckToValidSettings runs only after a successful
        /// connection.
        /// </summary>
        private bool ConnectService()
        {
            bool bIsConnected = false;
            Intel.SELRITIA.ServiceFactory.SrvInitErrors errors = new Intel.SELRITIA.ServiceFactory.SrvInitErrors();

            if (!Intel.SELRITIA.Utilities.ServiceHelper.IsServiceRunning(Intel.SELRITIA.Preferences.Settings.Default.Global_PerfTuneServiceName))
            {
                if (!Intel.SELRITIA.Utilities.ServiceHelper.TryStartService(Intel.SELRITIA.Preferences.Settings.Default.Global_PerfTuneServiceName))
                {
                    // Closes the splash screen at once (fade is false) before
                    // InitializeServiceConnection shows its error and shuts down.
                    CloseSplashScreen(false);
                    LoggingManager.Post(AlertType.ExceptionCritical, "SELRITIA2.ConnectService()", "The XTU service is not installed on the system. Please re-install SELRITIA");
                    return false;
                }
            }

            // The errors value is filled by Connect and is then checked for WatchdogTimeout.
            bIsConnected = ServiceFactory.ServiceFactory.Connect(ref errors);

            // A running but unreachable service also returns false, so the caller takes the same
            // error-and-shutdown path.
            if (!bIsConnected)
            {
                LoggingManager.Post(AlertType.ExceptionCritical, "SELRITIA2.ConnectService()", "The XTU service is installed but could not connect to the service.");
                return false;
            }

            // This runs inside ConnectService, before InitializeServiceConnection replaces
            // _observableTuner. CheckToValidSettings therefore sees whatever the placeholder tuner
            // yields for the IAutoTuneManager cast. If that cast or the registry read throws, auto
            // tuning counts as off, and an WatchdogTimeout result leads to the revert prompt.
            CheckToValidSettings(errors);
            LoggingManager.Post(AlertType.Verbose, "SELRITIA2.ConnectService()", "A connection to XTUSERVICE was made.");

            return (true);
        }

        public void CheckToValidSettings(Intel.SELRITIA.ServiceFactory.SrvInitErrors srvInitErrors)
        {
            bool bifAutoTuning = false;

            try
            {
                bifAutoTuning = ((string)Registry.GetValue(Settings.FullPrefRegistryPath, "AutoTuning", string.Empty)).Equals("Enabled");
                bifAutoTuning = bifAutoTuning && (_observableTuner as IAutoTuneManager).IsEnabled;
            }
            catch
            {
            }

            // The revert prompt appears only when the service reports WatchdogTimeout and no auto
            // tuning run is active. An auto tuning run can leave the settings in this state on
            // purpose between reboots.
            if ((srvInitErrors == Intel.SELRITIA.ServiceFactory.SrvInitErrors.WatchdogTimeout) && (!bifAutoTuning))
            {
                TwoButtonMessage objRevertOptions = new TwoButtonMessage("Invalid settings crashed your system", "Back to last settings", "Revert to defaults", 110, 340, true);
                objRevertOptions.ShowDialog();
                TuningManager tm = TuningManager.GetInstance();

                // ButtonState.OK loads the LastKnownGoodProfile preset. Any other result,
                // including closing the dialog, calls ResetAll instead.
                if (objRevertOptions.DialogResult == ButtonState.OK)
                {
                    tm.LoadPreset("LastKnownGoodProfile");
                }
                else
                {
                    tm.ResetAll();
                }

                objRevertOptions.Close();
                objRevertOptions = null;
            }
        }

        #endregion

        public void CachePlatformInfo()
        {
        }

        #region Monitoring

        /// <summary>
        /// Uses two independent try blocks, so a failing CPU subscription does not stop memory
        /// tracking. Each observer is stored in a field, fed one current value directly, and then
        /// subscribed to the system monitor.
        /// </summary>
        private void StartBackgroundMonitoring()
        {
            try
            {
                this._CpuUtilizationObserver = new ObserverCallbackAdapter("TotalCpuUtilization", UpdateCpuUtilization);
                IList<IValue> valueList = new List<IValue>();
                valueList.Add(_observableSystemMonitor.GetValue("TotalCpuUtilization"));
                UpdateCpuUtilization(this, valueList);
                _observableSystemMonitor.Subscribe("TotalCpuUtilization", this._CpuUtilizationObserver);

                Action show = () => 
                { 
                    MainGaugeValueExtLabel.Visibility = Visibility.Visible; 
                };

                MainGaugeValueExtLabel.Dispatcher.BeginInvoke(show, DispatcherPriority.Send);
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, "StartBackgroundMonitoring", "Cannot initialize CPU utilization subscription in the system monitor.");
                LoggingManager.Post(AlertType.Exception, "StartBackgroundMonitoring", ex);
            }

            try
            {
                // With this dirty trick, we can save fetching PhysicalMemoryCapacity during each monitoring iteration
                double maxMemory = Convert.ToDouble(_observableSystemMonitor.GetValue("TotalMemory").Value);
                 
                // The lambda captures maxMemory, so Maximum is set once and later UsedMemory
                // updates only move Value within 0 and that maximum.
                Action action = () =>
                {
                    MemoryProgressBar.FormatString = Resource.GBFormat;
                    MemoryProgressBar.Minimum = 0;
                    MemoryProgressBar.Maximum = maxMemory;
                };

                MemoryProgressBar.Dispatcher.BeginInvoke(action, DispatcherPriority.Send);

                this._MemoryUtilizationObserver = new ObserverCallbackAdapter("UsedMemory", UpdateMemoryUtilization);
                IList<IValue> valueList = new List<IValue>();
                valueList.Add(_observableSystemMonitor.GetValue("UsedMemory"));
                UpdateMemoryUtilization(this, valueList);
                _observableSystemMonitor.Subscribe("UsedMemory", this._MemoryUtilizationObserver);
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, "StartBackgroundMonitoring", "Cannot initialize memory utilization subscription in the system monitor.");
                LoggingManager.Post(AlertType.Exception, "StartBackgroundMonitoring", ex);
            }
        }

        /// <summary>
        /// Reads valueList[0] without a guard, so the list must contain at least one value. Render
        /// priority lets the gauge change together with the next frame.
        /// </summary>
        private void UpdateCpuUtilization(object o, IList<IValue> valueList)
        {
            Action<double> action = utilization => 
            {
                MainGaugeProgressBar.Value = utilization;
            };

            MainGaugeProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Render, action, Convert.ToDouble(valueList[0].Value));
        }

        private void UpdateMemoryUtilization(object o, IList<IValue> valueList)
        {
            Action<double> action = utilization => 
            { 
                MemoryProgressBar.Value = utilization; 
            };

            MemoryProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Render, action, Convert.ToDouble(valueList[0].Value));
        }

        /// <summary>
        /// Shows the disconnect error modally, then queues Close on this window so closing goes
        /// through MainWindow_Closing after the dialog has gone. If that path throws, the fallback
        /// shows an unowned dialog and does not close the window.
        /// </summary>
        private void ShowDisconnectErrorWindow()
        {
            try
            {
                new ErrorWindow(Resource.XTUDisconnectedTitle, m_strReasons)
                {
                    Owner = this
                }.ShowDialog();

                try
                {
                    // Queued rather than called directly, so Close runs after the modal dialog has
                    // fully returned.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new CloseDelegate(Close));
                }
                catch (Exception ex)
                {
                    LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
                ErrorWindow window = new ErrorWindow(Resource.XTUDisconnectedTitle, m_strReasons);
                window.ShowDialog();
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Runs on Windows log off, restart or shutdown. During an auto tune run, which is the
        /// registry flag, it disconnects and shuts down at once. Otherwise it may activate the
        /// tuning manager, then asks the user, and only a true answer disconnects and shuts down.
        /// </summary>
        private void SystemEvents_SessionEnding(object objSender, Microsoft.Win32.SessionEndingEventArgs objEventArgs)
        {
            LoggingManager.Post(AlertType.Error, "Unexpected OS shutdown: ", "Unexpected OS shutdown before user close SELRITIA.");
            // Detached first, so a shutdown started from here does not run the unsaved-change
            // prompt and cleanup in MainWindow_Closing. It is attached again only when the user
            // does not confirm.
            Closing -= MainWindow_Closing;
            if (!(IsAutoTuning))
            {
                // The registry flag is off but the in-memory flag is set: this only logs, and the
                // Closing handler stays detached.
                if (m_bAutoTuningInProgress)
                {
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2.xaml::Application_SessionEnding()", "Unexpected shutdown in progress while aut-tune is in progress.");
                }
                else 
                {
                    TuningManager objTM;
                    try
                    {
                        // Activate is called only for a full system shutdown, not for log off. A
                        // failure is logged and the dialog below is still shown.
                        if (objEventArgs.Reason == Microsoft.Win32.SessionEndReasons.SystemShutdown)
                        {
                            objTM = TuningManager.GetInstance();
                            objTM.Activate();
                        }
                    }
                    catch (Exception exc)
                    {
                        LoggingManager.Post(AlertType.Verbose, "SELRITIA2.xaml::Application_SessionEnding()", "Unable to Activate from XTU, but ignore (unexpected shutdown).");
                        LoggingManager.Post(AlertType.Verbose, "SELRITIA2.xaml::Application_SessionEnding()", exc);
                    } 
                    //Popup system session ending window
                    AlertWindow window = new AlertWindow("      Unexpected shutdown in progress -" + Environment.NewLine + "      Unapplied changes will be lost.");
                    try
                    {
                        // Setting Owner can throw, for example when this window has never been
                        // shown. The empty catch leaves the alert without an owner.
                        window.Owner = this;
                    }
                    catch {}

                    window.ShowWarning = false;
                    window.ShowDialog();

                    //Check system session ending window results  
                    if (window.DialogResult != null)  
                    {
                        // DialogResult is a bool?. Only true disconnects and shuts down. False, or
                        // null when closed without a choice, attaches the Closing handler again.
                        // Cancel is never set on the event args, so the session end itself is not
                        // blocked.
                        if (window.DialogResult.Value)
                        {
                            LoggingManager.Post(AlertType.Verbose, "SELRITIA2.xaml::Application_SessionEnding()", "Unexpected shutdown in progress, WindowAlert return true");
                            //Disconnect SELRITIA
                            try    
                            {
                                ServiceFactory.ServiceFactory.Disconnect();
                            }
                            catch (Exception exc)
                            {
                                LoggingManager.Post(AlertType.Verbose, "SELRITIA2.xaml::Application_SessionEnding()", "Unable to disconnect from XTU, but ignore (unexpected shutdown).");
                                LoggingManager.Post(AlertType.Verbose, "SELRITIA2.xaml::Application_SessionEnding()", exc);
                            }
                            Application.Current.Shutdown();   
                            return;
                        }
                    }
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2.xaml::Application_SessionEnding()", "Unexpected shutdown in progress, WindowAlert return false");
                    Closing += MainWindow_Closing;
                }
            }
            else
            {
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2.xaml::Application_SessionEnding()", "Unexpected shutdown in progress while auto-tuning.");
                //Disconnect SELRITIA
                try    
                {
                    ServiceFactory.ServiceFactory.Disconnect();
                }
                catch (Exception exc)
                {
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2.xaml::Application_SessionEnding()", "Unable to disconnect from XTU while autotuning (but ignore since we're shutting down).");
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2.xaml::Application_SessionEnding()", exc);
                }
                Application.Current.Shutdown();   
            }
        }

        /// <summary>
        /// Apply changes
        /// </summary>
        private void ApplyChanges(object sender)
        {
            // Matches the palettes' Apply event signature. It ignores sender and always prompts
            // about a reboot.
            ApplyChanges(this, true);
        }

        /// <summary>
        /// Logs a usage entry for each open palette with dirty values, then applies everything in
        /// one Apply call. A failure always shows an error. On success, a dialog appears only when
        /// promptReboot is true and either a reboot is required or there are changes since the last
        /// proposal.
        /// </summary>
        private void ApplyChanges(object sender, bool promptReboot)
        {
            Window resultWindow = null;
            bool bSuccess = false;

            ITuningManager t = (_observableTuner as ITuningManager);

            try
            {
                // Dirty state is checked before Apply, so the usage log records what was pending
                // at the moment of applying.
                foreach (string i in _OpenedPalettes)
                {
                    if (t.IsDirty(i))
                    {
                        LogFeatureUsage("SELRITIA." + i + ".ApplyValues");
                    }
                }

                t.Apply();
                bSuccess = true;
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, "SELRITIA2::ApplyChanges", "Apply in tuning manager failed.");
                LoggingManager.Post(AlertType.Exception, "SELRITIA2::ApplyChanges", ex);
            }

            if (bSuccess)
            {
                if (promptReboot)
                {
                    if (t.IsRebootRequired)
                    {
                        resultWindow = new RebootWindow("You have made changes that require a reboot. You must reboot the system now otherwise any changes will not take effect until reboot.");
                    }
                    else if (t.HasChangesSinceLastProposal)
                    {
                        resultWindow = new OneButtonMessage("Changes applied to palette(s).");
                    }
                }
            }
            else
            {
                resultWindow = new OneButtonMessage("Changes not successfully applied to the palette.");
            }

            if (resultWindow != null)
            {
                resultWindow.Resources = this.Resources;
                resultWindow.Owner = this;
                resultWindow.ShowDialog();
            }
        }

        /// <summary>
        /// The sender must be a Palette, because its Title selects which values are reset. Any
        /// other sender makes the 'as' cast null, and the resulting NullReferenceException is
        /// caught and reported as a failed reset.
        /// </summary>
        private void ResetChanges(object sender)
        {
            bool bSuccess = false;
            Window resultWindow = null;

            TuningManager t = TuningManager.GetInstance();

            try
            {
                // Usage is logged only when the palette differs from its defaults, and this check
                // runs before Reset changes that.
                if (t.IsDirty_Default((sender as Intel.SELRITIA.UI.Windows.Palettes.Palette).Title))
                {
                    LogFeatureUsage("SELRITIA." + ((Window)(sender as Intel.SELRITIA.UI.Windows.Palettes.Palette)).Title + ".RestoreValues");
                }

                t.Reset((sender as Intel.SELRITIA.UI.Windows.Palettes.Palette).Title);
                bSuccess = true;
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, "SELRITIA2::ResetChanges", "Reset in tuning manager failed.");
                LoggingManager.Post(AlertType.Exception, "SELRITIA2::ResetChanges", ex);
            }

            if (bSuccess)
            {
                if (t.IsRebootRequired)
                {
                    resultWindow = new RebootWindow();
                }
                else if (t.HasChangesSinceLastProposal)
                {
                    resultWindow = new OneButtonMessage("Changes applied to palette(s).");
                }
            }
            else
            {
                resultWindow = new OneButtonMessage("Changes not successfully applied to the palette.");
            }

            if (resultWindow != null)
            {
                resultWindow.Resources = this.Resources;
                resultWindow.Owner = this;
                resultWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Resets every value through ResetAll. Usage is logged afterwards, and only when
        /// HasChangesSinceLastProposal is true. The dialog choice follows the same rules as
        /// ResetChanges.
        /// </summary>
        private void ResetToDefaults()
        {
            bool bSuccess = false;
            Window resultWindow = null;

            TuningManager t = TuningManager.GetInstance();

            try
            {
                t.ResetAll();

                // Checked after ResetAll, so it reports whether the reset itself produced a
                // change.
                if (t.HasChangesSinceLastProposal) // Record a change occurred
                {
                    LogFeatureUsage("SELRITIA.ManufacturerDefaults.Restore");
                }

                bSuccess = true;
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, "SELRITIA2::ResetToDefaults", "ResetAll in tuning manager failed.");
                LoggingManager.Post(AlertType.Exception, "SELRITIA2::ResetToDefaults", ex);
            }

            if (bSuccess)
            {
                if (t.IsRebootRequired)
                {
                    resultWindow = new RebootWindow();
                }
                else if (t.HasChangesSinceLastProposal)
                {
                    resultWindow = new OneButtonMessage("Factory defaults have been restored to the system.");
                }
            }
            else
            {
                resultWindow = new OneButtonMessage("Changes not successfully applied to the palette.");
            }

            if (resultWindow != null)
            {
                resultWindow.Resources = this.Resources;
                // The owner is set only once this window is loaded, so this also works if it is
                // called before the window has been shown.
                resultWindow.Owner = this.IsLoaded ? this : null;
                resultWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Shows the given window modally on a new STA thread and returns at once. A WPF window
        /// belongs to the thread that created it, so a window built on another thread fails in
        /// ShowDialog and reaches the catch. The thread is not marked as background, so an open
        /// dialog keeps the process alive.
        /// </summary>
        private void OpenWindow(Window window, string errorTitle)
        {
            Thread windowThread = new Thread(new ThreadStart(() =>
            {
                using (new WaitCursor())
                {
                    try
                    {
                        // ShowDialog runs a dispatcher loop on this new thread, which is why it
                        // needs STA.
                        Action<Window> objAction = w => w.ShowDialog();
                        objAction(window);
                    }
                    catch (Exception ex)
                    {
                        LoggingManager.Post(AlertType.Exception, errorTitle, ex);
                        ShowErrorWindow(errorTitle, ex);
                    }
                }
            }));
            windowThread.SetApartmentState(ApartmentState.STA);
            windowThread.Start();
        }


        /// <summary>
        /// Creates the processor palette once, positions it at an offset from this window, clamps
        /// it to the screen, and wires its Closed, Apply and Reset events. The warning dialog is
        /// shown first if enabled, then the title is recorded and the palette is shown. The button
        /// stays disabled until PalProcessor_OnProcClose.
        /// </summary>
        private void LaunchProcessorPaletteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    if (_ProcessorPaletteWindow == null)
                    {
                        _ProcessorPaletteWindow = new ProcessorPalette();

                        _ProcessorPaletteWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                        _ProcessorPaletteWindow.Left = Left + ScreenResolution.ProcLeft;
                        _ProcessorPaletteWindow.Top = Top + ScreenResolution.ProcTop;
                        _ProcessorPaletteWindow.Owner = this;
                        _ProcessorPaletteWindow.Closed += PalProcessor_OnProcClose;
                        _ProcessorPaletteWindow.Resources = this.Resources;
                        _ProcessorPaletteWindow.Apply += ApplyChanges;
                        _ProcessorPaletteWindow.Reset += ResetChanges;

                        // Clamping runs after Left and Top are set, so an offset that would place
                        // the palette off the primary screen is pulled back.
                        AdjustPalettePosition(_ProcessorPaletteWindow);

                        // The warning is modal, so the palette appears only after it is dismissed.
                        // The field is already set, so a second click meanwhile creates nothing.
                        if (Preferences.Preferences.WarningsEnabled)
                        {
                            AlertWindow window = new AlertWindow();
                            window.Owner = this;
                            window.ShowDialog();
                        }

                        LaunchProcessorPaletteButton.IsEnabled = false;
                        _OpenedPalettes.Add((_ProcessorPaletteWindow).Title);
                        _ProcessorPaletteWindow.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                NotificationManager.Post(AlertType.Exception, Resource.ErrorManualProcConnection, ex.Message);
                LoggingManager.Post(AlertType.Exception, Resource.ErrorManualProcConnection, ex);
            }
        }

        /// <summary>
        /// Clearing the field lets the next click build a new palette. Removing the title stops
        /// ApplyChanges and MainWindow_Closing from considering it.
        /// </summary>
        private void PalProcessor_OnProcClose(object sender, EventArgs e)
        {
            try
            {
                if (_ProcessorPaletteWindow != null)
                {

                    if (_OpenedPalettes.IndexOf(_ProcessorPaletteWindow.Title) >= 0)
                    {

                        _OpenedPalettes.Remove(_ProcessorPaletteWindow.Title);

                    }

                    _ProcessorPaletteWindow = null;
                    LaunchProcessorPaletteButton.IsEnabled = true;
                    this.Activate();
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.ErrorManualProcClose, ex);
                ShowErrorWindow(Resource.ErrorManualProcClose, ex);
            }
        }

        /// <summary>
        /// Follows the same pattern as the processor palette, but the palette is shown by setting
        /// Visibility to Visible. The inner catch handles setup errors without logging them.
        /// </summary>
        private void LaunchCoolingPaletteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    if (_CoolingPaletteWindow == null)
                    {
                        try
                        {
                            _CoolingPaletteWindow = new CoolingPalette();

                            _CoolingPaletteWindow.Left = Left + ScreenResolution.CoolingLeft;
                            _CoolingPaletteWindow.Top = Top + ScreenResolution.CoolingTop;

                            _CoolingPaletteWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                            _CoolingPaletteWindow.Owner = this;
                            _CoolingPaletteWindow.Resources = this.Resources;
                            _CoolingPaletteWindow.Closed += PalCooling_OnCoolingClose;
                            _CoolingPaletteWindow.Apply += ApplyChanges;
                            _CoolingPaletteWindow.Reset += ResetChanges;

                            AdjustPalettePosition(_CoolingPaletteWindow);

                            LaunchCoolingPaletteButton.IsEnabled = false;

                            if (Preferences.Preferences.WarningsEnabled)
                            {
                                AlertWindow window = new AlertWindow();
                                window.Owner = this;
                                window.ShowDialog();
                            }

                            // On a Window, setting Visibility to Visible shows it in the same way
                            // as Show.
                            _CoolingPaletteWindow.Visibility = Visibility.Visible;
                            _OpenedPalettes.Add(_CoolingPaletteWindow.Title);
                        }
                        catch
                        {

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                NotificationManager.Post(AlertType.Exception, Resource.ErrorManualCoolingAndThermalsConnection, ex.Message);
                LoggingManager.Post(AlertType.Exception, Resource.ErrorManualCoolingAndThermalsConnection, ex);
            }
        }

        private void PalCooling_OnCoolingClose(object sender, EventArgs e)
        {
            try
            {
                if (_CoolingPaletteWindow != null)
                {

                    if (_OpenedPalettes.IndexOf(_CoolingPaletteWindow.Title) >= 0)
                    {

                        _OpenedPalettes.Remove(_CoolingPaletteWindow.Title);

                    }

                    _CoolingPaletteWindow = null;
                    LaunchCoolingPaletteButton.IsEnabled = true;
                    this.Activate();
                }


            }
            catch (Exception ex)
            {
                NotificationManager.Post(AlertType.Exception, Resource.ErrorManualCoolingClose, ex.Message);
                LoggingManager.Post(AlertType.Exception, Resource.ErrorManualCoolingClose, ex);

            }
        }

        /// <summary>
        /// Follows the same pattern as the processor palette: created once, positioned with the bus
        /// offsets, clamped, and shown after the optional warning.
        /// </summary>
        private void LaunchBusPaletteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    if (_BusPaletteWindow == null)
                    {
                        _BusPaletteWindow = new BusPalette();

                        _BusPaletteWindow.Left = Left + ScreenResolution.BusLeft;
                        _BusPaletteWindow.Top = Top + ScreenResolution.BusTop;

                        _BusPaletteWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                        _BusPaletteWindow.Owner = this;
                        _BusPaletteWindow.Resources = this.Resources;
                        _BusPaletteWindow.Closed += PalBusSpeed_OnBusClose;
                        _BusPaletteWindow.Apply += ApplyChanges;
                        _BusPaletteWindow.Reset += ResetChanges;

                        AdjustPalettePosition(_BusPaletteWindow);
                        LaunchBusPaletteButton.IsEnabled = false;

                        if (Preferences.Preferences.WarningsEnabled)
                        {
                            AlertWindow window = new AlertWindow();
                            window.Owner = this;
                            window.ShowDialog();
                        }

                        _OpenedPalettes.Add(_BusPaletteWindow.Title);
                        _BusPaletteWindow.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.ErrorManualTuneBusConnection, ex);
                NotificationManager.Post(AlertType.Exception, Resource.ErrorManualTuneBusConnection, ex.Message);
            }
        }

        private void PalBusSpeed_OnBusClose(object sender, EventArgs e)
        {
            try
            {
                if (_BusPaletteWindow != null)
                {

                    if (_OpenedPalettes.IndexOf(_BusPaletteWindow.Title) >= 0)
                    {

                        _OpenedPalettes.Remove(_BusPaletteWindow.Title);

                    }

                    _BusPaletteWindow = null;
                    LaunchBusPaletteButton.IsEnabled = true;
                    this.Activate();
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.ErrorManualBusClose, ex);
                ShowErrorWindow(Resource.ErrorManualBusClose, ex);
            }
        }

        /// <summary>
        /// Follows the same pattern as the processor palette, using the memory offsets.
        /// </summary>
        private void LaunchMemoryPaletteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    if (_MemoryPaletteWindow == null)
                    {
                        _MemoryPaletteWindow = new MemoryPalette();

                        _MemoryPaletteWindow.Left = Left + ScreenResolution.MemoryLeft;
                        _MemoryPaletteWindow.Top = Top + ScreenResolution.MemoryTop;

                        _MemoryPaletteWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                        _MemoryPaletteWindow.Owner = this;
                        _MemoryPaletteWindow.Resources = this.Resources;
                        _MemoryPaletteWindow.Closed += PalMemory_OnMemoryClose;
                        _MemoryPaletteWindow.Apply += ApplyChanges;
                        _MemoryPaletteWindow.Reset += ResetChanges;

                        AdjustPalettePosition(_MemoryPaletteWindow);

                        LaunchMemoryPaletteButton.IsEnabled = false;

                        if (Preferences.Preferences.WarningsEnabled)
                        {
                            AlertWindow window = new AlertWindow();
                            window.Owner = this;
                            window.ShowDialog();
                        }

                        _OpenedPalettes.Add(_MemoryPaletteWindow.Title);
                        _MemoryPaletteWindow.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                NotificationManager.Post(AlertType.Exception, Resource.ErrorManualMemoryConnection, ex.Message);
                LoggingManager.Post(AlertType.Exception, Resource.ErrorManualMemoryConnection, ex);
            }
        }

        private void PalMemory_OnMemoryClose(object sender, EventArgs e)
        {
            try
            {
                if (_MemoryPaletteWindow != null)
                {
                    if (_OpenedPalettes.IndexOf(_MemoryPaletteWindow.Title) >= 0)
                    {

                        _OpenedPalettes.Remove(_MemoryPaletteWindow.Title);

                    }

                    _MemoryPaletteWindow = null;
                    LaunchMemoryPaletteButton.IsEnabled = true;
                    this.Activate();
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.ErrorManualMemoryClose, ex);
                ShowErrorWindow(Resource.ErrorManualMemoryClose, ex);
            }
        }

        // Main Window Title Bar Items
        private void About_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AboutWindow window = new AboutWindow();
                window.Logo.Source = new BitmapImage(new Uri(string.Format("pack://application:,,,/{0};component/{1}", GetType().Assembly.GetName().Name, "Images/intel_rgb_1700.png")));
                window.Version = ApplicationVersion;
                window.Prototype = PrototypeText;
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.ErrorAboutWindow, ex);
                // Shows the resource text rather than the exception and uses the string overload,
                // so the main window stays open.
                ShowErrorWindow(Resource.Error, Resource.ErrorAboutWindow);
            }
        }

        private void Main_Help_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HelpMenu.IsOpen = true;
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.ErrorHelpMenu, ex);
                ShowErrorWindow(Resource.Error, Resource.ErrorHelpMenu);
            }
        }

        private void Main_Minimize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowState = WindowState.Minimized;
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
            }
        }

        private void Main_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens only when no exclusive side window is open. All six temperature gauges subscribe
        /// to the unit change event, so they switch units together.
        /// </summary>
        private void PreferencesLaunchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    if (!AreWindowsOpen)
                    {
                        _PreferencesWindow = new PreferencesWindow();
                        _PreferencesWindow.OnUserPreferenceClose += UserPreferences_OnUserPreferencesClose;
                        // Each gauge gets its own handler, so a unit change reaches every one of
                        // them.
                        _PreferencesWindow.OnTempUnitChange += x_BottomLeftTempGauge.TempUnitChange;
                        _PreferencesWindow.OnTempUnitChange += x_BottomRightTempGauge.TempUnitChange;
                        _PreferencesWindow.OnTempUnitChange += x_CenterTempGauge.TempUnitChange;
                        _PreferencesWindow.OnTempUnitChange += x_TopTempGauge.TempUnitChange;
                        _PreferencesWindow.OnTempUnitChange += PchTemperatureGauge.TempUnitChange;
                        _PreferencesWindow.OnTempUnitChange += MchTemperatureGauge.TempUnitChange;
                        _PreferencesWindow.Owner = this;
                        _PreferencesWindow.Show();

                        DisableSideButtons();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.ErrorPreferenceConnection, ex);
                ShowErrorWindow(Resource.ErrorPreferenceConnection, ex);
            }
        }

        /// <summary>
        /// Clearing the field reopens the AreWindowsOpen gate, and the side buttons are enabled
        /// again.
        /// </summary>
        private void UserPreferences_OnUserPreferencesClose()
        {
            if (_PreferencesWindow != null)
            {
                try
                {
                    _PreferencesWindow = null;
                    EnableSideButtons();
                    this.Activate();
                }
                catch (Exception ex)
                {
                    LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
                }
            }
        }

        /// <summary>
        /// Opens only when no exclusive side window is open, and disables the side buttons until
        /// Monitoring_OnMonitoringClose.
        /// </summary>
        private void MonitoringLaunchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    if (!AreWindowsOpen)
                    {
                        _MonitoringWindow = new MonitoringWindow();
                        // Gets this window's Resources so its bindings can find the shared tuner
                        // and monitors.
                        _MonitoringWindow.Resources = this.Resources;
                        _MonitoringWindow.Closed += Monitoring_OnMonitoringClose;
                        _MonitoringWindow.Owner = this;
                        _MonitoringWindow.Show();
                        DisableSideButtons();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.ErrorHardwareMonitorConnecting, ex);
                ShowErrorWindow(Resource.ErrorHardwareMonitorConnecting, ex);
            }
        }

        private void Monitoring_OnMonitoringClose(object o, EventArgs e)
        {
            if (_MonitoringWindow != null)
            {
                try
                {
                    _MonitoringWindow = null;
                    EnableSideButtons();
                    this.Activate();
                }
                catch (Exception ex)
                {
                    LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
                }
            }
        }

        private void TestLaunchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    if (!AreWindowsOpen)
                    {
                        _BenchMarksWindow = new BenchmarksWindow();
                        _BenchMarksWindow.OnBenchmarksClose += BenchMarks_OnBenchmarksClose;
                        _BenchMarksWindow.Owner = this;
                        _BenchMarksWindow.Show();
                        DisableSideButtons();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.ErrorTestLaunchConnection, ex);
                ShowErrorWindow(Resource.ErrorTestLaunchConnection, ex);
            }
        }

        private void BenchMarks_OnBenchmarksClose()
        {
            if (_BenchMarksWindow != null)
            {
                try
                {
                    _BenchMarksWindow = null;
                    EnableSideButtons();
                    this.Activate();
                }
                catch (Exception ex)
                {
                    LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
                }
            }
        }

        /// <summary>
        /// Reached through AutoTuneLaunchButton_Click, which MainWindow_Loaded unhooks when the
        /// tuner lacks IAutoTuneManager. Hides the palettes, then opens the wizard only if no
        /// exclusive side window is open. AutoTuneWizardWindow_Closed either restores the dashboard
        /// or hands over to the monitor.
        /// </summary>
        private void LaunchAutoTuneWizard()
        {
            // Uses an 'as' cast, so a tuner without IAutoTuneManager throws here rather than
            // showing the error.
            if (!(_observableTuner as IAutoTuneManager).IsEnabled)
            {
                ShowErrorWindow(Resource.ErrorAutoTuningTitle, Resource.ErrorAutoTuningDescription);
                return;
            }

            using (new WaitCursor())
            {
                SetPalettesVisibility(Visibility.Hidden);

                if (!AreWindowsOpen)
                {
                    DisableSideButtons();

                    // Hidden at once here, unlike the monitor and summary paths, which queue a
                    // Collapsed change.
                    this.Visibility = Visibility.Hidden;

                    _AutoTuneWizardWindow = new AutoTuneWizardWindow();
                    _AutoTuneWizardWindow.Closed += AutoTuneWizardWindow_Closed;
                    _AutoTuneWizardWindow.Owner = this;
                    _AutoTuneWizardWindow.Resources = this.Resources;
                    _AutoTuneWizardWindow.Show();
                }
            }
        }

        /// <summary>
        /// Sets the in-progress flag before anything else, so closing and session end logic treat
        /// the application as mid-run. Collapsing this window is queued, so it happens after the
        /// current work on the UI thread, such as MainWindow_Loaded, has finished.
        /// </summary>
        private void LaunchAutoTuneMonitor(bool bImmediate)
        {
            _AutoTuneMonitorWindow = null;
            // This flag is what makes MainWindow_Closing skip the prompt and cleanup while the
            // monitor is shown.
            m_bAutoTuningInProgress = true;

            using (new WaitCursor())
            {
                SetPalettesVisibility(Visibility.Hidden);

                if (!AreWindowsOpen)
                {
                    DisableSideButtons();

                    Action action = () => 
                    { 
                        this.Visibility = Visibility.Collapsed; 
                    };

                    // Queued rather than set directly, so it takes effect after MainWindow_Loaded
                    // has finished.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);

                    _AutoTuneMonitorWindow = new AutoTuneMonitorWindow();
                    _AutoTuneMonitorWindow.Closed += AutoTuneMonitorWindow_Closed;
                    _AutoTuneMonitorWindow.Resources = this.Resources;
                    _AutoTuneMonitorWindow.Owner = this;
                    _AutoTuneMonitorWindow.Show();
                }
            }
        }

        /// <summary>
        /// Clears the in-progress flag, hides the palettes, and, if no exclusive side window is
        /// open, collapses this window and shows the summary window. AutoTuneSummaryWindow_Closed
        /// restores the dashboard.
        /// </summary>
        private void LaunchAutoTuneSummary()
        {
            _AutoTuneSummaryWindow = null;
            m_bAutoTuningInProgress = false;

            using (new WaitCursor())
            {
                SetPalettesVisibility(Visibility.Hidden);

                if (!AreWindowsOpen)
                {
                    DisableSideButtons();

                    Action action = () =>
                    {
                        this.Visibility = Visibility.Collapsed;
                    };

                    this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);

                    _AutoTuneSummaryWindow = new AutoTuneSummaryWindow();
                    _AutoTuneSummaryWindow.Closed += AutoTuneSummaryWindow_Closed;
                    _AutoTuneSummaryWindow.Resources = this.Resources;
                    _AutoTuneSummaryWindow.Owner = this;
                    _AutoTuneSummaryWindow.Show();
                }
            }
        }

        /// <summary>
        /// Applies one visibility to every palette that is open and to the update notification.
        /// Null fields are skipped.
        /// </summary>
        private void SetPalettesVisibility(Visibility visibility)
        {
            if (_ProcessorPaletteWindow!=null)
            {
                _ProcessorPaletteWindow.Visibility = visibility;
            }

            if (_MemoryPaletteWindow != null)
            {
                _MemoryPaletteWindow.Visibility = visibility;
            }

            if (_BusPaletteWindow != null)
            {
                _BusPaletteWindow.Visibility = visibility;
            }

            if (_CoolingPaletteWindow != null)
            {
                _CoolingPaletteWindow.Visibility = visibility;
            }

            // The static notification window is included, so nothing but the auto tune window
            // stays visible.
            if (m_UpdateNotification != null)
            {
                m_UpdateNotification.Visibility = visibility;
            }
        }

        /// <summary>
        /// Does nothing while the application is shutting down. A run that was not aborted goes on
        /// to the summary. An aborted run brings the dashboard back, clears the in-progress flag
        /// and shows the palettes again.
        /// </summary>
        private void AutoTuneMonitorWindow_Closed(object sender, EventArgs e)
        {
            if (App.IsShuttingDown)
            {
                return;
            }

            // The sender is cast with 'as', so this handler must only be attached to
            // AutoTuneMonitorWindow instances.
            if (!(sender as AutoTuneMonitorWindow).WasAborted) // Successful completion of an autotune.
            {
                _AutoTuneMonitorWindow = null;
                LaunchAutoTuneSummary();
            }
            else // Preempted by user intervention.
            {
                if (_AutoTuneMonitorWindow != null)
                {
                    try
                    {
                        _AutoTuneMonitorWindow.WasAborted = false;
                        this.Visibility = Visibility.Visible;

                        _AutoTuneMonitorWindow = null;
                        EnableSideButtons();
                        CloseSplashScreen(false);
                        
                        m_bAutoTuningInProgress = false;
                        this.Activate();

                        SetPalettesVisibility(Visibility.Visible);
                    }
                    catch (Exception ex)
                    {
                        LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing while the application is shutting down. Otherwise it brings back the
        /// dashboard, enables the side buttons, queues an immediate splash close, and shows the
        /// palettes again.
        /// </summary>
        private void AutoTuneSummaryWindow_Closed(object sender, EventArgs e)
        {
            if (App.IsShuttingDown)
            {
                return;
            }

            if (_AutoTuneSummaryWindow != null)
            {
                try
                {
                    this.Visibility = Visibility.Visible;
                    _AutoTuneSummaryWindow = null;
                    EnableSideButtons();
                    CloseSplashScreen(false);
                    this.Activate();
                    SetPalettesVisibility(Visibility.Visible);
                }
                catch (Exception ex)
                {
                    LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
                }
            }
        }

        /// <summary>
        /// Shows the warning dialog first when warnings are enabled. It is modal, so the wizard
        /// opens only after it has been dismissed.
        /// </summary>
        private void AutoTuneLaunchButton_Click(object sender, RoutedEventArgs e)
        {
            if (Preferences.Preferences.WarningsEnabled) 
            {
                new AlertWindow(true)
                {
                    Owner = this
                }.ShowDialog();
            }

            LaunchAutoTuneWizard();
        }

        /// <summary>
        /// Attached by MainWindow_Loaded in place of AutoTuneLaunchButton_Click when the tuner has
        /// no auto tune support.
        /// </summary>
        private void AutoTuneLaunchButton_ClickDisabled(object sender, RoutedEventArgs e)
        {
            ShowErrorWindow(Resource.ErrorAutoTuningTitle, Resource.ErrorAutoTuningDescription);
        }

        /// <summary>
        /// The registry flag decides the next step. If the wizard left AutoTuning enabled, the
        /// monitor takes over. Otherwise the restart shortcut is removed and the dashboard returns.
        /// Nothing happens while the application is shutting down.
        /// </summary>
        private void AutoTuneWizardWindow_Closed(object sender, EventArgs e)
        {
            if (App.IsShuttingDown)
            {
                return;
            }

            // If the auto tune is being monitored and the window is closed that is meant to transition to the AutoTuneMonitor.
            if (IsAutoTuning)
            {
                _AutoTuneWizardWindow = null;
                LaunchAutoTuneMonitor(false);
            }
            else
            {
                if (_AutoTuneWizardWindow != null)
                {
                    try
                    {
                        this.Visibility = Visibility.Visible;
                        LoggingManager.Post(AlertType.Verbose, "AutoTuneWizardWindow_Closed", "Removing auto tuning restarting shortcut");
                        TaskSchedulerHelper.RemoveAutoTuneShortcut();

                        _AutoTuneWizardWindow = null;
                        EnableSideButtons();
                        this.Activate();

                        SetPalettesVisibility(Visibility.Visible);
                    }
                    catch (Exception ex)
                    {
                        LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers system data again on every open so the window shows current details.
        /// </summary>
        private void SystemLaunchButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    if (!AreWindowsOpen)
                    {
                        // Re-initialize the system information so we get the most recent copy
                        InitializeSystemData();
                        // Join blocks the UI thread until the data is ready. Memory speeds are
                        // then filled so the new window reads complete module data.
                        _SystemDataThread.Join();
                        InitializeMemoryData();

                        _systemInfo = new SystemInformationWindow();
                        _systemInfo.OnSystemInformationClose += SystemInfo_OnSystemInfoClose;
                        _systemInfo.Owner = this;
                        _systemInfo.Show();
                        DisableSideButtons();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.ErrorSystemInfoPalette, ex);
                ShowErrorWindow(Resource.ErrorSystemInfoPalette, ex);
            }
        }

        private void SystemInfo_OnSystemInfoClose()
        {
            if (_systemInfo != null)
            {
                try
                {
                    _systemInfo = null;
                    EnableSideButtons();
                    this.Activate();
                }
                catch (Exception ex)
                {
                    LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
                }
            }
        }

        /// <summary>
        /// All five side buttons change together. Palette buttons are handled separately by their
        /// own open and close handlers.
        /// </summary>
        private void EnableSideButtons()
        {
            try
            {
                MonitoringLaunchButton.IsEnabled = true;
                TestLaunchButton.IsEnabled = true;
                SystemLaunchButton.IsEnabled = true;
                PreferencesLaunchButton.IsEnabled = true;
                AutoTuneLaunchButton.IsEnabled = true;
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
            }
        }

        private void DisableSideButtons()
        {
            try
            {
                MonitoringLaunchButton.IsEnabled = false;
                TestLaunchButton.IsEnabled = false;
                SystemLaunchButton.IsEnabled = false;
                PreferencesLaunchButton.IsEnabled = false;
                AutoTuneLaunchButton.IsEnabled = false;
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
            }
        }

        /// <summary>
        /// The null checks cover ValueChanged firing while InitializeComponent is still parsing
        /// XAML, before later named elements are assigned. It shows the raw value in the label and
        /// redraws the gauge arc.
        /// </summary>
        private void MainGaugeProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (MainGaugeValueLabel != null)
            {
                MainGaugeValueLabel.Content = MainGaugeProgressBar.Value;
            }

            if (MainGaugeGrid != null && MainGaugeArc != null)
            {
                UIHelper.CreateGaugeArc(this.MainGaugeProgressBar, this.MainGaugeGrid, this.MainGaugeArc);
            }
        }

        /// <summary>
        /// DragMove needs the left mouse button to be down, which this event ensures.
        /// </summary>
        private void BaseWindowElements_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Reboot_OnApply(bool IsReboot)
        {
            try
            {
                using (new WaitCursor())
                {

                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
            }
        }

        #endregion

        #region Closing Handler

        /// <summary>
        /// Checks each open palette except the cooling palette for dirty values and stops at the
        /// first dirty value that needs a reboot. Unless an auto tune run is in progress, dirty
        /// values or a pending reboot bring up a prompt to cancel, apply and reboot, or discard.
        /// Cleanup then unsubscribes, reboots if chosen, and disconnects.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            LoggingManager.Post(AlertType.Verbose, "Close Main Window", "SELRITIA main window is trying to shut down.");
            TuningManager tm = TuningManager.GetInstance();
            // bClose starts as whether the tuning manager already needs a reboot. bRebootRequired
            // becomes true only when the user chooses reboot and a reboot is still required after
            // applying.
            bool bRebootRequired = false, bClose = tm.IsRebootRequired, bIsDirty = false, bNeedsReboot = false;

            foreach (string s in _OpenedPalettes)
            {
                // Cooling palette titles are skipped, so changes made only in the cooling palette
                // never bring up the prompt.
                if ((_CoolingPaletteWindow != null) && (string.Equals(s, _CoolingPaletteWindow.Title, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                List<string> dirtyInfo = tm.DirtyInfo(s);

                if (dirtyInfo.Count > 0)
                {
                    bIsDirty = true;
                    foreach (string d in dirtyInfo)
                    {
                        IValue v = tm.GetValue(d);

                        // Uses an 'as' cast, so a dirty value that is not an ITuningValue throws
                        // here.
                        if ((v as ITuningValue).IsRebootRequired)
                        {
                            bNeedsReboot = true;
                            break;
                        }
                    }
                }

                if (bNeedsReboot)
                {
                    break;
                }
            }

            // While an auto tune run is in progress, nothing is prompted, and unsubscribe, reboot
            // and disconnect are all skipped.
            if (m_bAutoTuningInProgress)
            {
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::HandleWindowClose", "AutoTuneProgres null? " + object.Equals(_observableTuner as IAutoTuneManager, null));
            }
            else
            {
                if (bClose || bIsDirty)
                {
                    //Show AlertWindow
                    LoggingManager.Post(AlertType.Verbose, "SELRITIA2::MainWindow_Closing", string.Format("IsRebootRequired = {0}, IsDirty={1}", bClose, bIsDirty));
                    AltRebootWindow window = null;

                    // The first AltRebootWindow argument is true when either a dirty value or the
                    // manager needs a reboot. The second argument is always false here.
                    if (bNeedsReboot || tm.IsRebootRequired)
                    {
                        window = new AltRebootWindow(true, false);
                    }
                    else
                    {
                        window = new AltRebootWindow(false, false);
                    }

                    window.Owner = this.IsLoaded ? this : null;
                    window.ShowDialog();

                    //Check results from Reboot Alert Window  
                    if (window.CancelReboot)
                    {
                        LoggingManager.Post(AlertType.Verbose, "SELRITIA2::MainWindow_Closing", "User has chosen to cancel in the AltRebootWindow prompt.");
                        e.Cancel = true;
                        return;
                    }
                    else
                    {
                        // Save the preference here so we can refer to it later
                        Intel.SELRITIA.Preferences.Preferences.SavePreferences();

                        if (window.RebootSelected)
                        {
                            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::MainWindow_Closing", "User has chosen to apply and reboot.");

                            if (bIsDirty)
                            {
                                // Applies with promptReboot set to false, since this prompt has
                                // already covered the reboot choice. The reboot flag is read again
                                // after the apply.
                                ApplyChanges(this, false);
                            }

                            bRebootRequired = tm.IsRebootRequired;
                        }
                        else
                        {
                            // Discard drops pending changes before disconnecting, so they are not
                            // kept by the service.
                            tm.Discard();
                            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::MainWindow_Closing", "User has chosen to exit and discard.");
                        }
                    }
                } // End of process if SELRITIA is dirty

                if (!e.Cancel)
                {
                    try
                    {
                        // Update checks stop first, then monitor subscriptions, so no callback
                        // fires after the disconnect below.
                        UninitializeUpdateListener();
                        UnsubscribeMonitors();

                        if (bRebootRequired)
                        {
                            //Need Reboot
                            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::MainWindow_Closing", "A reboot has been requested of the tuning manager.");
                            // Requested before Disconnect, while the service connection is still
                            // open.
                            tm.Reboot();
                        }

                        LoggingManager.Post(AlertType.Verbose, "SELRITIA2::MainWindow_Closing", "Attempting to disconnect from the ServiceFactory.");
                        ServiceFactory.ServiceFactory.Disconnect();
                    }
                    catch (Exception ex)
                    {
                        //Log all exceptions
                        LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
                    }
                } // End of cleanup after user confirmation
            } // End of main IF
        }

        /// <summary>
        /// Uses three separate try blocks, so a failure on one source still lets the others
        /// unsubscribe. Failures are logged at verbose level only.
        /// </summary>
        private void UnsubscribeMonitors()
        {
            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::UnsubscribeMonitors", "Attempting to unsubscribe from the monitor store.");

            try
            {
                _observableMonitor.UnsubscribeAll();
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::UnsubscribeMonitors", "Unsubscribe successful from the Monitor system.");
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::UnsubscribeMonitors", "Unsubscribe failed from the Monitor system.");
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::UnsubscribeMonitors.Monitor", ex);
            }

            try
            {
                _observableSystemMonitor.UnsubscribeAll();
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::UnsubscribeMonitors", "Unsubscribe successful from the System Monitor.");
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::UnsubscribeMonitors", "Unsubscribe failed from the Monitor system.");
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::UnsubscribeMonitors.SystemMonitor", ex);
            }

            try
            {
                _observableTuner.UnsubscribeAll();
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::UnsubscribeMonitors", "Subscribe successful from the tuning manager.");
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::UnsubscribeMonitors", "Unsubscribe failed from the tuning manager.");
                LoggingManager.Post(AlertType.Verbose, "SELRITIA2::UnsubscribeMonitors.TuningManager", ex);
            } 
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            LoggingManager.Post(AlertType.Verbose, "SELRITIA2::MainWindow_Closed", "MainWindow_Closed event has fired - application is shutting down.");
        }

        #endregion

        /// <summary>
        /// Owned by the application's main window. If setting the owner or showing the dialog
        /// throws, the same dialog is shown again without an owner.
        /// </summary>
        private void ShowErrorWindow(string errorTitle, string errorMessage)
        {
            try
            {
                new ErrorWindow(errorTitle, errorMessage)
                {
                    Owner = Application.Current.MainWindow
                }.ShowDialog();
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
                ErrorWindow window = new ErrorWindow(errorTitle, errorMessage);
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Grows the dialog by iAdditionalHeight before showing it. It falls back to the normal
        /// height, unowned, if that throws.
        /// </summary>
        private void ShowErrorWindow(string errorTitle, string errorMessage, int iAdditionalHeight)
        {
            try
            {
                ErrorWindow window = new ErrorWindow(errorTitle, errorMessage);
                window.Height += iAdditionalHeight;
                window.Owner = Application.Current.MainWindow;
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.Error, ex);
                ErrorWindow window = new ErrorWindow(errorTitle, errorMessage);
                window.ShowDialog();
            }
        }

        /// <summary>
        /// After the dialog closes, this overload also queues Close on this window, so every caller
        /// that reports an exception this way ends up in MainWindow_Closing. The fallback path
        /// shows the dialog without an owner and does not close.
        /// </summary>
        private void ShowErrorWindow(string errorMessage, Exception ex)
        {
            try
            {
                new ErrorWindow(errorMessage, ex)
                {
                    Owner = Application.Current.MainWindow
                }.ShowDialog();

                // Queued so Close runs after the modal dialog has fully returned.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new CloseDelegate(Close));
            }
            catch (Exception exIgnore)
            {
                LoggingManager.Post(AlertType.Exception, Resource.Error, exIgnore);
                ErrorWindow window = new ErrorWindow(errorMessage, ex);
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Saves the current settings as a new preset and stores its ID in the registry under
        /// strProfileName. Any preset that name pointed to before is removed first. Errors are
        /// shown and the confirmation is skipped.
        /// </summary>
        private void SetPreset(string strProfileName, int iPreset)
        {
            string profileNameID = string.Empty;      

            try
            {
                IPresetManager t = TuningManager.GetInstance();

                // First check if the setting already exist, and remove them.
                profileNameID = Preferences.Preferences.GetRegistryValue(strProfileName);

                // An empty or missing registry value means that no earlier preset needs removing.
                if (!string.IsNullOrEmpty(profileNameID))
                {
                    t.RemovePreset(profileNameID);
                }

                // SetPreset returns the new preset's ID, which is the value later read back by
                // LoadPreset.
                profileNameID = t.SetPreset();
                Preferences.Preferences.SetRegValue(strProfileName, profileNameID);
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.ErrorManualTuneSavingProfile, ex);
                ShowErrorWindow(Resource.ErrorManualTuneSavingProfile, ex);
                return;
            }

            // The confirmation is shown only when saving succeeded.
            OneButtonMessage window1 = new OneButtonMessage(string.Format("Preset {0} has been assigned.", iPreset));
            window1.Owner = this;
            window1.ShowDialog();
        }

        /// <summary>
        /// Looks up the preset ID stored under the name, and an unset name shows an error. Only an
        /// OK confirmation goes on. It loads the preset, then reports whether a reboot is needed. A
        /// failed load is shown as a missing preset and returns before the outer catch.
        /// </summary>
        private void LoadPreset(string strProfileName, int iPreset)
        {
            string strProfileNameID = Preferences.Preferences.GetRegistryValue(strProfileName);

            if (string.IsNullOrEmpty(strProfileNameID))
            {
                ShowErrorWindow(Resource.PresetIsNotSet, "Please select another preset or create a preset for the button");
                return;
            }

            TwoButtonMessage window1 = new TwoButtonMessage(string.Format("Apply user preset {0}?", iPreset), "OK", "Cancel");
            window1.Owner = this;
            window1.ShowDialog();
            // Any result other than OK, including closing the dialog, leaves settings untouched
            // and logs no usage.
            if (window1.DialogResult != ButtonState.OK) return;

            LogFeatureUsage("SELRITIA.CustomUserPreset" + iPreset + ".Loaded");

            try
            {
                TuningManager t = TuningManager.GetInstance();

                try
                {
                    t.LoadPreset(strProfileNameID);
                }
                catch (Exception ex)                
                {
                    LoggingManager.Post(AlertType.Warning, "Loading Preset " + iPreset + " Failed", ex);
                    // The message shows the preset number, not the stored ID.
                    ShowErrorWindow("Loading Preset " + iPreset + " Failed", string.Format("Preset '{0}' does not exist in the XTU ProfileStore", iPreset));
                    return;
                }

                if (t.IsRebootRequired)
                {
                    new RebootWindow(string.Format("Preset {0} loaded, but a reboot is required to apply all values", iPreset)) { Resources = this.Resources, Owner = this }.ShowDialog();
                }
                else
                {
                    OneButtonMessage window = new OneButtonMessage(string.Format("User preset {0} applied.", iPreset));
                    window.Owner = this;
                    window.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Post(AlertType.Exception, Resource.ErrorManualTuneLoadingProfile, ex);
                ShowErrorWindow(Resource.ErrorManualTuneLoadingProfile, ex);
            }
        }

        /// <summary>
        /// Buttons 1 to 3 map to the three resource names. The number is used only in messages and
        /// usage logs.
        /// </summary>
        private void UserPresetButton1_Click(object sender, RoutedEventArgs e)
        {
            LoadPreset(Resource.CustomUserProfile1, 1);
        }

        private void UserPresetButton2_Click(object sender, RoutedEventArgs e)
        {
            LoadPreset(Resource.CustomUserProfile2, 2);
        }
        
        private void UserPresetButton3_Click(object sender, RoutedEventArgs e)
        {
            LoadPreset(Resource.CustomUserProfile3, 3);
        }

        /// <summary>
        /// Saves the current settings to the preset chosen in the dialog. The registry name comes
        /// from formatting Resource.CustomUserProfile with the chosen number, such as 2.
        /// </summary>
        private void AssignPresetsButton_Click(object sender, RoutedEventArgs e)
        {
            string strProfile = "";

            ChoosePreset cp = new ChoosePreset();
            cp.Owner = this;
            // Preset to -1, so closing the chooser without picking leaves -1 and nothing is saved.
            // Usage is logged even when SetPreset fails, because it shows its own error and
            // returns normally.
            cp.SelectedPreset = -1;
            cp.ShowDialog();
            if (-1 != cp.SelectedPreset)
            {
                strProfile = String.Format(Resource.CustomUserProfile, cp.SelectedPreset);
                SetPreset(strProfile, cp.SelectedPreset);
                LogFeatureUsage("SELRITIA." + strProfile + ".Assigned");
            }
        }

        /// <summary>
        /// Resets every value to factory defaults through ResetToDefaults, with no confirmation
        /// step.
        /// </summary>
        private void DefaultPresetButton_Click(object sender, RoutedEventArgs e)
        {
            ResetToDefaults();
        }
    }
}
