/*
 * A labelled checkbox for a setting, with a reboot notice and a path line that can each be shown
 * or collapsed. The inner checkbox's Checked and Unchecked events both feed one CheckChanged
 * event, so a subscriber learns of every toggle through a single handler and reads the new state
 * from the exposed CheckBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Intel.SELRITIA.CustomControls
{
    /// <summary>
    /// Interaction logic for SettingCheckBox.xaml
    /// </summary>
    public partial class SettingCheckBox : UserControl
    {
        #region Public Events

        /// <summary>
        /// The sender passed along is the inner checkbox, not this control.
        /// </summary>
        public event RoutedEventHandler CheckChanged;

        #endregion Public Events

        #region Public Methods

        public SettingCheckBox()
        {
            this.InitializeComponent();
            // Here CheckBox resolves to the property below, which returns chkCheckBox.
            // Indeterminate is not subscribed, so moving to the null state raises nothing.
            CheckBox.Unchecked += new RoutedEventHandler(this.CheckBox_CheckChanged);
            CheckBox.Checked += new RoutedEventHandler(this.CheckBox_CheckChanged);
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Derived from the notice's visibility rather than a field: Hidden reads as false, and
        /// setting false collapses the notice so it takes no layout space.
        /// </summary>
        public bool IsRebootRequired
        {
            get
            {
                if (tblkReboot.Visibility != Visibility.Visible)
                {
                    return (false);
                }
                else
                {
                    return (true);
                }
            }
            set
            {
                if (value == true)
                { 
                    tblkReboot.Visibility = Visibility.Visible; 
                }
                else
                {
                    tblkReboot.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Uses the same visibility-backed pattern for the path line.
        /// </summary>
        public bool IsPathVisible
        {
            get
            {
                if (pathLine.Visibility != Visibility.Visible)
                {
                    return (false); 
                }
                else
                {
                    return (true); 
                }
            }
            set
            {
                if (value == true)
                {
                    pathLine.Visibility = Visibility.Visible; 
                }
                else
                { 
                    pathLine.Visibility = Visibility.Collapsed; 
                }
            }
        }

        public string Text
        {
            get { return (tblkText.Text); }
            set { tblkText.Text = value; }
        }

        /// <summary>
        /// The style setters are write-only and apply only to the text block, not to the checkbox.
        /// </summary>
        public Brush TextColor
        {
            set { tblkText.Foreground = value; }
        }

        public FontWeight TextWeight
        {
            set { tblkText.FontWeight = value; }
        }

        public double TextOpacity
        {
            set { tblkText.Opacity = value; }
        }

        public CheckBox CheckBox
        {
            get { return (chkCheckBox); }
        }
        #endregion Public Properties

        #region Private Event Handlers

        private void CheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            if (CheckChanged != null)
            {
                CheckChanged(sender, e);
            }
        }

        #endregion Private Event Handlers

    }
}
