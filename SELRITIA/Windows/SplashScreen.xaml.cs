/*
 * Shows the version line and, for release-candidate builds, a sleep-state notice, then fades the
 * window out on request. StartFade runs a Windows Forms timer in two phases. The first tick waits
 * iMillisecondsToFade, then swaps itself for a 2 ms fade handler that lowers opacity in a straight
 * line over iMillisecondsToClose. Alt+F4 on this window shuts down the whole application.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Intel.SELRITIA;
using Intel.SELRITIA.Logging;
using Timer = System.Windows.Forms.Timer;

namespace Intel.SELRITIA.Windows
{
    public partial class SplashScreen : Window
    {
        private double m_dMillisecondsToClose;
        private double m_dTotalMilliseconds;
        private DateTime m_dtFadeStart;
        private System.Windows.Forms.Timer m_objTimer;

        public SplashScreen()
        {
            InitializeComponent();
            try
            {
                // The version format gets the assembly version plus a suffix, which is
                // Resource.Beta normally and empty for release candidates.
                String strRCString = Resource.Beta;
                if (SELRITIA2.Settings.Global_IsReleaseCandidate)
                {
                    strRCString = "";
                    m_Prototype.Text = "This application may fail to continue operating after initiating a sleep state. Sleep states are not supported at this time. For more information, refer to the readme file.";
                }
                m_Version.Text = String.Format(Resource.VersionFormat, Assembly.GetExecutingAssembly().GetName().Version.ToString(), strRCString);
            }
            catch (Exception x)
            {
                LoggerProxy.LogException(Resource.Error, x);
            }
        }

        /// <summary>
        /// Example: StartFade(1000, 3000) waits 3000 ms, then runs the fade from 1000 ms down,
        /// ticking every 2 ms until 1000 ms of real time have passed.
        /// </summary>
        public void StartFade(int iMillisecondsToClose, int iMillisecondsToFade)
        {
            m_objTimer = new Timer();
            m_objTimer.Interval = iMillisecondsToFade;
            m_objTimer.Tick += TimerTickBeginFade;
            m_dMillisecondsToClose = iMillisecondsToClose;
            m_dTotalMilliseconds = m_dMillisecondsToClose;
            m_objTimer.Enabled = true;
        }

        private void TimerTickBeginFade(Object objSender, EventArgs objEventArgs)
        {
            try
            {
                m_objTimer.Enabled = false;
                // The handler is swapped while the timer is disabled, so the wait handler runs
                // only once before the fade ticks begin.
                m_objTimer.Interval = 2;
                m_objTimer.Tick -= TimerTickBeginFade;
                m_objTimer.Tick += TimerTickFade;
                m_dtFadeStart = DateTime.UtcNow;
                m_objTimer.Enabled = true;
            }
            catch (Exception x)
            {
                LoggerProxy.LogException(Resource.Error, x);
            }
        }

        private void TimerTickFade(Object objSender, EventArgs objEventArgs)
        {
            try
            {
                if (0.0 < m_dMillisecondsToClose)
                {
                    // Each tick measures real elapsed time since the fade began, so the fade
                    // length does not depend on how often ticks actually arrive. Opacity is the
                    // share of time remaining, for example 998/1000 after 2 ms.
                    m_dMillisecondsToClose = m_dTotalMilliseconds - (DateTime.UtcNow - m_dtFadeStart).TotalMilliseconds;
                    this.Opacity = Math.Max(0.0, m_dMillisecondsToClose / m_dTotalMilliseconds);
                }
                else
                {
                    // At zero the timer stops and is disposed; the window is not closed here and
                    // stays at zero opacity.
                    m_objTimer.Enabled = false;
                    m_objTimer.Dispose();
                }
            }
            catch (Exception x)
            {
                LoggerProxy.LogException(Resource.Error, x);
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event to drag the window.
        /// </summary>
        /// <param name="objSender">The source of the event.</param>
        /// <param name="objEventArgs">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void PanelMove_MouseLeftButtonDown(Object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                DragMove();
            }
            catch (InvalidOperationException x)
            {
                LoggerProxy.LogWarnException("None primary mouse button pressed", x);
            }
        }

        private void Window_KeyDown(object objSender, KeyEventArgs objEventArgs)
        {
            // Alt key combinations report Key.System, so F4 is checked on SystemKey together with
            // the Alt modifier.
            if ((objEventArgs.SystemKey == Key.F4) && (Keyboard.Modifiers == ModifierKeys.Alt))
            {
                Application.Current.Shutdown();
            }
        }
    }
 }
