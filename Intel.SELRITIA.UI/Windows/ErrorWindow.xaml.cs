using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.UI.Windows 
{
    /// <summary>
    /// This window will be called wherever an error is sent to the UIManager. 
    /// An EventLog message should have already been logged with the same message. 
    /// </summary>
    public partial class ErrorWindow : Window 
    {
        #region Construtors

        /// <summary>
        /// No arg constructor.
        /// </summary>
        public ErrorWindow()  
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Overloaded constructor.
        /// </summary>
        /// <param name="strErrorMessage">A brief description of the error that was encountered.</param>
        /// <param name="strErrorDetails"></param>
        public ErrorWindow(string strErrorMessage, string strErrorDetails)  
            :this()
        {
            // The message goes in bold at the top; the details go in the wrapped block under
            // "Details:".
            this.txtErrorMessage.Text = strErrorMessage;
            this.txtErrorDetails.Text = strErrorDetails;
        }

        /// <summary>
        /// Overloaded constructor that takes in an exception rather than a String.
        /// </summary>
        /// <param name="strErrorMessage">A brief description of the error that was encountered.</param>
        /// <param name="objException">The exception object to pass to the error box. Only the exception.Message will be displayed.</param>
        public ErrorWindow(string strErrorMessage, Exception objException)  
            :this(strErrorMessage, objException.Message)
        {
        }
        #endregion

        #region Events

        /// <summary>
        /// Closes the window.
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="objEventArgs"></param>
        private void btnOk_Click(Object objSender, RoutedEventArgs objEventArgs) 
        {
            this.Close();
        }

        /// <summary>
        /// Enable mouse to drag the window around the screen.
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="objEventArgs"></param>
        private void ChoosePresetFace_MouseDown(Object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left mouse button is down,
                // so presses with other buttons are logged and otherwise ignored.
                this.DragMove();
            }
            catch (InvalidOperationException ioe)
            {
                LoggingManager.Post(AlertType.Broadcast, "None primary mouse button pressed", ioe);
            }
        }
 
        #endregion
    }
}
