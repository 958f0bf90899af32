namespace Intel.SELRITIA.UI.Windows
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Intel.SELRITIA.Logging;
    using Intel.SELRITIA.Preferences;
    using Intel.SELRITIA.SystemInformation;
    using Controls;
    using System.Windows.Media.Animation;

    #endregion Using Directives

    /// <summary>
    /// Interaction logic for MonitoringWindow.xaml
    /// </summary>
    public partial class MonitoringWindow : WindowBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitoringWindow"/> class.
        /// </summary>
        public MonitoringWindow()
        {
            this.InitializeComponent();

            // This runs after InitializeComponent because it needs CorePanel and its markup
            // children to exist.
            this.InitializeCoreElements();
        }

        #region Core Element Initialization
        /// <summary>
        /// Initializes the core elements.
        /// </summary>
        private void InitializeCoreElements()
        {
            // Clearing first drops the four placeholder cores declared in the markup, so the panel
            // ends up with exactly one element per processor. Without it those placeholders would
            // stay ahead of the generated ones. The generated Core0 to Core3 fields still point at
            // the removed placeholders.
            this.CorePanel.Children.Clear();

            int coreCount = SystemData.ProcessorCount;

            // A processor count of zero or less leaves the panel empty.
            for (int index = 0; index < coreCount; index++)
            {
                // coreIndex is one-based for the visible name and text. CoreID stays zero-based
                // because coreIndex - 1 equals index: for index 0, CoreID is "0" and the display
                // name uses 1.
                int coreIndex = (index + 1);
                ProcessorCoreElement core = new ProcessorCoreElement()
                {
                    CoreID = Convert.ToString(coreIndex - 1)
                };

                // A name assigned here must be a valid element name or WPF throws, so the CoreName
                // resource has to format to one. Names set in code are not registered in the
                // window's name scope, so FindName will not find these elements.
                core.Name = String.Format(Properties.Resources.CoreName, coreIndex);
                core.DisplayName = String.Format(Properties.Resources.CoreDescription, coreIndex);
                core.HorizontalAlignment = HorizontalAlignment.Right;
                this.CorePanel.Children.Add(core);
            }
        }
        #endregion
        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the Loaded event of the MonitorWindow control.
        /// </summary>
        /// <param name="objSender">The source of the event.</param>
        /// <param name="objEventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void MonitorWindow_Loaded(object objSender, RoutedEventArgs objEventArgs)
        {
        }

        /// <summary>
        /// Handles the Click event of the CloseButton control.
        /// </summary>
        /// <param name="objSender">The source of the event.</param>
        /// <param name="objEventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CloseButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // Close raises Closing, whose handler does not cancel.
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the Event_Alerting_Options control.
        /// </summary>
        /// <param name="objSender">The source of the event.</param>
        /// <param name="objEventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Event_Alerting_Options_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // Hidden keeps the options grid's layout space, so showing it again causes no
            // relayout.
            this.EventAlertOptions.Visibility = Visibility.Visible;
        }

        private void Logging_Options_Click(object objSender, RoutedEventArgs objEventArgs)
        {

        }
        /// <summary>
        /// Handles the Click event of the EventAlertOptionsCancelButton control.
        /// </summary>
        /// <param name="objSender">The source of the event.</param>
        /// <param name="objEventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void EventAlertOptionsCancelButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // The options grid is hidden rather than collapsed, keeping its size, and the settings
            // on it are not reset.
            this.EventAlertOptions.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the window_background control.
        /// </summary>
        /// <param name="objSender">The source of the event.</param>
        /// <param name="objEventArgs">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void window_background_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is not down. The
                // title text and the canvas both call this, and the title's event bubbles to the
                // canvas, so a second call after the drag ends lands here and is only logged.
                this.DragMove();
            }
            catch (InvalidOperationException invalidOperationException)
            {
                LoggingManager.Post(AlertType.Information, "None primary mouse button pressed", invalidOperationException);
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the window_elements control.
        /// </summary>
        /// <param name="objSender">The source of the event.</param>
        /// <param name="objEventArgs">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void window_elements_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                this.DragMove();
            }
            catch (InvalidOperationException invalidOperationException)
            {
                LoggingManager.Post(AlertType.Information, "None primary mouse button pressed", invalidOperationException);
            }
        }


        /// <summary>
        /// Handles the Closing event of the MonitorWindow control.
        /// </summary>
        /// <param name="objSender">The source of the event.</param>
        /// <param name="objEventArgs">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        private void MonitorWindow_Closing(object objSender, CancelEventArgs objEventArgs)
        {

        }
        #endregion
    }
}
