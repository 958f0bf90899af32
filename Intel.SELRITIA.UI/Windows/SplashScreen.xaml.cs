/*
 * Splash window that can be dragged and that fades itself out. StartFade arms a Windows Forms
 * timer that waits one delay, then swaps its tick handler for a fast fade tick. That tick lowers
 * Opacity in proportion to the time left, until the time runs out and the timer is stopped and
 * disposed. Nothing here closes the window; the fade only makes it transparent. Alt+F4 on this
 * window shuts down the whole application.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.UI.Windows
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        public Image Logo
        {
            get { return m_Logo; }
            // The setter only reassigns the field; it does not put the new Image into the window's
            // content.
            set { m_Logo = value; }
        }

        public string Version
        {
            get { return m_Version.Text; }
            set { m_Version.Text = value; }
        }

        public string Prototype
        {
            get { return m_Prototype.Text; }
            set { m_Prototype.Text = value; }
        }

        private double m_dMillisecondsToClose;
        private double m_dTotalMilliseconds;
        private DateTime m_dtFadeStart;
        private System.Windows.Forms.Timer m_objTimer;

        public SplashScreen()
        {
            InitializeComponent();
        }

        public void StartFade(int iMillisecondsToClose, int iMillisecondsToFade)
        {
            // iMillisecondsToFade is the delay before fading starts and must be positive for the
            // Forms timer; iMillisecondsToClose is the length of the fade itself.
            m_objTimer = new System.Windows.Forms.Timer();
            m_objTimer.Interval = iMillisecondsToFade;
            m_objTimer.Tick += new EventHandler(TimerTickBeginFade);

            m_dMillisecondsToClose = iMillisecondsToClose;
            // The total is kept so each fade tick can work out the fraction of time left.
            m_dTotalMilliseconds = m_dMillisecondsToClose;

            m_objTimer.Enabled = true;
        }

        private void TimerTickBeginFade(object objSender, EventArgs objEventArgs)
        {
            try
            {
                m_objTimer.Enabled = false;
                // Each fade tick sets the remaining time from the real time since the fade began,
                // so opacity falls linearly over the close time whatever the tick rate.
                m_objTimer.Interval = 2;
                // Swapping handlers makes later ticks run the fade instead of this start step; the
                // timer stays disabled during the swap so no tick lands between.
                m_objTimer.Tick -= new EventHandler(TimerTickBeginFade);
                m_objTimer.Tick += new EventHandler(TimerTickFade);
                m_dtFadeStart = DateTime.UtcNow;
                m_objTimer.Enabled = true;
            }
            catch (Exception e)
            {
                LoggingManager.Post(AlertType.High, "SplashScreen::TimerTickBeginFade", e);
            }
        }

        private void TimerTickFade(object objSender, EventArgs objEventArgs)
        {
            try
            {
                // Example: with 1000 ms in total, a tick 250 ms after the fade began leaves 750 ms
                // and sets Opacity to 0.75. Past 1000 ms the remainder goes negative and Opacity
                // clamps to 0, so the next tick takes the else branch. A close time of 0 stops the
                // timer on the first fade tick without changing Opacity.
                if (m_dMillisecondsToClose > .0)
                {
                    m_dMillisecondsToClose = m_dTotalMilliseconds - (DateTime.UtcNow - m_dtFadeStart).TotalMilliseconds;
                    Opacity = Math.Max(0.0, m_dMillisecondsToClose / m_dTotalMilliseconds);
                }
                else
                {
                    m_objTimer.Enabled = false;
                    m_objTimer.Dispose();
                }
            }
            catch (Exception e)
            {
                LoggingManager.Post(AlertType.High, "SplashScreen::TimerTickFade", e);
            }
        }

        private void PanelMove_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the primary button is down;
                // that case is only logged.
                DragMove();
            }
            catch (InvalidOperationException invalidOperationException)
            {
                LoggingManager.Post(AlertType.High, "None primary mouse button pressed", invalidOperationException);

            }
        }

        private void Window_KeyDown(object objSender, KeyEventArgs objEventArgs)
        {
            // While Alt is held, WPF reports the key as a system key, so F4 is read from
            // SystemKey; this ends the whole application, not only this window.
            if ((objEventArgs.SystemKey == Key.F4) && (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Alt))
            {
                // Alt F4 pressed.  Kill app immediately.
                System.Windows.Application.Current.Shutdown();
            }
        }
    }
}
