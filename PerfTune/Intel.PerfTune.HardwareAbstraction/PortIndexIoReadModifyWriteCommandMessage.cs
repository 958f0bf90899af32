/*
 * Wraps one port/index I/O read-modify-write as a hardware command. The constructor stores the
 * data port, index port, index value and both masks, and ProcessHardwareCommand passes them to the
 * inherited I/O object along with the data width given to the base constructor. Every outcome,
 * success or failure, is then reported back through the response method rather than thrown.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;


namespace Intel.PerfTune.HardwareAbstraction
{
    // ===================================================================================

    public class PortIndexIoReadModifyWriteCommandMessage : BaseIoCommandMessage, IHardwareCommandMessage, IHardwareCommandProcessor
    {
        /// <summary>
        /// The only constructor assigns all five of these nullable fields, so the (UInt32) casts in
        /// ProcessHardwareCommand never meet null.
        /// </summary>
        protected UInt32? m_IoDataPort = null;
        protected UInt32? m_IoIndexPort = null;
        protected UInt32? m_IoIndexValue = null;
        protected UInt32? m_IoAndMask = null;
        protected UInt32? m_IoOrMask = null;

        public PortIndexIoReadModifyWriteCommandMessage(UInt32 ioDataPort, UInt32 ioIndexPort, UInt32 ioIndexValue,
                UInt32 ioAndMask, UInt32 ioOrMask, UInt32 dataWidth, HardwareCommandResponse cmdResponse, object exceptionContext)
            : base(dataWidth, cmdResponse, exceptionContext)
        {
            m_IoDataPort = ioDataPort;
            m_IoAndMask = ioAndMask;
            m_IoOrMask = ioOrMask;
            m_IoIndexPort = ioIndexPort;
            m_IoIndexValue = ioIndexValue;
        }

        #region IHardwareCommandProcessor interface

        // Process the register IO operation.
        // *** This method may be run on the pipeline execution engine worker thread
        void IHardwareCommandProcessor.ProcessHardwareCommand()
        {
            Intel.PerfTune.CommonDefs.ErrorTypes err = Intel.PerfTune.CommonDefs.ErrorTypes.NoError;
            IComparable retValue = null;
            Exception outerException = null;

            try
            {
                if (m_DeviceReady == true)
                {
                    try
                    {
                        // The index port and index value come before the data port here, unlike
                        // the constructor's parameter order.
                        m_Io.PortIndexIoReadModifyWrite((UInt32)m_IoIndexPort, (UInt32)m_IoIndexValue,
                            (UInt32)m_IoDataPort,
                            (UInt32)m_IoAndMask, (UInt32)m_IoOrMask, (UInt32)m_DataWidthInBytes);
                        // A successful write has no read value to return, so a boxed true is sent
                        // as the result.
                        retValue = true;
                    }
                    catch (Exception e)
                    {
                        err = Intel.PerfTune.CommonDefs.ErrorTypes.HardwareMethodCallError;
                        outerException = new Intel.PerfTune.CommonDefs.HardwareException("Unable to perform the requested operation - Port/Index IO Read Modify Write", e);
                    }
                }
                else
                {
                    // When the device is not ready, no I/O is attempted and retValue stays null.
                    err = Intel.PerfTune.CommonDefs.ErrorTypes.HardwareDeviceNotReady;
                    outerException = new Intel.PerfTune.CommonDefs.HardwareException("Port/Index IO Device not ready for Read Modify Write");
                }
            }
            catch (Exception e2)
            {
                // Any failure outside the inner I/O call becomes GeneralHardwareError instead of
                // leaving the method.
                err = Intel.PerfTune.CommonDefs.ErrorTypes.GeneralHardwareError;
                outerException = new Intel.PerfTune.CommonDefs.HardwareException("Unexpected error in PortIndexIoReadModifyWriteCommandMessage", e2);
            }
            // Every exception is caught above, so this line runs once on every path. err and
            // outerException tell which path was taken.
            HardwareCommandProcessor.RespondWithContextSwitch(m_ResponseMethod, this, (Int32)m_MessageId, err, retValue, outerException);
        }

        #endregion

    }
}
