/*
 * A gauge for one processor core's load: a progress bar holds the value, and each change to it
 * updates a percentage label and redraws an arc through UIHelper.CreateGaugeArc. Value reads and
 * writes the bar directly, so the bar's own range limits apply and each change runs the handler
 * below.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

using Intel.SELRITIA.Utilities;

namespace Intel.SELRITIA.CustomControls
{
    /// <summary>
    /// Interaction logic for ProcessorCore.xaml
    /// </summary>
    public partial class ProcessorCore : UserControl
    {

        #region Public Methods

        public ProcessorCore()
        {
            this.InitializeComponent();
        }

        public double Value
        {
            get { return (ProgressBarCore.Value); }
            set { ProgressBarCore.Value = value; }
        }

        /// <summary>
        /// Chains to the parameterless constructor so the named elements exist before the label is
        /// set; core id 2 shows "Core 2".
        /// </summary>
        public ProcessorCore(int iCoreId)
            : this()
        {
            this.NameLabelCore.Content = string.Format("Core {0}", iCoreId);
        }

        #endregion Public Methods

        #region Private Event Handlers

        private void ProgressBarCore_ValueChanged(object objSender, RoutedPropertyChangedEventArgs<double> objEventArgs)
        {
            if (this.ValueLabelCore != null)
            {
                this.ValueLabelCore.Content = string.Format(Resource.PercentageFormat, ProgressBarCore.Value);
            }
            else
            {
                this.ValueLabelCore = new Label();
                this.ValueLabelCore.Content = Resource.DefaultErrorValue;
            }
            // The arc is redrawn only once both gauge elements are assigned.
            if ((this.GaugeCore != null) && (this.ArcCore != null))
            {
                UIHelper.CreateGaugeArc(ProgressBarCore, this.GaugeCore, this.ArcCore);
            }
        }

        #endregion Private Event Handlers 
    }
}
