/*
 * Error dialog with a message, an info text and a clickable link line. OK closes it, pressing on
 * any of the background rectangles drags it, and clicking the link passes LabelInfo1's text to the
 * shell.
 */
#region Using

using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Intel.SELRITIA;
using Intel.SELRITIA.Logging;

#endregion Using

namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Interaction logic for ErrorBenchmarkWindow.xaml
    /// </summary>
    public partial class ErrorBenchMarkWindow : Window
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorBenchMarkWindow"/> class.
        /// </summary>
        public ErrorBenchMarkWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void btnOk_Click(Object objSender, RoutedEventArgs objEventArgs)
        {
            Close();
        }

        /// <summary>
        /// Handles the MouseDown event of the window background to drag the window.
        /// </summary>
        /// <param name="objSender">The source of the event.</param>
        /// <param name="objEventArgs">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void ChoosePresetFace_MouseDown(Object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is not the one
                // held down, so that case is only logged as a warning.
                DragMove();
            }
            catch (InvalidOperationException x)
            {
                LoggerProxy.LogWarnException("None primary mouse button pressed", x);
            }
        }

        private void LabelInfo1_MouseLeftButtonDown(Object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                // url.dll's FileProtocolHandler, run through rundll32, opens the text with
                // whatever handler Windows has registered for it; any failure is logged.
                Process.Start("rundll32.exe", "url.dll,FileProtocolHandler " + LabelInfo1.Text);
            }
            catch (Exception x)
            {
                LoggerProxy.LogException(Resource.Error, x);
            }
        }
        #endregion Event Handlers
    }
}
