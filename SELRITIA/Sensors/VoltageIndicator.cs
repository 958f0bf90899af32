/*
 * Turns a float voltage meter into a coloured indicator light on a button and, when a label is
 * given, a two-decimal text readout. All thresholds start at zero and the button stays black until
 * Connect loads the meter's normal band, danger thresholds and overall range; on two boards, fixed
 * uncore bounds are used instead. OnValueChanged tests each reading for red, then yellow, then
 * green, so the later zone wins where bounds meet, and a reading that fits no zone keeps the
 * previous colour. With low indicators disabled, readings at or below the normal minimum show the
 * button's original brush instead of red or yellow.
 */
using System.Windows.Controls;

using Intel.SELRITIA.Utilities;
using Intel.SELRITIA.Logging;

using Intel.PerfTune.Client;
using Intel.PerfTune.Public;

using Intel.GenericParameters.ReadOnly;

namespace Intel.SELRITIA.Sensors
{
    // --------------------------------------------------
    /// <summary>
    /// Voltage indicator. Just takes voltage and shows on GUI.
    /// </summary>
    public class VoltageIndicator 
        : 
        Sensor<Button, float>
    {
        #region Private Members
        
        //--------------------------------------------------
        /// <summary>
        /// Associated voltage label
        /// </summary>
        protected Label VoltageLabel { get; set; }

        //--------------------------------------------------
        /// <summary>
        /// Maximum value allowed
        /// </summary>
        protected float MaxValue { get; set; }

        //--------------------------------------------------
        /// <summary>
        /// Minimum value allowed
        /// </summary>
        protected float MinValue { get; set; }

        //--------------------------------------------------
        /// <summary>
        /// Warning level for high voltage (transitional from
        /// yellow to red).
        /// </summary>
        protected float ThresholdWarningHigh { get; set; }

        //--------------------------------------------------
        /// <summary>
        /// Warning level for low voltage
        /// </summary>
        protected float ThresholdWarningLow { get; set; }

        //--------------------------------------------------
        /// <summary>
        /// Normal maximum. This limit comes from the specs -
        /// the values are also included in the N+1 match mode
        /// window. Top of green zone for indicator.
        /// </summary>
        protected float NormalMax { get; set; }

        //--------------------------------------------------
        /// <summary>
        /// Normal minimum.  This limit comes from the specs -
        /// the values are also included in the N+1 match mode
        /// window. Bottom of green zone for indicator.
        /// </summary>
        protected float NormalMin { get; set; }

        /// <summary>
        /// Current value of the Voltage measured by HW
        /// </summary>
        protected float CurrentValue { get; set; }

        /// <summary>
        /// If true, we don't use red and yellow to indicate
        /// low voltage. 
        /// </summary>
        protected bool DisableLowIndicators { get; set; }

        /// <summary>
        /// Original indicator brush (restores when suspends
        /// enabled).
        /// </summary>
        protected System.Windows.Media.Brush OriginalIndicatorBrush { get; set; }
        #endregion


        #region Public Functions

        //--------------------------------------------------
        /// <summary>
        /// Constructor for the voltage indicator
        /// </summary>
        /// <param name="objClient">
        /// Client class which can access the XTU HW service
        /// </param>
        /// <param name="iInput">
        /// Wrapper class with the information from XTU service.
        /// Retrieved from the client.
        /// </param>
        /// <param name="eMeterType">
        /// Meter we are connecting to.
        /// </param>
        /// <param name="btnVoltageIndicator">
        /// Pointer to the button showing the indicator light.
        /// </param>
        public VoltageIndicator(
            PerfTuneClient objClient,
            IHardwareMonitorReader iInput,
            MeterTypes eMeterType,
            Button btnVoltageIndicator)
            :
            base(objClient, iInput.GetMeter(eMeterType), btnVoltageIndicator)
        {
            // These zeros are never used for colouring: OnValueChanged runs only from Connect and
            // from the handler that Connect creates, both after the real thresholds are set.
            MaxValue = 0f;
            this.ThresholdWarningHigh = 0f;
            this.NormalMax = 0f;
            this.NormalMin = 0f;
            this.ThresholdWarningLow = 0f;
            this.MinValue = 0f;
            this.CurrentValue = 0f;

            // The button's own brush is saved before it is painted black, so the disabled-low case
            // can restore the look the button had in the markup.
            OriginalIndicatorBrush = this.m_objControl != null ? this.m_objControl.Background : null;

            // By default just set background to black
            if (this.m_objControl != null)
            {
                // Black marks "not yet connected" and stays if Connect finds no meter.
                this.m_objControl.Background = System.Windows.Media.Brushes.Black;
            }
        }

        //--------------------------------------------------
        /// <summary>
        /// Additional constructor with label for voltage
        /// </summary>
        /// <param name="objClient">
        /// Client class which can access the XTU HW service
        /// </param>
        /// <param name="iInput">
        /// Wrapper class with the information from XTU service.
        /// Retrieved from the client.
        /// </param>
        /// <param name="eMeterType">
        /// Meter we are connecting to.
        /// </param>
        /// <param name="btnVoltageIndicator">
        /// Pointer to the button showing the indicator light.
        /// </param>
        /// <param name="lblVoltage">
        /// Label on the GUI containing the voltage value.
        /// </param>
        public VoltageIndicator(
            PerfTuneClient objClient,
            IHardwareMonitorReader iInput,
            MeterTypes eMeterType,
            Button btnVoltageIndicator,
            Label lblVoltage)
            :
            this(objClient, iInput, eMeterType, btnVoltageIndicator)
        {
            // Optional: without a label only the light is updated, and log messages use an empty
            // name.
            this.VoltageLabel = lblVoltage;
        }

        //--------------------------------------------------
        /// <summary>
        /// Additional constructor with label for voltage
        /// </summary>
        /// <param name="objClient">
        /// Client class which can access the XTU HW service
        /// </param>
        /// <param name="iInput">
        /// Wrapper class with the information from XTU service.
        /// Retrieved from the client.
        /// </param>
        /// <param name="eMeterType">
        /// Meter we are connecting to.
        /// </param>
        /// <param name="btnVoltageIndicator">
        /// Pointer to the button showing the indicator light.
        /// </param>
        /// <param name="lblVoltage">
        /// Label on the GUI containing the voltage value.
        /// </param>
        /// <param name="bDisableLowIndicators">
        /// If true, we won't use red and yellow to 
        /// show the low voltage state.
        /// </param>
        public VoltageIndicator(
            PerfTuneClient objClient,
            IHardwareMonitorReader iInput,
            MeterTypes eMeterType,
            Button btnVoltageIndicator,
            Label lblVoltage,
            bool bDisableLowIndicators)
            :
            this(objClient, iInput, eMeterType, btnVoltageIndicator, lblVoltage)
        {
            // Only this constructor and the one that chains to it set the flag; the shorter
            // constructors leave it false.
            DisableLowIndicators = bDisableLowIndicators;
        }

        //--------------------------------------------------
        /// <summary>
        /// Allow specification of the meter reader (for
        /// unit testing, etc.)
        /// </summary>
        /// <param name="objClient">
        /// Client class which can access the XTU HW service
        /// </param>
        /// <param name="iInput">
        /// Wrapper class with the information from XTU service.
        /// Retrieved from the client.
        /// </param>
        /// <param name="iMeterReader">
        /// The meter reader to use
        /// </param>
        /// <param name="btnVoltageIndicator">
        /// Pointer to the button showing the indicator light.
        /// </param>
        /// <param name="lblVoltage">
        /// Label on the GUI containing the voltage value.
        /// </param>
        /// <param name="bDisableLowIndicators">
        /// If true, we won't use red and yellow to 
        /// show the low voltage state.
        /// </param>
        public VoltageIndicator(
            PerfTuneClient objClient,
            IHardwareMonitorReader iInput,
            IMeterReader<float> iMeterReader,
            Button btnVoltageIndicator,
            Label lblVoltage,
            bool bDisableLowIndicators)
            :
            this(objClient, iInput, iMeterReader.MeterType, btnVoltageIndicator, lblVoltage, bDisableLowIndicators)
        {
            // The chained constructors have already called iInput.GetMeter for this meter type, so
            // iInput must still be non-null; this line then replaces that meter with the supplied
            // reader.
            m_objMeter = iMeterReader;
        }


        //--------------------------------------------------
        /// <summary>
        /// Connect to the GUI
        /// </summary>
        public override void Connect()
        {
            if (m_objMeter == null)
            {
                // The label text, if any, shows in the log which indicator has no meter.
                LoggerProxy.LogDebugMessage(
                    "SELRITIA2::Intel.SELRITIA.Sensors.VoltageIndicator.Connect",
                    string.Format("No meter type for this voltage indicator is available. No connection made for meter '{0}'", 
                        this.VoltageLabel == null ? string.Empty : this.VoltageLabel.Content));
                return;
            }

            // Drops any previous handler so reconnecting does not double the updates.
            this.Disconnect();

            // This cast throws InvalidCastException if the meter is not a float reader.
            IMeterReader<float> objVoltage = (IMeterReader<float>)this.m_objMeter;

            m_objParameterEventHandler = new ParameterEventHandlerWpfForm<float>(
                this.m_objClient,
                objVoltage,
                OnValueChanged,
                this.m_objControl);

			

            // Some boards use fixed thresholds for the uncore voltage
            if (IntelMotherboard.IsKingsberg || IntelMotherboard.IsSharpsberg)
            {

                // Example: the fixed uncore bounds are symmetric about 1.1. Green runs from 1.0175
                // to 1.1825 (1.1 ± 0.0825), and yellow reaches from 0.935 to 1.265 (1.1 ± 0.165).
                // These offsets are 7.5% and 15% of 1.1, matching the figures in the log line
                // below.
                if (this.m_objMeter.MeterType == MeterTypes.REQUEST_VOLTAGE_UNCORE)
                {
                    NormalMin = 1.0175f;
                    NormalMax = 1.1825f;
                    ThresholdWarningLow = 0.935f;
                    ThresholdWarningHigh = 1.265f;
                    // The logged values are literals and are not read back from the fields set
                    // above, so they must be changed together.
                    LoggerProxy.LogInfoMessage("SELRITIA2::Intel.SELRITIA.Sensors.VoltageIndicator.Connect", string.Format("Uncore Voltage Override Enabled: BASELINE = {0}, GREEN = {1}, YELLOW = {2}", 1.1F, 0.075F, 0.15F));
                }
                else
                {
                    // Other meters on these boards use the meter's own limits, the same as the
                    // branch for all other boards.
                    ThresholdWarningHigh = objVoltage.ThresholdWarningDangerHigh;
                    NormalMax = objVoltage.NormalMax;
                    NormalMin = objVoltage.NormalMin;
                    ThresholdWarningLow = objVoltage.ThresholdWarningDangerLow;
                }

            }
            else
            {
                ThresholdWarningHigh = objVoltage.ThresholdWarningDangerHigh;
                NormalMax = objVoltage.NormalMax;
                NormalMin = objVoltage.NormalMin;
                ThresholdWarningLow = objVoltage.ThresholdWarningDangerLow;
            }

	        // The overall range always comes from the meter, even when the fixed uncore band is
	        // used; readings outside it match neither red test.
	        MaxValue = objVoltage.Maximum;
            MinValue = objVoltage.Minimum;

            LoggerProxy.LogDebugMessage("SELRITIA2::Intel.SELRITIA.Sensors.VoltageIndicator.Connect", 
                string.Format("Connected to {0}: (Max={1}, DangerHigh={2}, NormalMax={3}, NormalMin={4}, DangerLow={5}, Min={6})", 
                    this.VoltageLabel == null ? string.Empty : this.VoltageLabel.Content, 
                    MaxValue, 
                    ThresholdWarningHigh, 
                    NormalMax, 
                    NormalMin, 
                    ThresholdWarningLow, 
                    MinValue));

            // Colours the light from the current reading immediately rather than waiting for the
            // first change.
            OnValueChanged(objVoltage, objVoltage.MeterState);
        }

        #endregion

        #region Private Functions
        //--------------------------------------------------
        /// <summary>
        /// React on a change of value/state of the meter
        /// </summary>
        /// <param name="objSender">
        /// Meter being updated
        /// </param>
        /// <param name="objNewValue">
        /// The new value with the state of the meter
        /// </param>
	protected override void OnValueChanged(IMeterReader<float> objSender, MeterState<float> objNewValue)
        {
            // Stored first so the label and the colour tests below use the same reading.
            this.CurrentValue = (float)objNewValue.Value;

            if (this.VoltageLabel != null)
            {
                // "F2" rounds to two decimals in the current culture, so 1.2345 shows as "1.23",
                // or with a comma in cultures that use one.
                this.VoltageLabel.Content = this.CurrentValue.ToString("F2");
            }

            // Set the indicator according to the nominal values
            if (this.m_objMeter != null && this.m_objControl != null)
            {
                // Red covers the two outer bands, both ends included: from the high danger
                // threshold up to the meter maximum, and from the meter minimum up to the low
                // danger threshold.
                if ((this.CurrentValue >= this.ThresholdWarningHigh && this.CurrentValue <= MaxValue) ||
                    (this.CurrentValue >= MinValue && this.CurrentValue <= this.ThresholdWarningLow))
                {
                    // With low indicators disabled, a low reading in the red band restores the
                    // saved brush instead; a high red reading always shows red.
                    if (this.DisableLowIndicators == true && this.CurrentValue <= this.NormalMin)
                    {
                        this.m_objControl.Background = this.OriginalIndicatorBrush;
                    }
                    else
                    {
                        this.m_objControl.Background = System.Windows.Media.Brushes.Red;
                    }                    
                }

                // Yellow covers the bands between the normal limits and the danger thresholds.
                // Because this test runs after the red test, a reading exactly on a danger
                // threshold ends yellow. Example with the fixed uncore bounds: 1.265 matches both
                // tests and ends yellow, while 1.20 matches only yellow.
                if ((this.CurrentValue >= this.NormalMax && this.CurrentValue <= this.ThresholdWarningHigh) ||
                    (this.CurrentValue >= this.ThresholdWarningLow && this.CurrentValue <= this.NormalMin))
                {
                    if (this.DisableLowIndicators == true && this.CurrentValue <= this.NormalMin)
                    {
                        this.m_objControl.Background = this.OriginalIndicatorBrush;
                    }
                    else
                    {
                        this.m_objControl.Background = System.Windows.Media.Brushes.Yellow;
                    }
                }

                // Green runs last, so a reading exactly on NormalMin or NormalMax ends green, even
                // with low indicators disabled. Example: 1.10 on the fixed uncore band is green. A
                // reading below the meter minimum or above the maximum matches no test and keeps
                // the earlier colour, which is black if none was set.
                if (this.CurrentValue >= this.NormalMin && this.CurrentValue <= this.NormalMax)
                {
                    this.m_objControl.Background = System.Windows.Media.Brushes.Green;
                }
            }
        }
        #endregion
    }
}
