/*
 * Draggable about window: callers fill in the version and prototype text through properties that
 * write straight to named text elements, and the OK button closes it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.UI.Windows
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        #region Properties
        public System.Windows.Controls.Image Logo
        {
            get { return m_Logo; }
            set { m_Logo = value; }
        }

        public String Version
        {
            get { return m_Version.Text; }
            set { m_Version.Text = value; }
        }

        public String Prototype
        {
            get { return m_Prototype.Text; }
            set { m_Prototype.Text = value; }
        }
        #endregion

        public AboutWindow()
        {
            InitializeComponent();
        }


        #region Native Event Handlers

        /// <summary>
        /// DragMove throws InvalidOperationException when the left mouse button is not down, such
        /// as on a right click; that case is logged as a warning and otherwise ignored.
        /// </summary>
        private void About_MouseDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                this.DragMove();
            }
            catch (InvalidOperationException ex)
            {
				LoggingManager.Post(AlertType.Warning, "No primary mouse button pressed", ex);
            }

        }

        private void OKButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            this.Close();
        }

        #endregion
    }
}
