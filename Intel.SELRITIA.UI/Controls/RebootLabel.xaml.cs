/*
 * Wraps a single text block: its text can be read and written, and its colour, weight and opacity
 * are exposed as write-only properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Intel.SELRITIA.UI.Controls
{
    public partial class RebootLabel : UserControl
    {
        public RebootLabel()
        {
            this.InitializeComponent();
        }

        public string Text
        {
            get => this.tblkText.Text;
            set => this.tblkText.Text = value;
        }

        /// <summary>
        /// There is no getter, so code cannot read the current brush back through this property.
        /// </summary>
        public Brush TextColor
        {
            set=> this.tblkText.Foreground = value;
        }

        public FontWeight TextWeight
        {
            set => this.tblkText.FontWeight = value;
        }

        public double TextOpacity
        {
            set => this.tblkText.Opacity = value;
        }
    }
}
