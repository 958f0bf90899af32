/*
 * A text label for showing a reboot notice, whose text and styling pass straight through to one
 * inner text block.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Intel.SELRITIA.CustomControls
{
    /// <summary>
    /// Interaction logic for RebootLabel.xaml
    /// </summary>
    public partial class RebootLabel : UserControl
    {
        #region Public Methods      

        public RebootLabel()
        {
            this.InitializeComponent();
        }

        #endregion Public Methods


        #region Public Properties
        public string Text
        {
            get { return (tblkText.Text);}
            set { tblkText.Text = value;}
        }

        /// <summary>
        /// These setters have no getters, so the applied styling cannot be read back from this
        /// control.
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
        #endregion Public Properties

    }
}
