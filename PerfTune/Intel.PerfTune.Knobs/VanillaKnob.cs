using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.VirtualDevices;

namespace Intel.PerfTune.Knobs
{
    /**
  * @file Knob_VanillaKnob.cs
  * @date 2009-04-15
  *
  * @brief vanilla implementation of Knob
  */
    public class VanillaKnob : Knob
    {
        /// <summary>
        /// Activate waits at most this long, 10000 ms or ten seconds, for ActivationResponse to
        /// signal; after that it throws TimeoutException.
        /// </summary>
        private const int ACTIVATION_TIMEOUT = 10000;                                  //!< time to wait for the activation response (ms)

        #region Properties

        public ItemId ID { get; protected set; }     //<! a unique ID for this knob

        #endregion

        /// <summary>
        /// Created unsignaled; Activate resets it before each send, so a signal left over from an
        /// earlier response cannot end the next wait early.
        /// </summary>
        private ManualResetEvent ActivationEvent = new ManualResetEvent(false);    //!< event to signal that activation is complete
        private IVirtualDeviceCommandProcessor virtualDeviceCommandProcessor;      //!< command processor for virtual device operations

        protected IInitializedSetting initSetting;                                      //!< initialized setting for this knob

        /// <summary>
        /// Activate clears this before each send and rethrows it when the wait ends with it set, so
        /// a response error surfaces on the calling thread.
        /// </summary>
        public Exception ActivationError;                                               //!< can be set by the virtual device response

        #region Constructors

        /**
      * @brief construct with configuration
      * @param config [in] configuration for this knob; must set as read-only dictionary
      */
        public VanillaKnob(KnobConfiguration config)
            : base(config)
        {
            // Resolved once per knob from the IoC container, so every knob shares whatever
            // processor the container is set to return.
            virtualDeviceCommandProcessor = Intel.Utilities.IoC.Resolve<IVirtualDeviceCommandProcessor>();
        }

        #endregion

        #region Operations

        /**
      * @brief finish initializing the Knob
      * @param id [in] ID of this item (the knob)
      * @param initset [in] initialized setting to proxy this knob
      * @return true if correctly initialized
      */
        public bool Initialize(ItemId id, IInitializedSetting initset)
        {
            // A null setting leaves the knob without ID or values; callers must drop it when this
            // returns false.
            if (initset == null)
            {
                return false;
            }

            var valueType = initset.DataType;

            ID = id;

            initSetting = initset;

            // Every value is built with the setting's own DataType, so Boot, Default, Active and
            // the supported values compare as the same type in Validate and Propose.
            Data.Boot = new KnobValue(valueType, initset.ValueOnBoot);
            Data.Default = new KnobValue(valueType, initset.SystemDefaultValue);
            Data.Active = new KnobValue(valueType, initset.Value);
            Data.Proposed = null;
            UseFormattedDisplayString(ref Data.Boot);
            UseFormattedDisplayString(ref Data.Default);
            UseFormattedDisplayString(ref Data.Active);
            Data.Settable = initset.IsValueWritable;
            Data.RebootRequired = initset.IsRebootRequired;
            // A setting that cannot commit is treated as apply-only.
            Data.ApplyOnly = !initset.CommitSupported;

            if (initset is IInitializedDiscreteSetting)
            {
                var inits = initset as IInitializedDiscreteSetting;

                // Only discrete settings fill SupportedValues here; range-based subclasses add
                // their own values after this returns, so the list can be empty at this point.
                foreach (var svalue in inits.SupportedValues)
                {
                    // A null entry is logged and skipped rather than failing the whole knob.
                    if (svalue == null)
                    {
                        LoggerBase<Instrumentation.Core.Logger>.TraceWarn("Null SupportedValues entry in IInitializedDiscreteSetting");
                        continue;
                    }

                    var val = new KnobValue(valueType, svalue);
                    UseFormattedDisplayString(ref val);

                    Data.SupportedValues.Add(val);
                }
            }

            return true;
        }

        /**
      * @brief properly validate values for this knob
      * @param value [in] value to validate
      * @return true if valid
      */
        public override bool Validate(ValueID value)
        {
            // A value is valid only if it is one of SupportedValues; with an empty list nothing
            // validates.
            return Data.SupportedValues.Exists(v => v.ID.Equals(value));
        }

        /**
      * @brief speculatively set a value in the Proposed property
      * @param value [in] value to stick into the proposed property of Data
      */
        public override void Propose(ValueID value)
        {
            // Single throws if the value is not supported or appears more than once, so callers
            // should run Validate first and keep SupportedValues free of duplicates.
            Data.Proposed = Data.SupportedValues.Single(v => v.ID.Equals(value));
        }

