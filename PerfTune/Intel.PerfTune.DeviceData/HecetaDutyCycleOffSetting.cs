/*
 * Maps a boolean per fan controller onto that controller's bit field in one shared Heceta
 * register, 0x62, using read-modify-write messages that carry a per-controller mask.
 * GetApplyMessage turns a bool into a masked write, and GetValueFromData turns a read byte back
 * into the bool with the inverse mapping. GetInitializationMessage replays a value found in
 * DiskStoreDevice through GetApplyMessage. Ids FANCONTROLLER_00_OFFMODE to
 * FANCONTROLLER_07_OFFMODE pass the constructor, but only controllers 1, 2 and 3 have a field; the
 * others throw when applied or decoded. The two usage arrays are only stored and exposed.
 */
using System;
using System.Collections.Generic;
using Intel.PerfTune.CommonDefs;
using Intel.PerfTune.DeviceData.Fans;
using Intel.PerfTune.HardwareAbstraction;
namespace Intel.PerfTune.DeviceData
{
    using HecetaInfo = Intel.PerfTune.DeviceData.Thermals.HecetaInfo;

    internal class HecetaDutyCycleOffSetting : HecetaDiscreteSetting<bool>, IInitializedHecetaDutyCycleOffSetting
    {
        /// <summary>
        /// These arrays are held by reference and handed unchanged to clones, so every clone shares
        /// the same arrays.
        /// </summary>
        private byte[] m_TempUsages;
        private byte[] m_FanUsages;

        /// <summary>
        /// The allowed values come from AllowedOffModes keyed by item_id. That lookup runs in the
        /// base call, before the id range check below.
        /// </summary>
        public HecetaDutyCycleOffSetting(ItemId item_id, bool value_writable, bool reboot_required,
            byte[] tempUsages, byte[] fanUsages)
            : base(HecetaInfo.TheHeceta.AllowedOffModes[item_id], item_id, value_writable, reboot_required)
        {
            if (IdOfItem < ItemId.FANCONTROLLER_00_OFFMODE ||
                (IdOfItem > ItemId.FANCONTROLLER_07_OFFMODE))
            {
                throw new ArgumentException("item_id of " + item_id + " is not valid for this class.", "item_id");
            }

            m_TempUsages = tempUsages;
            m_FanUsages = fanUsages;
        }

        #region IHardwareCommandMessageContainer Members

        public override List<IHardwareCommandMessage> GetInitializationMessage(HardwareCommandResponse hwResponse,
            object exceptionContext)
        {
            // A stored value is replayed as an apply; the cast to bool fails if the store holds a
            // value of another type for this id.
            IComparable storedValue = DiskStoreDevice.ReadCurrentValue(IdOfItem);

            List<IHardwareCommandMessage> hwCommand;

            if (storedValue != null)
            {
                hwCommand = GetApplyMessage((bool) storedValue, hwResponse, exceptionContext);
            }
            else
            {
                // When nothing is stored, no messages are produced, so no write is issued for this
                // controller.
                hwCommand = new List<IHardwareCommandMessage>();
            }

            return hwCommand;
        }

        #endregion

        #region IInitializedHecetaDiscreteSetting Members

        public byte[] TempUsages => m_TempUsages;

        public byte[] FanUsages => m_FanUsages;

        #endregion

        #region IHardwareCommandMessageApplier<bool> Members

        public override List<IHardwareCommandMessage> GetApplyMessage(bool appliedSetting, HardwareCommandResponse hwResponse,
            object exceptionContext)
        {
            byte register;
            byte mask;
            byte data;

            var hwCommand = new List<IHardwareCommandMessage>();

