namespace Intel.PerfTune.ServerUtilities.ProcessorDetails
{    
    #region Using References
    using System;
    using System.Collections.Generic;
    using System.Text;
    using ChipsetAccessLib;
    #endregion

    #region Classes
    /// <summary>
    /// This class reads the processor identification and register values once, under a lock, and
    /// caches them in static fields. Every public member triggers that one-time read first.
    /// </summary>
    public static class ProcessorDetails
    {
        #region Constants and Fields

        /// <summary>
        ///  Bloomfield
        /// </summary>
        private const uint m_NehalemProcessorBloomfieldModel = 0x106A0;

        /// <summary>
        /// Clarksfield
        /// </summary>
        private const uint m_NehalemProcessorClarksfieldModel = 0x106E0;

        /// <summary>
        /// Gulftown
        /// </summary>
        private const uint m_WestmereProcessorGulftownModel = 0x206C0;

        /// <summary>
        /// Clarkdale
        /// </summary>
        private const uint m_WestmereProcessorClarkdaleModel = 0x20650;

        /// <summary>
        /// Nehalem EX
        /// </summary>
        private const uint m_NehalemProcessorEXModel = 0x206E0;

        /// <summary>
        /// Westmere EX
        /// </summary>
        private const uint m_WestmereProcessorEXModel = 0x206F0;

        /// <summary>
        /// Processor feature shift value for the logical processor count.
        /// This value is returned in the Ebx register of the CPUID 0x00000001 op
        /// </summary>
        private const byte m_ProcessorFeatureEbxShiftLogProcs = 0x10;

        /// <summary>
        /// Processor feature shift value for NNI (Nehalem Network Immediate)
        /// This value is retuned in the ecx register of the CPUID 0x00000001 op
        /// </summary>
        private const byte m_ProcessorFeatureEcxShiftNni = 0x14;

        /// <summary>
        /// Processor feature shift value for SNI (Streaming Network Immediate)
        /// This value is retuned in the ecx register of the CPUID 0x00000001 op
        /// </summary>
        private const byte m_ProcessorFeatureEcxShiftSni = 0x13;

        /// <summary>
        /// Processor feature shift value for DCA
        /// This value is retuned in the ecx register of the CPUID 0x00000001 op
        /// </summary>
        private const byte m_ProcessorFeatureEcxShiftDca = 0x12;

        /// <summary>
        /// Processor feature shift value for CMPXCHG16B pause/resume support
        /// This value is retuned in the ecx register of the CPUID 0x00000001 op
        /// </summary>
        private const byte m_ProcessorFeatureEcxShiftCmpxchg16b = 0x0D;

        /// <summary>
        /// Processor feature shift value for SSSE3
        /// This value is retuned in the ecx register of the CPUID 0x00000001 op
        /// </summary>
        private const byte m_ProcessorFeatureEcxShiftSsse3 = 0x09;

        /// <summary>
        /// Processor feature shift value for EIST 
        /// </summary>
        private const byte m_ProcessorFeatureEcxShiftEist = 0x07;

        /// <summary>
        /// Processor feature shift value for SME 
        /// </summary>
        private const byte m_ProcessorFeatureEcxShiftSme = 0x06;

        /// <summary>
        /// Processor feature shift value for VME 
        /// </summary>
        private const byte m_ProcessorFeatureEcxShiftVme = 0x05;

        /// <summary>
        /// Processor feature shift value for SSE3
        /// This value is retuned in the ecx register of the CPUID 0x00000001 op
        /// </summary>
        private const byte m_ProcessorFeatureEcxShiftSse3 = 0x00;

        /// <summary>
        /// Processor feature shift value for IA64
        /// This value is retuned in the edx register of the CPUID 0x00000001 op
        /// </summary>
        private const byte m_ProcessorFeatureEdxShiftIa64 = 0x1E;

        /// <summary>
        /// Processor feature shift value for SSE2
        /// This value is retuned in the edx register of the CPUID 0x00000001 op
        /// </summary>
        private const byte m_ProcessorFeatureEdxShiftSse2 = 0x1A;

        /// <summary>
        /// Processor feature shift value for SSE
        /// This value is retuned in the edx register of the CPUID 0x00000001 op
        /// </summary>
        private const byte m_ProcessorFeatureEdxShiftSse = 0x19;

        /// <summary>
        /// Processor feature shift value for MMX
        /// This value is retuned in the edx register of the CPUID 0x00000001 op
        /// </summary>
        private const byte m_ProcessorFeatureEdxShiftMmx = 0x17;

        /// <summary>
        /// Processor feature shift value for CMPXCHG8
        /// This value is retuned in the edx register of the CPUID 0x00000001 op
        /// </summary>
        private const byte m_ProcessorFeatureEdxShiftCmpxchg8 = 0x08;
        
        /// <summary>
        /// Processor feature shift value for x64
        /// This value is retuned in the edx register of the CPUID 0x80000001 op
        /// </summary>
        private const byte m_ProcessorExtFeatureEdxShiftX64 = 0x1D;

