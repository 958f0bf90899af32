/*
 * Reads XMP memory profiles from one memory module over SMBus and turns the raw bytes into
 * XmpProfile objects holding voltages and timings. ReadXmpProfiles reads a flag byte that says
 * which profiles the module enables, then calls the revision-specific ReadProfile once per profile
 * to fill a dictionary with two entries. XmpHandle1x implements ReadProfile for the 1.x layout,
 * where the second profile's fields sit 35 addresses after the first and each timing is a raw
 * count scaled by the profile's medium timebase.
 */
using System;
using System.Collections.Generic;
using BiosAccessLib;
using SmbusAccessLib;

namespace Intel.PerfTune.ServerUtilities.XMP
{
    internal abstract class AbstractXmpHandle : IXmpHandle
    {
        protected abstract XmpProfile ReadProfile(SmbusControlClass smb, byte profileNum, byte revision, byte memoryStick);

        /// <summary>
        /// The returned dictionary always holds both the Profile1 and the Profile2 keys; a value
        /// stays null when that profile is not read, so callers must test for null rather than for
        /// a missing key.
        /// </summary>
        public Dictionary<XmpSelection, IXmpProfile> ReadXmpProfiles(SmbusControlClass smb, byte rev, byte memoryStick)
        {
            var profiles = new Dictionary<XmpSelection, IXmpProfile>();
            byte SPDXmpProfiles = 0;
            XmpProfile profile = null;

            smb.ByteRead(memoryStick, 0xB2, out SPDXmpProfiles);
            profiles.Add(XmpSelection.Profile1, null);
            profiles.Add(XmpSelection.Profile2, null);

            // Bits 0 and 1 of the flag byte mark profile 1 and profile 2, and bits 2-3 and 4-5
            // hold each profile's recommended channel config. With a flag of 0x16, bit 1 is set,
            // so this goes to the else branch and reads both profiles; profile 1 gets (0x16 &
            // 0x0C) >> 2 = 1 and profile 2 gets (0x16 & 0x30) >> 4 = 1.
            if ((SPDXmpProfiles & 0x03) == 0){
                // Neither profile is flagged as enabled; read both and mark them as unsupported
                profile = ReadProfile(smb, 0, rev, memoryStick);
                profiles[XmpSelection.Profile1] = profile;
                profile.SetProfileValue(XmpProfileSettings.RecommendedChannelConfig, (byte)((SPDXmpProfiles & 0x0C) >> 2));
                profile.IsUnsupportedProfile = true;
                profile = ReadProfile(smb, 1, rev, memoryStick);
                profiles[XmpSelection.Profile2] = profile;
                profile.SetProfileValue(XmpProfileSettings.RecommendedChannelConfig, (byte)((SPDXmpProfiles & 0x30) >> 4));
                profile.IsUnsupportedProfile = true;
                
            }
            else
            {
                profile = ReadProfile(smb, 0, rev, memoryStick);
                profiles[XmpSelection.Profile1] = profile;
                profile.SetProfileValue(XmpProfileSettings.RecommendedChannelConfig, (byte)((SPDXmpProfiles & 0x0C)>>2));

                // Profile 2 is read only when bit 1 is set; otherwise its entry stays null.
                // Profile 1 is read in this branch even when only bit 1 is set.
                if ((SPDXmpProfiles & 0x02) == 0x02){
                    profile = ReadProfile(smb, 1, rev, memoryStick);
                    profiles[XmpSelection.Profile2] = profile;
                    profile.SetProfileValue(XmpProfileSettings.RecommendedChannelConfig, (byte)((SPDXmpProfiles & 0x30) >> 4));
                }
            }

            return profiles;
        }
    }

    internal class XmpHandle1x : AbstractXmpHandle
    {
        public const byte REVISION_BYTE_1_0 = 0x10;
        public const byte REVISION_BYTE_1_1 = 0x11;
        public const byte REVISION_BYTE_1_2 = 0x12;

        /// <summary>
        /// The high nibble becomes the whole part, and the low nibble is appended as digits after a
        /// decimal point. The text is parsed with the invariant culture, so a locale that uses a
        /// comma as decimal separator gives the same result. For example, 0x12 gives 1 + 0.2 = 1.2.
        /// </summary>
        private float GetProfileRevision(byte input)
        {
            float retVal = (0xF0 & input) >> 4;
            retVal += (float)System.Convert.ToDouble("." + System.Convert.ToString(0x0F & input), System.Globalization.CultureInfo.InvariantCulture);

            return retVal;
        }

        /// <summary>
        /// Bits 5-6 give whole volts and bits 0-4 count steps of 0.05 V; 0x2A gives 1 + 10 × 0.05 =
        /// 1.5.
        /// </summary>
        private float GetModuleVoltage(byte input)
        {
            float retVal = (0x60 & input) >> 5;
            retVal += (float)(0.05 * (0x1F & input));

            return retVal;
        }

        /// <summary>
        /// These are the byte addresses of profile 1's fields; ReadProfile adds 35 to reach the
        /// same field for profile 2.
        /// </summary>
        const byte OFFSET_MTB_DIVIDEND = 180;
        const byte OFFSET_MTB_DIVISOR = 181;