            if ((ItemId.FANCONTROLLER_00_OFFMODE <= IdOfItem) &&
                (IdOfItem <= ItemId.FANCONTROLLER_07_OFFMODE))
            {
                // The offset from FANCONTROLLER_00_OFFMODE gives the controller index, counting
                // from 0.
                int daFanController = IdOfItem - ItemId.FANCONTROLLER_00_OFFMODE;

                // Indexes 4 to 7 throw here. Index 0 passes this test but throws in the switch
                // default.
                if (daFanController >= 4)
                {
                    throw new Exception("Invalid Fan Controller Index");
                }

                // All fan controllers share one register, one bit each
                register = 0x62;

                // true clears the controller's field to 0, and false writes its
                // ALLOWED_OFF_MINIMUM pattern. Controller 1 uses the FAN2 constants, controller 2
                // the FAN3 constants and controller 3 the FAN4 constants.
                switch (daFanController)
                {
                    case 1:
                        mask = (byte)HecetaInfo.HecetaMinDutyCycleMode.FAN2_MINIMUM_DUTY_CYCLE_MASK;

                        if (appliedSetting)
                        {
                            data = (byte)0;
                        }
                        else
                        {
                            data = (byte)HecetaInfo.HecetaMinDutyCycleMode.FAN2_MINIMUM_DUTY_CYCLE_ALLOWED_OFF_MINIMUM;
                        }
                        break;
                    case 2:
                        mask = (byte)HecetaInfo.HecetaMinDutyCycleMode.FAN3_MINIMUM_DUTY_CYCLE_MASK;

                        if (appliedSetting)
                        {
                            data = (byte)0;
                        }
                        else
                        {
                            data = (byte)HecetaInfo.HecetaMinDutyCycleMode.FAN3_MINIMUM_DUTY_CYCLE_ALLOWED_OFF_MINIMUM;
                        }
                        break;
                    case 3:
                        mask = (byte)HecetaInfo.HecetaMinDutyCycleMode.FAN4_MINIMUM_DUTY_CYCLE_MASK;

                        if (appliedSetting)
                        {
                            data = (byte)0;
                        }
                        else
                        {
                            data = (byte)HecetaInfo.HecetaMinDutyCycleMode.FAN4_MINIMUM_DUTY_CYCLE_ALLOWED_OFF_MINIMUM;
                        }
                        break;
                    default:
                        throw new Exception("Heceta only supports Duty Cycle Off values associated with Fan Controllers 1, 2, & 3");
                }

                // Exactly one read-modify-write message is built per call, carrying the
                // controller's mask together with the data for register 0x62.
                hwCommand.Add(new SmbusByteReadModifyWriteCommandMessage(HecetaInfo.TheHecetaSmbusAddress, register,
                    mask, data, hwResponse, exceptionContext));
            }
            else
            {
                throw new Exception("Unhandled ItemId: " + IdOfItem);
            }

            return hwCommand;
        }

        #endregion

        #region IHardwareDataApplier<bool> Members

        /// <summary>
        /// hardwareData is unboxed as a single byte. After masking, the ALLOWED_OFF_MINIMUM pattern
        /// decodes to false and 0 decodes to true, mirroring what GetApplyMessage writes.
        /// </summary>
        public override bool GetValueFromData(object hardwareData)
        {
            bool daBool;

            if ((ItemId.FANCONTROLLER_00_OFFMODE <= IdOfItem) &&
                (IdOfItem <= ItemId.FANCONTROLLER_07_OFFMODE))
            {
                byte mask;
                byte lookFor;
                byte assign_false;


                int daFanController = ((int)IdOfItem - (int)ItemId.FANCONTROLLER_00_OFFMODE);

                // This uses the same controller mapping as GetApplyMessage. There is no separate
                // >= 4 test here, so indexes 0 and 4 to 7 all reach the default and throw.
                switch (daFanController)
                {
                    case 1:
                        mask = (byte)HecetaInfo.HecetaMinDutyCycleMode.FAN2_MINIMUM_DUTY_CYCLE_MASK;
                        lookFor = (byte)HecetaInfo.HecetaMinDutyCycleMode.FAN2_MINIMUM_DUTY_CYCLE_ALLOWED_OFF_MINIMUM;
                        assign_false = 0;
                        break;
                    case 2:
                        mask = (byte)HecetaInfo.HecetaMinDutyCycleMode.FAN3_MINIMUM_DUTY_CYCLE_MASK;
                        lookFor = (byte)HecetaInfo.HecetaMinDutyCycleMode.FAN3_MINIMUM_DUTY_CYCLE_ALLOWED_OFF_MINIMUM;
                        assign_false = 0;
                        break;
                    case 3:
                        mask = (byte)HecetaInfo.HecetaMinDutyCycleMode.FAN4_MINIMUM_DUTY_CYCLE_MASK;
                        lookFor = (byte)HecetaInfo.HecetaMinDutyCycleMode.FAN4_MINIMUM_DUTY_CYCLE_ALLOWED_OFF_MINIMUM;
                        assign_false = 0;
                        break;
                    default:
                        throw new Exception("Heceta only supports Duty Cycle Off values associated with Fan Controllers 1, 2, & 3");
                }

                var singleField = (byte)hardwareData;

                singleField &= mask;
                // The off-minimum pattern is compared first, before zero.
                if (singleField == lookFor)
                {
                    daBool = false;
                }
                else if (singleField == assign_false)
                {
                    daBool = true;
                }
                else
                {
                    // Any other bit pattern inside the mask throws.
                    throw new Exception("Unexpected value found in the MinOffMode Heceta setting.");
                }
            }
            else
            {
                throw new Exception("Unhandled ItemId: " + IdOfItem);
            }

            return daBool;
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            // Builds a fresh instance through the constructor, so the id check and the
            // AllowedOffModes lookup run again.
            var daNewDisk = new HecetaDutyCycleOffSetting(
                IdOfItem, IsValueWritable, IsRebootRequired,
                m_TempUsages, m_FanUsages);

            return daNewDisk;
        }

        #endregion
    }
}