        /// <summary>
        /// Processor feature shift value for DEP
        /// This value is retuned in the edx register of the CPUID 0x80000001 op
        /// </summary>
        private const byte m_ProcessorExtFeatureEdxShiftDep = 0x14;

        /// <summary>
        /// The Current Processor brand string.
        /// </summary>
        private static string m_ProcessorBrandString = null;

        /// <summary>
        /// Processor codename
        /// </summary>
        private static string m_ProcessorCodename;

        /// <summary>
        /// The processor details initialized
        /// </summary>
        private static bool m_ProcessorDetailsInitialized = false;

        /// <summary>
        /// Is Turbo mode ratio readable?
        /// </summary>
        private static bool m_IsTurboModeRatioReadable = false;

        /// <summary>
        /// Is Turbo mode ratio programmable?
        /// </summary>
        private static bool m_IsTurboModeRatioProgrammable = false;

        /// <summary>
        /// The CPUID information value
        /// </summary>
        private static uint m_CpuInfoValue = 0;

        /// <summary>
        /// Is Turbo Mode Supported
        /// </summary>
        private static bool m_IsTurboModeSupported = false;

        /// <summary>
        /// Is Tdc and/or Tdp limits programmable
        /// </summary>
        private static bool m_IsTdcTdpProgrammable = false;

        /// <summary>
        /// CpuInfo.EAX Processeor Type family mask 
        /// (250 returns 0x00020650)
        /// </summary>
        private static readonly uint m_ProcessorFamilyTypeMask = 0x0FFF3FF0;

        /// <summary>
        /// CpuInfo.EAX Processor Stepping mask (4-Bits)
        /// </summary>
        private static readonly uint m_ProcessorSteppingMask = 0x0F;

        /// <summary>
        /// CpuInfo.EAX Processor Model mask (250 returns 05)
        /// </summary>
        private static readonly uint m_ProcessorModelMask = 0xF0;

        /// <summary>
        /// CpuInfo.EAX Processor Model shift
        /// </summary>
        private static readonly byte m_ProcessorModelShift = 0x04;

        /// <summary>
        /// CpuInfo.EAX Processor Family mask (4-Bits)
        /// </summary>
        private static readonly uint m_ProcessorFamilyMask = 0x0F00;

        /// <summary>
        /// CpuInfo.EAX Processor Family shift (4-Bits shift)
        /// </summary>
        private static readonly byte m_ProcessorFamilyShift = 0x08;

        /// <summary>
        /// CpuInfo.EAX Processor Type mask (250 returns 0x0000)
        /// </summary>
        private static readonly uint m_ProcessorTypeMask = 0x3000;

        /// <summary>
        /// CpuInfo.EAX Processor Type shift (12-Bits shift)
        /// </summary>
        private static readonly byte m_ProcessorTypeShift = 0x0C;

        /// <summary>
        /// CpuInfo.EAX Processor ExtModel mask (4-Bits)
        /// </summary>
        private static readonly uint m_ProcessorExtModelMask = 0xF0000;

        /// <summary>
        /// CpuInfo.EAX Processor ExtModel shift
        /// </summary>
        private static readonly byte m_ProcessorExtModelShift = 0x10;

        /// <summary>
        /// CpuInfo.EAX Processor ExtFamily mask (8-Bits)
        /// </summary>
        private static readonly uint m_ProcessorExtFamilyMask = 0xFF00000;

        /// <summary>
        /// CpuInfo.EAX Processor ExtFamily shift (20-Bits shift)
        /// </summary>
        private static readonly byte m_ProcessorExtFamilyShift = 0x14;

        /// <summary>
        /// Nehalem Processor C0 stepping value
        /// </summary>
        private static readonly uint m_NehalemProcessorC0Stepping = 0x04;

        /// <summary>
        /// Bloomfield uncore to memory ratio
        /// </summary>
        private static readonly float m_BloomfieldUncoreMemoryRatio = 2f;

        /// <summary>
        /// Clarksfield uncore to memory ratio
        /// </summary>
        private static readonly float m_ClarksfieldUncoreMemoryRatio = 1.5f;

        /// <summary>
        /// Gulftown uncore to memory ratio
        /// </summary>
        private static readonly float m_GulftownUncoreMemoryRatio = 1.5f;

        /// <summary>
        /// Clarkdale uncore to memory ratio
        /// </summary>
        private static readonly float m_ClarkdaleUncoreMemoryRatio = 1.5f;

        /// <summary>
        /// Turbo mode availability mask
        /// </summary>
        private static readonly ulong m_NehalemTurboAvailabilityMsrMask = 0x4000000000;

        /// <summary>
        /// EIST enable MSR
        /// </summary>
        private static readonly ulong m_EISTEnableMsrMask = 0x10000;

        /// <summary>
        /// EIST enabled flag
        /// </summary>
        private static bool m_IsEISTEnabled = false;

