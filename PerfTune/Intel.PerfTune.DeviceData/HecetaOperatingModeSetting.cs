/*
 * Switches the Heceta fan controllers between automatic temperature-driven PWM and duty-cycle
 * control, exposed as the single THERMAL_MODE setting. GetApplyMessage rewrites the mode bits of
 * each of the three fan-control configuration registers with read-modify-write, and on Andigilog
 * parts it adds an AMC register write per controller. GetValueFromData reads those bits back and
 * requires every controller to agree. GetInitializationMessage replays a value kept in
 * DiskStoreDevice through GetApplyMessage, and the allowed values come from AllowedOperatingModes.
 */
using System;
using System.Collections.Generic;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.DeviceData.Fans;
using Intel.PerfTune.HardwareAbstraction;
using Intel.Utilities;
namespace Intel.PerfTune.DeviceData
{
    using HecetaInfo = Intel.PerfTune.DeviceData.Thermals.HecetaInfo;

    internal class HecetaOperatingModeSetting : HecetaDiscreteSetting<ThermalControlMode>,
        IInitializedHecetaOperatingModeSetting
    {
        /// <summary>
        /// Only THERMAL_MODE is accepted. The base constructor has already run with the allowed
        /// mode list by the time this check throws.
        /// </summary>
        public HecetaOperatingModeSetting(ItemId item_id, bool value_writable, bool reboot_required)
            : base(HecetaInfo.TheHeceta.AllowedOperatingModes.Values, item_id, value_writable, reboot_required)
        {
            if (item_id != ItemId.THERMAL_MODE)
            {
                throw new ArgumentException("item_id of " + item_id + " is not valid for this class.", "item_id");
            }

            // The system manages the fans by default: Restore on the cooling palette goes back to it.
            SystemDefaultValue = ThermalControlMode.HecetaTemperature;
        }

        #region IHardwareCommandMessageContainer Members

        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse,
            object exceptionContext)
        {
            // ReadCurrentValue returns an IComparable, so a stored value is converted to
            // ThermalControlMode through ConvertNumericIComparable before it is replayed.
            IComparable storedValue = DiskStoreDevice.ReadCurrentValue(IdOfItem);

            List<IHardwareCommandMessage> hwCommand;

            if (storedValue != null)
            {
                hwCommand = GetApplyMessage(
                    (ThermalControlMode) TypeHelperFunctions.ConvertNumericIComparable(typeof(ThermalControlMode), storedValue),
                    hwResponse, exceptionContext);
            }
            else
            {
                hwCommand = new List<IHardwareCommandMessage>();
            }

            return hwCommand;
        }

        #endregion

        #region IHardwareCommandMessageApplier<ThermalControlMode> Members

        public override List<IHardwareCommandMessage> GetApplyMessage(ThermalControlMode appliedSetting,
            HardwareCommandResponse hwResponse, object exceptionContext)
        {
            byte reg, mask, data;

            var hwCommand = new List<IHardwareCommandMessage>();

            if (IdOfItem == ItemId.THERMAL_MODE)
            {
                // There are three controllers, indexes 0 to 2. Each gets its own configuration
                // register at FanControl1Configuration1 plus the index; for example, index 2
                // writes FanControl1Configuration1 + 2.
                var daBytes = 3;
                for (byte daZoneOrFanCtrl = 0; daZoneOrFanCtrl < daBytes; daZoneOrFanCtrl++)
                {
                    // we should only hack the operating mode of the Fan Control registers...
                    // mask out for the D[2-0] values and to write to the D3 bit (returning back to
                    // operating in PWM mode)
                    mask = (byte) (HecetaSmbusRegisters.OPERATING_MODE_DATA_BIT_MASK |
                                   HecetaSmbusRegisters.OPERATING_MODE_DATA_BIT_D3_MASK);

                    // Auto mode writes the same auto-PWM pattern to every controller. Duty-cycle
                    // mode looks up a per-controller pattern in
                    // MappingFanControllerToAutoModeSetting, whose keys start at 1, hence index +
                    // 1.
                    if (appliedSetting == ThermalControlMode.HecetaTemperature)
                    {
                        data = (byte) HecetaSmbusRegisters.OPERATING_MODE_DATA_BIT_MODE_AUTO_PWM;
                    }
                    else if (appliedSetting == ThermalControlMode.DutyCycle)
                    {
                        data = HecetaInfo.TheHeceta.MappingFanControllerToAutoModeSetting[(byte) (daZoneOrFanCtrl + 1)];
                    }
                    else
                    {
                        // Any other mode throws before the list is returned, so the caller gets no
                        // partial set of writes.
                        throw new HardwareException("Unsupported ThermalControlMode was requested to be applied!");
                    }

                    reg = (byte) ((byte) HecetaSmbusRegisters.FanControl1Configuration1 + daZoneOrFanCtrl);

                    hwCommand.Add(new SmbusByteReadModifyWriteCommandMessage(HecetaInfo.TheHecetaSmbusAddress, reg,
                        mask, data, hwResponse, exceptionContext));

                    // On Andigilog parts, each controller gets a second message right after its
                    // configuration write. The list then holds 6 messages instead of 3,
                    // interleaved per controller.
                    if (HecetaInfo.TheHecetaVendor == HecetaInfo.HecetaVendor.ANDIGILOG)
                    {
                        // Continue the workaround with the Andigilog specific AMC register
                        mask = 0xFF;
                        // The mask 0xFF covers the whole AMC register. The data byte comes from
                        // HecetaDataContinuousNumericSetting's per-controller table, indexed from
                        // 0 like the configuration registers.
                        reg = (byte) (HecetaSmbusRegisters.Fan1AMCControlRegister + daZoneOrFanCtrl);
                        data = HecetaDataContinuousNumericSetting.m_OrMaskForAndigilog[daZoneOrFanCtrl];
                        hwCommand.Add(new SmbusByteReadModifyWriteCommandMessage(HecetaInfo.TheHecetaSmbusAddress, reg,
                            mask, data, hwResponse, exceptionContext));
                    }
                }
            }
            else
            {
                throw new Exception("Unhandled ItemId: " + IdOfItem);
            }

            return hwCommand;
        }

