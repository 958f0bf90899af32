/*
 * Pairs a text label with a drop-down and two optional marks, a reboot notice and a drawn line,
 * each shown or hidden through a boolean property. Selection changes of the inner combo box are
 * raised again through the control's own SelectionChanged event. Callers subscribe here rather
 * than to the inner box, which ComboBox still exposes for filling items.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Intel.SELRITIA.CustomControls
{
    public partial class SettingComboBox : UserControl
    {
        public event SelectionChangedEventHandler SelectionChanged;

        public SettingComboBox()
        {
            InitializeComponent();
            cbComboBox.SelectionChanged += new SelectionChangedEventHandler(cbComboBox_SelectionChanged);
        }

        public bool IsRebootRequired
        {
            get
            {
                // Reports true only for Visible, so a notice that is Collapsed also reads false.
                if (tblkReboot.Visibility != Visibility.Visible)
                    return false;
                return true;
            }

            set
            {
                // Hidden rather than Collapsed keeps the notice's layout space, so the row does
                // not shift when the notice toggles.
                if (value)
                    tblkReboot.Visibility = Visibility.Visible;
                else
                    tblkReboot.Visibility = Visibility.Hidden;
            }
        }

        public bool IsPathVisible
        {
            get
            {
                if (pathLine.Visibility != Visibility.Visible)
                    return false;
                return true;
            }

            set
            {
                if (value)
                    pathLine.Visibility = Visibility.Visible;
                else
                    pathLine.Visibility = Visibility.Hidden;
            }
        }

        public string Text
        {
            get
            {
                return tblkText.Text;
            }

            set
            {
                tblkText.Text = value;
            }
        }

        /// <summary>
        /// These write-only styling setters apply directly to the label's text block.
        /// </summary>
        public Brush TextColor
        {
            set
            {
                tblkText.Foreground = value;
            }
        }

        public FontWeight TextWeight
        {
            set
            {
                tblkText.FontWeight = value;                
            }
        }

        public double TextOpacity
        {
            set
            {
                tblkText.Opacity = value;
            }
        }

        public ComboBox ComboBox
        {
            get
            {
                return cbComboBox;
            }
        }

        private void cbComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
            {
                // Forwards the inner combo box as sender; the null check covers the case where
                // nobody has subscribed.
                SelectionChanged(sender, e);
            }
        }
    }
}