        /// <summary>
        /// Is digital thermal sensor supported
        /// </summary>
        private static bool m_IsDigitalThermalSensorSupported = false;

        /// <summary>
        /// Processor feature flags
        /// </summary>
        private static ProcessorFeatureFlags m_ProcessorFeatureFlags = 0;

        /// <summary>
        /// Logical processors per package
        /// </summary>
        private static byte m_ProcessorLogicalProcsPerPackage = 0;

        /// <summary>
        /// Processor total thread count
        /// </summary>
        private static ushort m_ProcessorTotalThreads = 0;

        /// <summary>
        /// Processor total core count
        /// </summary>
        private static ushort m_ProcessorTotalCores = 0;

        /// <summary>
        /// Processor Microcode Update (patch id)
        /// </summary>
        private static uint m_ProcessorMicrocodeUpdate = 0;

        /// <summary>
        /// TCC activation temperature mask
        /// </summary>
        private static readonly ulong m_TCCActivationTemperatureMask = 0xFF0000;

        /// <summary>
        /// TCC activation temperature shift
        /// </summary>
        private static readonly byte m_TCCActivationTemperatureShift = 0x10;

        /// <summary>
        /// The temperature sensor base (read from hardware, do not use this as the temperature base).
        /// Use the TemeratureBase property instead.
        /// </summary>
        private static byte m_TemperatureSensorBase = 0;

        /// <summary>
        /// Nehalem memory voltage limit
        /// </summary>
        private static readonly float m_NehalemMemoryVoltageLimit = 1.65f;

        /// <summary>
        /// Thread safety mutex
        /// </summary>
        private static object TheLock = new object();
        #endregion
        #region Internal methods

        /// <summary>
        /// Checks if the feature is supported
        /// </summary>
        /// <param name="featureRegister">Value containing features</param>
        /// <param name="featureShift">Shift required to check for the feature</param>
        /// <param name="featureFlag">Feature falg</param>
        /// <returns>Processor feature flag</returns>
        private static ProcessorFeatureFlags CheckFeature(uint featureRegister, byte featureShift,
            ProcessorFeatureFlags featureFlag)
        {
            // Tests a single bit: with a shift of 0x13, bit 19 of the register decides the flag. A
            // zero result means the feature is absent and adds nothing when flags are combined
            // with OR.
            if (((featureRegister >> featureShift) & 0x1) != 0)
            {
                return featureFlag;
            }

            return 0;
        }

