/*
 * A setting row like the checkbox version but with a label in place of the checkbox: a text block,
 * a second label, a reboot notice and a path line. The flags are read from and written to the
 * elements' visibility, so the control keeps no state of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Intel.SELRITIA.CustomControls
{
    /// <summary>
    /// Interaction logic for SettingLabelBox.xaml
    /// </summary>
    public partial class SettingLabelBox : UserControl
    {
        #region Public Methods

        public SettingLabelBox()
        {
            this.InitializeComponent();
        }

        #endregion Public Methods
        #region Public Properties

        /// <summary>
        /// Hidden reads as false, and setting false collapses the notice so it frees its layout
        /// space.
        /// </summary>
        public bool IsRebootRequired
        {
            get
            {
                if (tblkReboot2.Visibility != Visibility.Visible)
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
                    tblkReboot2.Visibility = Visibility.Visible;
                }
                else
                {
                    tblkReboot2.Visibility = Visibility.Collapsed;
                }
            }
        }

        public bool IsPathVisible
        {
            get
            {
                if (pathLine2.Visibility != Visibility.Visible)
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
                    pathLine2.Visibility = Visibility.Visible;
                }
                else
                {
                    pathLine2.Visibility = Visibility.Collapsed;
                }
            }
        }

        public string Text
        {
            get { return (tblkText2.Text); }
            set { tblkText2.Text = value; }
        }

        /// <summary>
        /// The second label holds this text, separate from Text; its getter converts Content with
        /// ToString, so it fails when Content is null.
        /// </summary>
        public string LabelText
        {
            get { return tblkText3.Content.ToString(); }
            set { tblkText3.Content = value; }
        }

        /// <summary>
        /// Exposes the label itself for styling beyond its text.
        /// </summary>
        public Label Label
        {
            get { return (tblkText3); }
        }
        #endregion Public Properties
    }
}
