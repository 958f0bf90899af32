using System;
using Intel.PerfTune.CommonDefs;

namespace Intel.PerfTune.HardwareAbstraction
{
    /// <summary>
    /// Delegate template to respond to hardware command completion
    /// </summary>
    /// <param name="sender">the command message object that originated the command</param>
    /// <param name="status">reports if it ended well or it was an error</param>
    /// <param name="ReturnValue">the value supplied by the hardware command</param>
    /// <param name="ErrorInfo">detailed info if status shows there was an error</param>
    public delegate void HardwareCommandResponse(
        IHardwareCommandMessage sender,
        ErrorTypes status,
        object ReturnValue,
        Exception ErrorInfo);

    /// <summary>
    /// A command message sent to a command processor (device) using the WCF asynchronous pattern.
    ///
    /// 1- The invoker prepares a command message and stores the delegate to handle the response
    ///    by invoking the method proper to the messge implementing the interface
    ///
    /// 2- The invoker sends the message to a queue
    ///
    /// 3- The hardware command processor (device manager) will process the message sending the command to the device
    ///
    /// 4- Once the hardware command processor gets the reply it will use the delegate stored in ProcessResponse() as hander
    ///
    /// 5- The invocation method will use response and reply accordingly to the invoker
    /// </summary>
    public interface IHardwareCommandMessage
    {
        /// <summary>
        /// Naming identifier used for tracing, not guaranteed to be unique
        /// </summary>
        EventId Id { get; set; }

        /// <summary>
        /// delegate to be used to respond to the command initiator when the command is complete
        /// </summary>
        HardwareCommandResponse ResponseHandler { set; }

        /// <summary>
        /// Optional backchannel to pass source dependant information with the command throughout
        /// the processing cycle.
        /// </summary>
        object ExceptionContext { get; }

    }

    /// <summary>
    /// sends commands to the device to change the data previously written. IHardwareCommandMessage
    /// </summary>
    internal interface IHardwareCommandProcessor
    {
        /// <summary>
        /// Actually performs the command on the device and then calls the response handler from 
        /// IHardwareCommandMessage with the command status
        /// </summary>
        void ProcessHardwareCommand();

        /// <summary>
        /// True when the device is ready access and accepting messages
        /// </summary>
        bool DeviceReady { get; }
    }
}