        /// <summary>
        /// Initializes basic processor information.
        /// This is only done once.
        /// </summary>
        private static void _InitializeProcessorDetails()
        {
            // Concurrent first callers wait here, so only one performs the hardware reads.
            lock (TheLock)
            {
                if (m_ProcessorDetailsInitialized == false)
                {
                    // All reads in this block use one COM instance. An exception from any read
                    // propagates before the initialized flag is set, so the next caller retries
                    // the full sequence.
                    MsrControl msrControl = new MsrControlClass();
                    Array mArray;
                    uint count = 0x00000000;
                    bool turboModeBitSupported = false;
                    bool turboModeMsrSupported = false;
                    ulong msrValue;

                    #region CPUID() 0x00000001
                    msrControl.ReadCpuInfo(1, out mArray);
                    // EAX of leaf 1 is kept whole. The model masks and the stepping, family, type
                    // and extended-field properties are all carved out of this value later.
                    m_CpuInfoValue = (uint)mArray.GetValue(count);

                    // Read logical processors per package
                    uint featureEcx = (uint)mArray.GetValue(2);
                    uint featureEdx = (uint)mArray.GetValue(3);
                    m_ProcessorFeatureFlags = CheckFeature(featureEcx, m_ProcessorFeatureEcxShiftNni, ProcessorFeatureFlags.NNI) |
                                              CheckFeature(featureEcx, m_ProcessorFeatureEcxShiftSni, ProcessorFeatureFlags.SNI) |
                                              CheckFeature(featureEcx, m_ProcessorFeatureEcxShiftDca, ProcessorFeatureFlags.DCA) |
                                              CheckFeature(featureEcx, m_ProcessorFeatureEcxShiftCmpxchg16b, ProcessorFeatureFlags.CMPXCHG16B) |
                                              CheckFeature(featureEcx, m_ProcessorFeatureEcxShiftSsse3, ProcessorFeatureFlags.SSSE3) |
                                              CheckFeature(featureEcx, m_ProcessorFeatureEcxShiftEist, ProcessorFeatureFlags.EIST) |
                                              CheckFeature(featureEcx, m_ProcessorFeatureEcxShiftSme, ProcessorFeatureFlags.SME) |
                                              CheckFeature(featureEcx, m_ProcessorFeatureEcxShiftVme, ProcessorFeatureFlags.VME) |
                                              CheckFeature(featureEcx, m_ProcessorFeatureEcxShiftSse3, ProcessorFeatureFlags.SSE3) |
                                              CheckFeature(featureEdx, m_ProcessorFeatureEdxShiftIa64, ProcessorFeatureFlags.IA64) |
                                              CheckFeature(featureEdx, m_ProcessorFeatureEdxShiftSse2, ProcessorFeatureFlags.SSE2) |
                                              CheckFeature(featureEdx, m_ProcessorFeatureEdxShiftSse, ProcessorFeatureFlags.SSE) |
                                              CheckFeature(featureEdx, m_ProcessorFeatureEdxShiftMmx, ProcessorFeatureFlags.MMX) |
                                              CheckFeature(featureEdx, m_ProcessorFeatureEdxShiftCmpxchg8, ProcessorFeatureFlags.CMPXCHG8);
                    // Bits 16 to 23 of EBX hold the logical processor count.
                    m_ProcessorLogicalProcsPerPackage = (byte)(((uint)mArray.GetValue(1) >> m_ProcessorFeatureEbxShiftLogProcs) & 0xFF);
                    Intel.PerfTune.Instrumentation.LoggerBase<Intel.PerfTune.Instrumentation.Core.Logger>.Trace("Logical Processors Per Package = {0}", m_ProcessorLogicalProcsPerPackage);
                    #endregion

                    #region CPUID() 0x80000001
                    // Only the DEP and x64 bits come from extended leaf 0x80000001. They are added
                    // with OR to the flags from leaf 1.
                    msrControl.ReadCpuInfo(0x80000001, out mArray);
                    uint extFeatureEdx = (uint)mArray.GetValue(3);
                    m_ProcessorFeatureFlags |= CheckFeature(extFeatureEdx, m_ProcessorExtFeatureEdxShiftDep, ProcessorFeatureFlags.DEP) |
                                               CheckFeature(extFeatureEdx, m_ProcessorExtFeatureEdxShiftX64, ProcessorFeatureFlags.x64);
                    Intel.PerfTune.Instrumentation.LoggerBase<Intel.PerfTune.Instrumentation.Core.Logger>.Trace("Feature Flags: {0}", m_ProcessorFeatureFlags.ToString());
                    #endregion

                    // Turbo mode ratio readable detection
                    if ((m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_NehalemProcessorBloomfieldModel ||
                        (m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_NehalemProcessorClarksfieldModel ||
                        (m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_WestmereProcessorGulftownModel ||
                        (m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_WestmereProcessorClarkdaleModel)
                    {
                        msrControl.MsrRead(0x0C, out msrValue);
                        // The programmable result is decided by ProcessorDataCompare from the
                        // value read at index 0x0C.
                        m_IsTurboModeRatioProgrammable = ProcessorDataCompare.Compare(ProcessorDataType.PROCESSOR_RATIO_LIMIT_PROGRAMMABLE, msrValue);

                        // If we've got it, great
                        if (m_IsTurboModeRatioProgrammable == true)
                        {
                            // Being programmable implies being readable.
                            m_IsTurboModeRatioReadable = true;
                        }

                        // If we haven't got it, check if the processor should have it
                        // This works out to be the same ultimately, but leave checks in for future platforms
                        if (m_IsTurboModeRatioProgrammable == false)
                        {
                            // Ignore Nehalem C0 Steppings
                            if ((m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_NehalemProcessorBloomfieldModel &&
                                (m_CpuInfoValue & m_ProcessorSteppingMask) < m_NehalemProcessorC0Stepping)
                            {
                                m_IsTurboModeRatioReadable = false;
                            }
                            else if ((m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_NehalemProcessorEXModel ||
                                (m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_WestmereProcessorEXModel)
                            {
                                m_IsTurboModeRatioReadable = false;
                            }
                            else
                            {
                                m_IsTurboModeRatioReadable = true;
                            }
                        }

                        // Turbo Mode availability detection
                        msrControl.ReadCpuInfo(0x00000006, out mArray);
                        // Turbo is reported as supported when either source reports it: the leaf 6
                        // bit, or bit 38 (mask 0x4000000000) of the value read at index 2.
                        turboModeBitSupported = ProcessorDataCompare.Compare(ProcessorDataType.PROCESSOR_TURBO_MODE_AVAILABLE, (uint)mArray.GetValue(count));

                        msrControl.MsrRead(0x00000002, out msrValue);
                        if ((msrValue & m_NehalemTurboAvailabilityMsrMask) != 0)
                        {
                            turboModeMsrSupported = true;
                        }

                        // The last two branches give the same result. Only "neither source" yields
                        // false.
                        if ((turboModeBitSupported == false) && (turboModeMsrSupported == false))
                        {
                            m_IsTurboModeSupported = false;
                        }
                        else if (turboModeBitSupported == false)
                        {
                            m_IsTurboModeSupported = true;
                        }
                        else
                        {
                            m_IsTurboModeSupported = true;
                        }

                        // Tdc and Tdp programmbality
                        msrControl.MsrRead(0x0009, out msrValue);
                        // The TDC/TDP result is evaluated only for the four listed models. For
                        // every other processor it stays false.
                        m_IsTdcTdpProgrammable = ProcessorDataCompare.Compare(ProcessorDataType.PROCESSOR_TURBO_MODE_CURRENT_POWER_MAX_ENABLE, msrValue);
                    }

                    // Get Brand String
                    byte[] valueBytes = new byte[48];
                    byte[] convertValueBytes = new byte[4];
                    uint iteration = 0;
                    List<ProcessorInfoType> brandStringInstruction = new List<ProcessorInfoType>();
                    string brandString = null;
                    uint returnMaximumResult;
                    brandStringInstruction.Add(ProcessorInfoType.PROCESSOR_BRAND_STRING_ONE);
                    brandStringInstruction.Add(ProcessorInfoType.PROCESSOR_BRAND_STRING_TWO);
                    brandStringInstruction.Add(ProcessorInfoType.PROCESSOR_BRAND_STRING_THREE);

                    try
                    {
                        msrControl.ReadCpuInfo(0x80000000, out mArray);
                        returnMaximumResult = (uint)mArray.GetValue(0);
                        // Leaf 0x80000000 reports the highest extended leaf. The brand string
                        // needs leaves up to 0x80000004, so a lower maximum skips the read and
                        // leaves the string null.
                        if (returnMaximumResult >= 0x80000004)
                        {
                            foreach (ProcessorInfoType brandStringInfoType in brandStringInstruction)
                            {
                                msrControl.ReadCpuInfo((uint)brandStringInfoType, out mArray);
                                for (int arrayIndex = 0; arrayIndex < 4; arrayIndex++)
                                {
                                    returnMaximumResult = (uint)mArray.GetValue(arrayIndex);
                                    // BitConverter uses machine byte order. On x86 this is
                                    // little-endian, which puts the characters of each register in
                                    // string order.
                                    convertValueBytes = BitConverter.GetBytes(returnMaximumResult);
                                    convertValueBytes.CopyTo(valueBytes, iteration);

                                    // Game plan is to pass in 4 bytes on each iteration
                                    iteration += 4;
                                }
                            }

                            // Exclude last byte of string, which is a null terminator
                            brandString = System.Text.Encoding.UTF8.GetString(valueBytes, 0, valueBytes.Length - 1);
                        }
                        else
                        {
                            Utilities.ExceptionHandling.Log(System.Diagnostics.EventLogEntryType.Warning, string.Format("The current processor does not support " +
                                "retrieval of the Processor Brand string."), null);
                        }
                    }
                    catch (Exception e)
                    {
                        Utilities.ExceptionHandling.Log(System.Diagnostics.EventLogEntryType.Warning, string.Format("Error retrieving the processor brand string."), e);
                    }
                    // The brand string stays null when the leaf is unsupported or the read failed.
                    // In both cases initialization carries on without stopping.
                    m_ProcessorBrandString = brandString;

                    // Check if digital thermal sensor is supported
                    msrControl.ReadCpuInfo(0x00000006, out mArray);
                    // count is reset so that element 0 (EAX) is the one tested.
                    count = 0x00000000;
                    m_IsDigitalThermalSensorSupported = ProcessorDataCompare.Compare(ProcessorDataType.PROCESSOR_DIGITAL_THERMAL_SENSOR_AVAILABLE_BIT, 
                        (uint)mArray.GetValue(count));

                    // Read Microcode Update MSR
                    ulong msrRead = 0;
                    msrControl.MsrRead(0x00000013, out msrRead);
                    // Only the upper 32 bits of the value read at index 0x13 form the patch id.
                    m_ProcessorMicrocodeUpdate = (uint)((msrRead >> 32) & 0x00000000FFFFFFFF);
                    Intel.PerfTune.Instrumentation.LoggerBase<Intel.PerfTune.Instrumentation.Core.Logger>.Trace("Microcode Patch ID = 0x{0:x} ({0})", m_ProcessorMicrocodeUpdate);

                    // Read processor topology info
                    msrControl.MsrRead(0x00000014, out msrRead);
                    // The upper 16 bits hold the core count and the lower 16 bits the thread
                    // count. The trace below guards against a core count of 0 before dividing.
                    m_ProcessorTotalCores = (ushort)((msrRead >> 16) & 0xFFFF);
                    m_ProcessorTotalThreads = (ushort)((msrRead >> 0) & 0xFFFF);
                    Intel.PerfTune.Instrumentation.LoggerBase<Intel.PerfTune.Instrumentation.Core.Logger>.Trace("Total Cores = {0}, Total Threads = {1}, Threads/Core = {2}", m_ProcessorTotalCores, m_ProcessorTotalThreads, 
                        (m_ProcessorTotalCores == 0) ? 0 : m_ProcessorTotalThreads / m_ProcessorTotalCores);

                    uint non_ext_model = m_CpuInfoValue & m_ProcessorFamilyTypeMask;
                    // Models outside these four leave Codename null.
                    switch (non_ext_model)
                    {
                        #region Cpu Model
                        case m_NehalemProcessorBloomfieldModel:
                            m_ProcessorCodename = "Bloomfield";
                            break;
                        case m_NehalemProcessorClarksfieldModel:
                            m_ProcessorCodename = "Clarksfield";
                            break;
                        case m_WestmereProcessorGulftownModel:
                            m_ProcessorCodename = "Gulftown";
                            break;
                        case m_WestmereProcessorClarkdaleModel:
                            m_ProcessorCodename = "Clarkdale";
                            break;
                        default:
                            break;
                        #endregion
                    }


                    // TCC Activation Temperature detection
                    ulong unl64Value = 0;
                    msrControl.MsrRead(0x00015, out unl64Value);
                    // Bits 16 to 23 give the TCC activation value. For example, 0x00640000 yields
                    // 0x64.
                    m_TemperatureSensorBase = (byte)((unl64Value & m_TCCActivationTemperatureMask) >> m_TCCActivationTemperatureShift);

                    // EIST enabled detection
                    msrControl.MsrRead(0x0000002, out unl64Value);
                    // Both the EIST bit (mask 0x10000) and the turbo bit 38 come from the value
                    // read at index 2.
                    m_IsEISTEnabled = ((unl64Value & m_EISTEnableMsrMask) == m_EISTEnableMsrMask);

                    // The flag must be set before the traces below. Those traces read properties
                    // that call back into this method; the lock is re-entrant on the same thread,
                    // and only the flag stops the initialization from repeating.
                    m_ProcessorDetailsInitialized = true;
                    Intel.PerfTune.Instrumentation.LoggerBase<Intel.PerfTune.Instrumentation.Core.Logger>.Trace("Family {0} Model {1} Stepping {2}, Type {3}, Ext.Model {4}, Ext.Family {5}",
                        Family, Model, Stepping, Type, ExtModel, ExtFamily);
                    Intel.PerfTune.Instrumentation.LoggerBase<Intel.PerfTune.Instrumentation.Core.Logger>.Trace("(Raw Family = {0}, Raw Model = {1})", RawFamily, RawModel);
                }
            }
        }

        #endregion
        #region Public methods
        /// <summary>
        ///  Gets if the current processor is a Non-Unlocked Clarkdale.
        /// </summary>
        /// <returns>True if the processor is a non-unlocked clarksdale.</returns>
        public static bool IsNonUnlockedClarkdale()
        {
            // This returns true for every Clarkdale whose turbo ratio is not programmable,
            // regardless of stepping.
            _InitializeProcessorDetails();

            // Clarkdale && turbo ratio not programmable??
            if (((m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_WestmereProcessorClarkdaleModel) &&
                (m_IsTurboModeRatioProgrammable == false))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Gets the processor brand string.
        /// </summary>
        /// <returns>The processor brand string</returns>
        public static string GetProcessorBrandString()
        {
            _InitializeProcessorDetails();
            return m_ProcessorBrandString;
        }

        /// <summary>
        /// Retrieves the allowable minimum Uncore Ratio value for the current processor.
        /// </summary>
        /// <param name="MemoryMultiplier">The memory multiplier to use to calculate the minimum uncore ratio</param>
        /// <returns>The minimum uncore ratio</returns>
        public static float GetMinimumUncoreMultiplier(float MemoryMultiplier)
        {
            _InitializeProcessorDetails();
            // The uncore minimum scales linearly with the memory multiplier. On Bloomfield a
            // memory multiplier of 8 needs 2 × 8 = 16; on the other three models, 1.5 × 8 = 12.
            if ((m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_NehalemProcessorBloomfieldModel)
            {
                return m_BloomfieldUncoreMemoryRatio * MemoryMultiplier;
            }
            else if ((m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_NehalemProcessorClarksfieldModel)
            {
                return m_ClarksfieldUncoreMemoryRatio * MemoryMultiplier;
            }
            else if ((m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_WestmereProcessorGulftownModel)
            {
                return m_GulftownUncoreMemoryRatio * MemoryMultiplier;
            }
            else if ((m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_WestmereProcessorClarkdaleModel)
            {
                return m_ClarkdaleUncoreMemoryRatio * MemoryMultiplier;
            }
            else
            {
                // Any model outside the four listed throws, including the EX models.
                throw new Exception("GetMinimumUncoreMultiplier method is not supported on non-Nehalem processors");
            }
        }

        /// <summary>
        /// Retreives the maximum Memory Ratio value for the current processor.
        /// </summary>
        /// <param name="UncoreMultiplier">The uncore multiplier to use to calculate the maximum memory multiplier</param>
        /// <returns>The maximum memory multiplier</returns>
        public static float GetMaximumMemoryMultiplier(float UncoreMultiplier)
        {
            _InitializeProcessorDetails();
            // This is the inverse of GetMinimumUncoreMultiplier. An uncore of 24 allows memory at
            // 24 / 1.5 = 16, or 24 / 2 = 12 on Bloomfield.
            if ((m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_NehalemProcessorBloomfieldModel)
            {
                return UncoreMultiplier / m_BloomfieldUncoreMemoryRatio;
            }
            else if ((m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_NehalemProcessorClarksfieldModel)
            {
                return UncoreMultiplier / m_ClarksfieldUncoreMemoryRatio;
            }
            else if ((m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_WestmereProcessorGulftownModel)
            {
                return UncoreMultiplier / m_GulftownUncoreMemoryRatio;
            }
            else if ((m_CpuInfoValue & m_ProcessorFamilyTypeMask) == m_WestmereProcessorClarkdaleModel)
            {
                return UncoreMultiplier / m_ClarkdaleUncoreMemoryRatio;
            }
            // This throws for the same unlisted models as GetMinimumUncoreMultiplier.
            throw new Exception("GetMaximumMemoryMultiplier method is not supported on non-Nehalem processors");
        }

        /// <summary>
        /// Retrieves if Turbo mode is supported on current processor
        /// </summary>
        /// <returns>True if Turbo Mode is supported</returns>
        public static bool IsTurboModeSupported()
        {
            _InitializeProcessorDetails();
            return m_IsTurboModeSupported;
        }

        /// <summary>
        /// Retrieves if Turbo mode ratio is currently readable on current processor
        /// </summary>
        /// <returns>True if Turbo Mode ratio is readable</returns>
        public static bool IsTurboModeRatioReadable()
        {
            _InitializeProcessorDetails();
            return m_IsTurboModeRatioReadable;
        }

        /// <summary>
        /// Retrieves if Turbo mode ratio is programmable on the current processor
        /// </summary>
        /// <returns>True if turbo mode ratio is programmable.</returns>
        public static bool IsTurboModeRatioProgrammable()
        {
            _InitializeProcessorDetails();
            return m_IsTurboModeRatioProgrammable;
        }

        /// <summary>
        /// Retrieves if thermal limits are programmable on the current processor
        /// </summary>
        /// <returns>True if Tdc and Tdp limits are programmable.</returns>
        public static bool IsTdcTdpLimitProgrammable()
        {
            _InitializeProcessorDetails();
            return m_IsTdcTdpProgrammable;
        }

        /// <summary>
        /// Gets if a digital thermal sensor is supported
        /// </summary>
        /// <returns>True if digitial thermal sensor is supported</returns>
        public static bool IsDigitalThermalSensorSupported()
        {
            _InitializeProcessorDetails();
            return m_IsDigitalThermalSensorSupported;
        }
        /// <summary>
        /// Clears the throttled bits
        /// </summary>
        public static void ClearThrottledBits()
        {
            // Without a digital thermal sensor, nothing is written.
            _InitializeProcessorDetails();

            if (IsDigitalThermalSensorSupported() == true)
            {
                MsrControl msrControl = new MsrControlClass();
                // Both log-bit masks are combined so that one read-modify-write at index 0x12
                // handles the thermal and external PROCHOT logs together.
                ulong masks = ProcessorDataCompare.GetAndMaskForDataType(ProcessorDataType.PROCESSOR_THERMAL_STATUS_LOG_BIT);
                masks |= ProcessorDataCompare.GetAndMaskForDataType(ProcessorDataType.PROCESSOR_EXTERNAL_PROCHOT_LOG_BIT);
                msrControl.MsrReadModifyWrite(0x0012, masks, 0);
            }
        }

        /// <summary>
        /// Reads the throttled bits
        /// </summary>
        /// <returns>True if thermal throttle or external signal is triggered.
        /// False if neither thermal throttle is requested, and THERMTRIP#
        /// is not triggered</returns>
        public static bool ReadThrottledBits()
        {
            _InitializeProcessorDetails();
            ulong msrValue = 0;
            bool isThermTripAsserted = false;

            // Without a digital thermal sensor, this always returns false.
            if (IsDigitalThermalSensorSupported() == true)
            {
                MsrControl msrControl = new MsrControlClass();
                msrControl.MsrRead(0x0012, out msrValue);
                // Either the thermal status bit or the external status bit, read from the same
                // register value, makes the result true.
                isThermTripAsserted = ProcessorDataCompare.Compare(ProcessorDataType.PROCESSOR_THERMAL_STATUS_BIT, msrValue);
                isThermTripAsserted |= ProcessorDataCompare.Compare(ProcessorDataType.PROCESSOR_EXTERNAL_STATUS_BIT, msrValue);
            }

            return isThermTripAsserted;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets processor codename
        /// </summary>
        public static string Codename
        {
            get
            {
                _InitializeProcessorDetails();

                // This is null for processors outside the four named models.
                return m_ProcessorCodename;
            }
        }

        /// <summary>
        /// Gets the processor stepping
        /// </summary>
        public static byte Stepping
        {
            get
            {
                _InitializeProcessorDetails();

                return (byte)(m_CpuInfoValue & m_ProcessorSteppingMask);
            }
        }

        /// <summary>
        /// Gets the raw model number directly from hardware
        /// Consumers should use the Model property instead as it will return the 
        /// "real" model number
        /// </summary>
        private static byte RawModel
        {
            get
            {
                _InitializeProcessorDetails();

                return (byte)((m_CpuInfoValue & m_ProcessorModelMask) >> m_ProcessorModelShift);
            }
        }

        /// <summary>
        /// Gets the processor model
        /// (according the data sheet this value combines the ExtModel and Model...)
        /// </summary>
        public static byte Model
        {
            get
            {
                // The extended model forms the high nibble. ExtModel 2 with RawModel 5 gives 0x25,
                // which is 37.
                return (byte)((ExtModel << 0x04) + RawModel);
            }
        }

        /// <summary>
        /// Gets the raw family number directly from hardware.
        /// Consumers should use the Family property instead as it will return the
        /// "real" family number.
        /// </summary>
        private static byte RawFamily
        {
            get
            {
                _InitializeProcessorDetails();

                return (byte)((m_CpuInfoValue & m_ProcessorFamilyMask) >> m_ProcessorFamilyShift);
            }
        }

        /// <summary>
        /// Gets the processor family
        /// </summary>
        public static byte Family
        {
            get
            {
                // The extended family is added to the raw family, not shifted. ExtFamily 0 with
                // RawFamily 6 gives 6.
                return (byte)((ExtFamily) + RawFamily);
            }
        }

        /// <summary>
        /// Gets the processor type
        /// </summary>
        public static byte Type
        {
            get
            {
                _InitializeProcessorDetails();

                // The mask keeps bits 12 and 13, and the shift of 12 places them at bits 0 and 1.
                // The result is therefore 0 to 3.
                return (byte)((m_CpuInfoValue & m_ProcessorTypeMask) >> m_ProcessorTypeShift);
            }
        }

        /// <summary>
        /// Gets the processor extended model
        /// </summary>
        public static byte ExtModel
        {
            get
            {
                _InitializeProcessorDetails();

                return (byte)((m_CpuInfoValue & m_ProcessorExtModelMask) >> m_ProcessorExtModelShift);
            }
        }

        /// <summary>
        /// Gets the processor extended family
        /// </summary>
        public static byte ExtFamily
        {
            get
            {
                _InitializeProcessorDetails();

                return (byte)((m_CpuInfoValue & m_ProcessorExtFamilyMask) >> m_ProcessorExtFamilyShift);
            }
        }

        /// <summary>
        /// Gets processor feature flags
        /// </summary>
        public static ProcessorFeatureFlags ProcessorFeatures
        {
            get
            {
                _InitializeProcessorDetails();

                return m_ProcessorFeatureFlags;
            }
        }

        /// <summary>
        /// Gets the logical processors per package (physical socket)
        /// </summary>
        public static byte LogicalProcessorsPerPackage
        {
            get
            {
                _InitializeProcessorDetails();

                return m_ProcessorLogicalProcsPerPackage;
            }
        }

        /// <summary>
        /// Gets the total threads per core
        /// </summary>
        public static ushort ThreadsPerCore
        {
            get
            {
                // The core count comes from the value read at index 0x14, which is zero when the
                // register reports none.
                ushort cores = CoreCount;

                if (cores > 0)
                {
                    // Integer division drops any remainder. For example, 12 threads on 6 cores
                    // gives 2.
                    return (ushort)(ThreadCount / cores);
                }

                // Zero cores yield 0 instead of a division by zero.
                return 0;
            }
        }

        /// <summary>
        /// Gets the total core count
        /// </summary>
        public static ushort CoreCount
        {
            get
            {
                _InitializeProcessorDetails();
                return m_ProcessorTotalCores;
            }
        }

        /// <summary>
        /// Gets thre total thread count
        /// </summary>
        public static ushort ThreadCount
        {
            get
            {
                _InitializeProcessorDetails();
                return m_ProcessorTotalThreads;
            }
        }

        /// <summary>
        /// Gets the microcode update (patch id)
        /// </summary>
        public static uint MicrocodeUpdate
        {
            get
            {
                _InitializeProcessorDetails();
                return m_ProcessorMicrocodeUpdate;
            }
        }

        /// <summary>
        /// Gets the processor temperature sensor base
        /// </summary>
        public static byte TemperatureSensorBase
        {
            get
            {
                _InitializeProcessorDetails();
                return m_TemperatureSensorBase;
            }
        }

        /// <summary>
        /// Gets the processor's memory voltage limit
        /// </summary>
        public static float MemoryVoltageLimit
        {
            get
            {
                _InitializeProcessorDetails();
                // This is the same fixed constant for every model. Initialization runs only for
                // consistency with the other members.
                return m_NehalemMemoryVoltageLimit;
            }
        }

        /// <summary>
        /// Gets if EIST is enabled
        /// </summary>
        /// <returns>True if EIST is enabled</returns>
        public static bool IsEISTEnabled()
        {
            _InitializeProcessorDetails();
            return m_IsEISTEnabled;
        }

        #endregion
    }
    #endregion
}