        const byte OFFSET_VDD_VOLTAGE = 185;
        const byte OFFSET_MINTCK = 186;
        const byte OFFSET_MINTAA = 187;

        const byte OFFSET_SUPPORTEDCAS = 188;
        const byte OFFSET_MINTCWL = 190;
        const byte OFFSET_MINTRP = 191;
        const byte OFFSET_MINTRCD = 192;
        const byte OFFSET_MINTWR = 193;
        const byte OFFSET_UNIBBLE_TRAS_TRC = 194;
        const byte OFFSET_MINTRAS = 195;
        const byte OFFSET_MINTRC = 196;
        const byte OFFSET_MAXTREFI = 197;

        const byte OFFSET_MINTRFC = 199;

        const byte OFFSET_MINTRTP = 201;
        const byte OFFSET_MINTRRD = 202;
        const byte OFFSET_MINTFAW_UN = 203;
        const byte OFFSET_MINTFAW = 204;
        const byte OFFSET_MINTWTR = 205;
        const byte OFFSET_PULLIN_WRRW = 206;
        const byte OFFSET_PULLIN_BTB = 207;
        const byte OFFSET_CMDRATE = 208;
        const byte OFFSET_MEMCTRL_VOLTAGE = 210;

        protected override XmpProfile ReadProfile(SmbusControlClass smb, byte profileNum, byte revision, byte memoryStick)
        {
            var profile = new XmpProfile();
            byte buffer = 0x00;
            ushort wordBuf = 0;
            float mediumTimebase = 0.000f;
            // Profile 2's fields lie 35 bytes after profile 1's, so profile 1 reads tCK at 186 and
            // profile 2 reads it at 221. The largest address used, 210 + 35 = 245, still fits in a
            // byte.
            byte profileOffset = (byte)(profileNum * 35);

            profile.RawRevision = revision;
            profile.SetProfileValue(XmpProfileSettings.ProfileRevision, GetProfileRevision(revision));

            // Each profile has its own dividend and divisor pair, two bytes apart, so profile 2
            // reads them at 182 and 183. At revision 1.0 or lower, profile 2 reuses profile 1's
            // pair at 180 and 181 instead.
            if (profileNum == 0 || revision > XmpHandle1x.REVISION_BYTE_1_0)
            {
                smb.ByteRead(memoryStick, (byte)(OFFSET_MTB_DIVIDEND + profileNum * 2), out buffer);
                profile.MediumTimebaseDividend = buffer;
                smb.ByteRead(memoryStick, (byte)(OFFSET_MTB_DIVISOR + profileNum * 2), out buffer);
                profile.MediumTimebaseDivisor = buffer;
            }
            else
            {
                smb.ByteRead(memoryStick, OFFSET_MTB_DIVIDEND, out buffer);
                profile.MediumTimebaseDividend = buffer;
                smb.ByteRead(memoryStick, OFFSET_MTB_DIVISOR, out buffer);
                profile.MediumTimebaseDivisor = buffer;
            }

            // Fetched once, after the dividend and divisor are stored on the profile; each timing
            // below is a raw count multiplied by this value.
            mediumTimebase = profile.MediumTimebase;

            smb.ByteRead(memoryStick, (byte)(OFFSET_VDD_VOLTAGE + profileOffset), out buffer);
            profile.SetProfileValue(XmpProfileSettings.MemoryVoltage, GetModuleVoltage(buffer));

            smb.ByteRead(memoryStick, (byte)(OFFSET_MINTCK + profileOffset), out buffer);
            profile.SetProfileValue(XmpProfileSettings.tCKmin, (float)buffer * mediumTimebase);

            smb.ByteRead(memoryStick, (byte)(OFFSET_MINTAA + profileOffset), out buffer);
            profile.SetProfileValue(XmpProfileSettings.tAA, (float)buffer * mediumTimebase);

            // A word read covers two bytes, 188 and 189, which is why the next field starts at
            // 190; the same holds for tREFI at 197 and tRFC at 199.
            smb.WordRead(memoryStick, (byte)(OFFSET_SUPPORTEDCAS + profileOffset), out wordBuf);
            profile.SupportedCL = (XmpCasSupported)wordBuf;

            smb.ByteRead(memoryStick, (byte)(OFFSET_MINTCWL + profileOffset), out buffer);
            profile.SetProfileValue(XmpProfileSettings.tCWL, (float)buffer * mediumTimebase);

            smb.ByteRead(memoryStick, (byte)(OFFSET_MINTRP + profileOffset), out buffer);
            profile.SetProfileValue(XmpProfileSettings.tRP, (float)buffer * mediumTimebase);

            smb.ByteRead(memoryStick, (byte)(OFFSET_MINTRCD + profileOffset), out buffer);
            profile.SetProfileValue(XmpProfileSettings.tRCD, (float)buffer * mediumTimebase);

            smb.ByteRead(memoryStick, (byte)(OFFSET_MINTWR + profileOffset), out buffer);
            profile.SetProfileValue(XmpProfileSettings.tWRmin, (float)buffer * mediumTimebase);

            byte bufferUnibble = 0x00;

            // One byte holds the upper four bits of both tRAS (in its low nibble) and tRC (in its
            // high nibble), so it is read once and combined with each lower byte below.
            smb.ByteRead(memoryStick, (byte)(OFFSET_UNIBBLE_TRAS_TRC + profileOffset), out bufferUnibble);
            
            smb.ByteRead(memoryStick, (byte)(OFFSET_MINTRAS + profileOffset), out buffer);
            // buffer&bufferUnibble == HEX(commonTimebase)
            wordBuf = (ushort)(((bufferUnibble & 0x0F) << 8) | buffer);
            // With 0x21 as the shared byte and 0x40 as the lower byte, this gives (0x1 << 8) |
            // 0x40 = 320 counts before scaling.
            profile.SetProfileValue(XmpProfileSettings.tRASmin, (float)wordBuf * mediumTimebase);

            smb.ByteRead(memoryStick, (byte)(OFFSET_MINTRC + profileOffset), out buffer);
            // buffer&bufferUnibble == HEX(commonTimebase)
            wordBuf = (ushort)(((bufferUnibble & 0xF0) << 4) | buffer);
            // The high nibble already sits at bits 4-7, so shifting it left by 4 moves it to bits
            // 8-11; 0x21 with a lower byte of 0x30 gives 0x200 | 0x30 = 560 counts.
            profile.SetProfileValue(XmpProfileSettings.tRC, (float)wordBuf * mediumTimebase);

            smb.WordRead(memoryStick, (byte)(OFFSET_MAXTREFI + profileOffset), out wordBuf);
            profile.SetProfileValue(XmpProfileSettings.tREFI, (float)wordBuf * mediumTimebase);

            smb.WordRead(memoryStick, (byte)(OFFSET_MINTRFC + profileOffset), out wordBuf);
            profile.SetProfileValue(XmpProfileSettings.tRFC, (float)wordBuf * mediumTimebase);

            smb.ByteRead(memoryStick, (byte)(OFFSET_MINTRTP + profileOffset), out buffer);
            profile.SetProfileValue(XmpProfileSettings.tRTP, (float)buffer * mediumTimebase);

            smb.ByteRead(memoryStick, (byte)(OFFSET_MINTRRD + profileOffset), out buffer);
            profile.SetProfileValue(XmpProfileSettings.tRRD, (float)buffer * mediumTimebase);

            smb.ByteRead(memoryStick, (byte)(OFFSET_MINTFAW_UN + profileOffset), out bufferUnibble);
            smb.ByteRead(memoryStick, (byte)(OFFSET_MINTFAW + profileOffset), out buffer);
            // tFAW has its own byte for the upper bits at 203, which overwrites bufferUnibble;
            // only that byte's low nibble is used here.
            wordBuf = (ushort)(((bufferUnibble & 0x0F) << 8) | buffer);
            profile.SetProfileValue(XmpProfileSettings.tFAW, (float)wordBuf * mediumTimebase);

            smb.ByteRead(memoryStick, (byte)(OFFSET_MINTWTR + profileOffset), out buffer);
            profile.SetProfileValue(XmpProfileSettings.tWTR, (float)buffer * mediumTimebase);

            smb.ByteRead(memoryStick, (byte)(OFFSET_PULLIN_WRRW + profileOffset), out buffer);
            // The high nibble feeds the read-to-write setting and the low nibble the write-to-read
            // setting; the back-to-back byte read next uses only its low nibble.
            profile.SetProfileValue(XmpProfileSettings.ReadToWriteCmdOptimizations, (XmpReadWriteOptimizations)(byte)((buffer & 0xF0) >> 4));
            profile.SetProfileValue(XmpProfileSettings.WriteToReadCmdOptimizations, (XmpReadWriteOptimizations)(byte)(buffer & 0x0F));

            smb.ByteRead(memoryStick, (byte)(OFFSET_PULLIN_BTB + profileOffset), out buffer);
            profile.SetProfileValue(XmpProfileSettings.BackToBackCmdOptimizations, (XmpReadWriteOptimizations)(byte)(buffer & 0x0F));

            smb.ByteRead(memoryStick, (byte)(OFFSET_CMDRATE + profileOffset), out buffer);
            // The scaled command rate is cast to byte, which truncates toward zero, so a product
            // of 2.9 is stored as 2.
            profile.SetProfileValue(XmpProfileSettings.CPC, (byte)(buffer * mediumTimebase));

            // For profile(rev) version 1.2                      
            if (revision >= REVISION_BYTE_1_2)
            {
                // Memory controller voltage is read only from revision 1.2 (0x12) on, using the
                // same encoding as the module voltage; older profiles never set this value.
                smb.ByteRead(memoryStick, (byte)(OFFSET_MEMCTRL_VOLTAGE + profileOffset), out buffer);
                profile.SetProfileValue(XmpProfileSettings.MemoryControllerVoltage, GetModuleVoltage(buffer));
            }

            return profile;
        }
    }
}