        /**
      * @brief activate a proposed value
      * @param commit [in] ONLY if true do:
      *                                        - call virtual device untility to commit the new value
      */
        public override void Activate(bool commit)
        {
            BaseVirtualDeviceCommandMessage message;
            // Proposed must be set before calling; a null Proposed throws when its RawValue is
            // read.
            if (commit)
            {
                LoggerBase<Instrumentation.Core.Logger>.Trace("Committing value {0} (reboot required)", Data.Proposed);
                message = new VirtualDeviceCommitCommand(ID, this.ActivationResponse, Data.Proposed.RawValue);
            }
            else
            {
                // Applying without a commit is refused for reboot-required knobs, so such values
                // can only be committed.
                if (Data.RebootRequired) {
                  // This exception is really intended for debugging purposes because the presentation logic
                  // is supposed to prevent this scenario from occurring.
                  string msg = LogTools.Format("Unable to apply change to Knob {0} because it is RebootRequired",
                      Data.Configuration.ID);
                  LoggerBase<Instrumentation.Core.Logger>.TraceError(msg);
                  throw new ApplicationException(msg);
                }
                LoggerBase<Instrumentation.Core.Logger>.Trace("Applying value {0} (no reboot)", Data.Proposed);
                message = new VirtualDeviceApplyCommand(ID, this.ActivationResponse, Data.Proposed.RawValue);
            }

            // Cleared before sending so an error from an earlier activation is not reported again.
            ActivationError = null;

            // Must happen before SendMessage; a response that arrives before the reset would
            // otherwise be lost and the wait would time out.
            this.ActivationEvent.Reset();   // reset the event signaled from the virtual device response

            // register the commit/apply knob command message IdOfEvent in the set of keys that should be monitored
            // to be able to receive the reply from virtual device and to set the activation event
            this.virtualDeviceCommandProcessor.AddErrorInfo(message.IdOfEvent);

            // send the message and wait for activation event. 
            if (this.virtualDeviceCommandProcessor.SendMessage(message))
            {
                // Blocks the calling thread until ActivationResponse sets the event or the timeout
                // passes.
                if (this.ActivationEvent.WaitOne(ACTIVATION_TIMEOUT))
                {
                    // if an exception was raised during activation, throw an exception
                    if (ActivationError != null)
                    {
                        LoggerBase<Instrumentation.Core.Logger>.TraceError("Activation failed: {0}", LogTools.ExceptionDump(ActivationError));
                        throw ActivationError;
                    }

                    // if we get here, the activation was successful
                }
                else
                {
                    LoggerBase<Instrumentation.Core.Logger>.TraceError("Activation timed out after {0}", ACTIVATION_TIMEOUT);
                    throw new TimeoutException();
                }
            }
            else
            {
                // A failed send is logged and thrown, so Proposed is not recorded as Committed or
                // Active.
                LoggerBase<Instrumentation.Core.Logger>.TraceError("Failed to send activation command");
                throw new ApplicationException("Failed to send activation command");
            }

            // Reached only on success; failed sends, timeouts and response errors throw before
            // this point, leaving Proposed set.
            if (commit)
            {
                // only update the Committed value here
                Data.Committed = Data.Proposed;
            }
            else
            {
                // only update the active value here
                Data.Active = Data.Proposed;
                // Writes the new value back to the setting, converted to the value's natural
                // numeric type, so the setting matches Active.
                initSetting.Value = Intel.Utilities.TypeHelperFunctions.ConvertNumericIComparable(Data.Proposed.ID.NaturalType, Data.Proposed.ID.Normalized);
            }

            // Cleared after every completed activation, so each Activate needs a fresh Propose.
            Data.Proposed = null;  //!< reset proposed value
        }

        /**
      * @brief callback handler for virtual device responses to apply/commit virtual device commands
      * @param sender is the message whose callback function is being invoked
      * @param IdOfEvent is the Event Id of the original command
      * @param IdOfItem is the Item Id for the device or table
      * @param status is a bitmask showing the return value status for the addressed device command
      * @param ReturnValue is the return value for a command.
      * @param ErrorInfo is the exception returned for an command answered with a fault.
      */
        public void ActivationResponse(IVirtualDeviceCommandMessage sender, EventId IdOfEvent, ItemId IdOfItem,
            ErrorTypes status, object ReturnValue, List<Exception> ErrorInfo)
        {
            // Prefix for every error message built below.
            const string messagePrefix = "Virtual Device Apply/Commit Response";

            ErrorTypes myStatus = status;  // start with whatever status is returned

            // A non-NONE status from the device sets ActivationError, so Activate throws it once
            // the event fires.
            if (myStatus == ErrorTypes.NoError)
            {
                // Determine whether the ReturnValue in the VD Response is a cast-able bool

                if (ReturnValue == null)
                {

                    // With NONE status, a missing return value counts as a failed change.
                    myStatus |= ErrorTypes.REQ_FUNCTIONALITY_ERROR;

                    ActivationError = new ArgumentException(
                        LogTools.Format(messagePrefix + ": change of {0} failed for event_id={1}.",
                            IdOfItem, IdOfEvent));
                }
                else
                {
                    // The device must answer with a bool; any other type is reported as a cast
                    // failure.
                    var commitflag = ReturnValue as bool?;

                    if (commitflag == null)
                    {
                        myStatus |= ErrorTypes.STANDARD_CAST_TO_NATIVE_FAILURE;

                        ActivationError = new VirtualDeviceException(
                            LogTools.Format(messagePrefix + ": ReturnValue is non-null with type={0}. Expection (bool?). for event_id={1} item_id={2}",
                                ReturnValue.GetType().FullName, IdOfEvent, IdOfItem));
                    }
                    else
                    {

                        if (commitflag.Value)
                        {
                            // no code needed here. if we have work to do later, it can go here. no exception action.
                        }
                        else
                        {
                            // An explicit false from the device is a failed change.
                            myStatus |= ErrorTypes.REQ_FUNCTIONALITY_ERROR;

                            ActivationError = new VirtualDeviceException(
                                LogTools.Format(messagePrefix + ": ReturnValue.Value==false for event_id={0} item_id={1}", IdOfEvent, IdOfItem));
                        }
                    }
                }
            }
            else
            {
                ActivationError = new VirtualDeviceException(
                    LogTools.Format(messagePrefix + ": status={0} for event_id={1} item_id={2}", myStatus, IdOfEvent, IdOfItem));
            }

            // signal activation event
            this.ActivationEvent.Set();
        }

        #endregion
    }
}
