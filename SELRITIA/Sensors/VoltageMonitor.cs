/*
 * Drives a voltage gauge, which is a ProgressBar with min, max and actual-value labels, from a
 * float hardware meter. Connect re-subscribes to the meter and sets the bar range and labels from
 * it. It then rebuilds the five stops of the VoltageMeter's danger brush from the warning and
 * normal thresholds and pushes the current reading once. After that, OnValueChanged receives each
 * update, writes a mirrored value to the bar and refreshes the labels.
 */
#region Using

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Intel.GenericParameters.ReadOnly;
using Intel.SELRITIA.CustomControls;
using Intel.PerfTune.Client;
using Intel.PerfTune.Public;
using Logger = Intel.SELRITIA.Logging.LoggerProxy;

#endregion

namespace Intel.SELRITIA.Sensors
{
    public class VoltageMonitor : Sensor<ProgressBar, float>
    {
        #region Data Members

        private readonly TextBlock m_lblMinValue;
        private readonly TextBlock m_lblMaxValue;
        private readonly TextBlock m_lblActualValue;
        private float m_fCurrentValue;

        // We are only concerned with the upper and lower edge of the error bands
        // because the actual value barely goes inside the thresholds anyway so
        // there's no reason for the center line to match the threshold value.
        private float m_fThresholdWarningHigh;
        private float m_fNormalMax;
        private float m_fNormalMin;
        private float m_fThresholdWarningLow;
        #endregion Data Members

        #region Constructor

        /// <summary>
        /// The meter is looked up by eMeterType in the base call; the labels are kept for Connect
        /// and OnValueChanged.
        /// </summary>
        public VoltageMonitor(PerfTuneClient objClient, IHardwareMonitorReader iInput, MeterTypes eMeterType, TextBlock lblMinValue, TextBlock lblMaxValue, TextBlock lblActualValue, ProgressBar pbVoltage)
            : base(objClient, iInput.GetMeter(eMeterType), pbVoltage)
        {
            m_lblMinValue       = lblMinValue;
            m_lblMaxValue       = lblMaxValue;
            m_lblActualValue    = lblActualValue;
        }

        #endregion Constructor

        #region Public Methods

        public override void Connect()
        {
            if (null != m_objMeter)
            {
                // Disconnecting first keeps repeated Connect calls from leaving an earlier handler
                // subscribed.
                Disconnect();

                IMeterReader<float> objMeter = m_objMeter;
                m_objParameterEventHandler = new ParameterEventHandlerWpfForm<float>(m_objClient, objMeter, OnValueChanged, m_objControl);

                //Set some constraints on the progress bar control
                m_objControl.Maximum = (float)objMeter.Maximum;
                m_objControl.Minimum = (float)objMeter.Minimum;
              
                //Inform the data being displayed on the monitor
                m_lblMaxValue.Text = (objMeter.Maximum).ToString();
                m_lblMinValue.Text = (objMeter.Minimum).ToString();

                // Get values needed to configure the progress bar color gradients.
                m_fThresholdWarningHigh = objMeter.ThresholdWarningDangerHigh;
                m_fNormalMax = objMeter.NormalMax;
                m_fNormalMin = objMeter.NormalMin;
                m_fThresholdWarningLow = objMeter.ThresholdWarningDangerLow;

                // Color the progress bar based on sensor values. 
                // Increased voltage reads downward from Max, so that's handled by the progress bar orientation;
                //	handle the values to set the gradient by calculating using the original max/minimum values.
                double invertVoltageRange = 1.0 / (m_objControl.Maximum - m_objControl.Minimum);

                // Get a reference to the UserControl so we can access the progress bar brush.
                VoltageMeter userControlVoltage = (VoltageMeter)((Grid)m_lblMinValue.Parent).Parent;
                // The labels must sit in a Grid directly inside a VoltageMeter, or the casts above
                // throw. The brush is a shared resource of that control, so clearing it affects
                // everything that uses it.
                LinearGradientBrush lgBrush = (LinearGradientBrush)userControlVoltage.Resources["DangerProgressBarBrush"];
                lgBrush.GradientStops.Clear();

                GradientStop gsRed0 = new GradientStop();
                gsRed0.Color = Colors.Red;
                // Each stop sits halfway between two neighbouring band edges, scaled to 0..1.
                // Example: Min 0.5, Max 1.5, warning low 0.7, normal 0.9 to 1.1, warning high 1.3
                // gives red 0.1, yellow 0.3, green 0.5, yellow 0.7 and red 0.9.
                gsRed0.Offset = (((m_objControl.Minimum + m_fThresholdWarningLow) / 2) - m_objControl.Minimum) * invertVoltageRange;

                lgBrush.GradientStops.Insert(0, gsRed0);

                GradientStop gsYellow0 = new GradientStop();
                gsYellow0.Color = Colors.Yellow;
                gsYellow0.Offset = (((m_fNormalMin + m_fThresholdWarningLow) / 2) - m_objControl.Minimum) * invertVoltageRange;

                lgBrush.GradientStops.Insert(1, gsYellow0);

                GradientStop gsGreen = new GradientStop();
                gsGreen.Color = Colors.Green;
                gsGreen.Offset = (((m_fNormalMax + m_fNormalMin) / 2) - m_objControl.Minimum) * invertVoltageRange;

                lgBrush.GradientStops.Insert(2, gsGreen);

                GradientStop gsYellow1 = new GradientStop();
                gsYellow1.Color = Colors.Yellow;
                gsYellow1.Offset = (((m_fThresholdWarningHigh + m_fNormalMax) / 2) - m_objControl.Minimum) * invertVoltageRange;

                lgBrush.GradientStops.Insert(3, gsYellow1);

                GradientStop gsRed1 = new GradientStop();
                gsRed1.Color = Colors.Red;
                gsRed1.Offset = (((m_objControl.Maximum + m_fThresholdWarningHigh) / 2) - m_objControl.Minimum) * invertVoltageRange;

                lgBrush.GradientStops.Insert(4, gsRed1);

                // Call ValueChanged delegate to set the value and color of the progress bar.
                OnValueChanged(objMeter, objMeter.MeterState);
            }
        }
        #endregion Public Methods

        #region Private Helper Methods

        protected override void OnValueChanged(IMeterReader<float> objSender, MeterState<float> objNewValue)
        {
            m_fCurrentValue = objNewValue.Value;
            // The value is mirrored within the range as Max minus reading plus Min; for example,
            // with range 0.5 to 1.5 a reading of 1.2 sets the bar to 0.8.
            m_objControl.Value = ((float)m_objControl.Maximum) - m_fCurrentValue + (float)m_objControl.Minimum;

            // Set actual value to 3 decimal places
            m_lblActualValue.Text = m_fCurrentValue.ToString("F3");

            // These overwrite the unformatted limits written in Connect with one-decimal text on
            // every update.
            m_lblMinValue.Text = objSender.Minimum.ToString("F1");
            m_lblMaxValue.Text = objSender.Maximum.ToString("F1");
        }
        #endregion Private Helper Methods
    }
}
