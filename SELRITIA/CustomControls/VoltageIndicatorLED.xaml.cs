/*
 * An indicator light with a name label and a value label; the button and the value label are
 * exposed so callers can restyle them directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace Intel.SELRITIA.CustomControls
{
    /// <summary>
    /// Interaction logic for VoltageIndicatorLED.xaml
    /// </summary>
    public partial class VoltageIndicatorLED : UserControl
    {

        #region Public Properties
        public string IndicatorName
        {
            get { return (string)lblVoltageName.Content; }
            set { this.lblVoltageName.Content = value; }
        }

        public string IndicatorValue
        {
            // Name and value are cast from Content, so a getter throws if a non-string was placed
            // there through IndicatorValueLabel.
            get { return (string)lblVoltageValue.Content; }
            set { this.lblVoltageValue.Content = value; }
        }

        public Label IndicatorValueLabel
        {
            get { return this.lblVoltageValue; }
        }

        public Button IndicatorButton
        {
            get { return this.btnVoltageIndicator; }
        }

        public bool ShowValue
        {
            // Reads IsVisible, not Visibility, so it returns false while the control is not yet
            // shown or an ancestor is hidden, even after ShowValue was set to true.
            get { return lblVoltageValue.IsVisible; }
            set
            {
                if (value == true)
                {
                    this.lblVoltageValue.Visibility = Visibility.Visible;
                }
                else
                {
                    this.lblVoltageValue.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion Public Properties

        #region Public Methods
        public VoltageIndicatorLED()
        {
            InitializeComponent();
        }
        #endregion Public Methods
    }
}
