/*
 * Shows a fan speed from an integer meter as text in a label, either as a bare number or through
 * the RPM format resource. The constructor writes the default error text into the label, so it has
 * content before any reading arrives. Connect replaces any earlier subscription, routes meter
 * changes to OnValueChanged and draws the current value once. If no meter exists for the requested
 * type, Connect does nothing and the error text stays.
 */
using System.Windows.Controls;

using Intel.GenericParameters.Generic;
using Intel.GenericParameters.DiscreteBoolean;
using Intel.GenericParameters.ReadOnly;

using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Utilities;

using Intel.PerfTune.Client;
using Intel.PerfTune.Public;

namespace Intel.SELRITIA.Sensors
{
    // --------------------------------------------------
    /// <summary>
    /// Fan speed indicator. 
    /// </summary>
    public class FanSpeedIndicator
        :
        Sensor<Label, int>
    {
        //--------------------------------------------------
        /// <summary>
        /// Current RPM speed on the fan
        /// </summary>
        int m_iCurrentSpeed;

        /// <summary>
        /// If true, the label should show RPM instead
        /// of just a number.
        /// </summary>
        bool m_bShowRPMInLabel;

        /// <summary>
        /// Constructor of the class fan speed indicator
        /// </summary>
        /// <param name="objClient">
        /// Client to the hardware monitoring service.
        /// </param>
        /// <param name="iInput">
        /// Wrapper class, retrieved from the client
        /// </param>
        /// <param name="eMeterType">
        /// Meter to look at.
        /// </param>
        /// <param name="lblFanSpeed">
        /// Label showing the fan speed.
        /// </param>
        public FanSpeedIndicator(
            PerfTuneClient objClient, 
            IHardwareMonitorReader iInput, 
            MeterTypes eMeterType,
            Label lblFanSpeed)
            :
            base(objClient, iInput.GetMeter(eMeterType), lblFanSpeed)
        {
            // Set here so the shorter constructor shows bare numbers; the longer constructor
            // chains to this one and overwrites the flag afterwards.
            m_bShowRPMInLabel = false;
            // A null label is accepted at construction, but OnValueChanged writes to the label
            // without a check, so Connect needs a real label.
            if (m_objControl != null)
		    {
		        m_objControl.Content = Resource.DefaultErrorValue;
		    }
        }

        //--------------------------------------------------
        /// <summary>
        /// More advanced setting
        /// </summary>
        /// <param name="objClient">
        /// Client to the hardware monitoring service.
        /// </param>
        /// <param name="iInput">
        /// Wrapper class, retrieved from the client
        /// </param>
        /// <param name="eMeterType">
        /// Meter to look at.
        /// </param>
        /// <param name="lblFanSpeed">
        /// Label showing the fan speed.
        /// </param>
        /// <param name="bShowRPMInLabel">
        /// Should we write RPM in the label, or just
        /// the number?
        /// </param>
        public FanSpeedIndicator(
            PerfTuneClient objClient, 
            IHardwareMonitorReader iInput, 
            MeterTypes eMeterType,
            Label lblFanSpeed,
            bool bShowRPMInLabel)
            :
            this(objClient, iInput, eMeterType, lblFanSpeed)
        {
            m_bShowRPMInLabel = bShowRPMInLabel;
        }

        //--------------------------------------------------
        /// <summary>
        /// Connect to the HW service in XTU
        /// </summary>
        public override void Connect()
        {
            if (m_objMeter == null)
            {
                // Returns without logging and without subscribing, so the label keeps its default
                // text.
                return;
            }

            // Disposes any previous handler so repeated Connect calls keep one subscription.
            Disconnect();

            // The meter must be an int reader, or this cast throws InvalidCastException.
            IMeterReader<int> iMeter = (IMeterReader<int>)m_objMeter;

            m_objParameterEventHandler = new ParameterEventHandlerWpfForm<int>(
                this.m_objClient, 
                iMeter,
                OnValueChanged, 
                this.m_objControl);

            // Draws the current speed at once rather than waiting for a change event.
            OnValueChanged(iMeter, iMeter.MeterState);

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
        protected override void OnValueChanged(IMeterReader<int> objSender, MeterState<int> objNewValue)
        {
            m_iCurrentSpeed = (int)objNewValue.Value;

            // Example: a reading of 1450 shows as "1450" when the flag is off. When the flag is
            // on, it shows as RPMFormat with "1450" put into its {0} slot. The number never has
            // group separators, because int.ToString uses the general format.
            if (m_bShowRPMInLabel)
            {
                m_objControl.Content = string.Format(Resource.RPMFormat, m_iCurrentSpeed.ToString());
            }
            else
            {
                m_objControl.Content = m_iCurrentSpeed.ToString();
            }
        }
    }
}
