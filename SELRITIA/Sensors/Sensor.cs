/*
 * Generic base for live hardware readouts: a sensor ties one meter reader from the monitoring
 * client to one WPF control of type CT, and each subclass decides how meter values of type T are
 * drawn. All three subclasses here implement Connect the same way: call Disconnect, create the
 * event handler that routes meter changes into their OnValueChanged override, then draw the
 * current state once. Disconnect disposes that handler so a sensor can be reconnected. The client,
 * meter and control are fixed at construction and shared with the subclasses through protected
 * fields.
 */
using System;
using System.Windows.Controls;

using Intel.PerfTune.Client;
using Intel.PerfTune.Public;
using Intel.GenericParameters.ReadOnly;

namespace Intel.SELRITIA.Sensors
{
    //--------------------------------------------------
    /// <summary>
    /// The sensor class is the base class for all
    /// sensors that we have, such as the temperature 
    /// threshold*. 
    /// </summary>
    /// <typeparam name="CT">
    /// Type of control (to be extended).
    /// </typeparam>
    /// <typeparam name="T">
    /// Value type for control.
    /// </typeparam>
    public abstract class Sensor<CT, T> : ISensor where T : IComparable
    {
        //--------------------------------------------------
        /// <summary>
        /// Control shown to the user (still to be extended).
        /// </summary>
        protected CT m_objControl;

        /// <summary>
        /// The client.
        /// </summary>
        protected PerfTuneClient m_objClient;

        /// <summary>
        /// The meter we are showing
        /// </summary>
        protected IMeterReader m_objMeter;

        /// <summary>
        /// Event handle for the current meter.
        /// </summary>
        protected ParameterEventHandlerWpfForm<T> m_objParameterEventHandler;

        //--------------------------------------------------
        /// <summary>
        /// Connect to the underlying HW service
        /// </summary>
        public abstract void Connect();
        
        /// <summary>
        /// Retrieve the meter type of the sensor
        /// </summary>
        public MeterTypes MeterType
        {
            get
            {
                // Reads the meter without a null check, so this is valid only for sensors built
                // with a non-null meter.
                return m_objMeter.MeterType;
            }
        }
        
        //--------------------------------------------------
        /// <summary>
        /// Constructor is default constructor, which is
        /// hidden. We only allow construction with control
        /// and client.
        /// </summary>
        private Sensor()
        {
            // Initialize the members
            m_objClient = null;
            m_objMeter = null;
            // Reached only through the public constructor's this() call, which then overwrites
            // these nulls; the control field is left at its default here.
            m_objParameterEventHandler = null;
        }

        //--------------------------------------------------
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="objClient">
        /// Underlying HW access client
        /// </param>
        /// <param name="objMeter">
        /// meter being shown
        /// </param>
        /// <param name="objControl">
        /// Control of the window being shown
        /// </param>
        public Sensor(
            PerfTuneClient objClient, 
            IMeterReader objMeter, 
            CT objControl)
            : this()
        {
            // Copy the arguments
            m_objClient = objClient;
            // The meter may be null; every Connect here checks for that before using it.
            m_objMeter = objMeter;
            
            m_objControl = objControl;
        }

        //--------------------------------------------------
        /// <summary>
        /// Disconnect the sensor from the service
        /// </summary>
        public void Disconnect()
        {
            // Dispose the event handle - will release from
            // GUI meter.
            if (m_objParameterEventHandler != null)
            {
                m_objParameterEventHandler.Dispose();
                // Clearing the field makes repeated Disconnect calls no-ops and lets the next
                // Connect create a fresh handler.
                m_objParameterEventHandler = null;
            }
        }

        /// <summary>
        /// Function called when the meter state has 
        /// changed.
        /// The base routine does nothing.
        /// </summary>
        protected virtual void OnValueChanged(
            IMeterReader<T> objSender,
            MeterState<T> objNewValue)
        {
        }
    }
}