        #endregion

        #region IHardwareDataApplier<ThermalControlMode> Members

        /// <summary>
        /// hardwareData may be one boxed byte or an object array of boxed bytes. Both forms are
        /// first normalized to a byte array, and a non-byte element throws on the cast. The item id
        /// is checked only after that conversion.
        /// </summary>
        public override ThermalControlMode GetValueFromData(object hardwareData)
        {
            var daMode = ThermalControlMode.HecetaTemperature;
            bool isAuto;
            bool isManual;
            byte inMask;
            byte onMask;

            isManual = false;
            isAuto = false;
            daMode = ThermalControlMode.HecetaTemperature;

            var hardwareArray = hardwareData as object[];
            byte[] dataArray;
            if (hardwareArray == null)
            {
                dataArray = new byte[1];
                dataArray[0] = (byte) hardwareData;
            }
            else
            {
                dataArray = new byte[hardwareArray.Length];
                for (var j = 0; j < hardwareArray.Length; j++)
                {
                    dataArray[j] = (byte) hardwareArray[j];
                }
            }

            if (IdOfItem == ItemId.THERMAL_MODE)
            {
                // Each byte is classified by its mode bits: a match with the auto-PWM pattern
                // means auto, and anything else means manual. daMode ends as the last byte's mode,
                // and an empty array leaves the HecetaTemperature default.
                for (var i = 0; i < dataArray.Length; i++)
                {
                    inMask = (byte) (dataArray[i] & (byte) (HecetaSmbusRegisters.OPERATING_MODE_DATA_BIT_MASK |
                                                            HecetaSmbusRegisters.OPERATING_MODE_DATA_BIT_D3_MASK));
                    onMask = (byte) HecetaSmbusRegisters.OPERATING_MODE_DATA_BIT_MODE_AUTO_PWM;

                    if (inMask == onMask)
                    {
                        isAuto = true;
                        daMode = ThermalControlMode.HecetaTemperature;
                    }
                    else
                    {
                        isManual = true;
                        daMode = ThermalControlMode.DutyCycle;
                    }
                }
            }
            else
            {
                throw new Exception("Unhandled ItemId: " + IdOfItem);
            }

            // Make sure mixed modes are not present
            if (isAuto == true)
            {
                // For example, bytes classified as auto, auto and manual set both flags and throw,
                // while three auto bytes return HecetaTemperature.
                if (isManual == true)
                {
                    throw new Exception(
                        "Mismatched modes for different Fan Controllers!  This is an unsupported configuration.");
                }
            }

            return daMode;
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            // Only the id and the two flags are passed on; the constructor sets SystemDefaultValue
            // to HecetaTemperature again.
            return new HecetaOperatingModeSetting(IdOfItem, IsValueWritable, IsRebootRequired);
        }

        #endregion
    }
}
