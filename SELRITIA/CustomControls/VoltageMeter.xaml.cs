/*
 * A voltage meter whose bar and labels are exposed as the elements themselves. Callers change
 * their properties, such as Text or Value, instead of assigning through these properties, whose
 * setters do nothing.
 */
using System.Windows.Controls;

using ProgressBar = System.Windows.Controls.ProgressBar;

namespace Intel.SELRITIA.CustomControls
{
    /// <summary>
    /// Interaction logic for VoltageMeter.xaml
    /// </summary>
    public partial class VoltageMeter : UserControl
    {
        #region Public Properties

        public ProgressBar pbar
        {
            get { return CPURainbow; }
        }

        public TextBlock Min
        {
            get { return labelCPUMin; }
            set { }
        }

        public TextBlock Max
        {
            get { return labelCPUMax; }
            set { }
        }

        public TextBlock Value
        {
            get { return labelCPUValue; }
            set { }
        }

        #endregion Public Properties

        #region Public Methods

        public VoltageMeter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the caption text after the markup is loaded; without an argument the caption from
        /// the markup stays.
        /// </summary>
        public VoltageMeter(string usage)
        {
            this.InitializeComponent();
            labelCPUVoltage.Text = usage;
        }
        

        #endregion Public Methods

    }
}
