/*
 * Binds WPF controls to hardware tuning parameters through IParameterDelegation objects, keeping
 * one field per setting, and then drives those bindings in groups. Each Connect method passes its
 * input and control to one of three private helpers. The helper disconnects any earlier delegation
 * in the target field, picks a delegation class from the control's type, and stores the new one
 * through a ref parameter. The grouped Apply, ResetStateAtBoot and Disconnect methods walk fixed
 * lists of fields and skip nulls, all inside one try that stops at the first exception and opens
 * an error window instead of rethrowing. Fan duty bindings are also indexed by name for
 * GetFanDelegate.
 */
namespace Intel.SELRITIA.Tuning
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Controls;
    using System.Windows.Automation;
    using System.Windows.Media.Animation;

    using Gdi = System.Drawing;

    using Microsoft.Win32;

    using Intel.PerfTune.Client;
    using Intel.PerfTune.Public;

    using Intel.SELRITIA.Delegation;
    using Intel.SELRITIA.Logging;
    using Intel.SELRITIA.Windows;
    using Intel.SELRITIA.CustomControls;

    using Intel.GenericParameters.ReadOnly;
    using Intel.GenericParameters.Input;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;

    public class ManualTune : AbstractTune
    {

        #region Fields
        /// <summary>
        /// Processor and bus input delegations. Each stays null until its Connect method runs, and
        /// a reconnect replaces it rather than sharing it. MemoryVoltage is listed in both the
        /// processor and the memory groups below, so applying, resetting or disconnecting either
        /// group acts on the same object.
        /// </summary>
        protected IParameterDelegation _parameterDelegation_CpuMultiplier;
        protected IParameterDelegation _parameterDelegation_HostClockFrequency;
        protected IParameterDelegation _parameterDelegation_CpuVoltage;
        protected IParameterDelegation _parameterDelegation_MemoryVoltage;
        protected IParameterDelegation _parameterDelegation_FsbVoltage;
        protected IParameterDelegation _parameterDelegation_PcieFrequency;
        protected IParameterDelegation _parameterDelegation_PciFrequency;
        protected IParameterDelegation _parameterDelegation_IOHVoltage;
        protected IParameterDelegation _parameterDelegation_PCHVoltage;
        protected IParameterDelegation _parameterDelegation_QPIVoltage;
        protected IParameterDelegation _parameterDelegation_QPIMultiplier;
        protected IParameterDelegation _parameterDelegation_EISTEnabled;

        /// <summary>
        /// The timing fields from tCL to tRD, plus the multiplier, frequency, voltage, CPC and
        /// XMPSupport fields, are applied, reset and disconnected as one group by the memory
        /// methods. MemoryFrequencyLabel holds a read-only label binding, so the memory methods
        /// only disconnect it.
        /// </summary>
        protected IParameterDelegation _parameterDelegation_tCL;
        protected IParameterDelegation _parameterDelegation_tRCD;
        protected IParameterDelegation _parameterDelegation_tRP;
        protected IParameterDelegation _parameterDelegation_tRC;
        protected IParameterDelegation _parameterDelegation_tFAW;
        protected IParameterDelegation _parameterDelegation_tRASMin;
        protected IParameterDelegation _parameterDelegation_tRFC;
        protected IParameterDelegation _parameterDelegation_tRRD;
        protected IParameterDelegation _parameterDelegation_tWR;
        protected IParameterDelegation _parameterDelegation_tWTR;
        protected IParameterDelegation _parameterDelegation_tRTP;
        protected IParameterDelegation _parameterDelegation_tRD;
        protected IParameterDelegation _parameterDelegation_MemoryFrequencyLabel;
        protected IParameterDelegation _parameterDelegation_UncoreMultiplier;
        protected IParameterDelegation _parameterDelegation_DDRMultiplier;
        protected IParameterDelegation _parameterDelegation_MemoryFrquency;
        protected IParameterDelegation _parameterDelegation_XMPSupport;
        protected IParameterDelegation _parameterDelegation_ReferenceFrequency;
        protected IParameterDelegation _parameterDelegation_CPC;
        protected IParameterDelegation _parameterDelegation_TotalMemory;

        /// <summary>
        /// Read-only display bindings created by the format-string Connect overloads through
        /// Connect_ParameterReader. No Apply or ResetStateAtBoot call reaches them;
        /// DisconnectManualImprovement and DisconnectMemoryTimingLabels release them.
        /// </summary>
        protected IParameterDelegation _parameterDelegation_NewCpuVolt;
        protected IParameterDelegation _parameterDelegation_NewMchVolt;
        protected IParameterDelegation _parameterDelegation_NewCpuMulti;
        protected IParameterDelegation _parameterDelegation_NewCpuSpeed;
        protected IParameterDelegation _parameterDelegation_NewHostClkFreq;
        protected IParameterDelegation _parameterDelegation_NewPchVolt;
        protected IParameterDelegation _parameterDelegation_MemorytCL;
        protected IParameterDelegation _parameterDelegation_MemorytRCD;
        protected IParameterDelegation _parameterDelegation_MemorytRP;
        protected IParameterDelegation _parameterDelegation_MemorytRAS;
        protected IParameterDelegation _parameterDelegation_MemoryMode;


        /// <summary>
        /// Progress-bar readouts for bus rates. Each is created with a companion Label that is
        /// handed to the progress-bar delegation. DisconnectBusProgressBar releases all five
        /// together.
        /// </summary>
        protected IParameterDelegation _parameterDelegation_FrontSidePrgBar;
        protected IParameterDelegation _parameterDelegation_QPIDataRatePrgBar;
        protected IParameterDelegation _parameterDelegation_MemoryBusPrgBar;
        protected IParameterDelegation _parameterDelegation_PCIBusPrgBar;
        protected IParameterDelegation _parameterDelegation_PCIExpBusPrgBar;

        /// <summary>
        /// One duty delegation per fan usage. ConnectManualDuty fills the field that matches its
        /// FanUsages value and also enters it in ManualFanDictionary. The cooling Apply, Reset and
        /// Disconnect methods walk these four fields, not the dictionary.
        /// </summary>
        protected IParameterDelegation _parameterDelegation_Fan_CHASSIS_INLET;
        protected IParameterDelegation _parameterDelegation_Fan_CHASSIS_OUTLET;
        protected IParameterDelegation _parameterDelegation_Fan_CHASSIS_AUX;
        protected IParameterDelegation _parameterDelegation_Fan_CPU;

        /// <summary>
        /// Temperature-curve settings for the CPU sensor. The range is bound as a discrete input;
        /// the temperatures and duty limits are bound as continuous numeric inputs through
        /// Connect_ContinuousNumeric.
        /// </summary>
        protected IParameterDelegation _parameterDelegation_CPUMinTemp;
        protected IParameterDelegation _parameterDelegation_CPUTempRange;
        protected IParameterDelegation _parameterDelegation_CPUAllFansOn;
        protected IParameterDelegation _parameterDelegation_CPUMinDuty;
        protected IParameterDelegation _parameterDelegation_CPUMaxDuty;

        /// <summary>
        /// Ambient-sensor curve settings. TempRange and OffMode take discrete inputs; the
        /// temperatures and duties take continuous numeric ones.
        /// </summary>
        protected IParameterDelegation _parameterDelegation_AmbientTempRange;
        protected IParameterDelegation _parameterDelegation_AmbientMinTemp;
        protected IParameterDelegation _parameterDelegation_AmbientMaxDuty;
        protected IParameterDelegation _parameterDelegation_AmbientMinDuty;
        protected IParameterDelegation _parameterDelegation_AmbientAllFans;
        protected IParameterDelegation _parameterDelegation_AmbientOffMode;

        /// <summary>
        /// Memory-sensor curve settings, split between discrete and continuous inputs in the same
        /// way as the ambient group.
        /// </summary>
        protected IParameterDelegation _parameterDelegation_MemoryTempRange;
        protected IParameterDelegation _parameterDelegation_MemoryMinTemp;
        protected IParameterDelegation _parameterDelegation_MemoryMaxDuty;
        protected IParameterDelegation _parameterDelegation_MemoryAllFansOn;
        protected IParameterDelegation _parameterDelegation_MemoryMinDuty;
        protected IParameterDelegation _parameterDelegation_MemoryOffMode;

        /// <summary>
        /// Turbo switches and limits. The private turbo helpers apply, reset and disconnect them
        /// together with the per-core ratios below, always after the processor fields in the same
        /// public call.
        /// </summary>
        protected IParameterDelegation _parameterDelegation_TurboModeEnabled;
        protected IParameterDelegation _parameterDelegation_TurboCurrentMax;
        protected IParameterDelegation _parameterDelegation_TurboCurrentLimiter;
        protected IParameterDelegation _parameterDelegation_TurboPowerMax;
        protected IParameterDelegation _parameterDelegation_PllSwitch;

        /// <summary>
        /// Per-core maximum turbo ratios, processed in order from one core to four after the
        /// switches above.
        /// </summary>
        protected IParameterDelegation _parameterDelegation_OneCoreMaxTurboRatio;
        protected IParameterDelegation _parameterDelegation_TwoCoreMaxTurboRatio;
        protected IParameterDelegation _parameterDelegation_ThreeCoreMaxTurboRatio;
        protected IParameterDelegation _parameterDelegation_FourCoreMaxTurboRatio;

        /// <summary>
        /// Maps caller-chosen fan names to the delegation held in one of the four fan fields, so
        /// entries are extra references, not separate bindings. Only ConnectManualDuty adds
        /// entries, and only DisconnectCooling removes them, clearing the whole dictionary at once.
        /// </summary>
        Dictionary<string, IParameterDelegation> ManualFanDictionary = new Dictionary<string, IParameterDelegation>();

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Returns the fan delegation registered under Name by ConnectManualDuty. TryGetValue
        /// leaves outputVal null when the name is unknown, so a missing fan yields null instead of
        /// an exception. A null Name still throws ArgumentNullException from the dictionary. After
        /// DisconnectCooling, every name yields null.
        /// </summary>
        public IParameterDelegation GetFanDelegate(string Name)
        {
            IParameterDelegation outputVal;
            ManualFanDictionary.TryGetValue(Name, out outputVal);
            return outputVal;
        }

        /// <summary>
        /// Nothing is set here apart from the dictionary initialiser. Every delegation field starts
        /// null and stays null until its Connect method runs, which is why each Apply, Reset and
        /// Disconnect step checks for null. Delegations built later receive the inherited
        /// m_objClient.
        /// </summary>
        public ManualTune(PerfTuneClient objClient) : base(objClient)
        {
        }

        /// <summary>
        /// Calls ResetStateAtBoot on each connected processor delegation, then on the turbo group.
        /// All steps share one try, so the first exception ends the sequence and every later field,
        /// including all turbo fields, is left untouched. The error is shown in a window and not
        /// rethrown, so the caller of this void method gets no sign of failure.
        /// </summary>
        public void ResetProcStateAtBoot()
        {
            try
            {
                if (_parameterDelegation_CpuMultiplier != null)
                    _parameterDelegation_CpuMultiplier.ResetStateAtBoot();

                if (_parameterDelegation_HostClockFrequency != null)
                    _parameterDelegation_HostClockFrequency.ResetStateAtBoot();

                if (_parameterDelegation_CpuVoltage != null)
                    _parameterDelegation_CpuVoltage.ResetStateAtBoot();

                if (_parameterDelegation_FsbVoltage != null)
                    _parameterDelegation_FsbVoltage.ResetStateAtBoot();

                if (_parameterDelegation_MemoryVoltage != null)
                    _parameterDelegation_MemoryVoltage.ResetStateAtBoot();

                if (_parameterDelegation_EISTEnabled != null)
                    _parameterDelegation_EISTEnabled.ResetStateAtBoot();

                // The turbo fields are reset last, and only if every processor field before them
                // succeeded.
                ResetTurboModeValuesAtBoot();

            }
            catch (Exception exc)
            {
                // Errors are reported in a window instead of propagating. Unlike the cooling
                // methods, this path writes nothing to LoggerProxy.
                ErrorWindow wind = new ErrorWindow(Resource.ErrorManualTuneRestore, exc);
                wind.ShowDialog();
            }
        }


        /// <summary>
        /// Resets the bus inputs in a fixed order: PCIe frequency, then the IOH, QPI and PCH
        /// voltages, then the QPI multiplier. One try covers all five, so an exception skips the
        /// rest. PciFrequency is applied by ApplyBusValues but is not part of this reset.
        /// </summary>
        public void ResetBusStateAtBoot()
        {
            try
            {
                if (_parameterDelegation_PcieFrequency != null)
                    _parameterDelegation_PcieFrequency.ResetStateAtBoot();

                if (_parameterDelegation_IOHVoltage != null)
                    _parameterDelegation_IOHVoltage.ResetStateAtBoot();

                if (_parameterDelegation_QPIVoltage != null)
                    _parameterDelegation_QPIVoltage.ResetStateAtBoot();

                if (_parameterDelegation_PCHVoltage != null)
                    _parameterDelegation_PCHVoltage.ResetStateAtBoot();

                if (_parameterDelegation_QPIMultiplier != null)
                    _parameterDelegation_QPIMultiplier.ResetStateAtBoot();
            }
            catch (Exception exc)
            {
                ErrorWindow wind = new ErrorWindow(Resource.ErrorManualTuneRestore, exc);
                wind.ShowDialog();
            }
        }

        /// <summary>
        /// Resets the timing fields first, in the order tCL, tRCD, tRP, tRASMin, tRFC, tRRD, tWR,
        /// tWTR, tRTP, tRD, tFAW, tRC. The clock-related fields follow, and XMPSupport comes last.
        /// MemoryVoltage also appears in ResetProcStateAtBoot, so running both methods calls its
        /// ResetStateAtBoot twice. An exception in any call skips every field after it.
        /// </summary>
        public void ResetMemoryStateAtBoot()
        {
            try
            {
                if (_parameterDelegation_tCL != null)
                    _parameterDelegation_tCL.ResetStateAtBoot();
                if (_parameterDelegation_tRCD != null)
                    _parameterDelegation_tRCD.ResetStateAtBoot();

                if (_parameterDelegation_tRP != null)
                    _parameterDelegation_tRP.ResetStateAtBoot();
                if (_parameterDelegation_tRASMin != null)
                    _parameterDelegation_tRASMin.ResetStateAtBoot();
                if (_parameterDelegation_tRFC != null)
                    _parameterDelegation_tRFC.ResetStateAtBoot();
                if (_parameterDelegation_tRRD != null)
                    _parameterDelegation_tRRD.ResetStateAtBoot();
                if (_parameterDelegation_tWR != null)
                    _parameterDelegation_tWR.ResetStateAtBoot();
                if (_parameterDelegation_tWTR != null)
                    _parameterDelegation_tWTR.ResetStateAtBoot();
                if (_parameterDelegation_tRTP != null)
                    _parameterDelegation_tRTP.ResetStateAtBoot();
                if (_parameterDelegation_tRD != null)
                    _parameterDelegation_tRD.ResetStateAtBoot();
                if (_parameterDelegation_tFAW != null)
                    _parameterDelegation_tFAW.ResetStateAtBoot();
                if (_parameterDelegation_tRC != null)
                    _parameterDelegation_tRC.ResetStateAtBoot();

                if (_parameterDelegation_UncoreMultiplier != null)
                    _parameterDelegation_UncoreMultiplier.ResetStateAtBoot();
                if (_parameterDelegation_DDRMultiplier != null)
                    _parameterDelegation_DDRMultiplier.ResetStateAtBoot();
                if (_parameterDelegation_MemoryFrquency != null)
                    _parameterDelegation_MemoryFrquency.ResetStateAtBoot();
                if (_parameterDelegation_ReferenceFrequency != null)
                    _parameterDelegation_ReferenceFrequency.ResetStateAtBoot();
                if (_parameterDelegation_MemoryVoltage != null)
                    _parameterDelegation_MemoryVoltage.ResetStateAtBoot();
                if (_parameterDelegation_CPC != null)
                    _parameterDelegation_CPC.ResetStateAtBoot();
                if (_parameterDelegation_XMPSupport != null)
                    _parameterDelegation_XMPSupport.ResetStateAtBoot();
            }
            catch (Exception exc)
            {
                ErrorWindow wind = new ErrorWindow(Resource.ErrorManualTuneRestore, exc);
                wind.ShowDialog();
            }
        }

        /// <summary>
        /// Resets the four fan fields in the order CPU, inlet, outlet, aux. Unlike the processor,
        /// bus and memory resets, this one passes the exception to LoggerProxy.LogException before
        /// opening the error window.
        /// </summary>
        public void ResetCoolingStateAtBoot()
        {
            try
            {
                if (_parameterDelegation_Fan_CPU != null)
                    _parameterDelegation_Fan_CPU.ResetStateAtBoot();

                if (_parameterDelegation_Fan_CHASSIS_INLET != null)
                    _parameterDelegation_Fan_CHASSIS_INLET.ResetStateAtBoot();

                if (_parameterDelegation_Fan_CHASSIS_OUTLET != null)
                    _parameterDelegation_Fan_CHASSIS_OUTLET.ResetStateAtBoot();

                if (_parameterDelegation_Fan_CHASSIS_AUX != null)
                    _parameterDelegation_Fan_CHASSIS_AUX.ResetStateAtBoot();                                
            }
            catch (Exception exc)
            {
                LoggerProxy.LogException(Resource.Error, exc);
                ErrorWindow wind = new ErrorWindow(Resource.ErrorManualTuneRestore, exc);
                wind.ShowDialog();
            }
        }

        /// <summary>
        /// Discrete-input overload. The later overload that takes a format string and an
        /// IParameterReader writes a different field, _parameterDelegation_NewCpuMulti, so both
        /// bindings can exist at once. Connect_Discrete decides the result: false for a null input
        /// or an empty ComboBox.
        /// </summary>
        public bool ConnectCpuMultiplier<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable 
        {
          return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_CpuMultiplier);
        }
        /// <summary>
        /// When the control is a CheckBox, Connect_Discrete casts the input to
        /// IParameterInputDiscrete&lt;bool&gt;. The input object must implement that form, or the
        /// cast throws InvalidCastException.
        /// </summary>
        public bool ConnectEISTEnabled<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable 
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_EISTEnabled);
        }


        /// <summary>
        /// Discrete overload. The reader overload with a format string stores into
        /// _parameterDelegation_NewHostClkFreq instead, so the two do not replace each other.
        /// </summary>
        public bool ConnectHostClockFrequency<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_HostClockFrequency);
        }
        public bool ConnectCpuVoltage<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_CpuVoltage);
        }
        public bool ConnectFsbVoltage<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_FsbVoltage);
        }

        /// <summary>
        /// Writes the same MemoryVoltage field that both the processor and memory group methods
        /// apply, reset and disconnect.
        /// </summary>
        public bool ConnectMemoryVoltage<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_MemoryVoltage);
        }
        public bool ConnectPcieFrequency<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_PcieFrequency);
        }
        /// <summary>
        /// Takes a discrete input but binds it read-only: the input is cast to
        /// IParameterReader&lt;T&gt;, which throws InvalidCastException if the object lacks that
        /// interface. The label is passed as the control, with no companion label and
        /// bReadActualValue false. The result goes into _parameterDelegation_PciFrequency, which
        /// ApplyBusValues and DisconnectBus process. C# is case-sensitive, so ConnectPCIFrequency
        /// below is a separate method that fills a progress-bar field.
        /// </summary>
        public bool ConnectPciFrequency<T>(string format, IParameterInputDiscrete<T> input, Label label) where T : IComparable
        {
            return (this.Connect_ParameterReader<T>((IParameterReader<T>)input, label, format, null, ref _parameterDelegation_PciFrequency, false));
        }
        public bool ConnectIOHVoltage<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_IOHVoltage);
        }
        public bool ConnectQPIVoltage<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_QPIVoltage);
        }
        public bool ConnectPchVoltage<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_PCHVoltage);
        }
        public bool ConnectQPIMultiplier<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_QPIMultiplier);
        }

        /// <summary>
        /// The memory-timing connectors from here to ConnecttRD each feed one field of the memory
        /// group. The method name does not always match the field: ConnecttRAS, for example, stores
        /// into _parameterDelegation_tRASMin.
        /// </summary>
        public bool ConnecttCL<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_tCL);
        }
        public bool ConnecttFAW<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_tFAW);
        }
        public bool ConnecttRC<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_tRC);
        }
        public bool ConnecttRCD<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_tRCD);
        }
        public bool ConnecttRP<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_tRP);
        }
        public bool ConnecttRAS<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_tRASMin);
        }
        public bool ConnecttRFC<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_tRFC);
        }
        /// <summary>
        /// Writes _parameterDelegation_tRRD even though the method name has no t prefix.
        /// </summary>
        public bool ConnectRRD<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_tRRD);
        }
        /// <summary>
        /// ConnectWR and ConnecttWR below both write _parameterDelegation_tWR. The later call wins,
        /// because Connect_Discrete disconnects the delegation the earlier call stored before
        /// building its own.
        /// </summary>
        public bool ConnectWR<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_tWR);
        }
        public bool ConnecttWR<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_tWR);
        }
        /// <summary>
        /// Writes _parameterDelegation_tWTR; there is no separate ConnecttWTR.
        /// </summary>
        public bool ConnectWTR<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_tWTR);
        }
        public bool ConnecttRTP<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_tRTP);
        }
        public bool ConnecttRD<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_tRD);
        }

        public bool ConnectUncoreMultiplier<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_UncoreMultiplier);
        }
        public bool ConnectDDRMultiplier<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_DDRMultiplier);
        }

        /// <summary>
        /// Unlike the other connectors, this one releases the previous delegation with Dispose
        /// rather than Disconnect. It then clears the field, so Connect_Discrete finds it null and
        /// skips its own Disconnect step. The null-input check comes first, so a null input returns
        /// false and leaves any existing XMP binding in place.
        /// </summary>
        public bool ConnectXMPSupport<T>(IParameterInputDiscrete<T> input, Control control, bool applyMode) where T : IComparable
        {
            if (input == null)
                return false;

            if (_parameterDelegation_XMPSupport != null)
            {
                _parameterDelegation_XMPSupport.Dispose();
                _parameterDelegation_XMPSupport = null;
            }
            return (this.Connect_Discrete<T>(input, control, applyMode, ref _parameterDelegation_XMPSupport));
        }

        /// <summary>
        /// Discrete overload writing _parameterDelegation_MemoryFrquency, which the memory group
        /// applies. The format-string overload below writes
        /// _parameterDelegation_MemoryFrequencyLabel, a readout that is only disconnected.
        /// </summary>
        public bool ConnectMemoryFrequency<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_MemoryFrquency);
        }
        public bool ConnectReferenceFrequency<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_ReferenceFrequency);
        }
        /// <summary>
        /// Stores into _parameterDelegation_CPC, which the memory group applies, resets and
        /// disconnects just before XMPSupport.
        /// </summary>
        public bool ConnectCommandRate<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_CPC);
        }
        /// <summary>
        /// Read-only overload, selected by its format string and IParameterReader argument; it
        /// never touches the discrete _parameterDelegation_CpuMultiplier field. All the
        /// format-string readout connectors pass bReadActualValue as true.
        /// </summary>
        public bool ConnectCpuMultiplier<T>(string format, IParameterReader<T> input, Control control) where T : IComparable
        {
            return this.Connect_ParameterReader<T>(input, control, format, null, ref _parameterDelegation_NewCpuMulti, true);
        }

        /// <summary>
        /// The only readout that uses the conversion-factor overload of Connect_ParameterReader,
        /// passing 1000.0f. The factor reaches the Label delegation only; if the control is a
        /// ProgressBar, the factor is dropped.
        /// </summary>
        public bool ConnectCPUSpeed<T>(string format, IParameterReader<T> input, Control control) where T : IComparable
        {
            return this.Connect_ParameterReader<T>(input, control, format, null, ref _parameterDelegation_NewCpuSpeed, 1000.0f, true);
        }

        public bool ConnectHostClockFrequency<T>(string format, IParameterReader<T> input, Control control) where T : IComparable
        {
            return this.Connect_ParameterReader<T>(input, control, format, null, ref _parameterDelegation_NewHostClkFreq, true);
        }
        public bool ConnectMemoryFrequency<T>(string format, IParameterReader<T> input, Control control) where T : IComparable
        {
            return this.Connect_ParameterReader<T>(input, control, format, null, ref _parameterDelegation_MemoryFrequencyLabel, true);
        }

        /// <summary>
        /// These four timing readouts fill the Memoryt fields that DisconnectMemoryTimingLabels
        /// releases. They are separate from the editable timing fields that ApplyMemoryTiming
        /// processes.
        /// </summary>
        public bool ConnectCLTiming<T>(string format, IParameterReader<T> input, Control control) where T : IComparable
        {
            return this.Connect_ParameterReader<T>(input, control, format, null, ref _parameterDelegation_MemorytCL, true);
        }
        public bool ConnectRCDTiming<T>(string format, IParameterReader<T> input, Control control) where T : IComparable
        {
            return this.Connect_ParameterReader<T>(input, control, format, null, ref _parameterDelegation_MemorytRCD, true);
        }
        public bool ConnectRPTiming<T>(string format, IParameterReader<T> input, Control control) where T : IComparable
        {
            return this.Connect_ParameterReader<T>(input, control, format, null, ref _parameterDelegation_MemorytRP, true);
        }
        public bool ConnectRASTiming<T>(string format, IParameterReader<T> input, Control control) where T : IComparable
        {
            return this.Connect_ParameterReader<T>(input, control, format, null, ref _parameterDelegation_MemorytRAS, true);

        }
        /// <summary>
        /// The progress-bar connectors pass their label through to the ProgressBar delegation. If
        /// the control is itself a Label, the extra label argument is ignored and a plain label
        /// binding is made in the same field.
        /// </summary>
        public bool ConnectFrontSideBus<T>(string format, IParameterReader<T> input, Control control, Label label) where T : IComparable
        {
            return this.Connect_ParameterReader<T>(input, control, format, label, ref _parameterDelegation_FrontSidePrgBar, true);

        }
        public bool ConnectQPIDataRate<T>(string format, IParameterReader<T> input, Control control, Label label) where T : IComparable
        {
            return this.Connect_ParameterReader<T>(input, control, format, label, ref _parameterDelegation_QPIDataRatePrgBar, true);

        }
        public bool ConnectMemoryBus<T>(string format, IParameterReader<T> input, Control control, Label label) where T : IComparable
        {
            return this.Connect_ParameterReader<T>(input, control, format, label, ref _parameterDelegation_MemoryBusPrgBar, true);

        }

        public bool ConnectPCIExpressFrequency<T>(string format, IParameterReader<T> input, Control control, Label label) where T : IComparable
        {
            return this.Connect_ParameterReader<T>(input, control, format, label, ref _parameterDelegation_PCIExpBusPrgBar, true);

        }

        /// <summary>
        /// A different method from ConnectPciFrequency above. This one stores a read-only
        /// progress-bar or label binding in _parameterDelegation_PCIBusPrgBar, which only
        /// DisconnectBusProgressBar processes.
        /// </summary>
        public bool ConnectPCIFrequency<T>(string format, IParameterReader<T> input, Control control, Label label) where T : IComparable
        {
            return this.Connect_ParameterReader<T>(input, control, format, label, ref _parameterDelegation_PCIBusPrgBar, true);

        }
        
        //Cooling Connection Methods
 
        public bool ConnectManualDuty<T>(IParameterInputContinuousNumeric<T> input, Control control, string Name, FanUsages eUsage, bool ApplyMode) where T : IComparable
        {
            // Picks the fan field from eUsage, connects it, then reads the field back to decide
            // the result; the bool returned by Connect_ContinuousNumeric is not used. Example:
            // CPU_FAN with a Slider builds a SliderParameterDelegation in
            // _parameterDelegation_Fan_CPU, tempFanDelegate becomes that object, it is stored
            // under Name, and the call returns true. A FanUsages value outside the four cases
            // leaves tempFanDelegate null and returns false with nothing stored.
            IParameterDelegation tempFanDelegate = null;
            switch (eUsage)
            {
                case FanUsages.CPU_FAN:
                    this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_Fan_CPU);
                    tempFanDelegate = _parameterDelegation_Fan_CPU;
                    break;
                case FanUsages.CHASSIS_INLET_FAN:
                    this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_Fan_CHASSIS_INLET);
                    tempFanDelegate = _parameterDelegation_Fan_CHASSIS_INLET;
                    break;
                case FanUsages.CHASSIS_OUTLET_FAN:
                    this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_Fan_CHASSIS_OUTLET);
                    tempFanDelegate = _parameterDelegation_Fan_CHASSIS_OUTLET;
                    break;
                case FanUsages.CHASSIS_AUX_FAN:
                    this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_Fan_CHASSIS_AUX);
                    tempFanDelegate = _parameterDelegation_Fan_CHASSIS_AUX;
                    break;
            }
            // The result follows the field, not the helper. A control type the helper does not
            // match leaves the field null and returns false. If the helper returned early on a
            // null input, a delegation left from an earlier connect is registered and counts as
            // success. A repeated Name replaces the entry stored earlier under that name.
            if (tempFanDelegate != null)
            {
                ManualFanDictionary[Name] = tempFanDelegate;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The cooling-curve connectors use Connect_Discrete for range and off-mode settings and
        /// Connect_ContinuousNumeric for temperatures and duties. The control must suit that
        /// helper: ComboBox, CheckBox or Slider for discrete settings, the custom NumericUpDown or
        /// Slider for continuous ones.
        /// </summary>
        public bool ConnectCPUTempRange<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_CPUTempRange);
        }

        /// <summary>
        /// Connect_ContinuousNumeric casts every input to
        /// IParameterInputContinuousNumeric&lt;float&gt;. The object passed here must implement
        /// that float form, whatever T is, or the cast throws InvalidCastException.
        /// </summary>
        public bool ConnectCPUMinTemp<T>(IParameterInputContinuousNumeric<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_CPUMinTemp);
        }

        public bool ConnectCPUAllFansOnTemp<T>(IParameterInputContinuousNumeric<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_CPUAllFansOn);
        }

        public bool ConnectCPUMinDuty<T>(IParameterInputContinuousNumeric<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_CPUMinDuty);
        }

        public bool ConnectCPUMaxDuty<T>(IParameterInputContinuousNumeric<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_CPUMaxDuty);
        }

        public bool ConnectAmbientTempRange<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_AmbientTempRange);
        }

        /// <summary>
        /// Off-mode is a discrete setting, so with a CheckBox the input must also be an
        /// IParameterInputDiscrete&lt;bool&gt; for the cast in Connect_Discrete to succeed.
        /// </summary>
        public bool ConnectAmbientOffMode<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_AmbientOffMode);
        }

        public bool ConnectAmbientMinTemp<T>(IParameterInputContinuousNumeric<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_AmbientMinTemp);
        }

        public bool ConnectAmbientAllFansOnTemp<T>(IParameterInputContinuousNumeric<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_AmbientAllFans);
        }

        public bool ConnectAmbientMinDuty<T>(IParameterInputContinuousNumeric<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_AmbientMinDuty);
        }

        public bool ConnectAmbientMaxDuty<T>(IParameterInputContinuousNumeric<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_AmbientMaxDuty);
        }

        public bool ConnectMemoryTempRange<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_MemoryTempRange);
        }

        /// <summary>
        /// Same discrete handling as the ambient off-mode connector, stored in the memory-sensor
        /// field.
        /// </summary>
        public bool ConnectMemoryOffMode<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_MemoryOffMode);
        }

        public bool ConnectMemoryMinTemp<T>(IParameterInputContinuousNumeric<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_MemoryMinTemp);
        }

        public bool ConnectMemoryAllFansOnTemp<T>(IParameterInputContinuousNumeric<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_MemoryAllFansOn);
        }

        public bool ConnectMemoryMinDuty<T>(IParameterInputContinuousNumeric<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_MemoryMinDuty);
        }

        public bool ConnectMemoryMaxDuty<T>(IParameterInputContinuousNumeric<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_ContinuousNumeric<T>(input, control, ApplyMode, ref _parameterDelegation_MemoryMaxDuty);
        }

        #endregion

        #region Protected

        /// <summary>
        /// Builds a read-only delegation for a ProgressBar or a Label. The match uses the exact
        /// runtime type name from GetType, so a control derived from either class matches neither
        /// case; pd is then left null and the method still returns true. A null control throws
        /// NullReferenceException at GetType, after any earlier delegation has already been
        /// disconnected and cleared. A null input returns false before anything changes.
        /// </summary>
        private bool Connect_ParameterReader<T>(IParameterReader<T> input, Control control, string format, Label label, ref IParameterDelegation pd, bool bReadActualValue) where T : IComparable
        {

            if (input == null)
                return false;

            // Any earlier delegation in the field is disconnected and dropped before the new one
            // is built. Clearing the ref means that a control type matching no case leaves the
            // field null, so the group methods skip it instead of calling a disconnected object.
            if (pd != null)
            {
                pd.Disconnect();
                pd = null;
            }

            switch (control.GetType().ToString())
            {
                case ("System.Windows.Controls.ProgressBar"):
                    // The label argument is used only here; the Label branch below does not
                    // receive it.
                    pd = new ProgressBarParameterDelegation<IParameterReader<T>, T>(this.m_objClient, input, format, (ProgressBar)control, label, bReadActualValue);
                    break;
                case ("System.Windows.Controls.Label"):
                    pd = new LabelParameterDelegation<IParameterReader<T>, T>(this.m_objClient, input, format, (Label)control, bReadActualValue);
                    break;
            }


            return true;
        }

        /// <summary>
        /// Same steps as the overload above. The extra fConversionFactor goes only to the Label
        /// delegation, and the ProgressBar case builds exactly what the other overload builds.
        /// ConnectCPUSpeed is the only caller, passing 1000.0f.
        /// </summary>
        private bool Connect_ParameterReader<T>(IParameterReader<T> input, Control control, string format, Label label, ref IParameterDelegation pd, float fConversionFactor, bool bReadActualValue) where T : IComparable
        {

            if (input == null)
                return false;

            if (pd != null)
            {
                pd.Disconnect();
                pd = null;
            }

            switch (control.GetType().ToString())
            {
                case ("System.Windows.Controls.ProgressBar"):
                    pd = new ProgressBarParameterDelegation<IParameterReader<T>, T>(this.m_objClient, input, format, (ProgressBar)control, label, bReadActualValue);
                    break;
                case ("System.Windows.Controls.Label"):
                    pd = new LabelParameterDelegation<IParameterReader<T>, T>(this.m_objClient, input, format, (Label)control, fConversionFactor, bReadActualValue);
                    break;
            }


            return true;
        }

        /// <summary>
        /// Builds an editable delegation for the custom NumericUpDown or a WPF Slider, again
        /// matched on the exact type name. Whatever T is, both delegations are created for float,
        /// so the input is cast to IParameterInputContinuousNumeric&lt;float&gt; and throws
        /// InvalidCastException if it does not implement that form. Each match writes an info line
        /// naming the control to LoggerProxy. An unmatched control type leaves pd null and still
        /// returns true.
        /// </summary>
        private bool Connect_ContinuousNumeric<T>(IParameterInputContinuousNumeric<T> input, Control control, bool ApplyMode, ref IParameterDelegation pd) where T : IComparable
        {
            if (input == null)
                return false;

            // As in the reader helper, the old delegation is disconnected and the ref cleared
            // before the type switch, so a failed match leaves the field empty.
            if (pd != null)
            {
                pd.Disconnect();
                pd = null;
            }

            switch (control.GetType().ToString())
            {
                case ("Intel.SELRITIA.CustomControls.NumericUpDown"):
                    LoggerProxy.LogInfoMessage(Resource.Info, "Connecting NumericUpDown Control: " + ((Intel.SELRITIA.CustomControls.NumericUpDown)control).ToString());
                    pd = new NumericUpDownFloatParameterDelegation<IParameterInputContinuousNumeric<float>>(this.m_objClient, (IParameterInputContinuousNumeric<float>)input, (Intel.SELRITIA.CustomControls.NumericUpDown)control, ApplyMode);
                    break;
                case ("System.Windows.Controls.Slider"):
                    LoggerProxy.LogInfoMessage(Resource.Info, "Connecting Slider Control: " + ((System.Windows.Controls.Slider)control).ToString());
                    pd = new SliderParameterDelegation<float>(this.m_objClient, (IParameterInputContinuousNumeric<float>)input, (System.Windows.Controls.Slider)control, ApplyMode);
                    break;

            }
            return true;
        }

        /// <summary>
        /// Chooses the delegation with is checks instead of type names, so subclasses of ComboBox,
        /// CheckBox and Slider also match. A null control matches none of the checks, leaves pd
        /// null and returns true; the type-name helpers throw on a null control instead.
        /// </summary>
        private bool Connect_Discrete<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode, ref IParameterDelegation pd) where T : IComparable
        {

            if (input == null)
                return false;

            // The earlier binding is released before the new control is examined, so even a call
            // that ends with false has already dropped the previous delegation.
            if (pd != null)
            {
                pd.Disconnect();
                pd = null;
            }

            if (control is ComboBox)
            {
                // The ComboBox delegation keeps the caller's T. The CheckBox branch below fixes
                // the type to bool through a cast that throws InvalidCastException if the input
                // does not implement IParameterInputDiscrete<bool>.
                pd = new ComboBoxParameterDelegation<IParameterInputDiscrete<T>, T>(this.m_objClient, input, (ComboBox)control, ApplyMode);
            }
            else if (control is CheckBox)
            {
                pd = new CheckBoxParameterDelegation<IParameterInputDiscrete<bool>>(this.m_objClient, (IParameterInputDiscrete<bool>)input, (CheckBox)control, ApplyMode);
            }
            else if (control is Slider)
            {
                // A discrete slider uses SliderParameterDelegation<T> with the discrete input.
                // This is the same generic class that Connect_ContinuousNumeric instantiates for
                // float with a continuous input.
                pd = new SliderParameterDelegation<T>(this.m_objClient, input, (Slider)control, ApplyMode);
            }

            // This check runs after the delegation has been built and stored, so an empty ComboBox
            // gives false while the new delegation stays in the field and in every Apply, Reset
            // and Disconnect sequence. Example: a ComboBox holding 0 items returns false; one
            // holding 3 items returns true; a CheckBox or Slider always returns true.
            if (control is ComboBox && ((ComboBox)control).Items.Count == 0)
                return false;
            return true;
        }

 
        /// <summary>
        /// Applies the processor fields in order: CPU multiplier, host clock frequency, CPU
        /// voltage, FSB voltage, memory voltage, EIST, then the turbo group. All steps share one
        /// try, so an exception stops the remaining Apply calls, including the whole turbo group,
        /// and opens a single error window. Nothing here undoes the fields already applied before
        /// the failure.
        /// </summary>
        public void ApplyProcessorValues()
        {
            try
            {
                if (_parameterDelegation_CpuMultiplier != null)
                    _parameterDelegation_CpuMultiplier.Apply();

                if (_parameterDelegation_HostClockFrequency != null)
                    _parameterDelegation_HostClockFrequency.Apply();

                if (_parameterDelegation_CpuVoltage != null)
                    _parameterDelegation_CpuVoltage.Apply();

                if (_parameterDelegation_FsbVoltage != null)
                    _parameterDelegation_FsbVoltage.Apply();

                // MemoryVoltage is also applied by ApplyMemoryTiming, so running both methods
                // calls its Apply twice.
                if (_parameterDelegation_MemoryVoltage != null)
                    _parameterDelegation_MemoryVoltage.Apply();
                  
                if (_parameterDelegation_EISTEnabled != null)
                    _parameterDelegation_EISTEnabled.Apply();

                ApplyTurboModeValues();

            }
            catch (Exception exc)
            {
                ErrorWindow wind = new ErrorWindow(Resource.ErrorApplyValue, exc);
                wind.ShowDialog();
            }
        }



        /// <summary>
        /// Applies the twelve timing fields, then the uncore and DDR multipliers, memory frequency,
        /// reference frequency, memory voltage and CPC, with XMPSupport last. MemoryFrequencyLabel
        /// is a readout and is not applied. As elsewhere, the first exception skips every later
        /// field and is shown rather than rethrown.
        /// </summary>
        public void ApplyMemoryTiming()
        {
            try
            {
                if (_parameterDelegation_tCL != null)
                    _parameterDelegation_tCL.Apply();


                if (_parameterDelegation_tRCD != null)
                    _parameterDelegation_tRCD.Apply();

                if (_parameterDelegation_tRP != null)
                    _parameterDelegation_tRP.Apply();

                if (_parameterDelegation_tRASMin != null)
                    _parameterDelegation_tRASMin.Apply();

                if (_parameterDelegation_tRFC != null)
                    _parameterDelegation_tRFC.Apply();

                if (_parameterDelegation_tRRD != null)
                    _parameterDelegation_tRRD.Apply();

                if (_parameterDelegation_tWR != null)
                    _parameterDelegation_tWR.Apply();

                if (_parameterDelegation_tWTR != null)
                    _parameterDelegation_tWTR.Apply();

                if (_parameterDelegation_tRTP != null)
                    _parameterDelegation_tRTP.Apply();

                if (_parameterDelegation_tRD != null)
                    _parameterDelegation_tRD.Apply();

                if (_parameterDelegation_tFAW != null)
                    _parameterDelegation_tFAW.Apply();

                if (_parameterDelegation_tRC != null)
                    _parameterDelegation_tRC.Apply();

                if (_parameterDelegation_UncoreMultiplier != null)
                    _parameterDelegation_UncoreMultiplier.Apply();
                if (_parameterDelegation_DDRMultiplier != null)
                    _parameterDelegation_DDRMultiplier.Apply();
                if (_parameterDelegation_MemoryFrquency != null)
                    _parameterDelegation_MemoryFrquency.Apply();
                if (_parameterDelegation_ReferenceFrequency != null)
                    _parameterDelegation_ReferenceFrequency.Apply();
                if (_parameterDelegation_MemoryVoltage != null)
                    _parameterDelegation_MemoryVoltage.Apply();
                if (_parameterDelegation_CPC != null)
                    _parameterDelegation_CPC.Apply();
                if(_parameterDelegation_XMPSupport != null)
                    _parameterDelegation_XMPSupport.Apply();


            }
            catch (Exception exc)
            {
                ErrorWindow wind = new ErrorWindow(Resource.ErrorApplyValue, exc);
                wind.ShowDialog();
            }
        }


        /// <summary>
        /// Applies only the four fan duty fields, in the order CPU, inlet, outlet, aux; the curve
        /// settings are not included. The exception is logged before the window opens, and the
        /// window uses the ErrorManualTuneRestore text shared with the cooling reset, not
        /// ErrorApplyValue.
        /// </summary>
        public void ApplyCoolingPaletteValues()
        {
            try
            {
                if (_parameterDelegation_Fan_CPU != null)
                    _parameterDelegation_Fan_CPU.Apply();

                if (_parameterDelegation_Fan_CHASSIS_INLET != null)
                    _parameterDelegation_Fan_CHASSIS_INLET.Apply();

                if (_parameterDelegation_Fan_CHASSIS_OUTLET != null)
                    _parameterDelegation_Fan_CHASSIS_OUTLET.Apply();

                if (_parameterDelegation_Fan_CHASSIS_AUX != null)
                    _parameterDelegation_Fan_CHASSIS_AUX.Apply();                                
            }
            catch (Exception exc)
            {
                LoggerProxy.LogException(Resource.Error, exc);
                ErrorWindow wind = new ErrorWindow(Resource.ErrorManualTuneRestore, exc);
                wind.ShowDialog();
            }

        }

        /// <summary>
        /// Applies the bus fields, including PciFrequency. ConnectPciFrequency fills that field
        /// with a read-only label delegation, and Apply is called on it like on the editable
        /// fields.
        /// </summary>
        public void ApplyBusValues()
        {
            try
            {
                if (_parameterDelegation_PcieFrequency != null)
                    _parameterDelegation_PcieFrequency.Apply();

                if (_parameterDelegation_PciFrequency != null)
                    _parameterDelegation_PciFrequency.Apply();

                if (_parameterDelegation_IOHVoltage != null)
                    _parameterDelegation_IOHVoltage.Apply();

                if (_parameterDelegation_QPIVoltage != null)
                    _parameterDelegation_QPIVoltage.Apply();

                if (_parameterDelegation_PCHVoltage != null)
                    _parameterDelegation_PCHVoltage.Apply();

                if (_parameterDelegation_QPIMultiplier != null)
                    _parameterDelegation_QPIMultiplier.Apply();
            }
            catch (Exception exc)
            {
                ErrorWindow wind = new ErrorWindow(Resource.ErrorApplyValue, exc);
                wind.ShowDialog();
            }
        }

        /// <summary>
        /// Disconnects the memory group plus the MemoryFrequencyLabel readout. The fields are not
        /// cleared, so a later Connect for one of them calls Disconnect on the old object again
        /// before replacing it. MemoryVoltage is shared with the processor group, so this also
        /// disconnects the binding that ApplyProcessorValues uses.
        /// </summary>
        public void DisconnectMemoryTiming()
        {
            try
            {
                if (_parameterDelegation_tCL != null)
                    _parameterDelegation_tCL.Disconnect();


                if (_parameterDelegation_tRCD != null)
                    _parameterDelegation_tRCD.Disconnect();

                if (_parameterDelegation_tRP != null)
                    _parameterDelegation_tRP.Disconnect();

                if (_parameterDelegation_tRASMin != null)
                    _parameterDelegation_tRASMin.Disconnect();

                if (_parameterDelegation_tRFC != null)
                    _parameterDelegation_tRFC.Disconnect();

                if (_parameterDelegation_tRRD != null)
                    _parameterDelegation_tRRD.Disconnect();

                if (_parameterDelegation_tWR != null)
                    _parameterDelegation_tWR.Disconnect();

                if (_parameterDelegation_tWTR != null)
                    _parameterDelegation_tWTR.Disconnect();

                if (_parameterDelegation_tRTP != null)
                    _parameterDelegation_tRTP.Disconnect();

                if (_parameterDelegation_tRD != null)
                    _parameterDelegation_tRD.Disconnect();

                if (_parameterDelegation_tFAW != null)
                    _parameterDelegation_tFAW.Disconnect();

                if (_parameterDelegation_tRC != null)
                    _parameterDelegation_tRC.Disconnect();

                if (_parameterDelegation_MemoryFrequencyLabel != null)
                    _parameterDelegation_MemoryFrequencyLabel.Disconnect();

                if (_parameterDelegation_UncoreMultiplier != null)
                    _parameterDelegation_UncoreMultiplier.Disconnect();
                if (_parameterDelegation_DDRMultiplier != null)
                    _parameterDelegation_DDRMultiplier.Disconnect();
                if (_parameterDelegation_MemoryFrquency != null)
                    _parameterDelegation_MemoryFrquency.Disconnect();
                if (_parameterDelegation_ReferenceFrequency != null)
                    _parameterDelegation_ReferenceFrequency.Disconnect();
                if (_parameterDelegation_MemoryVoltage != null)
                    _parameterDelegation_MemoryVoltage.Disconnect();
                if (_parameterDelegation_CPC != null)
                    _parameterDelegation_CPC.Disconnect();
                if (_parameterDelegation_XMPSupport != null)
                    _parameterDelegation_XMPSupport.Disconnect();
            }
            catch (Exception exc)
            {
                ErrorWindow wind = new ErrorWindow(Resource.ErrorManualMemoryTimingDisconnecting, exc);
                wind.ShowDialog();
            }
        }

        /// <summary>
        /// Disconnects the processor fields, then the turbo group through DisconnectTurboModeValues
        /// inside the same try. An exception in a processor field therefore leaves the whole turbo
        /// group connected. The fields are not cleared afterwards.
        /// </summary>
        public void DisconnectProcessor()
        {
            try
            {
                if (_parameterDelegation_CpuMultiplier != null)
                    _parameterDelegation_CpuMultiplier.Disconnect();

                if (_parameterDelegation_HostClockFrequency != null)
                    _parameterDelegation_HostClockFrequency.Disconnect();

                if (_parameterDelegation_CpuVoltage != null)
                    _parameterDelegation_CpuVoltage.Disconnect();

                if (_parameterDelegation_FsbVoltage != null)
                    _parameterDelegation_FsbVoltage.Disconnect();

                if (_parameterDelegation_MemoryVoltage != null)
                    _parameterDelegation_MemoryVoltage.Disconnect();

                if (_parameterDelegation_EISTEnabled != null)
                    _parameterDelegation_EISTEnabled.Disconnect();

                DisconnectTurboModeValues();
            }
            catch (Exception exc)
            {
                ErrorWindow wind = new ErrorWindow(Resource.ErrorManualTuneProcDiscconection, exc);
                wind.ShowDialog();
            }
        }

        /// <summary>
        /// Disconnects the six bus fields in the same order ApplyBusValues uses. A failure shows
        /// the bus-disconnection message and skips the remaining fields.
        /// </summary>
        public void DisconnectBus()
        {
            try
            {
                if (_parameterDelegation_PcieFrequency != null)
                    _parameterDelegation_PcieFrequency.Disconnect();
                if (_parameterDelegation_PciFrequency != null)
                    _parameterDelegation_PciFrequency.Disconnect();
                if (_parameterDelegation_IOHVoltage != null)
                    _parameterDelegation_IOHVoltage.Disconnect();
                if (_parameterDelegation_QPIVoltage != null)
                    _parameterDelegation_QPIVoltage.Disconnect();
                if (_parameterDelegation_PCHVoltage != null)
                    _parameterDelegation_PCHVoltage.Disconnect();
                if (_parameterDelegation_QPIMultiplier != null)
                    _parameterDelegation_QPIMultiplier.Disconnect();
            }
            catch (Exception exc)
            {
                ErrorWindow wind = new ErrorWindow(Resource.ErrorManualTuneBusDiscconection, exc);
                wind.ShowDialog();
            }
        }



        /// <summary>
        /// Releases the processor readouts NewCpuVolt, NewMchVolt, NewCpuMulti, NewCpuSpeed and
        /// NewHostClkFreq.
        /// It reports failures with its own ErrorManualImprovementDisconnection message.
        /// </summary>
        public void DisconnectManualImprovement()
        {
            try
            {
                if (_parameterDelegation_NewCpuVolt != null)
                    _parameterDelegation_NewCpuVolt.Disconnect();
                if (_parameterDelegation_NewMchVolt != null)
                    _parameterDelegation_NewMchVolt.Disconnect();
                if (_parameterDelegation_NewCpuMulti != null)
                    _parameterDelegation_NewCpuMulti.Disconnect();
                if (_parameterDelegation_NewCpuSpeed != null)
                    _parameterDelegation_NewCpuSpeed.Disconnect();
                if (_parameterDelegation_NewHostClkFreq != null)
                    _parameterDelegation_NewHostClkFreq.Disconnect();

            }
            catch (Exception exc)
            {
                ErrorWindow wind = new ErrorWindow(Resource.ErrorManualImprovementDisconnection, exc);
                wind.ShowDialog();
            }
        }

        /// <summary>
        /// Releases the four memory-timing readouts filled by ConnectCLTiming, ConnectRCDTiming,
        /// ConnectRPTiming and ConnectRASTiming. The editable timing fields are released by
        /// DisconnectMemoryTiming instead.
        /// </summary>
        public void DisconnectMemoryTimingLabels()
        {
            try
            {
                if (_parameterDelegation_MemorytCL != null)
                    _parameterDelegation_MemorytCL.Disconnect();
                if (_parameterDelegation_MemorytRCD != null)
                    _parameterDelegation_MemorytRCD.Disconnect();
                if (_parameterDelegation_MemorytRP != null)
                    _parameterDelegation_MemorytRP.Disconnect();
                if (_parameterDelegation_MemorytRAS != null)
                    _parameterDelegation_MemorytRAS.Disconnect();
            }
            catch (Exception exc)
            {

                ErrorWindow wind = new ErrorWindow(Resource.ErrorManualMemoryTimingDisconnecting, exc);
                wind.ShowDialog();
            }
        }

        /// <summary>
        /// Disconnects the four fan duty fields and logs any failure before opening the error
        /// window.
        /// </summary>
        public void DisconnectCooling()
        {
            try
            {                
                // Runs before any Disconnect call, so even if a fan Disconnect throws,
                // GetFanDelegate returns null for every name afterwards and ConnectManualDuty can
                // reuse earlier names. The fan fields themselves keep their disconnected objects.
                ManualFanDictionary.Clear();

                if (_parameterDelegation_Fan_CPU != null)
                    _parameterDelegation_Fan_CPU.Disconnect();

                if (_parameterDelegation_Fan_CHASSIS_INLET != null)
                    _parameterDelegation_Fan_CHASSIS_INLET.Disconnect();

                if (_parameterDelegation_Fan_CHASSIS_OUTLET != null)
                    _parameterDelegation_Fan_CHASSIS_OUTLET.Disconnect();

                if (_parameterDelegation_Fan_CHASSIS_AUX != null)
                    _parameterDelegation_Fan_CHASSIS_AUX.Disconnect();                                
                
            }
            catch (Exception exc)
            {
                LoggerProxy.LogException(Resource.Error, exc);
                ErrorWindow wind = new ErrorWindow(Resource.ErrorManualTuneRestore, exc);
                wind.ShowDialog();
            }

        }

        /// <summary>
        /// Releases the five bus progress-bar readouts, front-side bus first and PCI last. It
        /// reports failures with the same bus-disconnection message as DisconnectBus.
        /// </summary>
        public void DisconnectBusProgressBar()
        {
            try
            {
                if (_parameterDelegation_FrontSidePrgBar != null)
                    _parameterDelegation_FrontSidePrgBar.Disconnect();
                if (_parameterDelegation_QPIDataRatePrgBar != null)
                    _parameterDelegation_QPIDataRatePrgBar.Disconnect();
                if (_parameterDelegation_MemoryBusPrgBar != null)
                    _parameterDelegation_MemoryBusPrgBar.Disconnect();
                if (_parameterDelegation_PCIExpBusPrgBar != null)
                    _parameterDelegation_PCIExpBusPrgBar.Disconnect();
                if (_parameterDelegation_PCIBusPrgBar != null)
                    _parameterDelegation_PCIBusPrgBar.Disconnect();
            }
            catch (Exception exc)
            {
                ErrorWindow wind = new ErrorWindow(Resource.ErrorManualTuneBusDiscconection, exc);
                wind.ShowDialog();
            }
        }


        /// <summary>
        /// The turbo connectors all use Connect_Discrete. Only the private turbo helpers process
        /// their fields, so these are applied, reset and disconnected only as part of the processor
        /// methods.
        /// </summary>
        public bool ConnectTurboModeEnabled<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_TurboModeEnabled);
        }

        public bool ConnectTurboCurrentMax<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_TurboCurrentMax);
        }

        public bool ConnectTurboCurrentLimiter<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_TurboCurrentLimiter);
        }

        public bool ConnectTurboPowerMax<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_TurboPowerMax);
        }

        public bool ConnectPllSwitch<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_PllSwitch);
        }

        /// <summary>
        /// The per-core ratio connectors follow the same discrete path, and each one replaces only
        /// its own ratio field.
        /// </summary>
        public bool ConnectOneCoreMaxTurboRatio<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_OneCoreMaxTurboRatio);
        }

        public bool ConnectTwoCoreMaxTurboRatio<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_TwoCoreMaxTurboRatio);
        }

        public bool ConnectThreeCoreMaxTurboRatio<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_ThreeCoreMaxTurboRatio);
        }

        public bool ConnectFourCoreMaxTurboRatio<T>(IParameterInputDiscrete<T> input, Control control, bool ApplyMode) where T : IComparable
        {
            return this.Connect_Discrete<T>(input, control, ApplyMode, ref _parameterDelegation_FourCoreMaxTurboRatio);
        }


        #endregion

        #region Private

        /// <summary>
        /// Apply the manual tuning values based on the option selected by the user.
        /// </summary>
        private void ApplyTurboModeValues()
        {
            // Has no try of its own: an exception propagates to the catch in ApplyProcessorValues,
            // its only caller, which shows the window and skips the remaining turbo fields. The
            // enable switch is applied first, then the current and power limits, the PLL switch,
            // and the ratios for one to four cores.
            if (_parameterDelegation_TurboModeEnabled != null)
                _parameterDelegation_TurboModeEnabled.Apply();

            if (_parameterDelegation_TurboCurrentMax != null)
                _parameterDelegation_TurboCurrentMax.Apply();

            if (_parameterDelegation_TurboCurrentLimiter != null)
                _parameterDelegation_TurboCurrentLimiter.Apply();

            if (_parameterDelegation_TurboPowerMax != null)
                _parameterDelegation_TurboPowerMax.Apply();

            if (_parameterDelegation_PllSwitch != null)
                _parameterDelegation_PllSwitch.Apply();

            if (_parameterDelegation_OneCoreMaxTurboRatio != null)
                _parameterDelegation_OneCoreMaxTurboRatio.Apply();

            if (_parameterDelegation_TwoCoreMaxTurboRatio != null)
                _parameterDelegation_TwoCoreMaxTurboRatio.Apply();

            if (_parameterDelegation_ThreeCoreMaxTurboRatio != null)
                _parameterDelegation_ThreeCoreMaxTurboRatio.Apply();

            if (_parameterDelegation_FourCoreMaxTurboRatio != null)
                _parameterDelegation_FourCoreMaxTurboRatio.Apply();
        }



        /// <summary>
        /// Disconnect the Delegation.
        /// </summary>
        private void DisconnectTurboModeValues()
        {
            // Uses the same order as the apply helper. Errors propagate to the catch in
            // DisconnectProcessor, which reports them with the processor-disconnection message.
            if (_parameterDelegation_TurboModeEnabled != null)
                _parameterDelegation_TurboModeEnabled.Disconnect();

            if (_parameterDelegation_TurboCurrentMax != null)
                _parameterDelegation_TurboCurrentMax.Disconnect();

            if (_parameterDelegation_TurboCurrentLimiter != null)
                _parameterDelegation_TurboCurrentLimiter.Disconnect();

            if (_parameterDelegation_TurboPowerMax != null)
                _parameterDelegation_TurboPowerMax.Disconnect();

            if (_parameterDelegation_PllSwitch != null)
                _parameterDelegation_PllSwitch.Disconnect();

            if (_parameterDelegation_OneCoreMaxTurboRatio != null)
                _parameterDelegation_OneCoreMaxTurboRatio.Disconnect();

            if (_parameterDelegation_TwoCoreMaxTurboRatio != null)
                _parameterDelegation_TwoCoreMaxTurboRatio.Disconnect();

            if (_parameterDelegation_ThreeCoreMaxTurboRatio != null)
                _parameterDelegation_ThreeCoreMaxTurboRatio.Disconnect();

            if (_parameterDelegation_FourCoreMaxTurboRatio != null)
                _parameterDelegation_FourCoreMaxTurboRatio.Disconnect();
        }

        /// <summary>
        /// Called only from ResetProcStateAtBoot, after the processor fields. Like the other turbo
        /// helpers it relies on the caller's try, so a failure here shows the restore error window
        /// and skips the remaining ratios.
        /// </summary>
        private void ResetTurboModeValuesAtBoot()
        {
            if (_parameterDelegation_TurboModeEnabled != null)
                _parameterDelegation_TurboModeEnabled.ResetStateAtBoot();

            if (_parameterDelegation_TurboCurrentMax != null)
                _parameterDelegation_TurboCurrentMax.ResetStateAtBoot();

            if (_parameterDelegation_TurboCurrentLimiter != null)
                _parameterDelegation_TurboCurrentLimiter.ResetStateAtBoot();

            if (_parameterDelegation_TurboPowerMax != null)
                _parameterDelegation_TurboPowerMax.ResetStateAtBoot();

            if (_parameterDelegation_PllSwitch != null)
                _parameterDelegation_PllSwitch.ResetStateAtBoot();

            if (_parameterDelegation_OneCoreMaxTurboRatio != null)
                _parameterDelegation_OneCoreMaxTurboRatio.ResetStateAtBoot();

            if (_parameterDelegation_TwoCoreMaxTurboRatio != null)
                _parameterDelegation_TwoCoreMaxTurboRatio.ResetStateAtBoot();

            if (_parameterDelegation_ThreeCoreMaxTurboRatio != null)
                _parameterDelegation_ThreeCoreMaxTurboRatio.ResetStateAtBoot();

            if (_parameterDelegation_FourCoreMaxTurboRatio != null)
                _parameterDelegation_FourCoreMaxTurboRatio.ResetStateAtBoot();
        }




        #endregion

        #endregion
    }

}
