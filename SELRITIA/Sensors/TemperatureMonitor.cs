/*
 * Drives a progress bar and a text label from one float temperature meter. The constructor looks
 * the meter up by type and keeps the label. Connect replaces any earlier subscription, sets the
 * bar's range from the meter's minimum and maximum, then draws the current state once; after that,
 * each meter change goes through OnValueChanged. Values show as whole numbers in the unit chosen
 * in the preferences, and negative readings show without a sign and are marked ΔT.
 */
using System;
using System.Windows.Controls;

using Intel.GenericParameters.Generic;
using Intel.GenericParameters.ContinuousNumeric;
using Intel.GenericParameters.ReadOnly;

using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Utilities;

using Intel.PerfTune.Client;
using Intel.PerfTune.Public;

namespace Intel.SELRITIA.Sensors
{
    // --------------------------------------------------
    /// <summary>
    /// Temperature monitor. 
    /// </summary>
    public class TemperatureMonitor 
        : 
        Sensor<ProgressBar, float>
    {
        //--------------------------------------------------
        /// <summary>
        /// Label showing the current value of the Temp.
        /// </summary>
        private Label m_lblActualValue;

        /// <summary>
        /// Current value reported by the service.
        /// </summary>
        private float m_fCurrentValue;
        
        //--------------------------------------------------
        /// <summary>
        /// Constructor of the class temperature monitor
        /// </summary>
        /// <param name="objClient">
        /// Client to the temp service
        /// </param>
        /// <param name="iInput">
        /// Wrapper class, retrieved from the client
        /// </param>
        /// <param name="eMeterType">
        /// Meter to look at.
        /// </param>
        /// <param name="lblActualValue">
        /// Actual value for the temp.
        /// </param>
        /// <param name="pbTemperature">
        /// Pointer to the progress bar for the meter.
        /// </param>
        public TemperatureMonitor(
            PerfTuneClient objClient, 
            IHardwareMonitorReader iInput, 
            MeterTypes eMeterType,
            Label lblActualValue,
            ProgressBar pbTemperature)
            :
            base(objClient, iInput.GetMeter(eMeterType), pbTemperature)
        {
            // Remember the label with the actual value
            m_lblActualValue = lblActualValue;
        }

        //--------------------------------------------------
        /// <summary>
        /// Connect to the HW service in XTU
        /// </summary>
        public override void Connect()
        {
            // With no meter, the bar and label are left untouched and nothing is subscribed, so
            // they never update.
            if (m_objMeter == null)
            {
                LoggerProxy.LogDebugMessage("TemperatureMonitor::Connect", "Connecting temperature monitor to XTU service failed, meter is invalid");
                return;
            }
            else
            {
                LoggerProxy.LogDebugMessage(
                    "TemperatureMonitor::Connect",
                    "Attempting to connect temperature monitor " +
                    m_objMeter.MeterType +
                    " to XTU service");
            }

            // Connect may be called more than once; disposing the old handler first keeps a single
            // subscription per sensor.
            Disconnect();

            // The meter must be a float reader; any other kind throws InvalidCastException here.
            IMeterReader<float> objMeter = (IMeterReader<float>)this.m_objMeter;
            m_objParameterEventHandler = new ParameterEventHandlerWpfForm<float>(m_objClient, objMeter, OnValueChanged, this.m_objControl);

            LoggerProxy.LogDebugMessage("TemperatureMonitor::Connect", "Current temperature monitor " +
                m_objMeter.MeterType +
                " values, Max= " + objMeter.Maximum +
                " Min= " + objMeter.Minimum +
                " Current Value= " + objMeter.Value
                );

            // The bar's range comes from the meter, so the progress bar clamps any reading outside
            // the meter's minimum and maximum.
            this.m_objControl.Maximum = (double)objMeter.Maximum;
            this.m_objControl.Minimum = (double)objMeter.Minimum;
            
            // This raw, unformatted value is replaced almost at once by the unit-formatted text
            // from the OnValueChanged call below.
            this.m_lblActualValue.Content = objMeter.Value.ToString();

            // Draws the current state right away instead of waiting for the first change event.
            OnValueChanged(objMeter, objMeter.MeterState);

            LoggerProxy.LogDebugMessage(
                    "TemperatureMonitor::Connect",
                    "Successfully connected temperature monitor " +
                    m_objMeter.MeterType +
                    " to XTU service");
        }

        //--------------------------------------------------
        /// <summary>
        /// Handle the case when a change of location or
        /// value happens
        /// </summary>
        /// <param name="objSender">
        /// Meter being updated
        /// </param>
        /// <param name="objNewValue">
        /// The new value with the state of the meter
        /// </param>
        protected override void OnValueChanged(IMeterReader<float> objSender, MeterState<float> objNewValue)
        {
            // The value is stored first so the bar and the label always show the same reading.
            this.m_fCurrentValue = (float)objNewValue.Value;
            this.m_objControl.Value = (double)this.m_fCurrentValue;

            m_lblActualValue.Content = GetPreferredUnitTempString(m_fCurrentValue);

        }

        /// <summary>
        /// returns the temperature value with celcius or fuhrenheit
        /// based on the selection 
        /// </summary>
        private string GetPreferredUnitTempString(float fValue)
        {
            string sTemp = "";

            // Compares the preference against the resource Celsius unit; any other value falls
            // through to the Fahrenheit branch.
            if (Resource.CelsiusTempUnit == Preferences.TempUnit)
            {
                
                // Example: -10.0 becomes "10ΔT" and 45.6 becomes "46°C". Convert.ToInt16 rounds to
                // the nearest whole number, sends halves to the even neighbour, and throws
                // OverflowException outside the short range.
                if (fValue < 0)
                {
                    // Delta Temperature is reported as negative instead of having a superscript T.
                    // if you have -10 delta, it is reported as 10 deg C. using Absolute value of twice converted value to avoid
                    // -ve sign in C.
                    short iTemp = Convert.ToInt16(Math.Abs(fValue));
                    
                    // The ΔT suffix carries no degree sign and no unit letter.
                    sTemp = iTemp.ToString() + "ΔT";
                    
                }
                else
                {
                    short iTemp = Convert.ToInt16(fValue);
                    sTemp = iTemp.ToString() + "°C";
                }
            }
            else
            {

                if (fValue < 0)
                {
                    // Delta Temperature is reported as negative instead of having a superscript T.
                    // if you have -10 delta, it is reported as 10 deg C. using Absolute value of twice converted value to avoid
                    // -ve sign in C.
                    short iTemp = Convert.ToInt16(Math.Abs(fValue) * 9 / 5);

                    sTemp = iTemp.ToString() + "ΔT";

                }
                else
                {
                    // Example: 25.0 gives 25 * 9 / 5 + 32 = 77, shown as "77°F".
                    short iTemp = Convert.ToInt16(((fValue * 9 / 5) + 32));
                    sTemp = iTemp.ToString() + "°F";
                }
            }
            return sTemp;
        }
    }

    
}
